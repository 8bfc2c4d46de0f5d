using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    /// <summary>
    /// Идентификаторы запросов, запущенных этим клиентом: по ним клиент узнаёт события сервера о своих операциях.
    /// </summary>
    public static class RequestIdentifierCache
    {
        /// <summary>
        /// Потокобезопасный список идентификаторов запросов.
        /// </summary>
        public static readonly SynchronizedCollection<Guid> RequestIdentifiers = new SynchronizedCollection<Guid>();
    }
}
