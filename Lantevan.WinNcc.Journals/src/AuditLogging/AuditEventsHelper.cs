/*
 * Holds a lookup from an audit event key to its audit event type and participant models, filled
 * once from AuditEventsHandler attributes. The static constructor scans this assembly for types
 * that implement an interface named IAuditEventsHandler and adds one entry per attribute. Lookups
 * for unknown keys return AuditEventType.None or an empty sequence instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    internal static class AuditEventsHelper
    {
        private static readonly IDictionary<AuditEventData, Tuple<AuditEventType, DomainModel[]>> auditEventTypes = new Dictionary<AuditEventData, Tuple<AuditEventType, DomainModel[]>>();
        static AuditEventsHelper()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // GetInterface matches on the interface's simple name, so any interface with that name
            // counts.
            foreach (Type type in from type in assembly.GetTypes()
                                  where type.GetInterface(typeof(IAuditEventsHandler).Name) != null
                                  select type)
            {
                // Passing false means attributes inherited from base classes are not read.
                AuditEventsHandlerAttribute[] attributes = (from AuditEventsHandlerAttribute item in type.GetCustomAttributes(typeof(AuditEventsHandlerAttribute), false)
                                                            select item).ToArray();
                foreach (AuditEventsHandlerAttribute attribute in attributes)
                {
                    // Only association, event and model form the key, so each triple must appear
                    // once across all handler attributes. Dictionary.Add throws on a duplicate,
                    // and inside a static constructor that surfaces as a
                    // TypeInitializationException on first use of this class.
                    auditEventTypes.Add(new AuditEventData(attribute.AssociationType, attribute.EventType, attribute.DomainModel), Tuple.Create(attribute.AuditEventType, attribute.ParticipantsDomainModels));
                }
            }
        }
        public static AuditEventType GetAuditEventType(AuditEventData auditEventData)
        {
            return auditEventTypes.ContainsKey(auditEventData) ? auditEventTypes[auditEventData].Item1 : AuditEventType.None;
        }
        public static IEnumerable<DomainModel> GetParticipantsDomainModels(AuditEventData auditEventData)
        {
            return auditEventTypes.ContainsKey(auditEventData) ? auditEventTypes[auditEventData].Item2 : Enumerable.Empty<DomainModel>();
        }
    }
}
