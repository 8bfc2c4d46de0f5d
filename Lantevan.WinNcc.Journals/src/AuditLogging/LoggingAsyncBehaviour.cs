/*
 * Runs an action as a new task and writes any exception it throws to the error log, so the
 * returned task finishes without a fault either way.
 */
using System;
using System.Threading.Tasks;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
    public class LoggingAsyncBehaviour
    {
        public virtual Task DoLogging(Action action)
        {
            // StartNew uses the current task scheduler, not necessarily the thread pool.
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    action.Invoke();
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, "UnexpectedError");
                }
            });
        }
    }
}
