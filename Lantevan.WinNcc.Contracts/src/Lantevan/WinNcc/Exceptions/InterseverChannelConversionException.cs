using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions {
    /// <summary>
    /// Исключение, возникающее при попытке указания значения Variant для сетевого адаптера,
    /// кроме 1, если этот адаптер уже используется в каком-либо канале.
    /// </summary>
    [Serializable]
    public class InterseverChannelConversionException : WinNccException {
        public InterseverChannelConversionException() {
        }

        public InterseverChannelConversionException(string message) :
            base(message) {
        }

        /// <summary>
        /// The message is formatted first, so a bad format string throws FormatException from
        /// string.Format, not this type.
        /// </summary>
        public InterseverChannelConversionException(string format, params object[] args) :
            this(string.Format(format, args)) {
        }

        public InterseverChannelConversionException(string message, Exception innerException) :
            base(message, innerException) {
        }

        /// <summary>
        /// Used by binary deserialization to rebuild the exception from serialized data.
        /// </summary>
        protected InterseverChannelConversionException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) {
        }
    }
}
