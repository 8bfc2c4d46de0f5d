/*
 * Forwards the FilterChanged event of a GridColumnModel to listeners through WPF's weak event
 * mechanism, so the column model does not keep them alive. The static AddListener and
 * RemoveListener register listeners with one manager per thread. The base class attaches the
 * handler when a column gets its first listener and detaches it after the last listener is
 * removed.
 */
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.WeakEvents
{
    public class GridColumnModelEventManager : System.Windows.WeakEventManager
    {
        private static GridColumnModelEventManager mgr;

        private GridColumnModelEventManager()
        {
        }

        /// <summary>
        /// Fetches the manager registered for this type on the current thread; if none exists yet,
        /// it creates and registers one.
        /// </summary>
        private static GridColumnModelEventManager CurrentProviderEventManager
        {
            get
            {
                var managerType = typeof(GridColumnModelEventManager);

                mgr = GetCurrentManager(managerType) as GridColumnModelEventManager;

                if (mgr == null)
                {
                    mgr = new GridColumnModelEventManager();
                    SetCurrentManager(managerType, mgr);
                }

                return mgr;
            }
        }
    
        public static void AddListener(
            GridColumnModel source,
            System.Windows.IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedAddListener(
                 source,
                 listener);
        }
    
        public static void RemoveListener(
            GridColumnModel source,
            System.Windows.IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedRemoveListener(
                 source,
                 listener);
        }

        /// <summary>
        /// Runs once per GridColumnModel, when the first listener for it is added.
        /// </summary>
        protected override void StartListening(object source)
        {
            var typedSource = source as GridColumnModel;
            
            typedSource.FilterChanged += this.PrivateOnFilterChanged;
        }

        /// <summary>
        /// Runs after the last listener for this GridColumnModel is removed; it removes the handler
        /// added in StartListening.
        /// </summary>
        protected override void StopListening(object source)
        {
            var left = source as GridColumnModel;
            left.FilterChanged -= this.PrivateOnFilterChanged;
        }

        /// <summary>
        /// Hands the filter change to the listeners registered for the sender, keeping the original
        /// args.
        /// </summary>
        private void PrivateOnFilterChanged(object sender, ColumnFilterEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
