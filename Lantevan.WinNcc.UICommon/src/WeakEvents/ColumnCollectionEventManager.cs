/*
 * Forwards the OnFilterChanged event of a ColumnModelCollection to listeners through WPF's weak
 * event mechanism, so the collection does not keep them alive. Listeners register with the static
 * AddListener and RemoveListener, which use one manager per thread. The base class subscribes to
 * the collection when its first listener arrives and unsubscribes once the last one is removed.
 */
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.WeakEvents
{
    public class ColumnCollectionEventManager : System.Windows.WeakEventManager
    {
        private static ColumnCollectionEventManager mgr;

        private ColumnCollectionEventManager()
        {
        }

        /// <summary>
        /// Returns the manager registered for this type on the current thread, creating and
        /// registering it on first use.
        /// </summary>
        private static ColumnCollectionEventManager CurrentProviderEventManager
        {
            get
            {
                var managerType = typeof(ColumnCollectionEventManager);

                mgr = GetCurrentManager(managerType) as ColumnCollectionEventManager;

                if (mgr == null)
                {
                    mgr = new ColumnCollectionEventManager();
                    SetCurrentManager(managerType, mgr);
                }

                return mgr;
            }
        }
    
        public static void AddListener(
            ColumnModelCollection source,
            System.Windows.IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedAddListener(
                 source,
                 listener);
        }
    
        public static void RemoveListener(
            ColumnModelCollection source,
            System.Windows.IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedRemoveListener(
                 source,
                 listener);
        }

        /// <summary>
        /// Called by the base class once per source, when its first listener is added; the source
        /// is expected to be a ColumnModelCollection.
        /// </summary>
        protected override void StartListening(object source)
        {
            var typedSource = source as ColumnModelCollection;
            
            typedSource.OnFilterChanged += this.PrivateOnFilterChanged;
        }

        /// <summary>
        /// Called after the last listener for this source is removed; it undoes the subscription
        /// made in StartListening.
        /// </summary>
        protected override void StopListening(object source)
        {
            var left = source as ColumnModelCollection;
            left.OnFilterChanged -= this.PrivateOnFilterChanged;
        }

        /// <summary>
        /// Passes the ColumnFilterEventArgs unchanged to each listener registered for the sender.
        /// </summary>
        private void PrivateOnFilterChanged(object sender, ColumnFilterEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
