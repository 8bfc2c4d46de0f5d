/*
 * Links a set of network groups with a set of network nodes for one client session and reports
 * progress and results back to that session. The request is cast, a progress notifier is built
 * around a shared events cache, and groups and nodes are loaded from one repository.
 * NetworkGroupService counts the operations, performs the linking while advancing the notifier,
 * and returns log data. Cached events are then published, the repository is saved and the action
 * is logged. Any failure is logged and sent to the session as a single error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Lantevan.WinNcc.Communication.Server.Services;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.KcaIntegration;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Контроллер запроса создания связи между группами узлов и узлами.
    /// </summary>
    public sealed class CreateLinkBetweenNetworkGroupsAndNodesController : LinkingController
    {
        /// <summary>
        /// Сервис работы с группами узлов.
        /// </summary>
        private readonly NetworkGroupService networkGroupService = new NetworkGroupService();

        /// <summary>
        /// Выполнить действие согласно запросу.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // The cast happens before the try block, so a request of another type throws out of
            // Execute instead of being reported to the session.
            CreateLinkBetweenNetworkGroupsAndNodesRequest linkRequest = (CreateLinkBetweenNetworkGroupsAndNodesRequest)request;

            // The same cache feeds the notifier and is drained by PopEventsData below, so events
            // queued during linking go out in one batch.
            IEventsCache eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            OperationProgressNotifier notifier = CreateNotifier(sessionId, linkRequest, eventsCache);

            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    List<NetworkGroup> networkGroups = GetNetworkGroups(linkRequest.NetworkGroups, repository);
                    List<NetworkNode> networkNodes = GetNetworkNodes(linkRequest.NetworkNodes, repository);

                    var numberOfOperations = networkGroupService.GetNumberOfOperationsBetweenGroupsAndNodes(networkGroups, networkNodes);

                    // The second count follows GroupSide: with 3 groups and 5 nodes it is 5 when
                    // GroupSide is true and 3 otherwise.
                    notifier.NotifyAboutOperationStarted(numberOfOperations, linkRequest.GroupSide ? networkNodes.Count : networkGroups.Count);

                    var linkNetworkGroupNodeLogInfos = networkGroupService.LinkNetworkGroupsWithNetworkNodes(networkGroups, networkNodes, repository, notifier, linkRequest.GroupSide);

                    // Completion is announced and events are raised before Save; if Save throws,
                    // the catch still sends an error message.
                    notifier.NotifyAboutOperationCompleted(false);
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());

                    repository.Save();

                    // Reached only after a successful Save.
                    LogAction(sessionId, linkNetworkGroupNodeLogInfos);
                }
                catch (Exception exception)
                {
                    // The exception is not rethrown, so the caller sees a normal return and the
                    // session receives only the Error message built below.
                    WinNccLogger.WriteError(exception, "NetworkManagement");

                    var messageData = new InformationData { MessageType = MessageType.Error, Message = exception.Message };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { messageData });
                }
            }
        }

        /// <summary>
        /// Создать наблюдателя
        /// </summary>
        private static OperationProgressNotifier CreateNotifier(Guid sessionId, CreateLinkBetweenNetworkGroupsAndNodesRequest linkRequest, IEventsCache eventsCache)
        {
            // GroupSide selects the group-side operation type; false selects the node-side
            // variant.
            var operationType = linkRequest.GroupSide ?
                LongRunningOperationType.CreateLinkBetweenNetworkGroupAndNode :
                LongRunningOperationType.CreateLinkBetweenNetworkGroupAndNodeAtNodeSide;

            return new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, linkRequest.RequestId, operationType);
        }
    }
}
