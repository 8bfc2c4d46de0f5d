/*
 * Forwards the OnValueUpdated event of an IModelContextBase to listeners through WPF's weak event
 * mechanism, so the model context does not keep them alive. Listeners use the static AddListener
 * and RemoveListener, which go through one manager per thread. The base class subscribes to a
 * context when it gets its first listener and unsubscribes after its last listener is removed.
 */
using System.Windows;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.WeakEvents
{
    public class ModelContextEventManager : System.Windows.WeakEventManager
    {
        private static ModelContextEventManager mgr;

        private ModelContextEventManager()
        {
        }

        /// <summary>
        /// Fetches this type's manager from the current thread's weak event table, or creates and
        /// registers it on first access.
        /// </summary>
        private static ModelContextEventManager CurrentProviderEventManager
        {
            get
            {
                var managerType = typeof(ModelContextEventManager);

                mgr = GetCurrentManager(managerType) as ModelContextEventManager;

                if (mgr == null)
                {
                    mgr = new ModelContextEventManager();
                    SetCurrentManager(managerType, mgr);
                }

                return mgr;
            }
        }
    
        /// <summary>
        /// A null source is skipped instead of being registered, so passing no context does
        /// nothing; RemoveListener has no such check.
        /// </summary>
        public static void AddListener(
            IModelContextBase source,
            System.Windows.IWeakEventListener listener)
        {
            if (source != null)
            {
                CurrentProviderEventManager.ProtectedAddListener(source, listener);
            }
        }
    
        public static void RemoveListener(
            IModelContextBase source,
            System.Windows.IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Called once per context when its first listener is added; only OnValueUpdated is
        /// subscribed.
        /// </summary>
        protected override void StartListening(object source)
        {
            var typedSource = source as IModelContextBase;

            typedSource.OnValueUpdated += this.PrivateOnValueUpdated;
        }

        protected override void StopListening(object source)
        {
            var typedSource = source as IModelContextBase;
            
            typedSource.OnValueUpdated -= this.PrivateOnValueUpdated;
        }

        private void PrivateOnValuePropertyUpdated(object sender, ModelContextPropertyChangedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }

        /// <summary>
        /// Passes the ModelContextUpdatedEventArgs unchanged to the listeners registered for the
        /// sender.
        /// </summary>
        private void PrivateOnValueUpdated(object sender, ModelContextUpdatedEventArgs e)
        {
            this.DeliverEvent(sender, e);
        }
    }
}
