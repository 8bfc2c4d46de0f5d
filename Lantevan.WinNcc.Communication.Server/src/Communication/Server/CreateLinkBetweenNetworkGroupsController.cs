/*
 * Links one network group to a set of target groups and reports progress, results and errors to
 * the requesting session. Execute loads the groups through one repository, asks
 * NetworkGroupService for the operation count and announces the start. It then lets the service
 * create the links while a callback flushes cached events, reports completion, publishes the
 * remaining events and writes audit entries. Exceptions raised inside the try are logged and
 * returned to the session as one error message.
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
    /// This class handles the requests for linking the network groups and network groups.
    /// </summary>
    public sealed class CreateLinkBetweenNetworkGroupsController : LinkingController
    {
        #region Public methods ---------------------------------------------------

        public override void Execute(System.Guid sessionId, BaseRequest request)
        {
            // The cast and the service resolutions sit outside the try, so a request of another
            // type throws here and leaves Execute without raising any error event.
            var createRequest = (CreateLinkBetweenNetworkGroupsRequest)request;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            // The notifier shares eventsCache with the PopEventsData calls below and is bound to
            // this session and request id.
            var operationNotifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance,
                eventsCache,
                sessionId,
                request.RequestId,
                LongRunningOperationType.CreateLinksBetweenNetworkGroups);

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    var networkGroupFrom = repository.GetById<NetworkGroup>(createRequest.NetworkGroupFrom);
                    var networkGroupsTo = networkGroupService.GetNetworkGroups(createRequest.NetworkGroupsTo, repository);
                    // The start notification carries two figures: this count and the number of
                    // target groups.
                    var operationNumber = networkGroupService.GetNumberOfOperationsOfAddingNetworkGroupsIntoGroup(
                        networkGroupFrom,
                        networkGroupsTo);
                    operationNotifier.NotifyAboutOperationStarted(
                        operationNumber,
                        networkGroupsTo.Count);

                    // The callback drains eventsCache and publishes its contents for this session
                    // and request, so the service can push pending events whenever it invokes it.
                    var results = networkGroupService.LinkNetworkGroupWithNetworkGroups(
                        networkGroupFrom,
                        networkGroupsTo,
                        repository,
                        operationNotifier,
                        () => SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData()));
                    // Completion is reported only on the success path; if linking throws, the
                    // catch publishes an error and no completion is sent.
                    operationNotifier.NotifyAboutOperationCompleted(false);
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());
                    // LogAction reads the first result, so an empty list throws inside the try and
                    // is reported as an error after completion was already announced.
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

        #region Private methods --------------------------------------------------
        private static IEnumerable<Contracts.Journal.ParticipantAuditData> GetParticipants(List<NetworkGroupNetworkGroupLinkLogInfo> results, AuditEventState state)
        {
            // This is a lazy query, so each enumeration filters results again. Every entry in the
            // given state becomes a participant built from its SecondkGroup and typed as a network
            // group.
            return results.Where(x => x.ResultState == state).Select(x => new Contracts.Journal.ParticipantAuditData(x.SecondkGroup.Name, x.SecondkGroup.GetIdentifierForAuditLog(), x.SecondkGroup.NetworkNumber, DomainModel.NetworkGroup));
        }

        private void LogAction(System.Guid sessionId, List<NetworkGroupNetworkGroupLinkLogInfo> results)
        {
            var firstGroup = results.First().FirstGroup;
            var logData = new LogAuditData(sessionId, firstGroup.Name, firstGroup.GetIdentifierForAuditLog(), AuditEventType.NetworkGroupNetworkGroupLinkAddition)
                              {
                                  SourceType = DomainModel.NetworkGroup
                              };

            // Example: two Success results and one Fault give a success event naming two groups
            // and a fault event naming one. Both events reuse logData, with only Participants
            // changed. A state with no matches writes nothing.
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
