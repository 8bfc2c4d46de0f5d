/*
 * Audits changes to an endpoint's coordinator link, overriding only how participant events are
 * chosen. The domain event type and the requested entity types are both ignored. So when one batch
 * holds an added and a deleted coordinator association, each record lists both coordinators.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Journals.AuditLogging.EventsHandlers
{
	/// <summary>
	/// Participants come only from coordinator associations of the CoordinatorWithEndpoint kind.
	/// </summary>
	[AuditEventsHandler(AssociationType.CoordinatorWithEndpoint, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.EndpointsCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Endpoint)]
	[AuditEventsHandler(AssociationType.CoordinatorWithEndpoint, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.EndpointsCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Endpoint)]
	internal class EndpointsCoordinatorChangeAuditEventsHandler : BaseAuditEventsHandler
	{
		public EndpointsCoordinatorChangeAuditEventsHandler(AuditEventData auditEventData)
			: base(auditEventData)
		{
		}

		// Not fixed with ToArray, unlike the base version, so the filter runs again each time the
		// sequence is enumerated.
		protected override IEnumerable<DomainEventData> GetEventsWithParticipants(IEnumerable<DomainModel> entityTypes)
		{
			return
				events.OfType<AssociationEventData>()
					.Where(item => item.EntityType == DomainModel.Coordinator)
					.Where(item => item.AssociationType == AssociationType.CoordinatorWithEndpoint);
		}
	}
}
