/*
 * Audits changes to the gateway coordinator, reusing the base flow except for participant
 * selection. The selection reads the events field that GetActionRecord stores, so it works only
 * during that call.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Journals.AuditLogging.EventsHandlers
{
	/// <summary>
	/// Participants are all association events of the gateway own coordinator kind, regardless of entity
	/// type or domain event type.
	/// </summary>
	[AuditEventsHandler(AssociationType.GatewayOwnCoordinator, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.OwnGatewayCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Network)]
	[AuditEventsHandler(AssociationType.GatewayOwnCoordinator, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.OwnGatewayCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Network)]
	internal class GatewayAuditEventsHandler : BaseAuditEventsHandler
	{
		public GatewayAuditEventsHandler(AuditEventData auditEventData)
			: base(auditEventData)
		{
		}

		// Added and deleted gateway associations from one batch both become participants of the
		// same record; repeats are removed later by the base Distinct.
		protected override IEnumerable<DomainEventData> GetEventsWithParticipants(IEnumerable<DomainModel> entityTypes)
		{
			return
				events.OfType<AssociationEventData>()
					.Where(x => x.AssociationType == AssociationType.GatewayOwnCoordinator);
		}
	}
}
