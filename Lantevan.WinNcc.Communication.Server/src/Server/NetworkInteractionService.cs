/*
 * Exposes a per-session WCF service through which clients drive data exchange between trusted
 * networks. It builds exports, processes received imports, verifies imports and previews their
 * changes, and sends DPI classifiers and software updates to network nodes. Each long-running
 * operation first takes a server block or complex lock; if that is refused, it returns quietly or
 * with a failure response, and otherwise it releases the lock in a finally block. Progress reaches
 * the client through an OperationProgressNotifier bound to the session and request id. Domain
 * events gathered in the shared events cache are published once the work is done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.NetworkExport;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;
using Lantevan.WinNcc.Workflow.ImportChangesVisualization;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Server
{
    /// <summary>
    /// Сервис, предоставляющий интерфейс взаимодействия с клиентом на уровне сетевой файбрики.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, ConfigurationName = "NetworkInteractionService",
        InstanceContextMode = InstanceContextMode.PerSession, MaxItemsInObjectGraph = int.MaxValue, UseSynchronizationContext = false)]
    [ServiceErrorBehavior]
    public class NetworkInteractionService : BaseService, INetworkInteractionService
    {
        #region INetworkInteractionService Members

        /// <summary>
        /// Загрузить времянные фрагменты значений атрибутов сетевых требуемых для
        /// отображения изменений, привнесенных при проведении импорта.
        /// </summary>
        /// <param name="trustedNetworkNumber">Номер доверенной сети, загружающей импорт.</param>
        /// <param name="loadType">Тип загрузки импорта.</param>
        /// <returns>Коллекция моделей загрузки импорта.</returns>
        public IEnumerable<ImportOperationDto> GetChangesInImport(
            int trustedNetworkNumber, LoadType loadType)
        {
            // The repository is resolved per call and disposed when the method returns, including
            // on the early empty return.
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var importContent = repository.GetImportContent(trustedNetworkNumber);

                // An import with no stored content, or with an empty operations payload, yields an
                // empty sequence rather than null, so callers can enumerate the result without a
                // check.
                if (importContent == null || importContent.IsOperationsSerializedEmpty)
                {
                    return Enumerable.Empty<ImportOperationDto>();
                }

                // The processor turns the stored operations container into DTOs for the given
                // network number and is disposed after Process returns.
                using (var processor = ServiceLocator.Current.Resolve<ImportChangesProcessor>())
                {
                    return processor.Process(importContent.OperationsContainer, trustedNetworkNumber);
                }
            }
        }

        /// <summary>
        /// Выгрузка данных в файл для отправки в сеть назначения.
        /// </summary>
        /// <param name="networkNumber">Номер сети назначения.</param>
        public void NotifyExportSaved(int networkNumber)
        {
            // Declared outside the try so that the catch can use the network name in the audit
            // record if it was read before the failure.
            string sourceName = null;

            try
            {
                using (var entityRepository = ServiceLocator.Current.Resolve<IEntityRepository>())
                {
                    // экспорт завершен
                    var network = entityRepository.GetNetworkByNumber(networkNumber);
                    // If the lookup returns null, this dereference throws, and the catch records a
                    // fault audit that falls back to the number.
                    sourceName = network.Name;
                    var export = network.Export;
                    export.SetExportStatus(ExportStatus.SavedInFile);
                    // Save persists the SavedInFile status set on the export entity above.
                    entityRepository.Save();

                    // Guid.Empty is passed because this call carries no request id; the cached
                    // events are still published for the current session.
                    RaiseEvents(Guid.Empty);

                    // The success audit is written only after the save and the event publication
                    // have both completed.
                    LogAuditAction(sourceName, JournalHelper.GetNetworkIdentifier(networkNumber),
                        AuditEventType.ImportSend, AuditEventState.Success, null,
                        DomainModel.Network);
                }
            }
            catch
            {
                // When the name is unknown the network number's text stands in for the source, and
                // throw; rethrows the original exception with its stack.
                LogAuditAction(sourceName ?? networkNumber.ToString(), JournalHelper.GetNetworkIdentifier(networkNumber),
                    AuditEventType.ImportSend, AuditEventState.Fault, null,
                    DomainModel.Network);

                throw;
            }
        }

        /// <summary>
        /// Проверяет наличие не обработанных импортов.
        /// </summary>
        /// <param name="networkIds">Идентификаторы сетей.</param>
        /// <returns>True, если есть не обработанные импорты, иначе - false.</returns>
        /// <remarks>Этот метод должен быть обоязательно атомарным!</remarks>
        public bool NotProcessedImportExists(List<int> networkIds)
        {
            // The check is a single repository call, so it runs in one repository scope that is
            // disposed at once.
            using (var repository = RepositoryFactory.Create())
            {
                return repository.NotProcessedImportExists(networkIds);
            }
        }

        /// <summary>
        /// Обработать выгрузку для доверенной сети.
        /// </summary>
        /// <param name="request">Запрос</param>
        /// <param name="operationType">Тип операции выгрузки.</param>
        public void ProcessExportForNetwork(NetworkExportRequest request, ExportOperationType operationType)
        {
            // Every branch of DefineLongRunningOperationType returns ExportCreation, so the
            // reported operation type does not vary with the flags.
            var longRunningOperationType = DefineLongRunningOperationType(operationType);
            // The notifier is created before the block is attempted, but it is used only if the
            // block is granted.
            var progressNotifier = CreateNotifier(request.RequestId, longRunningOperationType);

            // If the server block cannot be taken for this session and request, the method returns
            // with no work done and no error raised.
            if (!serverStateService.EnableServerBlock(Resources.TimeoutOfOperationOfExportToAnotherTrustedNetworkExceed,
                SessionId, request.RequestId))
            {
                return;
            }

            try
            {
                // The builder and the processor each get their own repository resolved from the
                // locator, and both use the local network number from the license.
                using (var networkExportBuilder = new NetworkExportBuilder(licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber,
                    request.Comment, ServiceLocator.Current.Resolve<IEntityRepository>()))
                using (var exportProcessor = new CommonExportProcessor(progressNotifier, networkExportBuilder,
                    licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber,
                    ServiceLocator.Current.Resolve<IEntityRepository>(),
                    ServiceLocator.Current.Resolve<IJournalRepository>()))
                {
                    exportProcessor.ProcessRequest(request, operationType);
                }
            }
            finally
            {
                // The block is cleared whether the export succeeds or throws, and any exception
                // still propagates to the caller.
                serverStateService.ClearServerBlock();
            }
        }

        /// <summary>
        /// Обработать импорт, полученный от доверенной сети.
        /// </summary>
        /// <param name="request">Запрос</param>
        public void ProcessImport(ProcessImportRequest request)
        {
            // A refused complex lock in the NetworkExchange state ends the call without doing
            // anything.
            if (!SetComplexBlock(request.RequestId, InternalLockState.NetworkExchange))
            {
                return;
            }

            try
            {
                // The AutoProcessing flag only decides which operation type is reported to the
                // client, AutoImportProcessing or ImportProcessing.
                var progressNotifier = CreateNotifier(request.RequestId, request.AutoProcessing
                    ? LongRunningOperationType.AutoImportProcessing
                    : LongRunningOperationType.ImportProcessing);
                // The DependencyOverride makes Unity inject this particular notifier into the
                // pipeline, so progress is reported under this request id.
                using (var importPipeline = ServiceLocator.Current.Resolve<NetworkInteractionPipeline>(
                    new DependencyOverride<IOperationProgressNotifier>(progressNotifier)))
                {
                    importPipeline.ProcessImport(request, SessionId);
                }
                // Events are published only when the pipeline finishes without throwing; on an
                // exception this step is skipped, while the lock is still released.
                RaiseEvents(request.RequestId);
            }
            finally
            {
                ReleaseComplexBlock();
            }
        }

        /// <summary>
        /// Выполняет начальную выгрузку данных для сети назначения.
        /// </summary>
        /// <param name="request">Запрос</param>
        public void ProcessInitialExportForNetwork(InitialNetworkExportRequest request)
        {
            if (!SetComplexBlock(request.RequestId, InternalLockState.NetworkExchange))
            {
                return;
            }

            try
            {
                var progressNotifier = CreateNotifier(request.RequestId,
                    LongRunningOperationType.ExportCreation);

                using (var networkExportBuilder = new NetworkExportBuilder(licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber,
                    request.Comment, ServiceLocator.Current.Resolve<IEntityRepository>()))
                using (var initialExportProcessor = new InitialExportProcessor(progressNotifier, networkExportBuilder,
                    licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber,
                    ServiceLocator.Current.Resolve<IEntityRepository>(),
                    ServiceLocator.Current.Resolve<IJournalRepository>()))
                {
                    // The operation type is fixed to InitialUpload here, whatever the request
                    // holds.
                    initialExportProcessor.ProcessRequest(request, ExportOperationType.InitialUpload);
                }
            }
            finally
            {
                ReleaseComplexBlock();
            }
        }
            
        /// <summary>
        /// Обработать первый импорт, полученный от доверенной сети.
        /// </summary>
        /// <param name="request">Запрос.</param>
        public void ProcessInitialImport(ProcessInitialImportRequest request)
        {
            if (!SetComplexBlock(request.RequestId, InternalLockState.NetworkExchange))
            {
                return;
            }

            try
            {
                var progressNotifier = CreateNotifier(request.RequestId, LongRunningOperationType.ImportProcessing);

                using (var importPipeline = ServiceLocator.Current.Resolve<NetworkInteractionPipeline>(
                    new DependencyOverride<IOperationProgressNotifier>(progressNotifier)))
                {
                    // Unlike ProcessImport, the first-import path does not pass the session id to
                    // the pipeline.
                    importPipeline.ProcessFirstImport(request);
                }

                RaiseEvents(request.RequestId);
            }
            finally
            {
                ReleaseComplexBlock();
            }
        }

        /// <summary>
        /// Отправить классификатор DPI.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <returns>Результат.</returns>
        public SendDpiResponse SendDpi(SendDpiRequest request)
        {
            // A refused block is reported as SendDpiResponse.Failure, unlike the void methods,
            // which simply return.
            if (!serverStateService.EnableServerBlock(Resources.SendDpiTimeout, SessionId, request.RequestId))
            {
                return SendDpiResponse.Failure;
            }

            try
            {
                // The repository here comes from RepositoryFactory rather than from the service
                // locator.
                var repository = RepositoryFactory.Create();
                var update = repository.GetById<SoftwareUpdate>(request.SoftwareUpdateId);

                var dpiWrapper = new DpiDistributionWrapper(new FileManager());
                dpiWrapper.Send(update);

                return SendDpiResponse.Success;
            }
            catch (WinNccException ex)
            {
                WinNccLogger.WriteError(ex, ex.Message, "SoftwareUpdating");
                return SendDpiResponse.Failure;
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Непредвиденная ошибка при отправке классификатора DPI",
                    "SoftwareUpdating");
                return SendDpiResponse.Failure;
            }
            finally
            {
                // This runs on every path through the try, including the Failure returns from the
                // catch blocks.
                serverStateService.ClearServerBlock();
            }
        }

        /// <summary>
        /// Отправка программных обновлений.
        /// </summary>
        /// <param name="request">Запрос.</param>
        public void SendSoftwareUpdates(SendSoftwareUpdateRequest request)
        {
            if (!serverStateService.EnableServerBlock(
                Resources.TimeoutOfSendingUpdatesToNetworkNodesExceed, SessionId, request.RequestId))
            {
                return;
            }

            // These are declared before the try so that the distribution code after the first
            // try/catch can use them.
            IEntityRepository repository;
            SoftwareUpdate update;
            NetworkNode[] nodesToSend;
            try
            {
                repository = ServiceLocator.Current.Resolve<IEntityRepository>();

                update = repository.GetById<SoftwareUpdate>(request.SoftwareUpdateId);
                nodesToSend = GetNodesToSend(request.NetworkGroups, request.ToList(), update, repository);
            }
            catch
            {
                // A failure while loading the update or choosing nodes releases the block here and
                // rethrows, because the later try/finally has not been entered yet.
                serverStateService.ClearServerBlock();
                throw;
            }

            var progressNotifier = CreateNotifier(request.RequestId, LongRunningOperationType.DistributeSoftwareUpdate);
            var sourceName = update.SoftwareUpdateType.GetResourceDescription();
            // The total count is reported before the try block. A failure while loading the
            // update or choosing nodes above releases the server block in the catch above.
            progressNotifier.NotifyAboutOperationStarted(nodesToSend.Length);
            try
            {
                // The node changes below are persisted through the same repository instance that
                // is handed to the wrapper.
                var wrapper = new SoftwareUpdateDistributionWrapper(repository, progressNotifier, nodesToSend,
                    request.SoftwareUpdateId, update.SoftwareUpdateType, request.UpdateTime, request.ShouldRestartAfterUpdate);
                wrapper.Process();

                // Nodes are marked as Sent only after Process returns; if it throws, no node is
                // changed and the catch reports the fault.
                foreach (var node in nodesToSend)
                {
                    // The time is taken once per node, so nodes in one batch may get slightly
                    // different timestamps.
                    node.SoftwareStatusDateUpdated = GetDateTimeOfUpdateProcessing();
                    node.SoftwareUpdateType = update.SoftwareUpdateType;
                    node.SoftwareUpdateVersion = update.Version;
                    node.SoftwareUpdateStatus = SoftwareUpdateStatus.Sent;
                }

                repository.Save();

                // Events gathered during distribution are sent through the progress notifier
                // rather than RaiseEvents, which ties them to this long-running operation.
                var events = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                progressNotifier.NotifyAboutEvents(events);

                LogAuditAction(sourceName, null, AuditEventType.SoftwareUpdateSend, AuditEventState.Success,
                    GetParticipants(nodesToSend), DomainModel.SoftwareUpdate);
            }
            catch (Exception ex)
            {
                // The fault is audited, logged and sent to the client through the notifier, and it
                // is not rethrown.
                LogAuditAction(sourceName, null, AuditEventType.SoftwareUpdateSend, AuditEventState.Fault,
                    GetParticipants(nodesToSend), DomainModel.SoftwareUpdate);

                WinNccLogger.WriteError(ex, "Ошибка при отправке обновлений",
                    "SoftwareUpdating");
                progressNotifier.NotifyAboutError(ex);
            }
            finally
            {
                serverStateService.ClearServerBlock();
                // Completion is reported even when the catch above has caught an error; the
                // client learns of it from the error sent just before.
                progressNotifier.NotifyAboutOperationCompleted(true);
            }
        }

        /// <summary>
        /// Проверить корректность выполнения импорта.
        /// </summary>
        /// <param name="trustedNetworkNumber">Номер доверенной сети, выгрузившей пакет.</param>
        /// <param name="loadType">Способ загрузки импорта.</param>
        /// <returns>Коллекция ошибок.</returns>
        public IEnumerable<ImportErrorDescription> VerifyImport(int trustedNetworkNumber,
            LoadType loadType)
        {
            using (var verifier = ServiceLocator.Current.Resolve<ImportVerifier>())
            {
                // Verification runs first, and the events it left in the cache are then published
                // with no request id.
                var result = verifier.Verify(trustedNetworkNumber);
                RaiseEvents(Guid.Empty);

                return result;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Создать интерфейс нотификации.
        /// </summary>
        /// <param name="requestId">Идентификатор запроса.</param>
        /// <param name="operationType">Тип операции.</param>
        /// <returns>Результат.</returns>
        private OperationProgressNotifier CreateNotifier(Guid requestId, LongRunningOperationType operationType)
        {
            // Each notifier carries the session and request id, so progress and events reach the
            // client that started the operation.
            return new OperationProgressNotifier(SingletonEventPublisher.Instance,
                ServiceLocator.Current.Resolve<IEventsCache>(), SessionId, requestId, operationType);    
        }

        /// <summary>
        /// Определить тип долговременной операции для указанного типа выгрузки.
        /// </summary>
        /// <param name="operationType">Тип операции выгрузки.</param>
        /// <returns>Тип долговременной операции.</returns>
        private LongRunningOperationType DefineLongRunningOperationType(ExportOperationType operationType)
        {
            // All three branches assign ExportCreation; for example, a request with InitialUpload
            // set also gets ExportCreation.
            LongRunningOperationType changeFrameDownload;

            // HasFlag treats the enum as flags, so when several flags are set the first matching
            // branch wins.
            if (operationType.HasFlag(ExportOperationType.PostponedClassifierUpdateSending))
            {
                changeFrameDownload = LongRunningOperationType.ExportCreation;
            }
            else if (operationType.HasFlag(ExportOperationType.InitialUpload))
            {
                changeFrameDownload = LongRunningOperationType.ExportCreation;
            }
            else
            {
                changeFrameDownload = LongRunningOperationType.ExportCreation;
            }

            return changeFrameDownload;
        }

        /// <summary>
        /// Получить узлы для отправки.
        /// </summary>
        /// <param name="groupDtos">Группы.</param>
        /// <param name="nodeDtos">Узлы.</param>
        /// <param name="softwareUpdate">Программное обновление.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Массив узлов.</returns>
        private NetworkNode[] GetNodesToSend(
            List<NetworkGroupDto> groupDtos, List<NetworkNodeDto> nodeDtos, SoftwareUpdate softwareUpdate, IEntityRepository repository)
        {
            // This holds the nodes able to take this update type, and only group members are
            // checked against it.
            var applicableNodes = repository.GetNetworkNodesForSoftwareUpdate(softwareUpdate.SoftwareUpdateType);

            var groups = new List<NetworkGroup>();
            // Empty DTO lists skip the repository queries and leave the corresponding list empty.
            if (groupDtos.Any())
            {
                groups = repository.GetNetworkGroupsByIdList(groupDtos.Select(x => x.Id));
            }

            var nodes = new List<NetworkNode>();
            if (nodeDtos.Any())
            {
                nodes = repository.GetNetworkNodesByIdList(nodeDtos.Select(x => x.Id));
            }

            // Group members are de-duplicated and kept only if applicable, but directly chosen
            // nodes are not filtered; for example, group {A,B} with only A applicable plus chosen
            // {C} gives A and C.
            var nodesFromGroup = groups.SelectMany(x => x.NetworkNodes).Distinct().Where(x => applicableNodes.Any(node => node.Id == x.Id));
            // Union also drops items that are equal under NetworkNode's default equality comparer,
            // so a node reached both ways can appear only once.
            return nodesFromGroup.Union(nodes).ToArray();
        }

        /// <summary>
        /// Получить участников операции для аудита
        /// </summary>
        /// <param name="request">Запрос/</param>
        /// <returns>Результат.</returns>
        private List<ParticipantAuditData> GetParticipants(NetworkNode[] request)
        {
            // Each node is converted with AsParticipant so that the audit record lists every node
            // the update was sent to.
            return request.Select(x => x.AsParticipant()).ToList();
        }

        /// <summary>
        /// Опубликывать события.
        /// </summary>
        /// <param name="requestId">Идентификатор запроса.</param>
        private void RaiseEvents(Guid requestId)
        {
            var cache = ServiceLocator.Current.Resolve<IEventsCache>();
            // The events cached during the operation are taken out and handed to the singleton
            // publisher with this session and request id.
            var events = cache.PopEventsData();

            SingletonEventPublisher.Instance.RaiseEvents(SessionId, requestId, events);
        }

        /// <summary>
        /// Получить дату начала обработки пакета обновления ПО.
        /// </summary>
        /// <returns>Дата и время начала обработки.</returns>
        protected virtual DateTime GetDateTimeOfUpdateProcessing()
        {
            // The method is virtual so that a subclass can supply a different timestamp; the
            // default is local time.
            return DateTime.Now;
        }
        #endregion
    }
}
