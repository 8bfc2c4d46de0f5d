/*
 * Runs at most one long-running background action at a time: DoWork checks the gate callback,
 * stops any current task, then starts the new action with a fresh cancellation token. Stop runs
 * the pre-stop callback, cancels, waits for the task to end and clears the task reference. Both
 * methods take the same lock, so a start and a stop never overlap.
 */
namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    
    public class TaskScheduler
    {
        private readonly object shedulerLockObject = new object();

        private CancellationTokenSource cancellationTokenSource;
        private readonly Func<bool> CanExecuteAction;
        private readonly Action DoWorkBeforeStoppingTask;
        private Task workingTask;

        public TaskScheduler(Func<bool> canExecuteAction, Action doWorkBeforeStoppingTask)
        {
            CanExecuteAction = canExecuteAction;
            DoWorkBeforeStoppingTask = doWorkBeforeStoppingTask;
        }

        public void DoWork(Action<CancellationToken> action)
        {
            lock (shedulerLockObject)
            {
                if (!CanExecuteAction())
                {
                    return;
                }

                // The lock is reentrant, so this nested Stop works, and the previous task has
                // finished before the new one starts.
                Stop();
                
                cancellationTokenSource = new CancellationTokenSource();
                CancellationToken token = cancellationTokenSource.Token;

                workingTask = Task.Factory.StartNew(() => action(token), TaskCreationOptions.LongRunning);
            }
        }

        public void Stop()
        {
            lock (shedulerLockObject)
            {
                if (workingTask == null)
                {
                    return;
                }

                try
                {
                    DoWorkBeforeStoppingTask();
                    cancellationTokenSource.Cancel();
                    // An exception from the callback, Cancel or Wait is caught below and logged by
                    // its message only.
                    workingTask.Wait();
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteInformation(e.Message, WinNccCategory.Presentation);
                }
                finally
                {
                    cancellationTokenSource.Dispose();
                    workingTask = null;
                }
            }
        }
    }
}
