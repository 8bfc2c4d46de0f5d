/*
 * Links one user with each user in the request's list and, when asked and both users are in the
 * own network, also links their network nodes. It then writes audit records for the participants
 * that succeeded and for those that failed. Each target user is processed in its own transaction
 * and repository, and a failure is stored in the events cache and counted as an error participant
 * instead of stopping the loop. The two id lists are instance fields shared by the helper methods,
 * so ExecuteCore must create them before any helper runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.ExceptionHandling;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер для <see cref="LinkUserWithUserRequest"/>.
    /// </summary>
    public class LinkUserWithUserController : ModificationControllerWithoutAuditLogging<LinkUserWithUserRequest>
    {
        /// <summary>
        /// Holds the ids of users and network nodes whose linking threw. CreateLinksWithUsers and
        /// CreateLinksWithNetworkNodes fill it, and ExecuteCore reads it once at the end.
        /// </summary>
        private List<int> _errorParticipantIds;
        /// <summary>
        /// Holds the ids of target users linked successfully, plus the ids of network nodes linked
        /// along with them.
        /// </summary>
        private List<int> _successfulParticipantIds;

        /// <summary>
        /// Выполняет действия, необходимые для обработки конкретных разновидностей запросов типа <see cref="LinkUserWithUserRequest"/>.
        /// </summary>
        /// <param name="sessionId">ID текущей сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        /// <returns>Список <see cref="EventsGroupData"/>, содержащий информацию о событиях предметной области для отправки клиенту.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, LinkUserWithUserRequest request,
                                                              IEventsCache eventsCache)
        {
            // Both lists are recreated on each call, so ids from an earlier request handled by
            // this instance are not carried into the audit records.
            _successfulParticipantIds = new List<int>();
            _errorParticipantIds = new List<int>();

            // The own network id is read once before the loop through a separate repository and
            // passed to every CreateLinksWithUsers call.
            int ownNetworkId = GetOwnNwteorkId();
            foreach (UserDto linkToUser in request.LinkTo)
            {
                CreateLinksWithUsers(request, eventsCache, linkToUser, ownNetworkId);
            }

            // The success record is written on every call, even when nothing succeeded. Its
            // participant list joins the successful ids with node ids taken from added node-link
            // events in the cache, with duplicates removed; for example, [7, 12] and [12, 30] give
            // [7, 12, 30].
            LogSuccsessAuditEvent(
                GetLogAuditDataForNodeAndUserLinks<User>(sessionId, request.LinkFrom.Id,
                                                         _successfulParticipantIds.Concat(GetNodeIdsOfAddedNodeLinks(eventsCache)).Distinct().ToList(),
                                                         AuditEventType.UserLinkAddition));

            // A fault record is written only if at least one user or node link failed.
            if (_errorParticipantIds.Any())
            {
                LogFaultAuditEvent(
                    GetLogAuditDataForNodeAndUserLinks<User>(sessionId, request.LinkFrom.Id,
                                                             _errorParticipantIds.Distinct().ToList(),
                                                             AuditEventType.UserLinkAddition));
            }

            return CreateEventsGroupList(request.LinkFrom, eventsCache);
        }

        /// <summary>
        /// Получение ID сетевых узлов из добавленных линков "сетевой узел"-"сетевой узел"
        /// </summary>
        private int[] GetNodeIdsOfAddedNodeLinks(IEventsCache eventsCache)
        {
            // Keeps only added NetworkNodesLink object events. From their nested additional
            // properties it takes the values named FirstNetworkNode and SecondNetworkNode and
            // parses them as int; int.Parse throws if such a value is not a number.
            int[] nodeLinkChangesByUserLink = eventsCache
                .FilteredEventsData
                .OfType<ObjectEventData>()
                .Where(x => (x.EntityType == DomainModel.NetworkNodesLink))
                .Where(x => x.EventType == DomainEventType.Added)
                .SelectMany(eventData => eventData.AdditionalProperties
                    .SelectMany(x => x.AdditionalProperties
                        .Where(y => y.Name == "FirstNetworkNode" || y.Name == "SecondNetworkNode")
                        .Select(y => int.Parse(y.CurrentValue))))
                .ToArray();
            return nodeLinkChangesByUserLink;
        }

        private List<int> CreateLinksWithNetworkNodes(IEnumerable<NetworkNodeIDsForLinking> networkNodeIDsForLinking,
                                                      IEventsCache eventsCache, IEntityRepository repository)
        {
            var sucessfulIds = new List<int>();
            // Each node pair is saved on its own. A failing pair puts both its node ids in the
            // error list and records the exception, and the loop moves on to the next pair.
            foreach (NetworkNodeIDsForLinking nodeLink in networkNodeIDsForLinking)
            {
                try
                {
                    var firstNetworkNode = repository.GetById<NetworkNode>(nodeLink.FirstNetworkNodeId);
                    var secondNetworkNode = repository.GetById<NetworkNode>(nodeLink.SecondNetworkNodeId);

                    firstNetworkNode.CreateLinkWithNetworkNode(secondNetworkNode, repository);
                    repository.Save();
                    sucessfulIds.Add(nodeLink.FirstNetworkNodeId);
                    sucessfulIds.Add(nodeLink.SecondNetworkNodeId);
                }
                catch (Exception e)
                {
                    _errorParticipantIds.Add(nodeLink.FirstNetworkNodeId);
                    _errorParticipantIds.Add(nodeLink.SecondNetworkNodeId);
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
                }
            }
            return sucessfulIds;
        }

        /// <summary>
        /// Создать линки с пользователями (и, если необходимо, с их рабочими станциями, если они в одном
        /// объединении)
        /// </summary>
        /// <remarks>Создание линков выполняется в транзакции, чтобы при распространении события по сети (которое
        /// будет произведено в случае создания линков рабочих станций) были доступны связанные линки (линки
        /// с пользователями)</remarks>
        private void CreateLinksWithUsers(LinkUserWithUserRequest request, IEventsCache eventsCache,
                                          UserDto userToDto, int ownNetworkId)
        {
            // Each target user gets its own transaction and repository.
            using (var tran = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
            using (IEntityRepository repository = RepositoryFactory.Create())
            {
                try
                {
                    User baseUser = repository.GetById<User>(request.LinkFrom.Id);
                    var user = repository.GetById<User>(userToDto.Id);

                    baseUser.LinkWithUser(user, repository);
                    repository.Save();

                    var sucessfulNodeIds = new List<int>();

                    // Node links are created only when the request asks for it and
                    // IsOwnNetworkUsers holds for the pair.
                    if (request.LinkNetworkNodes && IsOwnNetworkUsers(baseUser, user, ownNetworkId))
                    {
                        List<NetworkNodeIDsForLinking> linksIds = repository.GetNetworkNodeIDsForLinking(baseUser.Id, user.Id);
                        sucessfulNodeIds = CreateLinksWithNetworkNodes(linksIds, eventsCache, repository);
                    }

                    // Node-link failures are caught inside CreateLinksWithNetworkNodes, so they do
                    // not keep Complete from being reached. Only a throw outside that helper skips
                    // it.
                    tran.Complete();

                    // Ids are recorded after Complete, so an exception from Complete itself puts
                    // the user in the error list rather than the success list.
                    _successfulParticipantIds.Add(userToDto.Id);
                    _successfulParticipantIds.AddRange(sucessfulNodeIds);
                }
                catch (Exception e)
                {
                    _errorParticipantIds.Add(userToDto.Id);
                    ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
                }
            }
        }

        private int GetOwnNwteorkId()
        {
            using (IEntityRepository entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                return entityRepository.GetOwnNetwork().Id;
            }
        }

        private bool IsOwnNetworkUsers(User firstUser, User secondUser, int ownNetworkId)
        {
            // Returns true only when both users are in the own network. With own id 5, networks 5
            // and 5 give true, 5 and 7 give false, and 7 and 7 give false.
            return firstUser.Network.Id == ownNetworkId && firstUser.Network.Id == secondUser.Network.Id;
        }
    }
}
