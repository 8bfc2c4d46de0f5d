/*
 * Deletes links between a set of network groups and a set of network nodes and reports progress,
 * completion and errors to the requesting session. Execute loads both sets through one repository,
 * starts progress and lets NetworkGroupService remove the links. It then completes progress,
 * publishes cached events and writes audit entries through the base class LogAction.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Communication.Server.Services;
    using static Lantevan.WinNcc.Communication.Server.Services.NetworkGroupService;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    /// <summary>
    /// This class handles the requests for deletion of link between the network groups and network nodes.
    /// </summary>
    public sealed class DeleteLinkBetweenNetworkGroupsAndNodesController : LinkingController
    {
        #region Public methods ---------------------------------------------------

        public override void Execute(System.Guid sessionId, BaseRequest request)
        {
            var deleteRequest = (DeleteLinkBetweenNetworkGroupsAndNodesRequest)request;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            // GroupSide picks the operation type reported to the client: true gives
            // DeleteLinkBetweenNetworkGroupAndNode and false gives the at-node-side variant. The
            // same flag also picks the count passed at start.
            var operationNotifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                eventsCache,
                sessionId,
                request.RequestId,
                deleteRequest.GroupSide ? LongRunningOperationType.DeleteLinkBetweenNetworkGroupAndNode : LongRunningOperationType.DeleteLinkBetweenNetworkGroupAndNodeAtNodeSide);

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    var groups = GetNetworkGroups(deleteRequest.NetworkGroups, repository);
                    var nodes = GetNetworkNodes(deleteRequest.NetworkNodes, repository);

                    var operationNumber = networkGroupService.GetNumberOfOperationsBetweenGroupsAndNodes(groups, nodes);
                    // Example: with two groups, five nodes and GroupSide true, five is passed as
                    // the second figure; with GroupSide false, two is passed.
                    operationNotifier.NotifyAboutOperationStarted(
                        operationNumber,
                        deleteRequest.GroupSide ? nodes.Count : groups.Count);

                    // No event-flush callback is passed here, so this controller drains
                    // eventsCache only once, after completion is reported.
                    var results = networkGroupService.DeleteLinksBetweenGroupAndNodes(
                        groups,
                        nodes,
                        deleteRequest.DeleteLinksBetweenNodes,
                        repository,
                        operationNotifier,
                        true,
                        deleteRequest.GroupSide);
                    operationNotifier.NotifyAboutOperationCompleted(false);
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());
                    // This resolves to LinkingController.LogAction, which takes the first result
                    // for the log header. It therefore needs at least one result; an empty list
                    // throws and lands in the catch.
                    LogAction(sessionId, results);
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteError(e, "NetworkManagement");
                    var informationData = new InformationData { MessageType = MessageType.Error, Message = e.Message };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { informationData });
                }
            }
        }
        #endregion ------------------------------------------------- Public methods

        #region Private fields ---------------------------------------------------

        /// <summary>
        /// Represents the <see cref="NetworkGroupService"/> object.
        /// </summary>
        private readonly NetworkGroupService networkGroupService = new NetworkGroupService();

        #endregion ----------------------------------------------- Private fields
    }
}
