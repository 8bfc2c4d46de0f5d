/*
 * Helpers for exceptions raised by domain logic, both of which first log the exception as an error
 * under "DomainLogic". One turns the exception into an error InformationData in an events cache.
 * The other rethrows storage-layer exceptions as DataStorageException.
 */
using System;
using System.Data.Entity.Core;
using Stubs.SqlServer;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Properties;
using Lantevan.WinNcc.Exceptions;
using NHibernate.Exceptions;

namespace Lantevan.WinNcc.ExceptionHandling
{
    /// <summary>
    /// Настраивает механизм обработки исключений.
    /// </summary>
    public static class ExceptionHandlerHelper
    {
        public static void AddExceptionInfoInEventsData(Exception ex, IEventsCache eventsCache)
        {
            // Logging happens before the InformationData is built, so the error is recorded even
            // if building it throws.
            WinNccLogger.WriteError(ex, "DomainLogic");

            // An exception whose Message is null or empty makes the Message setter throw
            // ArgumentException, and then nothing is added to the cache.
            var informationData = new InformationData
                                      {                                          
                                          MessageType = MessageType.Error,
                                          Message = ex.Message
                                      };
            eventsCache.Add(informationData);
        }

        /// <summary>
        /// The handle method.
        /// </summary>
        /// <param name="ex">
        /// The exception for handling.
        /// </param>
        /// <returns>
        /// The rethrow exception or no.
        /// </returns>
        public static bool HandleException(Exception ex)
        {
            WinNccLogger.WriteError(ex, "DomainLogic");
            // The is checks also match subclasses. For example, a SqlException becomes a
            // DataStorageException that keeps the original as its inner exception.
            if (ex is EntityException ||
                ex is QueryProcessingException ||
                ex is SqlException ||
                ex is UpdateException ||
                ex is GenericADOException)
            {
                throw new DataStorageException(Resources.ErrorCommunicatingWithDatabase, ex);
            }
            // Every other exception returns true, which the doc comment describes as the rethrow
            // flag.
            return true;
        }
    }
}
