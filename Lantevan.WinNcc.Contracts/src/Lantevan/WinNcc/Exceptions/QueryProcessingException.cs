using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
    /// <summary>
    /// Ошибка обработки запроса к данным.
    /// </summary>
    [Serializable]
    public class QueryProcessingException : WinNccException
    {
        public QueryProcessingException() { }

        public QueryProcessingException(string message) : base(message) { }

        public QueryProcessingException(string message, Exception innerException) : base(message, innerException) { }

        protected QueryProcessingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
