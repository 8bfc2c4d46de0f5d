/*
 * Turns a batch of domain events into audit action records by choosing one main event and handing
 * it to a matching handler. The static constructor fills two shared tables once. The first maps
 * each AuditEventsHandlerAttribute found in this assembly to a handler instance. The second lists,
 * in AuditEventType order, the events marked by MainAuditEventAttribute. GetActionRecord picks the
 * main event through a priority cascade and looks up its handler by association type, event type
 * and entity type. If that yields no records, it falls back to the first marked event present in
 * the batch; backup operations bypass all of this and go to BackupAuditEventsHandler.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	public class AuditEventsManager
	{
		/// <summary>
		/// Both tables are only read after this point, so every instance shares the same
		/// registrations; handlers must run first only by convention, as the two fills are
		/// independent.
		/// </summary>
		static AuditEventsManager()
		{
			AuditEventsManager.InitializeHandlers();
			AuditEventsManager.InitializeUniqueMainEvents();
		}

		public List<AuditActionData> GetActionRecord(int sourceId, DomainModel sourceType, Guid sessionId, IEnumerable<BaseEventData> events, IEntityRepository repository)
		{
			// A null main event (nothing matched) gives a null handler and sends the call straight
			// to the fallback.
			DomainEventData mainEvent = SelectMainEvent(sourceId, sourceType, events);
			IAuditEventsHandler handlerForMainEventData = GetHandlerForMainEventData(mainEvent);
			List<AuditActionData> records = new List<AuditActionData>();
            if (handlerForMainEventData != null)
            {
                records.AddRange(handlerForMainEventData.GetActionRecord(sourceId, mainEvent, sessionId, events, repository));
            }
            // The fallback also runs when a handler was found but produced an empty sequence.
            if (!records.Any<AuditActionData>())
            {
                records.AddRange(GetUniqueAuditActionData(sourceId, sessionId, events, repository));
            }
			return records;
		}

		public AuditActionData GetActionRecord(BlockOperationType blockOperationType)
		{
			BackupAuditEventsHandler backupAuditEventsHandler = new BackupAuditEventsHandler();
			return backupAuditEventsHandler.GetActionRecord(blockOperationType);
		}

		/// <summary>
		/// Tries candidate events in priority order and keeps the first hit, returning null when
		/// every step misses. Deletions come first, then a node's network association, then the
		/// source's own object event, then its association event, then link events that name the
		/// source, and last any network association change.
		/// </summary>
		protected static DomainEventData SelectMainEvent(int sourceId, DomainModel sourceType, IEnumerable<BaseEventData> events)
		{
			DomainEventData domainEventData = null;
			// Deleted events are preferred even when sourceId is valid, as soon as the batch holds
			// any object deletion; note the lookup below matches on type only, not on sourceId.
			if (sourceId <= 0 || events.OfType<ObjectEventData>().Any(ed => ed.EventType == DomainEventType.Deleted))
			{
                domainEventData = events.OfType<ObjectEventData>().FirstOrDefault(item => item.EntityType == sourceType && item.EventType == DomainEventType.Deleted);

				if (domainEventData == null && sourceType == DomainModel.User)
				{
                    // Removing a user may surface only as a deleted user link, so that is accepted
                    // as the main event for a User source.
                    domainEventData = events.OfType<ObjectEventData>().FirstOrDefault(item => item.EntityType == DomainModel.UsersLink && item.EventType == DomainEventType.Deleted);
				}
			}
			if (domainEventData == null)
			{
                domainEventData = events.OfType<AssociationEventData>().FirstOrDefault(item => item.ObjectId == sourceId && item.EntityType == DomainModel.NetworkNode && item.AssociationType == AssociationType.NetworkWithNetworkObject);
			}
			if (domainEventData == null)
			{
                // HasFlag lets a combined sourceType match events of any type it includes.
                domainEventData = events.OfType<ObjectEventData>().FirstOrDefault(item => item.ObjectId == sourceId && sourceType.HasFlag(item.EntityType));
			}
			if (domainEventData == null)
			{
                domainEventData = events.OfType<AssociationEventData>().FirstOrDefault(item => item.ObjectId == sourceId && item.EntityType == sourceType);
			}
            if (domainEventData == null)
            {
                foreach (ObjectEventData item in events.OfType<ObjectEventData>().Where(item => item.EntityType == DomainModel.NetworkNodesLink ||
                                item.EntityType == DomainModel.UsersLink))
                {
                    // Matches a link whose nested property values contain the id as text; for
                    // sourceId 42, a property with CurrentValue "42" selects that link.
                    if (item.AdditionalProperties.Any(x => x.AdditionalProperties.Any(prop => prop.CurrentValue == sourceId.ToString())))
                    {
                        domainEventData = item;
                        break;
                    }
                }

                if (domainEventData == null)
                {
                    domainEventData = events.OfType<ObjectEventData>().FirstOrDefault(item => item.EntityType == DomainModel.Network && item.EventType == DomainEventType.AssociationChanged);
                }

            }
			return domainEventData;
		}

		/// <summary>
		/// Registers one handler instance per attribute, so a class with two attributes is created
		/// twice with different AuditEventData. Keys must be distinct, since Dictionary.Add throws
		/// on a duplicate and that would fail type initialization.
		/// </summary>
		private static void InitializeHandlers()
		{
			Assembly executingAssembly = Assembly.GetExecutingAssembly();
			// Matching is by the interface's simple name, and attributes are read only from the
			// type itself (inherit is false).
			Type[] handlerTypes = (from type in executingAssembly.GetTypes()
            where type.GetInterface(typeof(IAuditEventsHandler).Name) != null
			select type).ToArray<Type>();
			foreach (Type handlerType in handlerTypes)
			{
				AuditEventsHandlerAttribute[] handlerAttributes = (from AuditEventsHandlerAttribute at in handlerType.GetCustomAttributes(typeof(AuditEventsHandlerAttribute), false)
				select at).ToArray<AuditEventsHandlerAttribute>();
				foreach (AuditEventsHandlerAttribute auditEventsHandlerAttribute in handlerAttributes)
				{
					AuditEventData auditEventData = new AuditEventData(auditEventsHandlerAttribute.AssociationType, auditEventsHandlerAttribute.EventType, auditEventsHandlerAttribute.DomainModel, auditEventsHandlerAttribute.SourceEventObjectType);
					// The handler type needs a public constructor taking a single AuditEventData.
					IAuditEventsHandler auditEventsHandler = Activator.CreateInstance(handlerType, new object[] { auditEventData }) as IAuditEventsHandler;
					handlers.Add(auditEventData, auditEventsHandler);
				}
			}
		}

        private static void InitializeUniqueMainEvents()
        {
            // Enum order here becomes the priority order that the fallback in
            // GetUniqueAuditActionData tries.
            foreach (AuditEventType auditEventType in Enum.GetValues(typeof(AuditEventType)).Cast<AuditEventType>().ToList())
            {
                List<MainAuditEventAttribute> mainEventAttributes = typeof(AuditEventType).GetField(auditEventType.ToString()).GetCustomAttributes(false)
                                                      .OfType<MainAuditEventAttribute>().ToList<MainAuditEventAttribute>();
                if (mainEventAttributes.Any<MainAuditEventAttribute>())
                {
                    foreach (AuditEventData item in mainEventAttributes.Select(delegate(MainAuditEventAttribute mainEvent)
                    {
                        AssociationType associationType = mainEvent.AssociationType;
                        DomainEventType domainEventType = mainEvent.DomainEventType;
                        return new AuditEventData(associationType, domainEventType, mainEvent.EventObjectType, mainEvent.SourceEventObjectType);
                    }))
                    {
                        uniqueMainEvents.Add(item);
                    }
                }
            }
        }


		/// <summary>
		/// Builds a lookup key from an event; plain object events use AssociationType.None, so they
		/// only meet handlers registered with None.
		/// </summary>
		private AuditEventData GetAuditEventData(DomainEventData eventData)
		{
			AssociationEventData associationEventData = eventData as AssociationEventData;
			if (associationEventData == null)
			{
				return new AuditEventData(AssociationType.None, eventData.EventType, eventData.EntityType);
			}
			return new AuditEventData(associationEventData.AssociationType, eventData.EventType, eventData.EntityType);
		}

		private IAuditEventsHandler GetHandlerForMainEventData(DomainEventData eventData)
		{
			if (eventData != null)
			{
				AuditEventData key = GetAuditEventData(eventData);
				if (handlers.ContainsKey(key))
				{
					return handlers[key];
				}
			}
			return null;
		}

		private IAuditEventsHandler GetHandlerForUniqueEventData(AuditEventData mainEventData)
		{
			if (handlers.ContainsKey(mainEventData))
			{
				return handlers[mainEventData];
			}
			return null;
		}

		/// <summary>
		/// Walks the marked events in priority order and returns the result of the first one that
		/// appears in the batch and has both a handler and a concrete event. It does not try later
		/// candidates even if that result is empty, and returns an empty sequence if none qualify.
		/// </summary>
		private IEnumerable<AuditActionData> GetUniqueAuditActionData(int sourceId, Guid sessionId, IEnumerable<BaseEventData> events, IEntityRepository repository)
		{
			List<AuditEventData> eventDataList = (from x in events.OfType<DomainEventData>()
			select GetAuditEventData(x)).ToList<AuditEventData>();
			foreach (AuditEventData auditEventData in uniqueMainEvents)
			{
				if (eventDataList.Contains(auditEventData))
				{
					DomainEventData uniqueMainDomainEventData = GetUniqueMainDomainEventData(auditEventData, events);
					IAuditEventsHandler handlerForUniqueEventData = GetHandlerForUniqueEventData(auditEventData);
					if (handlerForUniqueEventData != null && uniqueMainDomainEventData != null)
					{
						return handlerForUniqueEventData.GetActionRecord(sourceId, uniqueMainDomainEventData, sessionId, events, repository);
					}
				}
			}
			return Enumerable.Empty<AuditActionData>();
		}

		/// <summary>
		/// Association-type keys must match the association kind, entity type and event type;
		/// object keys match only entity type and event type.
		/// </summary>
		private DomainEventData GetUniqueMainDomainEventData(AuditEventData mainEventData, IEnumerable<BaseEventData> events)
		{
			if (mainEventData.IsAssociationType)
			{
                return events.OfType<AssociationEventData>().FirstOrDefault(delegate(AssociationEventData x)
                    {
                        if (x.AssociationType == mainEventData.AssociationType && x.EntityType == mainEventData.EventObjectType)
                        {
                            return x.EventType == mainEventData.DomainEventType;
                        }
                        return false;
                    });
			}
            return events.OfType<ObjectEventData>().FirstOrDefault(delegate(ObjectEventData x)
			{
				if (x.EntityType == mainEventData.EventObjectType)
				{
					return x.EventType == mainEventData.DomainEventType;
				}
				return false;
			});
		}

		/// <summary>
		/// Keyed by AuditEventData, so lookups depend on that type's equality.
		/// </summary>
		private static readonly IDictionary<AuditEventData, IAuditEventsHandler> handlers = new Dictionary<AuditEventData, IAuditEventsHandler>();

		private static readonly List<AuditEventData> uniqueMainEvents = new List<AuditEventData>();
	}
}
