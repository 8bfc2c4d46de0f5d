using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Journals.AuditLogging.EventsHandlers
{
	/// <summary>
	/// Participants are all association events of the gateway own coordinator kind, regardless of entity
	/// type or domain event type.
	/// </summary>
	internal class GatewayAuditEventsHandler : BaseAuditEventsHandler
	{
		public GatewayAuditEventsHandler(AuditEventData auditEventData)
			: base(auditEventData)
		{
		}

		protected override IEnumerable<DomainEventData> GetEventsWithParticipants(IEnumerable<DomainModel> entityTypes)
		{
			return
				events.OfType<AssociationEventData>()
					.Where(x => x.AssociationType == AssociationType.GatewayOwnCoordinator);
		}
	}
}
