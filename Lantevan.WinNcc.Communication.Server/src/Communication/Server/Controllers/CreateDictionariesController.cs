/*
 * Creates a batch of dictionary objects through a pipeline resolved from the service locator,
 * reports progress and errors to the session, and writes an audit entry. The request count starts
 * the progress notifier, and the pipeline returns the ids it created. If the number of ids matches
 * that count, the audit entry is a success; otherwise it is a fault. The network nodes for those
 * ids are loaded from the repository and listed as the audit participants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    /// <summary>
    /// Контроллер создания множества объектов справочников.
    /// </summary>
    public class CreateDictionariesController : ModificationController<CreateDictionariesRequest>
    {
        /// <summary>
        /// Выполяет создание объектов справочников.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Хранилище входящих событий.</param>
        /// <returns>Ответ.</returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, CreateDictionariesRequest request, IEventsCache eventsCache)
        {
            var cancellationManager = ServiceLocator.Current.Resolve<ICancellationManager>();
            try
            {
                var token = cancellationManager.CreateToken(request.RequestId);
                var progressNotifier = CreateNotifier(request.RequestId, sessionId, LongRunningOperationType.DictionariesCreation);

                // Convert.ToUInt32 throws OverflowException for a negative count, which the catch
                // below handles like any other failure.
                var operationCount = Convert.ToUInt32(request.Count);
                progressNotifier.NotifyAboutOperationStarted(operationCount);
                // The DependencyOverride makes Unity inject this request's notifier into the
                // pipeline instead of any registered IOperationProgressNotifier, so progress
                // reaches this session and request id.
                var dictPipeline = ServiceLocator.Current.Resolve<DirectoriesPipeline>(new DependencyOverride<IOperationProgressNotifier>(progressNotifier));
                var createdIds = dictPipeline.Execute(request, token);

                var actionParticipants = GetParticipantsForNetworkNodes(createdIds);
                // The int result of Count() is compared with the uint count in a wider type. For
                // example, 5 ids for a count of 5 logs success, and 3 ids for 5 logs a fault.
                if (createdIds.Count() == operationCount)
                    LogSuccsessAuditEvent(new LogAuditData(
                        sessionId,
                        AuditEventsLoggerConsts.OwnNetworkDescription,
                        null,
                        AuditEventType.DictionariesAddition,
                        actionParticipants,
                        DomainModel.Network));
                else
                    LogFaultAuditEvent(new LogAuditData(
                        sessionId,
                        AuditEventsLoggerConsts.OwnNetworkDescription,
                        null,
                        AuditEventType.DictionariesAddition,
                        actionParticipants,
                        DomainModel.Network));
                }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Dictionary");
                // The exception message goes to the client as an error InformationData event
                // tagged with the request id, so the caller learns of the failure without an
                // exception result.
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { new InformationData { MessageType = MessageType.Error, Message = ex.Message } });
                var actionParticipants = GetParticipantsForNetworkNodes(request);
                LogFaultAuditEvent(new LogAuditData(
                        sessionId,
                        AuditEventsLoggerConsts.OwnNetworkDescription,
                        null,
                        AuditEventType.DictionariesAddition,
                        actionParticipants,
                        DomainModel.Network));
            }
            // Every path returns an empty list, because results and errors reach the client
            // through the notifier and the event publisher.
            return Enumerable.Empty<EventsGroupData>().ToList();
        }

        private OperationProgressNotifier CreateNotifier(Guid requestId, Guid sessionId, LongRunningOperationType operationType)
        {
            // The notifier sends through the shared publisher instance and an events cache
            // resolved here, not the eventsCache passed to ExecuteCore.
            return new OperationProgressNotifier(SingletonEventPublisher.Instance, ServiceLocator.Current.Resolve<IEventsCache>(), sessionId,
                requestId, operationType);
        }

        private IEnumerable<ParticipantAuditData> GetParticipantsForNetworkNodes(IEnumerable<int> request)
        {
            var items = new List<NetworkNode>();
            // The repository is disposed when the block ends, so the nodes are read into a list
            // first.
            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                items.AddRange(repository.GetNetworkNodesByIdList(request));
            }
            // ToArray runs the projection at once, so the participants do not depend on the
            // disposed repository.
            return items.Select(node => node.AsParticipant()).ToArray();
        }
    }
}
