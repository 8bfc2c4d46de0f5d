/*
 * Deletes links between one network group and a set of target groups, reporting progress, errors
 * and audit entries to the requesting session. Execute loads the source and targets through one
 * repository and starts progress with a count derived from the targets only. It then lets
 * NetworkGroupService delete the links while a callback flushes cached events, and writes audit
 * entries. Completion is sent from a finally block, so it follows both success and failure.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Communication.Server.Services;
    using static Lantevan.WinNcc.Communication.Server.Services.NetworkGroupService;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Requests;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Extensions;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Server;
    using Lantevan.WinNcc.ServerAuthentication;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    /// <summary>
    /// This class handles the requests for deletion of link between the network groups.
    /// </summary>
    public sealed class DeleteLinkBetweenNetworkGroupsController : LinkingController
    {
        #region Public methods ---------------------------------------------------

        public override void Execute(System.Guid sessionId, BaseRequest request)
        {
            var deleteRequest = (DeleteLinkBetweenNetworkGroupsRequest)request;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            var operationNotifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                eventsCache,
                sessionId,
                request.RequestId,
                LongRunningOperationType.DeleteLinksBetweenNetworkGroups);

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    var networkGroupFrom = repository.GetById<NetworkGroup>(deleteRequest.NetworkGroupFrom);
                    var networkGroupsTo = networkGroupService.GetNetworkGroups(deleteRequest.NetworkGroupsTo, repository);
                    // The count depends only on the target groups; networkGroupFrom is not passed,
                    // unlike the creation controller's count, which uses both sides.
                    var operationNumber = networkGroupService.GetNumberOfOperationsOfDeletingLinksBetweenGroups(networkGroupsTo);
                    operationNotifier.NotifyAboutOperationStarted(
                        operationNumber,
                        networkGroupsTo.Count);

                    // The deletion flag comes from the request. The callback drains eventsCache
                    // for this session and request, and on the success path it is the only place
                    // this controller publishes cached events.
                    var results = networkGroupService.DeleteLinksBetweenGroups(
                        networkGroupFrom,
                        networkGroupsTo,
                        deleteRequest.DeleteLinksBetweenNodes,
                        repository,
                        operationNotifier,
                        true,
                        () => SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData()));
                    // LogAction takes the source group from the first result, so an empty list
                    // throws here and is reported through the catch.
                    LogAction(sessionId, results);
                }
                catch (Exception e)
                {
                    WinNccLogger.WriteError(e, "NetworkManagement");
                    var informationData = new InformationData { MessageType = MessageType.Error, Message = e.Message };
                    // The error goes out before the finally block reports completion.
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { informationData });
                }
                finally
                {
                    // Because this runs in finally, completion is reported even after an
                    // exception. The argument here is true, while the creation controller passes
                    // false and only on success.
                    operationNotifier.NotifyAboutOperationCompleted(true);
                }
            }
        }
        #endregion ------------------------------------------------- Public methods

        #region Private methods --------------------------------------------------
        private static IEnumerable<Contracts.Journal.ParticipantAuditData> GetParticipants(List<NetworkGroupNetworkGroupLinkLogInfo> results, AuditEventState state)
        {
            // This is a deferred query, so Any() and the later read of Participants each filter
            // results again.
            return results.Where(x => x.ResultState == state).Select(x => new Contracts.Journal.ParticipantAuditData(x.SecondkGroup.Name, x.SecondkGroup.GetIdentifierForAuditLog(), x.SecondkGroup.NetworkNumber, DomainModel.NetworkGroup));
        }

        private void LogAction(System.Guid sessionId, List<NetworkGroupNetworkGroupLinkLogInfo> results)
        {
            var firstGroup = results.First().FirstGroup;
            // The audit event type marks a deletion; the source group's name and identifier head
            // both the success and the fault event.
            var logData = new LogAuditData(sessionId, firstGroup.Name, firstGroup.GetIdentifierForAuditLog(), AuditEventType.NetworkGroupNetworkGroupLinkDeletion)
                              {
                                  SourceType = DomainModel.NetworkGroup
                              };

            // Example: one Success and two Fault results write one success event with one
            // participant and one fault event with two. A state with no matches writes no event.
            var successParticipants = GetParticipants(results, AuditEventState.Success);
            if (successParticipants.Any())
            {
                logData.Participants = successParticipants;
                LogSuccsessAuditEvent(logData);
            }

            var faultParticipants = GetParticipants(results, AuditEventState.Fault);
            if (faultParticipants.Any())
            {
                logData.Participants = faultParticipants;
                LogFaultAuditEvent(logData);
            }
        }
        #endregion -------------------------------------------- Private methods

        #region Private fields ---------------------------------------------------

        /// <summary>
        /// Represents the <see cref="NetworkGroupService"/> object.
        /// </summary>
        private readonly NetworkGroupService networkGroupService = new NetworkGroupService();

        #endregion ----------------------------------------------- Private fields
    }
}
