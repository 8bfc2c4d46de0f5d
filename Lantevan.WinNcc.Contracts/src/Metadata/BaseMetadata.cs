/*
 * Abstract base for typed filter values carried in WCF data contracts. Each subclass holds one
 * value and exposes it untyped through GetValue, so a caller can read a fixed filter value without
 * knowing its type.
 */
using System;
using System.Runtime.Serialization;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Metadata
{
    /// <summary>
    /// The KnownType list lets the data contract serializer accept these subtypes wherever
    /// BaseMetadata is the declared type. A new subclass sent that way must be added here.
    /// </summary>
    [KnownType(typeof(GenericMetadata<EnvelopeEventStatus>))]
    [KnownType(typeof(ParticipantDtoMetadata))]
    [KnownType(typeof(GenericMetadata<SummaryKeyInfoContentType>))]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [KnownType(typeof(DateRangeMetadata))]
    [KnownType(typeof(GenericMetadata<string>))]
    [KnownType(typeof(GenericMetadata<bool>))]
    [KnownType(typeof(GenericMetadata<DateTime>))]
    [KnownType(typeof(GenericMetadata<int>))]
    [KnownType(typeof(NetworkNodesDtoMetadata))]
    [KnownType(typeof(GenericMetadata<EnvelopeEventStatus>))]
    [KnownType(typeof(GenericMetadata<SoftwareUpdateType>))]
    [KnownType(typeof(GenericMetadata<RplType>))]
    [KnownType(typeof(StringMetadata))]
    [KnownType(typeof(IntegerMetadata))]
    [KnownType(typeof(GenericMetadata<EnvelopeType>))]
    [KnownType(typeof(AuditEventTypesMetadata))]
    [KnownType(typeof(GenericMetadata<AuditEventType>))]
    [KnownType(typeof(GenericMetadata<AuditEventState>))]
    public abstract class BaseMetadata
    {
        public abstract object GetValue();
    }
}
