using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions {
    /// <summary>
    /// CD13. Указан список сетевых адаптеров, которые поддерживаются на узле не всех приложенных заданий,
    /// или не все приложенные задания поддерживаются на узле с указанным списком сетевых адаптеров.
    /// </summary>
    [Serializable]
    public class AppliedTaskRuleException : BusinessRuleException
    {

        public AppliedTaskRuleException()
        {
        }

        public AppliedTaskRuleException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// string.Format runs before the base constructor, so a malformed format or too few
        /// arguments throws FormatException instead of this exception.
        /// </summary>
        public AppliedTaskRuleException(string format, params object[] args)
            : this(string.Format(format, args))
        {
        }

        public AppliedTaskRuleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Restores the exception during binary deserialization; the class is marked Serializable.
        /// </summary>
        protected AppliedTaskRuleException(
            SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
