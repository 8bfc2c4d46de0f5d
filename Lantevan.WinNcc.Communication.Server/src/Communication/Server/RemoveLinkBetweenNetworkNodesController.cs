/*
 * Removes the links between one network node and each node in a list, reporting progress per node
 * and auditing the result. Each link removal runs in its own repository and is saved separately. A
 * failure is recorded for that node and the loop goes on with the next one. Afterwards one success
 * audit record covers the nodes whose links were removed and, if any failed, one fault record
 * covers the rest. The events in the cache are then returned as a group for the owner node.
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
    using EventHandling.Common.EventData;
    using EventHandling.Server;

    using Exceptions;

    using Unity;

    using Pipelines;

    using ServiceLocation;

    using Workflow.Properties;

    /// <summary>
    /// Контроллер запроса на удаление связи указанного информационнго сетевого ресурса с другими информационными сетевыми ресурсами
    /// </summary>
    public class RemoveLinkBetweenNetworkNodesController : ModificationControllerWithoutAuditLogging<RemoveLinkBetweenNetworkNodesRequest>
    {
        /// <summary>
        /// Выполнить основные действия запроса.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии пользователя.</param>
        /// <param name="request">Запрос на удаление связи с информационными сетевыми ресурсами.</param>
        /// <param name="eventsCache">Кэш событий.</param>
        /// <returns>Группы событий, возникших при удалении связей.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, RemoveLinkBetweenNetworkNodesRequest request, IEventsCache eventsCache)
        {
            // Ids of nodes whose link removal failed. They are excluded from the success record
            // and make up the fault record.
            var unaffectedNodes = new List<int>();

            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, request.RequestId, LongRunningOperationType.DeleteLinks);
            // The operation is announced with one step per node in the list.
            notifier.NotifyAboutOperationStarted(request.ListOfNetworkNodes.Count);
            foreach (var networkNode in request.ListOfNetworkNodes)
            {
                notifier.NotifyAboutNextOperationProgress(networkNode.Name, null);
                using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    try
                    {
                        // Both ends are reloaded by id from this repository rather than taken from
                        // the request objects.
                        var ownerNode = repository.GetById<NetworkNode>(request.NetworkNode.Id);
                        var user = repository.GetById<NetworkNode>(networkNode.Id);
                        // Links are removed only if both nodes belong to the own network.
                        // Otherwise the BusinessRuleException is caught below like any other
                        // failure.
                        if (!ownerNode.Network.IsOwnNetwork || !user.Network.IsOwnNetwork)
                        {
                            throw
                                new BusinessRuleException(
                                        Resources.ImpossibleToDeleteLinkWhichWasAutoCreated);
                        }

                        ownerNode.RemoveLinksWithNetworkNode(
                            user, repository, false, true);

                        // Each node's removal is saved before the next node is tried, so a later
                        // failure affects only that node.
                        repository.Save();
                    }
                    catch (Exception ex)
                    {
                        unaffectedNodes.Add(networkNode.Id);
                        notifier.NotifyAboutError(ex);
                    }
                }
            }

            {
                // Example: for nodes 5, 7 and 9 where 7 fails, the success record lists 5 and 9
                // and the fault record lists 7. The success record is written even when every node
                // failed and its list is empty.
                var selectedNodes =
                    request.ListOfNetworkNodes.Where(j => !unaffectedNodes.Contains(j.Id)).Select(i => i.Id).ToList();
                this.LogSuccsessAuditEvent(
                    GetLogAuditDataForNodeAndUserLinks<NetworkNode>(
                            sessionId, 
                            request.NetworkNode.Id, 
                            selectedNodes, 
                            AuditEventType.NetworkNodeLinkDeletion));
                if (unaffectedNodes.Any())
                {
                    this.LogFaultAuditEvent(
                        GetLogAuditDataForNodeAndUserLinks<NetworkNode>(
                                sessionId, 
                                request.NetworkNode.Id, 
                                unaffectedNodes, 
                                AuditEventType.NetworkNodeLinkDeletion));
                }
            }

            // Completion is reported after the audit records, whether or not some nodes failed.
            notifier.NotifyAboutOperationCompleted(false);

            return CreateEventsGroupList(request.NetworkNode, eventsCache);
        }
    }
}
