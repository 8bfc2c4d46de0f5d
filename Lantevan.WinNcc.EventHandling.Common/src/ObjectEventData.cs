/*
 * Domain event about a single object, identified by its id and entity type, whose description is
 * built from those values and the event type.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.EventHandling.Common
{
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class ObjectEventData : DomainEventData
    {
        public ObjectEventData(int objectId, DomainModel entityType, DomainEventType eventType, string message = null) 
            : base(objectId, entityType, eventType, message)
        { }

        protected override string GetEventDescription()
        {
            // For example, object 5 gives "<EntityType> with Id = 5 was <EventType>".
            return string.Format("{0} with Id = {1} was {2}", EntityType, ObjectId, EventType);            
        }

        protected override bool IsEqualsTo(object obj)
        {
            // Events for the same object with different event types are unequal, so Distinct keeps
            // both and FilterEventsDataSet then keeps the lower EventType.
            return base.IsEqualsTo(obj) && ((ObjectEventData)obj).EventType == EventType;
        }
    }
}
