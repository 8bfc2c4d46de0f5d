/*
 * Forwards the six events of ISpecificEventProvider sources to listeners through the WPF weak
 * event pattern, so a source does not keep its listeners alive. Callers go through the static
 * AddListener and RemoveListener, which use one manager instance obtained from
 * CurrentProviderEventManager. WPF calls StartListening when a source gets its first listener and
 * StopListening when it loses its last one. Each private handler passes the sender and arguments
 * to DeliverEvent. All six events share this one manager type, so a listener tells them apart by
 * the type of the event arguments.
 */
using System;
using System.Windows;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.ModelContracts.WeakEvents
{
    /// <summary>
    /// WeakEvent manager for classes implementing <see cref="ISpecificEventProvider"/>
    /// </summary>
    public class SpecificEventProviderEventManager : WeakEventManager
    {
        /// <summary>
        /// Private, so instances come only from the CurrentProviderEventManager getter.
        /// </summary>
        private SpecificEventProviderEventManager()
        {
        }

        /// <summary>
        /// Created lazily: the first access creates a manager and registers it with
        /// WeakEventManager, and later accesses return the registered instance.
        /// </summary>
        private static SpecificEventProviderEventManager CurrentProviderEventManager
        {
            get
            {
                Type managerType = typeof(SpecificEventProviderEventManager);
                var manager = GetCurrentManager(managerType) as SpecificEventProviderEventManager;
                // Null on first use, and also when the registered manager is not of this type,
                // because the cast uses "as".
                if (manager == null)
                {
                    manager = new SpecificEventProviderEventManager();
                    SetCurrentManager(managerType, manager);
                }

                return manager;
            }
        }

        /// <summary>
        /// Adds a listener to the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="listener">The listener.</param>
        public static void AddListener(ISpecificEventProvider source, IWeakEventListener listener)
        {
            // When this is the first listener for the source, the base class calls StartListening
            // for it.
            CurrentProviderEventManager.ProtectedAddListener(source, listener);
        }

        /// <summary>
        /// Removes a listener from the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="listener">The listener.</param>
        public static void RemoveListener(ISpecificEventProvider source, IWeakEventListener listener)
        {
            CurrentProviderEventManager.ProtectedRemoveListener(source, listener);
        }

        /// <summary>
        /// Starts listening to a source for events.
        /// </summary>
        /// <param name="source">An object of type <see cref="ISpecificEventProvider"/>.</param>
        protected override void StartListening(object source)
        {
            // The cast throws if the source is not an ISpecificEventProvider; the typed
            // AddListener signature keeps that from happening.
            var eventProvider = (ISpecificEventProvider)source;
            eventProvider.ObjectChanged += PrivateOnObjectChanged;
            eventProvider.MessageRecieved += PrivateOnErrorOccured;
            eventProvider.AssociationChanged += PrivateOnAssociationChanged;
            eventProvider.EventsOccured += PrivateOnEventsOccured;
            eventProvider.ProgressChanged += PrivateOnProgressChanged;
            // This set of subscriptions must match StopListening exactly, or a handler left
            // attached keeps the source referencing this manager.
            eventProvider.BlockOperationOccured += BlockOperationOccured;
        }

        /// <summary>
        /// Stops listening to a source for events.
        /// </summary>
        /// <param name="source">An object of type <see cref="ISpecificEventProvider"/>.</param>
        protected override void StopListening(object source)
        {
            var eventProvider = (ISpecificEventProvider)source;
            // Each method group gives a delegate equal to the one added in StartListening, so -=
            // detaches it.
            eventProvider.ObjectChanged -= PrivateOnObjectChanged;
            eventProvider.MessageRecieved -= PrivateOnErrorOccured;
            eventProvider.AssociationChanged -= PrivateOnAssociationChanged;
            eventProvider.EventsOccured -= PrivateOnEventsOccured;
            eventProvider.ProgressChanged -= PrivateOnProgressChanged;
            eventProvider.BlockOperationOccured -= BlockOperationOccured;
        }

        private void BlockOperationOccured(object sender, BlockOperationEventArgs e)
        {
            // DeliverEvent calls every live listener registered for this sender.
            DeliverEvent(sender, e);
        }

        private void PrivateOnAssociationChanged(object sender, AssociationEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void PrivateOnErrorOccured(object sender, MessageRecievedEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void PrivateOnEventsOccured(object sender, VipNetEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void PrivateOnObjectChanged(object sender, DomainEventArgs e)
        {
            DeliverEvent(sender, e);
        }

        private void PrivateOnProgressChanged(object sender, WorkProgressChangedEventArgs e)
        {
            DeliverEvent(sender, e);
        }
    }
}
