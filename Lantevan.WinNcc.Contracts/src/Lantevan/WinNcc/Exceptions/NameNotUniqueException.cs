using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions {
    /// <summary>
    /// Исключение, возникающее при попытке изменить имя какой-либо переменной,
    /// если переменная с таким именем уже существует.
    /// </summary>
    [Serializable]
    public class NameNotUniqueException : BusinessRuleException {
        public NameNotUniqueException()
        {
        }

        public NameNotUniqueException(string message) : base(message)
        {
        }

        /// <summary>
        /// A malformed format or a missing argument makes string.Format throw FormatException
        /// before this exception exists.
        /// </summary>
        public NameNotUniqueException(string format, params object[] args) : this(string.Format(format, args))
        {
        }

        public NameNotUniqueException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Required to rebuild the exception from serialized data.
        /// </summary>
        protected NameNotUniqueException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
