using System;
using System.Threading;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Вспомогательный класс для работы со слимлоками
    /// </summary>
    public static class LockHelper
    {
        /// <summary>
        /// Получить блокировку на чтение
        /// </summary>
        /// <param name="syncObject">Слимлок</param>
        /// <param name="timeOut">Таймаут</param>
        public static bool TryGetReadLock(this ReaderWriterLockSlim syncObject, Int32 timeOut = 5000)
        {
            // A failed read lock is only logged. Exceptions from TryEnterReadLock are not caught
            // here, unlike in the write path.
            return ProcessLockAcquiring(syncObject.TryEnterReadLock(timeOut));
        }

        /// <summary>
        /// Получить блокировку на запись
        /// </summary>
        /// <param name="syncObject">Слимлок</param>
        /// <param name="timeOut">Таймаут</param>
        public static bool TryGetWriteLock(this ReaderWriterLockSlim syncObject, Int32 timeOut = 5000)
        {
            bool status = false;

            try
            {
                // TryEnterWriteLock can throw, for example on recursion that the lock does not
                // support. Here that is logged and reported as false, so callers need only check
                // the result.
                status = syncObject.TryEnterWriteLock(timeOut);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Infrastructure");
                status = false;
            }

            return ProcessLockAcquiring(status);
        }

        /// <summary>
        /// Обработать результат получения блокировки
        /// </summary>
        /// <param name="status">Статус получения блокировки</param>
        private static bool ProcessLockAcquiring(bool status)
        {
            // Every false result, whether from a timeout or from an exception, writes the same
            // error entry.
            if (!status)
            {
                string warningMsg = Resources.FailedToGetASynchronizationObjectLock;
                WinNccLogger.WriteError(warningMsg, "DomainLogic");
            }
            return status;
        }
    }
}
