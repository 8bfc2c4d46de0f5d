/*
 * Supplies the node-specific parts of an audit record for adding or deleting a link between two
 * network nodes, and is registered for both through its attributes. Each link carries
 * FirstNetworkNode and SecondNetworkNode ids. The end equal to sourceId is the source, and the
 * other end is reported as a participant. Both nodes are loaded through the repository, and
 * sourceId, repository and events come from the base class. The source node is cached between
 * calls for the same sourceId.
 */
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using System;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	[AuditEventsHandler(AssociationType.None, DomainEventType.Added, DomainModel.NetworkNodesLink, AuditEventType.NetworkNodeLinkAddition, new[] { DomainModel.NetworkNodesLink })]
	[AuditEventsHandler(AssociationType.None, DomainEventType.Deleted, DomainModel.NetworkNodesLink, AuditEventType.NetworkNodeLinkDeletion, new[] { DomainModel.NetworkNodesLink })]
	internal class NodeLinkAuditEventsHandler : BaseAuditEventsHandler
	{
		public NodeLinkAuditEventsHandler(AuditEventData auditEventData) : base(auditEventData)
		{
		}

		// Ignores both arguments and scans every link event in the batch that has property groups,
		// reading only the first group of each. A link adds a participant only when its other end
		// is found.
		protected override IEnumerable<ParticipantAuditData> GetParticipantsData(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData eventData)
		{
			var list = new List<ParticipantAuditData>();
            foreach (ObjectEventData item in events.OfType<ObjectEventData>().Where(item => item.EntityType == DomainModel.NetworkNodesLink && item.AdditionalProperties.Any()))
            {
                NetworkNode linkedNode = this.GetLinkedNode(item.AdditionalProperties.First().AdditionalProperties);
                if (linkedNode != null)
                {
                    list.Add(linkedNode.AsParticipant());
                }
            }
			return list;
		}

		protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
		{
			NetworkNode sourceNode = this.GetSourceNode(additionalProperties);
			if (!(sourceNode != null))
			{
				return null;
			}
			return sourceNode.GetIdentifierForAuditLog();
		}

		protected override string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
		{
			NetworkNode sourceNode = this.GetSourceNode(additionalProperties);
			if (!(sourceNode != null))
			{
				return string.Empty;
			}
			return sourceNode.Name;
		}

		protected override DomainModel? GetSourceType(IEnumerable<PropertyWrapper> additionalProperties, DomainEventData mainEvent)
		{
			NetworkNode sourceNode = this.GetSourceNode(additionalProperties);
			// Like name and identifier, this handles a missing node.
			if (!(sourceNode != null))
			{
				return null;
			}
			return new DomainModel?(sourceNode.GetDomainModel());
		}

		private NetworkNode GetLinkedNode(IEnumerable<PropertyWrapper> additionalProperties)
		{
			int nodeId = this.GetNodeId(additionalProperties, "FirstNetworkNode");
			int nodeId2 = this.GetNodeId(additionalProperties, "SecondNetworkNode");
			// Picks the end that is not the source: with First=5, Second=9 and sourceId 9 it loads
			// 5; if neither end equals sourceId, the first end is used.
			int id = (nodeId != this.sourceId) ? nodeId : nodeId2;
			return this.repository.GetById<NetworkNode>(id);
		}

		// Yields 0 when the property is absent or its value does not parse as an int, and the
		// property name is compared case-insensitively.
		private int GetNodeId(IEnumerable<PropertyWrapper> additionalProperties, string propertyName)
		{
			int result = 0;
			PropertyWrapper propertyWrapper = additionalProperties.FirstOrDefault(item => item.Name.Equals(propertyName, StringComparison.InvariantCultureIgnoreCase));
			if (propertyWrapper != null)
			{
                int.TryParse(propertyWrapper.CurrentValue, out result);
			}
			return result;
		}

		private NetworkNode GetSourceNode(IEnumerable<PropertyWrapper> additionalProperties)
		{
			// Reloads when nothing is cached or the cached node belongs to another source; a node
			// not found stays null and is looked up again on the next call.
			if (this.sourceNode == null || this.sourceNode.Id != this.sourceId)
			{
				int nodeId = this.GetNodeId(additionalProperties, "FirstNetworkNode");
				int nodeId2 = this.GetNodeId(additionalProperties, "SecondNetworkNode");
				// Mirror of GetLinkedNode: with First=5, Second=9 and sourceId 9 it loads 9, and
				// if neither end matches, the second end is used.
				int id = (nodeId == this.sourceId) ? nodeId : nodeId2;
				this.sourceNode = this.repository.GetById<NetworkNode>(id);
			}
			return this.sourceNode;
		}

		private NetworkNode sourceNode;
	}
}
