/*
 * Removes the links between one user and each user in a list and audits the outcome. Each removal
 * runs in its own repository and is saved separately. Failures are collected and turned into event
 * data in the cache instead of stopping the loop. After the loop, ids taken from network node link
 * modification events in the cache are added to the successful ids. One success record is written,
 * plus one fault record when anything failed, and the cached events are then returned as a group
 * for the user.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Requests;

    using Edm;

    using EventHandling.Common;
    using EventHandling.Common.Contracts;
    using EventHandling.Common.EventData;

    using ExceptionHandling;

    using Unity;

    using Pipelines;

    using ServiceLocation;

    /// <summary>
    /// Контроллер удаления связей между пользователями.
    /// </summary>
    public class RemoveLinkBetweenUsersController : ModificationControllerWithoutAuditLogging<RemoveLinkBetweenUsersRequest>
    {
        /// <summary>
        /// Выполнить основные действия запроса.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии пользователя.</param>
        /// <param name="request">Запрос на удаление связей пользователя с другими пользователями.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        /// <returns>Группы событий, возникших при удалении связей.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveLinkBetweenUsersRequest request, IEventsCache eventsCache)
        {
            var unaffectedUsers = new List<int>();
            // Ids of users whose link was removed. Node ids from cached link events are added to
            // it after the loop.
            var affectedUsers = new List<int>();

            foreach (var user in request.Users)
            {
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    try
                    {
                        var fUser = repository.GetById<User>(request.User.Id);
                        var sUser = repository.GetById<User>(user.Id);

                        fUser.RemoveLinkWithUser(sUser, repository);
                        repository.Save();
                        affectedUsers.Add(user.Id);
                    }
                    catch (Exception ex)
                    {
                        unaffectedUsers.Add(user.Id);
                        // The exception is stored in the events cache, so it reaches the client
                        // with the returned group instead of being thrown.
                        ExceptionHandlerHelper.AddExceptionInfoInEventsData(ex, eventsCache);
                    }
                }
            }

            // This runs after every removal, so it sees the link events produced by all of them.
            affectedUsers.AddRange(this.GetNodeIdsOfDeletedNodeLinks(eventsCache));

            // Distinct drops an id that appears twice, for example a node id reported by two link
            // events.
            this.LogSuccsessAuditEvent(
                GetLogAuditDataForNodeAndUserLinks<User>(
                        sessionId, 
                        request.User.Id, 
                        affectedUsers.Distinct().ToList(), 
                        AuditEventType.UserLinkDeletion));
            if (unaffectedUsers.Any())
            {
                this.LogFaultAuditEvent(
                    GetLogAuditDataForNodeAndUserLinks<User>(
                            sessionId, 
                            request.User.Id, 
                            unaffectedUsers.Distinct().ToList(), 
                            AuditEventType.UserLinkDeletion));
            }

            return CreateEventsGroupList(request.User, eventsCache);
        }

        /// <summary>
        /// Получить идентификаторы узлов, которые потеряли связи.
        /// </summary>
        /// <param name="eventsCache">Кэш событий</param>
        /// <returns>Массив идентификаторов узлов</returns>
        private int[] GetNodeIdsOfDeletedNodeLinks(IEventsCache eventsCache)
        {
            // Only modification events of network node links are considered.
            var data = eventsCache.FilteredEventsData.OfType<ObjectEventData>();
            var selectData = data.Where(
                    x => x.EntityType == DomainModel.NetworkNodesLink && x.EventType == DomainEventType.Modified);
            // Each matching event contributes the values of its FirstNetworkNode and
            // SecondNetworkNode properties, found one level down in AdditionalProperties. For one
            // link with ends 12 and 15 the result is 12 and 15. int.Parse throws on a value that
            // is not a number.
            var ids = selectData.SelectMany(
                    eventData => eventData.AdditionalProperties.SelectMany(
                            x => x.AdditionalProperties.Where(
                                    y => y.Name == "FirstNetworkNode" || y.Name == "SecondNetworkNode")
                                  .Select(y => int.Parse(y.CurrentValue)))).ToArray();

            return ids;
        }
    }
}
