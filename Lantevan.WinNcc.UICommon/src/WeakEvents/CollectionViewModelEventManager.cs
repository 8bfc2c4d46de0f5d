/*
 * Lets listeners subscribe to four events of an ICollectionViewModel through WPF's weak event
 * mechanism: PropertyChanged, DataLoaded, FilterChanged and CollectionUpdated. Because the
 * mechanism is weak, the source does not keep those listeners alive. The static AddListener and
 * RemoveListener work through one manager instance per thread. The base class calls StartListening
 * when a source gets its first listener and StopListening after its last listener is removed. Each
 * private handler hands its event to DeliverEvent.
 */
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.WeakEvents
{
    public class CollectionViewModelEventManager : WeakEventManager
    {
        /// <summary>
        /// Holds the manager last returned by CurrentProviderEventManager; the property reloads it
        /// from the base class table on every read.
        /// </summary>
        private static CollectionViewModelEventManager mgr;

        private CollectionViewModelEventManager()
        {
        }

        /// <summary>
        /// Looks up the manager registered for this type in the current thread's weak event table.
        /// On first access it creates one and registers it, so later calls on that thread reuse the
        /// same instance.
        /// </summary>
        private static CollectionViewModelEventManager CurrentProviderEventManager
        {
            get
            {
                var managerType = typeof(CollectionViewModelEventManager);

                mgr = GetCurrentManager(managerType) as CollectionViewModelEventManager;

                if (mgr == null)
                {
                    mgr = new CollectionViewModelEventManager();
                    SetCurrentManager(managerType, mgr);
                }
                
                return mgr;
            }
        }
    
        public static void AddListener(
            ICollectionViewModel source,
            IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedAddListener(
                 source,
                 listener);
        }
    
        public static void RemoveListener(
            ICollectionViewModel source,
            IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedRemoveListener(
                 source,
                 listener);
        }

        /// <summary>
        /// Attaches one handler to each of the four events. All four reach DeliverEvent, so a
        /// listener gets them through ReceiveWeakEvent with this manager's type and must tell them
        /// apart by their event args.
        /// </summary>
        protected override void StartListening(object source)
        {
            var typedSource = source as ICollectionViewModel;

            typedSource.PropertyChanged += this.PrivateOnPropertyChanged;
            typedSource.DataLoaded += this.PrivateOnDataLoaded;
            typedSource.FilterChanged += this.PrivateFilterChanged;
            typedSource.CollectionUpdated += this.PrivateCollectionUpdated;
        }

        /// <summary>
        /// Detaches the same four handlers that StartListening attached; an event added there must
        /// also be removed here, or the source keeps a reference to this manager.
        /// </summary>
        protected override void StopListening(object source)
        {
            var typedSource = source as ICollectionViewModel;
            typedSource.FilterChanged -= this.PrivateFilterChanged;
            typedSource.PropertyChanged -= this.PrivateOnPropertyChanged;
            typedSource.DataLoaded -= this.PrivateOnDataLoaded;
            typedSource.CollectionUpdated -= this.PrivateCollectionUpdated;
        }

        private void PrivateCollectionUpdated(object sender, CollectionUpdatedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
        
        private void PrivateFilterChanged(object sender, System.EventArgs e)
        {
            this.DeliverEvent(sender, e);
        }


        private void PrivateOnDataLoaded(object sender, DataLoadedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }

        private void PrivateOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
