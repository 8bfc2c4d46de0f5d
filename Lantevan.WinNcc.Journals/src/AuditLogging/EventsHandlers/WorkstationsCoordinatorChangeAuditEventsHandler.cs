/*
 * Audits changes to a workstation's coordinator through the base flow, overriding only how
 * participant events are chosen from the stored batch.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Journals.AuditLogging.EventsHandlers
{
	/// <summary>
	/// Participants are coordinator associations of the CoordinatorWithWorkstation kind only, ignoring the
	/// requested entity types.
	/// </summary>
	[AuditEventsHandler(AssociationType.CoordinatorWithWorkstation, DomainEventType.Added, DomainModel.Coordinator, AuditEventType.WorkstationsCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Workstation)]
	[AuditEventsHandler(AssociationType.CoordinatorWithWorkstation, DomainEventType.Deleted, DomainModel.Coordinator, AuditEventType.WorkstationsCoordinatorChange, new[] { DomainModel.Coordinator }, DomainModel.Workstation)]
	internal class WorkstationsCoordinatorChangeAuditEventsHandler : BaseAuditEventsHandler
	{
		public WorkstationsCoordinatorChangeAuditEventsHandler(AuditEventData auditEventData)
			: base(auditEventData)
		{
		}

		// There is no filter on the domain event type, so a batch that deletes one coordinator
		// association and adds another lists both coordinators. The base still drops any
		// participant whose name and identifier match the source's.
		protected override IEnumerable<DomainEventData> GetEventsWithParticipants(IEnumerable<DomainModel> entityTypes)
		{
			return
				events.OfType<AssociationEventData>()
					.Where(item => item.EntityType == DomainModel.Coordinator && item.AssociationType == AssociationType.CoordinatorWithWorkstation);
		}
	}
}
