using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Exceptions
{
    /// <summary>
    /// Данные изменены другим пользователем после их чтения: изменение отклонено.
    /// </summary>
    [Serializable]
    public class UpdatingConflictException : WinNccException
    {
        public UpdatingConflictException() { }

        public UpdatingConflictException(string message) : base(message) { }

        public UpdatingConflictException(string message, Exception innerException) : base(message, innerException) { }

        protected UpdatingConflictException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
