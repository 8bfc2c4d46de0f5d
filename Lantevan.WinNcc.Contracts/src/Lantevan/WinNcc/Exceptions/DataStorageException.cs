using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
    /// <summary>
    /// Ошибка хранилища данных.
    /// </summary>
    [Serializable]
    public class DataStorageException : WinNccException
    {
        public DataStorageException() { }

        public DataStorageException(string message) : base(message) { }

        public DataStorageException(string message, Exception innerException) : base(message, innerException) { }

        protected DataStorageException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
