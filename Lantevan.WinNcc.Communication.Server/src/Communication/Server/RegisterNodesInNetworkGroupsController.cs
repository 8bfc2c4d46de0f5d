/*
 * Adds network nodes to network groups, or groups to nodes, as one long-running operation with
 * progress reporting and auditing. GroupSide on the request chooses the direction. It picks the
 * operation type reported to the client, which count is passed as the number of items, and how
 * audit records are grouped. Execute loads both entity sets from one repository, lets
 * NetworkGroupService perform the registration, saves once, then writes audit records and
 * publishes the cached events. On any failure it writes fault audit records, sends an error
 * notification and raises an error event.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Journal;
    using Contracts.Requests;

    using Core;

    using Edm;
    using Edm.Extensions;
    using Edm.Repositories;

    using EventHandling.Common;
    using EventHandling.Server;

    using Exceptions;
    using ExceptionHandling;

    using Unity;

    using Pipelines;

    using ServiceLocation;

    using Services;

    /// <summary>
    /// Контроллер, выполняющий запрос на добавление/удаление информационных сетевых объектов в группах информационных сетевых объектов.
    /// </summary>
    public class RegisterNodesInNetworkGroupsController : LinkingController
    {
        /// <summary>
        /// Выполнить запрос на добавление/удаление информационных сетевых объектов в/из группы информационных сетевых объектов.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос на регистрацию/отмену регистрации информационных сетевых объектов в группах объектов.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            var actualRequest = request as RegisterNodeInNetworkGroupRequest;
            // A single repository serves the whole request, so loading, registration and the final
            // Save all work on the same one.
            using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
                var networkGroupService = new NetworkGroupService();
                var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance, eventsCache, sessionId, request.RequestId,
                                                             actualRequest.GroupSide ? LongRunningOperationType.RegisterNodeInNetworkGroup : LongRunningOperationType.RegisterNetworkGroupInNode);

                // These are declared outside the try so the catch block can still build fault
                // audit data. If loading failed they stay null, and GetAuditData then returns no
                // records.
                List<NetworkGroup> networkGroups = null;
                List<NetworkNode> networkNodes = null;

                try
                {
                    networkGroups = GetNetworkGroups(actualRequest.NetworkGroups, entityRepository);
                    networkNodes = GetNetworkNodes(actualRequest.NetworkNodes, entityRepository);

                    // The service gives the total number of operations for these groups and nodes.
                    // The second count is the size of the side being processed: nodes when
                    // GroupSide is true, otherwise groups.
                    var numberOfOperations = networkGroupService.GetNumberOfOperationsForAddingOrDeletingNodesInGroup(networkGroups, networkNodes);
                    notifier.NotifyAboutOperationStarted((UInt32)numberOfOperations, (UInt32)(actualRequest.GroupSide ? networkNodes.Count : networkGroups.Count));

                    networkGroupService.RegisterNodeInNetworkGroup(networkNodes, networkGroups, notifier, actualRequest.GroupSide);

                    // Changes are saved once, after the service has processed everything, and
                    // before success is audited or reported.
                    entityRepository.Save();

                    LogSuccsessAuditEvents(GetAuditData(sessionId, networkGroups, networkNodes, actualRequest.GroupSide));

                    notifier.NotifyAboutOperationCompleted(false);

                    // Events gathered in the cache during registration are sent to the client only
                    // on success.
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());
                }
                catch (Exception ex)
                {
                    LogFaultAuditEvents(GetAuditData(sessionId, networkGroups, networkNodes, actualRequest.GroupSide));

                    WinNccLogger.WriteError(ex, "NetworkManagement");
                    notifier.NotifyAboutError(ex);
                    // Only the exception message is sent to the client, while the full exception
                    // goes to the log.
                    var eventData = new InformationData { MessageType = MessageType.Error, Message = ex.Message };
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventData);
                }
            }
        }

        /// <summary>
        /// Получить данные для ведения аудита
        /// </summary>
        /// <param name="sessionId">Id сессии</param>
        /// <param name="groups">Группы</param>
        /// <param name="nodes">Узлы</param>
        /// <param name="groupSide">Флаг, обозначающий, выполняется ли операция для групп</param>
        /// <returns>Данные для ведения аудита</returns>
        private List<LogAuditData> GetAuditData(Guid sessionId, IEnumerable<NetworkGroup> groups, IEnumerable<NetworkNode> nodes, bool groupSide)
        {
            var dataForAudit = new List<LogAuditData>();
            // If either list is missing, no records are built, since each record needs both sides.
            if (groups == null || nodes == null)
            {
                return dataForAudit;
            }

            // Example: with 2 groups and 3 nodes, GroupSide true gives 2 records of 3 participants
            // each, and false gives 3 records of 2 participants each.
            if (groupSide)
            {
                foreach (var group in groups)
                {
                    // The participants are a deferred query over the nodes, enumerated only when
                    // the audit data is used.
                    var participants = nodes.Select(x => x.AsParticipant());
                    var data = new LogAuditData(sessionId, group.Name, group.GetIdentifierForAuditLog(), AuditEventType.NetworkNodesToGroupAddition, participants, DomainModel.NetworkGroup);
                    dataForAudit.Add(data);
                }
            }
            else
            {
                foreach (var node in nodes)
                {
                    var participants = groups.Select(i => new ParticipantAuditData(i.Name, i.GetIdentifierForAuditLog(), i.NetworkNumber, DomainModel.NetworkGroup));
                    // In this direction the record's domain model comes from the node itself,
                    // while group-side records always use NetworkGroup.
                    var data = new LogAuditData(sessionId, node.Name, node.GetIdentifierForAuditLog(), AuditEventType.NetworkNodeToGroupsAddition, participants, GetDomainModel(node));
                    dataForAudit.Add(data);
                }
            }
            return dataForAudit;
        }
    }
}
