/*
 * An immutable key that identifies an audit event by its association type, domain event type and
 * event object type, with a source object type carried alongside for display. Equality and hashing
 * use only the first three, so two values that differ only in SourceEventObjectType act as the
 * same dictionary key. AuditEventsHelper relies on this when it looks up event mappings.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    internal struct AuditEventData
    {
        private readonly AssociationType associationType;
        private readonly DomainEventType domainEventType;
        private readonly DomainModel eventObjectType;
        private readonly DomainModel sourceEventObjectType;
        public AuditEventData(AssociationType associationType, DomainEventType domainEventType, DomainModel eventObjectType)
        {
            this.associationType = associationType;
            this.domainEventType = domainEventType;
            this.eventObjectType = eventObjectType;
            // When no source type is given, the event object type is also used as the source type.
            sourceEventObjectType = eventObjectType;
        }
        public AuditEventData(AssociationType associationType, DomainEventType domainEventType, DomainModel eventObjectType, DomainModel sourceEventObjectType)
        {
            this.associationType = associationType;
            this.domainEventType = domainEventType;
            this.eventObjectType = eventObjectType;
            this.sourceEventObjectType = sourceEventObjectType;
        }
        public AssociationType AssociationType
        {
            get { return associationType; }
        }
        public DomainEventType DomainEventType
        {
            get { return domainEventType; }
        }
        public DomainModel EventObjectType
        {
            get { return eventObjectType; }
        }
        public bool IsAssociationType
        {
            // True for any association type other than None.
            get { return AssociationType != AssociationType.None; }
        }
        public DomainModel SourceEventObjectType
        {
            get { return sourceEventObjectType; }
        }
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is AuditEventData))
            {
                return false;
            }
            AuditEventData data = (AuditEventData)obj;
            return ((data.AssociationType == AssociationType) && (data.DomainEventType == DomainEventType)) && (data.EventObjectType == EventObjectType);
        }
        public override int GetHashCode()
        {
            // The hash is an XOR of the same three fields that Equals compares. Different triples
            // can share a hash, for example 1, 2, 3 and 0, 0, 0 both give 0, and Equals then tells
            // them apart.
            return (int)associationType ^ (int)domainEventType ^ (int)eventObjectType;
        }
        public override string ToString()
        {
            return string.Format("Type: {0} ({1}) Association: {2} Event: {3}", new object[] { EventObjectType, SourceEventObjectType, AssociationType, DomainEventType });
        }
    }
}
