/*
 * Deletes network groups as one long-running operation. Execute loads the groups, counts the
 * operations, starts progress reporting and has NetworkGroupService delete them. The service
 * returns an outcome per group, which is audited as success or fault. A callback lets the service
 * publish the cached events. Any exception is logged, passed to the notifier and raised as an
 * error event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server;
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
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Server;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Server
{
    /// <summary>
    /// Провайдер удаления группы узлов. 
    /// </summary>
    public sealed class DeleteNetworkGroupController : Controller
    {
        /// <summary>
        /// Сервис для работы с группами.
        /// </summary>
        private readonly NetworkGroupService networkGroupService = new NetworkGroupService();

        /// <summary>
        /// Выполняет метод контроллера.
        /// </summary>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // The cast runs before the try, so a request of another type throws out of Execute
            // without any event.
            var deleteRequest = (DeleteNetworkGroupRequest)request;
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            var notifier = new OperationProgressNotifier(
                SingletonEventPublisher.Instance, 
                eventsCache, 
                sessionId, 
                request.RequestId, 
                LongRunningOperationType.NetworkGroupRemoving);
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                try
                {
                    var networkGroups = networkGroupService.GetNetworkGroups(deleteRequest.NetworkGroupIds, repository);
                    var allOperationsCount = networkGroupService.GetNumberOfOperationOfDeletionNetworkGroup(
                        networkGroups);
                    // The second argument is the group count; for example, 3 groups give 3.
                    notifier.NotifyAboutOperationStarted(allOperationsCount, networkGroups.Count);
                    // The callback drains eventsCache and raises those events under the request id
                    // whenever the service invokes it.
                    IDictionary<NetworkGroup, AuditEventState> result = networkGroupService.DeleteNetworkGroup(
                        networkGroups,
                        deleteRequest.DeleteLinks,
                        repository,
                        notifier,
                        () => SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData()));
                    // Audit entries are written only if the deletion returns; if it throws, no
                    // group is audited.
                    LogAuditEvents(sessionId, result);
                    // Completion with true is reported only on the success path; the catch block
                    // reports only the error.
                    notifier.NotifyAboutOperationCompleted(true);
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, "NetworkManagement");
                    notifier.NotifyAboutError(exception);
                    var informationData = new InformationData { MessageType = MessageType.Error, Message = exception.Message };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { informationData });
                }
            }
        }

        /// <summary>
        /// Метод логирования.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="result">Словарь с результатами удаления групп.</param>
        private void LogAuditEvents(Guid sessionId, IDictionary<NetworkGroup, AuditEventState> result)
        {
            // Only Success and Fault outcomes are audited; any other state is skipped. For
            // example, {A: Success, B: Fault} gives a success entry for A and a fault entry for B.
            IEnumerable<NetworkGroup> groups = result.Where(i => i.Value == AuditEventState.Success)
                .Select(i => i.Key);

            foreach (var networkGroup in groups)
            {
                // Group deletion entries carry no participants.
                var auditData = new LogAuditData(sessionId, networkGroup.Name, networkGroup.GetIdentifierForAuditLog(), AuditEventType.NetworkGroupDeletion, null, DomainModel.NetworkGroup);
                LogSuccsessAuditEvent(auditData);
            }

            groups = result.Where(i => i.Value == AuditEventState.Fault).Select(i => i.Key);
            foreach (var networkGroup in groups)
            {
                var auditData = new LogAuditData(sessionId, networkGroup.Name, networkGroup.GetIdentifierForAuditLog(), AuditEventType.NetworkGroupDeletion, null, DomainModel.NetworkGroup);
                LogFaultAuditEvent(auditData);
            }
        }
    }
}
