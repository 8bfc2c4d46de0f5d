/*
 * Unlinks every user in the request from every network node in it, one pair at a time. It then
 * returns the events groups built for a single source object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
	/// <summary>
	/// Контроллер по отвязке пользователя от рабочей станции или сервера приложений.
	/// </summary>
	public class RemoveUserFromNetworkNodeController : ModificationController<RemoveUserFromNetworkNodeRequest>
	{
		protected override IList<EventsGroupData> ExecuteCore(Guid sessionId,
			RemoveUserFromNetworkNodeRequest request, IEventsCache eventsCache)
		{
			// перебираем в цикле всех пользователей
			foreach (var networkNode in request.NetworkNodes)
			{
				foreach (var user in request.Users)
				{
					// A fresh repository is used for each pair. For example, 2 nodes and 3 users
					// give 6 scopes and 6 saves, and a failed pair is written to eventsCache
					// without stopping the others.
					using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
					{
						try
						{
							// берем пользователя и сетевой узел
							var networkNodeEntity = entityRepository.GetById<NetworkNode>(networkNode.Id);
							var userEntity = entityRepository.GetById<User>(user.Id);

							networkNodeEntity.RemoveUser(userEntity, entityRepository);
							entityRepository.Save();
						}
						catch (Exception e)
						{
							ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
						}
					}
				}
			}

			// The result depends only on the first user or the first node, chosen by IsSourceUser,
			// whichever pairs failed.
			if (request.IsSourceUser)
				return CreateEventsGroupList(request.Users.First(), eventsCache);
			else
				return CreateEventsGroupList(request.NetworkNodes.First(), eventsCache);
		}

        /// <summary>
        /// Validation is passed to ValidateOneToManyRequest with the users first and the network
        /// nodes second.
        /// </summary>
        protected override bool Validate(RemoveUserFromNetworkNodeRequest request)
        {
            return ValidateOneToManyRequest(request.Users, request.NetworkNodes);
        }
    }
}
