/*
 * Declares, on a handler class, which audit event type and participant models belong to a given
 * association, event and domain model triple. AllowMultiple lets one class declare several such
 * mappings, and AuditEventsHelper reads each of them separately when it is first used.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    internal class AuditEventsHandlerAttribute : Attribute
    {
        public AuditEventsHandlerAttribute(AssociationType associationType, DomainEventType eventType, DomainModel domainModel, AuditEventType auditEventType, DomainModel[] participantsDomainModels)
        {
            AssociationType = associationType;
            EventType = eventType;
            DomainModel = domainModel;
            AuditEventType = auditEventType;
            ParticipantsDomainModels = participantsDomainModels;
            // When no source object type is given, this constructor sets it to the domain model,
            // just as AuditEventData's three-argument constructor does.
            SourceEventObjectType = domainModel;
        }
        public AuditEventsHandlerAttribute(AssociationType associationType, DomainEventType eventType, DomainModel domainModel, AuditEventType auditEventType, DomainModel[] participantsDomainModels, DomainModel sourceEventObjectType)
        {
            AssociationType = associationType;
            EventType = eventType;
            DomainModel = domainModel;
            AuditEventType = auditEventType;
            ParticipantsDomainModels = participantsDomainModels;
            SourceEventObjectType = sourceEventObjectType;
        }
        public AssociationType AssociationType { get; private set; }
        public AuditEventType AuditEventType { get; private set; }
        public DomainModel DomainModel { get; private set; }
        public DomainEventType EventType { get; private set; }
        public DomainModel[] ParticipantsDomainModels { get; private set; }
        public DomainModel SourceEventObjectType { get; private set; }
        /// <summary>
        /// Returns the same three parts that AuditEventData uses for equality, in the order
        /// association, event, model.
        /// </summary>
        public Tuple<AssociationType, DomainEventType, DomainModel> ToTuple()
        {
            return Tuple.Create(AssociationType, EventType, DomainModel);
        }
    }
}
