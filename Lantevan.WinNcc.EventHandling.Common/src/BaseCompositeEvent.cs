/*
 * Carries one event about many objects of a single entity type. A derived class passes the
 * identifier list and the type to the constructor, both are serialized as data members, and Count
 * is computed from the list.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common.Properties;

namespace Lantevan.WinNcc.EventHandling.Common
{
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public abstract class BaseCompositeEvent : BaseEventData
    {
        protected BaseCompositeEvent(List<int> objectIdentifiers, DomainModel entityType)
        {
            ObjectIdentifiers = objectIdentifiers;
            EntityType = entityType;
        }

        public int Count
        {
            // A null identifier list gives a Count of 0 instead of throwing
            // NullReferenceException.
            get { return ObjectIdentifiers != null ? ObjectIdentifiers.Count : 0; }
        }

        [DataMember]
        public DomainModel EntityType { get; private set; }

        [DataMember]
        public List<int> ObjectIdentifiers { get; private set; }
    }
}
