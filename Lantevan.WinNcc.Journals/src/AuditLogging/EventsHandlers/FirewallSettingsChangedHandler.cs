/*
 * Audits firewall settings changes on coordinators, workstations and endpoints. The source's name,
 * identifier and type come from the network node loaded by sourceId rather than from event
 * properties. The three overrides run inside the base GetActionRecord, after it has stored
 * sourceId and the repository, and SourceNode needs both. Because the base asks for name,
 * identifier and type in one pass, the node is normally fetched once per call.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Journals.AuditLogging.EventsHandlers
{
	[AuditEventsHandler(AssociationType.CoordinatorFirewallSettings, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.CoordinatorFirewallSettings, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Coordinator)]
	[AuditEventsHandler(AssociationType.WorkstationFirewallSettings, DomainEventType.Added, DomainModel.Workstation, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Workstation)]
	[AuditEventsHandler(AssociationType.WorkstationFirewallSettings, DomainEventType.Deleted, DomainModel.Workstation, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Workstation)]
	[AuditEventsHandler(AssociationType.EndpointFirewallSettings, DomainEventType.Added, DomainModel.Endpoint, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Endpoint)]
	[AuditEventsHandler(AssociationType.EndpointFirewallSettings, DomainEventType.Deleted, DomainModel.Endpoint, AuditEventType.OwnFirewallSettingsChange, new DomainModel[0], DomainModel.Endpoint)]
	internal class FirewallSettingsChangedHandler : BaseAuditEventsHandler
	{
		/// <summary>
		/// Cache for the node loaded by SourceNode; it is reused while its Id equals the current
		/// sourceId.
		/// </summary>
		private NetworkNode sourceNode;

		public FirewallSettingsChangedHandler(AuditEventData auditEventData)
			: base(auditEventData)
		{
		}

		private NetworkNode SourceNode
		{
			get
			{
				// Reloads when nothing is cached or the cached node belongs to an earlier
				// sourceId, so a reused instance picks up the new node. A null lookup result is
				// not cached, so every access queries again.
				if (sourceNode == null || sourceNode.Id != sourceId)
				{
					sourceNode = repository.GetById<NetworkNode>(sourceId);
				}
				return sourceNode;
			}
		}

		/// <summary>
		/// Null when no node exists for sourceId; such a record then has no identifier.
		/// </summary>
		protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
		{
			var node = SourceNode;
			return node != null
				? node.GetIdentifierForAuditLog()
				: null;
		}

		/// <summary>
		/// Empty string when the node is missing, matching the base rule for a missing name.
		/// </summary>
		protected override string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
		{
			var node = SourceNode;
			return node != null
				? node.Name
				: string.Empty;
		}

		/// <summary>
		/// Taken from the loaded node's own model rather than from the main event, so the record's
		/// type reflects the node's kind.
		/// </summary>
		protected override DomainModel? GetSourceType(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData mainEvent)
		{
			var node = SourceNode;
			return node != null
				? node.GetDomainModel()
				: null;
		}
	}
}
