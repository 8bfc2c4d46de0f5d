/*
 * Removes links between network groups and network nodes as one long-running operation with
 * progress reporting. Execute loads the groups and nodes from one repository and counts the
 * operations. It then starts the notifier, has NetworkGroupService do the deletion, and writes
 * success or fault audit entries. GroupSide chooses the operation type, the progress unit count
 * and the shape of the audit entries. In the finally block, completion is reported and the cached
 * events are published on both the success path and the failure path.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Communication.Server.Services;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Extensions;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServiceLocation;
    using Unity;

    /// <summary>
    /// Провайдер удаления группы из узла. Реализует "Удаление группы из узла".
    /// </summary>
    public class DeleteNodeFromGroupController : LinkingController
    {
        /// <summary>
        /// Сервис для работы с сущностями.
        /// </summary>
        private readonly NetworkGroupService networkGroupService = new NetworkGroupService();

        /// <summary>
        /// Выполняет метод контроллера.
        /// </summary>
        /// <param name="sessionId">
        /// Идентификатор сессии.
        /// </param>
        /// <param name="request">
        /// Тело запроса.
        /// </param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // The direct cast runs before the try, so a request of another type throws
            // InvalidCastException with no error event, audit entry or completion notice.
            var deleteRequest = (DeleteNodeFromGroupRequest)request;
            // This cache is shared by the notifier and the finally block, and the finally block
            // drains it.
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();

            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, request.RequestId, deleteRequest.GroupSide ? LongRunningOperationType.DeletingGroupFromNode : LongRunningOperationType.DeletingNodeFromGroup);
            // The lists start empty so the catch block can still build audit data. If loading
            // throws, the lists stay empty and no fault entries are written.
            var networkGroups = new List<NetworkGroup>();
            var networkNodes = new List<NetworkNode>();

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    networkGroups = GetNetworkGroups(deleteRequest.NetworkGroupIds, repository);
                    networkNodes = GetNetworkNodes(deleteRequest.NetworkNodeIds, repository);
                    // The operation count must be known before the notifier is started.
                    var allOperationsCount = this.networkGroupService.GetNumberOfOperationsForAddingOrDeletingNodesInGroup(networkGroups, networkNodes);
                    // The second argument counts the side that is iterated. For example, with 2
                    // groups and 5 nodes it is 5 when GroupSide is true and 2 otherwise.
                    notifier.NotifyAboutOperationStarted(allOperationsCount, deleteRequest.GroupSide ? networkNodes.Count : networkGroups.Count);
                    this.networkGroupService.DeleteNodesFromGroup(networkGroups, networkNodes, deleteRequest.DeleteLinks, repository, notifier, deleteRequest.GroupSide, true);

                    // Success is audited only after the whole deletion returns, for every loaded
                    // group and node.
                    this.LogSuccsessAuditEvents(this.GetLogAuditDatas(sessionId, networkGroups, networkNodes, deleteRequest.GroupSide));
                }
                catch (Exception exception)
                {
                    // On failure, every loaded group and node is audited as a fault, with no
                    // record of which deletions finished before the exception.
                    this.LogFaultAuditEvents(this.GetLogAuditDatas(sessionId, networkGroups, networkNodes, deleteRequest.GroupSide));
                    WinNccLogger.WriteError(exception, "NetworkManagement");
                    // The notifier is told first, and then a separate Error event with the message
                    // goes out under the request id.
                    notifier.NotifyAboutError(exception);
                    var informationData = new InformationData { MessageType = MessageType.Error, Message = exception.Message };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { informationData });
                }
                finally
                {
                    // Both paths report completion with false, and on failure this comes after the
                    // error notification.
                    notifier.NotifyAboutOperationCompleted(false);
                    // Events left in the cache, including those from the deletion, are published
                    // after completion is reported.
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());
                }
            }
        }

        /// <summary>
        /// Метод получения списка структур для логирования событий в журнале.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="groups">Группы.</param>
        /// <param name="nodes">Узлы.</param>
        /// <param name="groupSide">Узел на стороне группы?</param>
        /// <returns>Список структур.</returns>
        private List<LogAuditData> GetLogAuditDatas(Guid sessionId, IEnumerable<NetworkGroup> groups, IEnumerable<NetworkNode> nodes, bool groupSide)
        {
            var result = new List<LogAuditData>();
            // GroupSide true gives one entry per group with all nodes as participants; otherwise
            // there is one entry per node with all groups as participants. For example, 2 groups
            // and 3 nodes give 2 entries of 3 participants, or 3 entries of 2 participants.
            if (groupSide)
            {
                foreach (NetworkGroup networkGroup in groups)
                {
                    // Select is deferred, so the participants are evaluated when the entry
                    // enumerates them.
                    var participants = nodes.Select(x => x.AsParticipant());
                    result.Add(new LogAuditData(
                                                sessionId,
                                                networkGroup.Name,
                                                networkGroup.GetIdentifierForAuditLog(),
                                                AuditEventType.NetworkNodesFromGroupDeletion,
                                                participants,
                                                DomainModel.NetworkGroup));
                }
            }
            else
            {
                foreach (NetworkNode networkNode in nodes)
                {
                    // Group participants carry the group's NetworkNumber and a fixed NetworkGroup
                    // model, while the node entry takes its model from GetDomainModel.
                    var participants = groups.Select(i => new ParticipantAuditData(i.Name, i.GetIdentifierForAuditLog(), i.NetworkNumber, DomainModel.NetworkGroup));
                    result.Add(new LogAuditData(
                                                sessionId,
                                                networkNode.Name,
                                                networkNode.GetIdentifierForAuditLog(),
                                                AuditEventType.NetworkNodeFromGroupsDeletion,
                                                participants,
                                                this.GetDomainModel(networkNode)));
                }
            }

            // The list is empty when the iterated side has no items.
            return result;
        }
    }
}
