using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.Properties;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Описывает методы запуска обработчика входящего обмена
    /// </summary>
    public class NetworkInteractionPipeline : IDisposable
    {
        /// <summary>
        /// Объект для записей журнала аудита
        /// </summary>
        private readonly IAuditEventsLogger auditEventsLogger;

        /// <summary>
        /// Журнал конвертов
        /// </summary>
        private readonly IEnvelopeLogger envelopeLogger;

        /// <summary>
        /// Исполнитель анализа входящей информации о сетях.
        /// </summary>
        private readonly ImportAnalyzer importAnalyzer;

        /// <summary>
        /// Объект для отправки уведомлений о выполнении операции.
        /// </summary>
        private readonly IOperationProgressNotifier notifier;

        /// <summary>
        /// Хранилище
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Обработчик операций входящей информации
        /// </summary>
        private ImportHandler importHandler;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="importAnalyzer">Исполнитель анализа входящей информации по формированию операций</param>
        /// <param name="repository">Ссылка на хранилище</param>
        /// <param name="notifier">Объект для отправки уведомлений о выполнении операции.</param>
        /// <param name="envelopeLogger">Журнал конвертов</param>
        /// <param name="auditEventsLogger">Объект для управления записями журнала аудита</param>
        public NetworkInteractionPipeline(ImportAnalyzer importAnalyzer, IEntityRepository repository, IOperationProgressNotifier notifier, IEnvelopeLogger envelopeLogger, IAuditEventsLogger auditEventsLogger)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (notifier == null)
            {
                throw new ArgumentNullException("notifier");
            }

            if (envelopeLogger == null)
            {
                throw new ArgumentNullException("envelopeLogger");
            }

            if (importAnalyzer == null)
            {
                throw new ArgumentNullException("importAnalyzer");
            }
            if (auditEventsLogger == null)
            {
                throw new ArgumentNullException("auditEventsLogger");
            }

            this.notifier = notifier;
            this.repository = repository;
            this.importAnalyzer = importAnalyzer;
            this.envelopeLogger = envelopeLogger;
            this.auditEventsLogger = auditEventsLogger;

            importHandler = null;
        }

        #region Члены IDisposable

        /// <summary>
        /// Освобождает ресурсы репозитария.
        /// </summary>
        public void Dispose()
        {
            if (repository != null)
            {
                // The repository and the audit logger given to the constructor are owned and
                // disposed by this pipeline; the notifier and the envelope logger are not.
                repository.Dispose();
            }
            if (auditEventsLogger != null)
            {
                auditEventsLogger.Dispose();
            }
        }

        #endregion

        #region Конвейер работы с обменом информацией
        /// <summary>
        /// Начальный импорт информации 
        /// </summary>
        /// <param name="request">Объект с информацией о сетях</param>
        /// <exception cref="BusinessRuleException">Будут выброшены, если не выполняются бизнес-правила</exception>
        /// <exception cref="ArgumentException">Будут выброшены, если входящие аргументы не соответствуют условиям</exception>
        /// <exception cref="ComponentObjectModelException">Будут выброшены, если возникли ошибки компонентной модели объектов</exception>
        /// <exception cref="Exception">Будут выброшены, если возникли ошибки</exception>
        public void ProcessFirstImport(ProcessInitialImportRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.Import);
            try
            {
                var query = new DomainQueryObject<Network>();
                query.Filters["Number"] = request.NetworkNumber;
                query.TakeFirst();
                var network = repository.GetEntityObjectsByQuery(query).FirstOrDefault();
                // A network that already has its own gate coordinator already has inter-network
                // communication set up, so a first import is refused with a business rule error.
                if (network != null && network.OwnGateCoordinator != null)
                {
                    throw new BusinessRuleException(string.Format(Resources.InternetworkCommunicationAlreadyExists, network.Number));
                }
                var importContent = repository.GetImportContent(request.NetworkNumber);
                InitImportHandler();
                LoadOperations(importContent, LoadType.InitialImport, request.NetworkNumber);

                notifier.NotifyAboutOperationStarted((uint)importHandler.ConvertersCount);
                bool successfulImportProcessing = importHandler.ProcessImport(request.NetworkNumber, request.AutoAcceptLinks);
                // The network is queried again after import processing, because processing can
                // create or change it; the copy found before the import can be null or out of
                // date.
                network = repository.GetEntityObjectsByQuery(query).FirstOrDefault();

                // If the query still finds no network here, this call throws, and the catch below
                // records both audit entries as failed.
                ModifyImportStateAfterProcessing(network, importContent, successfulImportProcessing);

                repository.Save();

                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
                eventsCache.Add(new ObjectEventData(network.Id, DomainModel.Network, DomainEventType.Modified));

                auditEventsLogger.CreateRecord(request.SessionId, request.NetworkName, JournalHelper.GetNetworkIdentifier(request.NetworkNumber), DomainModel.Network, AuditEventType.TrustedNetworkAddition, AuditEventState.Success);
                auditEventsLogger.CreateRecord(request.SessionId, request.NetworkName, JournalHelper.GetNetworkIdentifier(request.NetworkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Success);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, WinNccCategory.Import);
                notifier.NotifyAboutError(ex);
                auditEventsLogger.CreateRecord(request.SessionId, request.NetworkName, JournalHelper.GetNetworkIdentifier(request.NetworkNumber), DomainModel.Network, AuditEventType.TrustedNetworkAddition, AuditEventState.Fault);
                auditEventsLogger.CreateRecord(request.SessionId, request.NetworkName, JournalHelper.GetNetworkIdentifier(request.NetworkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Fault);
            }
            finally
            {
                // Completion is always reported, even after an error, so the client's progress
                // display is always closed.
                notifier.NotifyAboutOperationCompleted(true);
            }
        }

        /// <summary>
        /// Обработка информации поступившей по сетям
        /// </summary>
        /// <param name="request">Объект с информацией о сетях</param>
        /// <param name="sessionId">Уникальный идентификатор пользовательского сеанса</param>
        /// <exception cref="BusinessRuleException">Будут выброшены, если не выполняются бизнес-правила</exception>
        /// <exception cref="ArgumentException">Будут выброшены, если входящие аргументы не соответствуют условиям</exception>
        /// <exception cref="ComponentObjectModelException">Будут выброшены, если возникли ошибки компонентной модели объектов</exception>
        /// <exception cref="Exception">Будут выброшены, если возникли ошибки</exception>
        public void ProcessImport(ProcessImportRequest request, Guid sessionId)
        {
            if (request.AutoProcessing)
            {
                AutoProcessImport(request, sessionId);
                return;
            }
            ManualProcessImport(request, sessionId);
        }

        /// <summary>
        /// Загрузка и обработка в автоматическом режиме всей информации, пришедшей по сетям
        /// с минимальным взаимодействием с пользователем
        /// </summary>
        /// <param name="request">Объект с информацией о сетях</param>
        /// <param name="sessionId">Уникальный идентификатор пользовательской сессии</param>
        private void AutoProcessImport(ProcessImportRequest request, Guid sessionId)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.Import);
            
            // Networks are handled one at a time by index; an empty list reports a started
            // operation with a total of zero and then completes at once.
            var totalCount = (uint) request.NetworkNumbers.Count();
            if (request.AutoProcessing)
            {
                notifier.NotifyAboutOperationStarted(totalCount);
            }
            var processedNetworks = new List<int>();
            for (int i = 0; i < totalCount; i++)
            {
	            try
	            {
	                var networkNumber = request.NetworkNumbers.ElementAt(i);
	                var network = repository.GetNetworkByNumber(networkNumber);
	                if (network == null)
	                {
	                    notifier.NotifyAboutError(new Exception(string.Format(Resources.NetworkWithNumberNotFound, networkNumber)));
	                    continue;
	                }

	                var importContent = repository.GetImportContent(network.Number);
	                if (importContent == null)
	                {
	                    notifier.NotifyAboutError(new Exception(string.Format(Resources.ImportFileNotFound, networkNumber)));
	                    continue;
	                }

	                // Progress events from the handler are not wired in automatic mode; progress
	                // is reported per network instead, as i + 1 out of the total.
	                InitImportHandler(true);
	                LoadOperations(importContent, request.LoadType, networkNumber);
                    // This status can already be Fail before the import runs, so such a network is
                    // reported and skipped instead of being processed.
                    if (network.Import.ImportStatus == ImportStatus.ErrorData)
                    {
                        notifier.NotifyAboutError(
                            new Exception(string.Format(Resources.InputNetworkInformationContainsIncorrectData, networkNumber)));
                        continue;
                    }
                    
	                notifier.NotifyAboutOperationProgress(string.Format("{0}", network.Name), null, (uint)(i+1));

		            ExecuteProcessImport(network, importContent, request.AutoAcceptLinks);
                    UpdateEnvelopeStatus(networkNumber, repository, importContent);
                    processedNetworks.Add(networkNumber);
                    auditEventsLogger.CreateRecord(sessionId, network.Name, JournalHelper.GetNetworkIdentifier(networkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Success);
	            }
	           catch (Exception ex)
	           {
	               WinNccLogger.WriteError(ex, WinNccCategory.Import);
	               notifier.NotifyAboutError(ex);
	               // After a failure, the current network gets a failed audit entry unless it was
	               // already processed. The loop then goes on with the next network.
	               foreach (var networkNumber in request.NetworkNumbers.Skip(i).Take(1).Where(networkNumber => !processedNetworks.Contains(networkNumber)))
	               {
	                   var network = repository.GetNetworkByNumber(networkNumber);
	                   // The network can be missing, so its number is used as the name in the
	                   // audit entry.
	                   auditEventsLogger.CreateRecord(sessionId, network == null ? networkNumber.ToString() : network.Name, JournalHelper.GetNetworkIdentifier(networkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Fault);
	               }
	           }
            }
            notifier.NotifyAboutOperationCompleted(true);
        }

        private void ExecuteProcessImport(Network network, ImportContent importContent, bool autoAcceptLinks)
        {
            var successfulImportProcessing = importHandler.ProcessImport(network.Number, autoAcceptLinks);
            
            // The network is reloaded from the store after processing, so the state written next
            // is based on what the handler saved.
            repository.Refresh(network);

            ModifyImportStateAfterProcessing(network, importContent, successfulImportProcessing);
            
            // One save commits both the import state and any deletion of the previously processed
            // content.
            repository.Save();
        }

        /// <summary>
        /// Инициализирует объект для обработки операций
        /// </summary>
        private void InitImportHandler(bool autoProcessing = false)
        {
            importHandler = new ImportHandler();

            if (!autoProcessing)
            {
                importHandler.ImportProgressChanged += (sender, e) =>
                    {
                        notifier.NotifyAboutOperationProgress(null, (uint)e.CurrentIndex);
                    };
            }

            importHandler.ErrorMessageGenerated += (sender, e) =>
                {
                    notifier.NotifyAboutError(e.Message);
                };
        }

        /// <summary>
        /// Ообертка для загрузки и сохранения операций
        /// </summary>
        /// <param name="content">Импортируемое содержимое</param>
        /// <param name="loadType">Тип загрузки операций.</param>
        /// <param name="networkNumber">Номер сети с которой будут связаны операции</param>
        /// <exception cref="InformationConsistencyException">В случае отсутствия сетей получателей</exception>
        private void LoadOperations(ImportContent content, LoadType loadType, int networkNumber)
        {
            try
            {
                // Content that has no operations yet is analyzed first, so the handler has
                // operations to load.
                if (content.OperationsContainer == null)
                {
                    importAnalyzer.Analyze(content.NetworkNumber, null);
                }

                importHandler.LoadOperations(content);
            }
            catch (Exception)
            {
                // Only a regular import marks the network as failed and marks its envelope as a
                // loading error. The initial import and other load types just rethrow.
                if (loadType == LoadType.MFTP || loadType == LoadType.User)
                {
                    var network = repository.GetNetworkByNumber(content.NetworkNumber);

                    network.Import.SetImportStatus(ImportStatus.ErrorData, repository);

                    SetErrorEnvelopeEventStatus(content, networkNumber);

                    repository.Save();
                }

                // The original exception is always rethrown, so the caller still reports the error
                // and writes the audit entries.
                throw;
            }
        }

        /// <summary>
        /// Обработка информации конкретно указанной сети
        /// </summary>
        /// <param name="request">Объект с информацией о сети, информация которой обрабатывается</param>
        /// <param name="sessionId">Уникальный идентификатор пользовательского сеанса</param>
        /// <exception cref="BusinessRuleException">Будут выброшены, если не выполняются бизнес-правила</exception>
        /// <exception cref="ArgumentException">Будут выброшены, если входящие аргументы не соответствуют условиям</exception>
        /// <exception cref="ComponentObjectModelException">Будут выброшены, если возникли ошибки компонентной модели объектов</exception>
        /// <exception cref="Exception">Будут выброшены, если возникли ошибки</exception>
        private void ManualProcessImport(ProcessImportRequest request, Guid sessionId)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.Import);
            // Manual processing requires exactly one network number; Single throws on none or on
            // several, before the try block.
            var networkNumber = request.NetworkNumbers.Single();
            string networkName = null;

            try
            {
                var network = repository.GetNetworkByNumber(networkNumber);

                if (network == null)
                {
                    notifier.NotifyAboutError(new Exception(string.Format(Resources.NetworkWithNumberNotFound, networkNumber)));
                    return;
                }

                networkName = network.Name;
                var importContent = repository.GetImportContent(network.Number);

                if (importContent == null)
                {
                    notifier.NotifyAboutError(new Exception(string.Format(Resources.ImportFileNotFound, networkNumber)));
                    return;
                }

                InitImportHandler();
                LoadOperations(importContent, request.LoadType, networkNumber);

                notifier.NotifyAboutOperationStarted((uint)importHandler.ConvertersCount);

                ExecuteProcessImport(network, importContent, request.AutoAcceptLinks);
                UpdateEnvelopeStatus(networkNumber, repository, importContent);

                auditEventsLogger.CreateRecord(sessionId, networkName, JournalHelper.GetNetworkIdentifier(networkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Success);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, WinNccCategory.Import);

                notifier.NotifyAboutError(ex);
                // The name is still null when the lookup failed, so the network number is used in
                // its place.
                auditEventsLogger.CreateRecord(sessionId, networkName ?? networkNumber.ToString(), JournalHelper.GetNetworkIdentifier(networkNumber), DomainModel.Network, AuditEventType.ImportAcception, AuditEventState.Fault);
            }
            finally
            {
                notifier.NotifyAboutOperationCompleted(true);
            }
        }

        /// <summary>
        /// Корректирует информацию о состоянии сети после попытки загрузки идомления
        /// </summary>
        /// <param name="network">Объект типа <see cref="Network"/> с домлением</param>
        /// <param name="content">Тип контекта</param>
        /// <param name="successfulImportProcessing">Успешна ли загрузка и обработка справки</param>
        private void ModifyImportStateAfterProcessing(Network network, ImportContent content, bool successfulImportProcessing)
        {
            // A network with no import record gets a new one. The status is reset to None whether
            // processing succeeded or failed.
            var import = network.Import ?? new Import();
            import.LastAcceptedImportCreationDate = content.CreationDate.Value;
            import.SetImportStatus(ImportStatus.NoImport, repository);

            network.Import = import;

            if (!successfulImportProcessing)
            {
                // The processor is resolved with this pipeline's repository, so its changes go
                // into the same unit of work that is saved afterwards.
                var incomingImportProcessor = ServiceLocator.Current.Resolve<IncomingImportProcessor>(new DependencyOverride<IEntityRepository>(repository));
                incomingImportProcessor.ClearLastProcessedImport(network.Number);
            }
            else
            {
                // The old processed content is detached before it is deleted, so the import never
                // points to a deleted row. The current content then takes its place.
                if (import.LastProcessedImportContent != null)
                {
                    var oldIc = import.LastProcessedImportContent;
                    import.LastProcessedImportContent = null;
                    repository.Delete(oldIc);
                }

                import.LastProcessedImportContent = content;
            }
        }

        /// <summary>
        /// Обновление статуса состояния конверта.
        /// </summary>
        /// <param name="content"></param>
        /// <param name="networkNumber">Номер локальной сети</param>
        private void SetErrorEnvelopeEventStatus(ImportContent content, int networkNumber)
        {
            // The envelope status is updated only when a node with a task exists for the network
            // and the content names an envelope; otherwise nothing is written.
            var node = repository.GetNodeWithNccTask(networkNumber);
            if (node != null && !string.IsNullOrEmpty(content.EnvelopeName))
            {
                envelopeLogger.UpdateEnvelopeStatus(content.EnvelopeName, EnvelopeEventStatus.NotProcessed, node);
            }
        }

        /// <summary>
        /// Обновление статуса состояния конверта.
        /// </summary>
        /// <param name="networkNumber">Номер локальной сети</param>
        /// <param name="repository">Ссылка на хранилище</param>
        /// <param name="importContent">Импортируемый контент</param>
        private void UpdateEnvelopeStatus(int networkNumber, IEntityRepository repository, ImportContent importContent)
        {
            var node = repository.GetNodeWithNccTask(networkNumber);
            if (node != null && !string.IsNullOrEmpty(importContent.EnvelopeName))
            {
                envelopeLogger.UpdateEnvelopeStatus(importContent.EnvelopeName, EnvelopeEventStatus.Processed, node);
            }
        }

        #endregion Конвейер работы с обменом информацией
    }
}
