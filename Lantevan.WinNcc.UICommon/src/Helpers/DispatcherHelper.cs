using System;
using System.Windows;
using System.Windows.Threading;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.UICommon.Helpers
{
    /// <summary>
    /// Вспомогательные методы для работы с диспетчером
    /// </summary>
    public class DispatcherHelper
    {
        /// <summary>
        /// Получить текущий диспетчер
        /// </summary>
        public static Dispatcher CurrentDispatcher
        {
            get
            {
                // Null when there is no WPF application, for example in tests or before startup.
                if (Application.Current != null)
                {
                    return Application.Current.Dispatcher;
                }

                return null;
            }
        }

        /// <summary>
        /// Выполнить действие в диспетчере
        /// </summary>
        /// <param name="method"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        public static object Invoke(Delegate method, DispatcherPriority priority, params object[] args)
        {
            return Invoke(CurrentDispatcher, method, priority, args);
        }
        
        /// <summary>
        /// Выполнить действие в диспетчере
        /// </summary>
        /// <param name="method">Действие.</param>
        /// <param name="priority">Приоритет (по умолчанию обычный).</param>
        /// <returns>Результат выполнения.</returns>
        public static object Invoke(Action method, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            return Invoke(CurrentDispatcher, method, priority);
        }

        /// <summary>
        /// Метод очищения очереди диспетчера
        /// </summary>
        public static void PushDispatcher()
        {
            PushDispatcher(CurrentDispatcher);
        }

        /// <summary>
        /// Выполнить действие в диспетчере
        /// </summary>
        /// <param name="dispatcher"></param>
        /// <param name="method"></param>
        /// <param name="priority"></param>
        /// <param name="args"></param>
        /// <returns></returns>
        private static object Invoke(Dispatcher dispatcher, Delegate method, DispatcherPriority priority, params object[] args)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            if (dispatcher != null)
            {
                // Invoke blocks until the delegate has run on the dispatcher's thread.
                return dispatcher.Invoke(method, priority, args);
            }
            else
            {
                // Without a dispatcher the delegate runs at once on the calling thread.
                return method.DynamicInvoke(args);
            }
        }

        /// <summary>
        /// Метод очищения очереди диспетчера
        /// </summary>
        /// <param name="dispatcher">Диспетчер очередью которого очищается</param>
        private static void PushDispatcher(Dispatcher dispatcher)
        {
            try
            {
                if (dispatcher == null)
                {
                    return;
                }

                DispatcherFrame frame = new DispatcherFrame();
                // The queued Background callback ends the nested frame. PushFrame runs queued work
                // of higher priority than Background first, then returns.
                dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(delegate(object f)
                {
                    ((DispatcherFrame)f).Continue = false;
                    return null;
                }), frame);
                Dispatcher.PushFrame(frame);
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so callers continue even when the queue
                // could not be processed.
                WinNccLogger.WriteError(ex, "Presentation");
            }
         }
    }
}
