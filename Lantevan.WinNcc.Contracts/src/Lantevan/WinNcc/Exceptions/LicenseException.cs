using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
    /// <summary>
    /// Нарушение условий лицензии или повреждение лицензии.
    /// </summary>
    [Serializable]
    public class LicenseException : WinNccException
    {
        public LicenseException() { }

        public LicenseException(string message) : base(message) { }

        public LicenseException(string message, Exception innerException) : base(message, innerException) { }

        protected LicenseException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
