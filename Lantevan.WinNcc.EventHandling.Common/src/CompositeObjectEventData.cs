/*
 * Composite event for many objects that went through the same domain event type. The constructor
 * fixes the identifiers, entity type and event type, and Message is built from them on each read
 * rather than stored.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.EventHandling.Common
{
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class CompositeObjectEventData : BaseCompositeEvent
    {
        public CompositeObjectEventData(List<int> objectIdentifiers, DomainEventType eventType, DomainModel entityType)
            : base(objectIdentifiers, entityType)
        {
            EventType = eventType;
        }

        [DataMember]
        public DomainEventType EventType { get; private set; }

        public override string Message
        {
            // Count fills placeholder {2}, which is printed first; e.g. Count 3 gives "3 objects
            // of type <EntityType>  were <EventType>".
            get { return string.Format("{2} objects of type {0}  were {1}", EntityType, EventType, Count); }
        }
    }
}
