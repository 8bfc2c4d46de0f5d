/*
 * Raises EventsOccured with a notification package, either one passed in directly or one built
 * from a session id, a request id and an event list. Empty input raises nothing, and handlers
 * receive the package wrapped in VipNetEventArgs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.EventHandling.Common
{
    public class EventPublisher : IEventPublisher, IEventSource
    {
        public event EventHandler<VipNetEventArgs> EventsOccured;

        public virtual void RaiseEvents(NotificationPackage eventsData)
        {
            // A package with no events is not published; eventsData must not be null.
            if (eventsData.Count > 0) OnEventOccured(eventsData);
        }

        public virtual void RaiseEvents(Guid sessionId, Guid requestId, IEnumerable<BaseEventData> eventsData)
        {
            // Any() and AddRange each enumerate eventsData, so a lazy sequence is evaluated twice.
            if (eventsData.Any())
            {
                var packet = new NotificationPackage
                                 {
                                     RequestId = requestId,
                                     SessionId = sessionId
                                 };
                packet.AddRange(eventsData);
                OnEventOccured(packet);
            }
        }

        protected void OnEventOccured(VipNetEventArgs eventsData)
        {
            // Copying the delegate to a local first means a handler that unsubscribes between the
            // null check and the call cannot cause a null invocation.
            var handler = EventsOccured;
            if (handler != null) handler(this, eventsData);
        }

        /// <summary>
        /// This overload wraps the package in a new VipNetEventArgs before raising the event.
        /// </summary>
        protected void OnEventOccured(NotificationPackage eventsData)
        {
            var handler = EventsOccured;
            if (handler != null) handler(this, new VipNetEventArgs(eventsData));
        }
    }
}
