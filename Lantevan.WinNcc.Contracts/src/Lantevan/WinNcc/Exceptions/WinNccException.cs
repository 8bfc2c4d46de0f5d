/*
 * Serializable exception whose constructors pass the message, inner exception or serialized state
 * straight to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
    [Serializable]
    public class WinNccException : Exception
    {
        public WinNccException() { }

        public WinNccException(string message) : base(message) { }

        public WinNccException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// Runtime serialization calls this to rebuild the exception when it is deserialized.
        /// </summary>
        protected WinNccException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
