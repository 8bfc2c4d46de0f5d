/*
 * A modification controller base that publishes events without the database logging variant,
 * flattening all event groups into one sequence for the request. It also holds helpers that turn
 * node ids or user ids into audit participants.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
	public abstract class ModificationControllerWithoutAuditLogging<T> : ModificationController<T> where T : BaseRequest
	{
		protected override void RaiseEvents(Guid sessionId, BaseRequest request, IList<EventsGroupData> events)
		{
			// The grouping by source is dropped; every event goes out under the request id.
			SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, events.SelectMany(x => x.EventsList));
		}

		private IEnumerable<ParticipantAuditData> GetParticipantsForNetworkNodes(List<int> idList, IEntityRepository repository)
		{
			var networkNodes = repository.GetNetworkNodesByIdList(idList);
			return networkNodes.Select(node => node.AsParticipant()).ToArray();
		}

		private IEnumerable<ParticipantAuditData> GetParticipantsForUsers(List<int> idList, IEntityRepository repository)
		{
			var users = repository.GetUsersByIdList(idList);
			// Each user is mapped field by field into a participant of the User domain model,
			// using the audit-log identifier rather than the entity id.
			return users.Select(user => new ParticipantAuditData(user.Name, user.GetIdentifierForAuditLog(), user.NetworkNumber, DomainModel.User)).ToArray();
		}
	}
}
