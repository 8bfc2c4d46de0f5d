/*
 * Exposes file and license operations to WCF clients; the service may run calls on several threads
 * at once. Each method resolves a worker from the service locator, hands it the request, and then
 * often pops the events that the worker collected in the events cache and publishes them to the
 * request's session. Most read operations turn failures into error events or empty results, while
 * NotifyReceiptArrived, ReceiveImport, ReceiveIncomingPackage and CheckLicense let exceptions
 * reach the caller. Long operations first take a server or complex block and store the session id,
 * then release both in finally blocks.
 */
using System;
using System.Data;
using System.IO;
using System.ServiceModel;

using Lantevan.WinNcc.Communication.Server.NetworkImportManager;
using Lantevan.WinNcc.Communication.Server.NetworkStatistic;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Communication.Server.Pipelines.Packages;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.Wrappers;

namespace Lantevan.WinNcc.Server
{
    using Lantevan.WinNcc.Communication.Server;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;
    using Lantevan.WinNcc.Envelopes;
    using Lantevan.WinNcc.NetworkExport;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.LicenseManager;
    using Unity;
    using Unity.Resolution;

    using ServiceLocator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;

    /// <summary>
    /// Сервис передачи файлов.
    /// </summary>
    [ServiceBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false, MaxItemsInObjectGraph = int.MaxValue, ConfigurationName = "FileTransferService")]
    [ServiceErrorBehavior]
    public class FileTransferService : BaseService, IFileTransferService
    {
        #region Методы

        /// <summary>
        /// Проверка лицензии.
        /// </summary>
        /// <param name="licenseContent">
        /// Содержимое лицензии.
        /// </param>
        /// <returns>
        /// Содержит сведения о лицензии.
        /// </returns>
        public LicenseInfoAfterCheck CheckLicense(LicenseContent licenseContent)
        {
            // Unlike the other license methods, this one has no catch, so any failure of the
            // controller reaches the client as a fault.
            WinNccLogger.WriteMethodParameters(licenseContent, WinNccCategory.LicenseProcessing);
            using (var lController = ServiceLocator.Current.Resolve<LicenseController>())
            {
                return lController.CheckLicense(licenseContent);
            }
        }

        /// <summary>
        /// Получение вложенного файла.
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        /// <returns>
        /// Поток с вложенным файлом.
        /// </returns>
        public FileStreamData GetEnvelopeRecordContent(EnvelopeRecordContentRequest request)
        {
            // Stays null when the processor throws, so on failure the client gets a null result
            // and learns the reason only from the error event.
            FileStreamData result = null;

            WinNccLogger.WriteMethodParameters(request, "Journal");
            try
            {
                var envelopeRecordContentProcessor = ServiceLocator.Current.Resolve<EnvelopeRecordContentProcessor>();
                // The session id is passed with the record id, so the processor gets the record in
                // the context of the session that asked for it.
                result = envelopeRecordContentProcessor.GetEnvelopeRecordContent(request.EnvelopeRecordContentId, request.SessionId);
            }
            catch (Exception ex)
            {
                // The error goes back to the caller's session and request as an information event
                // instead of a fault.
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId,
                    new InformationData { Message = ex.Message, MessageType = MessageType.Error });
            }

            return result;
        }

        /// <summary>
        /// Получение файла экспорта.
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        /// <returns>
        /// Поток с файлом экспорта.
        /// </returns>
        public FileStreamData GetExportFile(NetworkRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.Export);

            try
            {
                // The loader is disposed after GetExportFile has built its result, on success and
                // on failure.
                using (var nevExportLoader = ServiceLocator.Current.Resolve<ExportFileLoader>())
                {
                    return nevExportLoader.GetExportFile(request);
                }
            }
            catch (Exception ex)
            {
                // The error is reported to the session as an event, and control then falls through
                // to the placeholder result below.
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId,
                    new InformationData { Message = ex.Message, MessageType = MessageType.Error });
            }

            // Reached only after an exception. It returns an empty stream with HasContent false
            // and an empty name, so the client gets a usable object tagged with its own request
            // and session ids.
            return new FileStreamData()
            {
                Content = new MemoryStream(),
                Name = string.Empty,
                RequestId = request.RequestId,
                SessionId = request.SessionId,
                HasContent = false
            };
        }

        /// <summary>
        /// Получение информации о лицензии.
        /// </summary>
        /// <param name="licenseContent">
        /// Содержимое лицензии.
        /// </param>
        /// <returns>
        /// Содержит сведения об ограничениях лицензии.
        /// </returns>
        public LicenseInfoAfterCheck GetLicenseConstraints(LicenseContent licenseContent)
        {
            WinNccLogger.WriteMethodParameters(licenseContent, WinNccCategory.LicenseProcessing);

            try
            {
                using (var lController = ServiceLocator.Current.Resolve<LicenseController>())
                {
                    return lController.GetLicenseConstraints(licenseContent);
                }
            }
            catch (LicenseException ex)
            {
                // A LicenseException is logged, and its message is passed back in ErrorMessage so
                // the client can show why the license was rejected.
                WinNccLogger.WriteError(ex, WinNccCategory.LicenseProcessing);

                return new LicenseInfoAfterCheck()
                {
                    RequestId = licenseContent.RequestId,
                    SessionId = licenseContent.SessionId,
                    ErrorMessage = ex.Message
                };
            }
            catch (Exception ex)
            {
                // Any other exception is logged only. The result carries just the ids and no
                // ErrorMessage, so the client sees no reason. No event is raised in either catch.
                WinNccLogger.WriteError(ex, WinNccCategory.LicenseProcessing);

                return new LicenseInfoAfterCheck()
                {
                    RequestId = licenseContent.RequestId,
                    SessionId = licenseContent.SessionId
                };
            }
        }

        /// <summary>
        /// Получение файла лицензи.
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        /// <returns>
        /// Поток с содержимым лицензии.
        /// </returns>
        public FileStreamDataCollection GetLicenseFile(NetworkRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.LicenseProcessing);

            try
            {
                using (var lController = ServiceLocator.Current.Resolve<LicenseController>())
                {
                    return lController.GetLicenseFile(request);
                }
            }
            catch (Exception ex)
            {
                // As with the export file, the failure is published as an error event and an empty
                // placeholder is returned instead of a fault.
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId,
                    new InformationData { Message = ex.Message, MessageType = MessageType.Error });
            }

            // A one-element collection whose single item has an empty stream and HasContent false,
            // so clients that walk the collection still find one entry.
            return new FileStreamDataCollection(new[] 
            {
                new FileStreamData
                {
                    Content = new MemoryStream(),
                    RequestId = request.RequestId,
                    SessionId = request.SessionId,
                    HasContent = false
                }
            });
        }

        /// <summary>
        /// Формирует отчет о структуре сети
        /// </summary>
        /// <returns>
        /// Возвращает клиенту данные сформированного отчета
        /// </returns>
        public FileStreamData GetNetworkStructureReport()
        {
            // The storage is created directly rather than resolved, and it builds the report
            // stream that is returned to the client.
            var networkStructureStorage = new NetworkStructureStorage();
            var streamReport = networkStructureStorage.Read();

            // The method takes no request, so the result carries the persisted session id of the
            // service instead of a caller-supplied one.
            var result = new FileStreamData
            {
                Content = streamReport,
                SessionId = PersistedSessionId
            };

            var context = OperationContext.Current;
            // The returned stream is still read after this method returns, so it is closed only
            // once the operation completes. Closing it earlier would cut off the transfer, and
            // never closing it would leak the stream.
            context.OperationCompleted +=
                delegate
                {
                    // The report storage may yield no stream, so the null check keeps the
                    // completion handler from throwing.
                    if (result.Content != null)
                    {
                        result.Content.Close();
                    }
                };

            return result;
        }

        /// <summary>
        /// Уведомление о приходе квитанции.
        /// </summary>
        /// <param name="information">
        /// Информация о конверте.
        /// </param>
        public void NotifyReceiptArrived(ReceiptEnvelopeInformation information)
        {
            // The ParameterOverride supplies the envelope information as the processor's
            // constructor argument named receiptEnvelopeInfo. The using disposes the processor
            // even when processing throws.
            using (var receiptProcessor = ServiceLocator.Current.Resolve<ReceiptProcessor>(new ParameterOverride("receiptEnvelopeInfo", information)))
            {
                try
                {
                    receiptProcessor.ProcessReceipt();

                    // Events that the processing stored in the shared cache are popped and
                    // published. Guid.Empty is used for both ids because a receipt notice belongs
                    // to no client session or request.
                    var events = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                    SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, events);
                }
                catch (Exception e)
                {
                    // The log names the transport envelope so that the failing receipt can be
                    // found. Events already cached are not popped on this path.
                    WinNccLogger.WriteError(e, string.Format("Ошибка при обработке конверта {0}", information.TransportEnvelopeName), "ReceiveEnvelopes");
                        
                    // The exception is rethrown after logging, so the caller is told that the
                    // receipt was not processed.
                    throw;
                }
            }
        }

        /// <summary>
        /// Обработка пакета обновления программной части.
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        public void ProcessSoftwareUpdate(SoftwareUpdateFileContainer request)
        {
            // The session id is kept for the whole update, and the finally block clears it on
            // success and on failure.
            StorePersistedSessionId(SessionId);

            // Taken before the try block, so the success and the fault audit entries name the same
            // operation.
            var operationNameForAudit = request.SelectedSoftwareUpdateType.GetResourceDescription();

            // The notifier is tied to this session, this request and the SaveSoftwareUpdate
            // operation type, so progress from the wrapper reaches the client that started the
            // update.
            var notifier = new OperationProgressNotifier(SingletonEventPublisher.Instance,
                                                         ServiceLocator.Current.Resolve<IEventsCache>(),
                                                         SessionId,
                                                         request.RequestId,
                                                         LongRunningOperationType.SaveSoftwareUpdate);

            try
            {
                var softwareUpdateWrapper = new SoftwareUpdateWrapper(notifier, request, request.SelectedSoftwareUpdateType);
                softwareUpdateWrapper.Process();

                // The success audit entry is written only when Process returns without throwing.
                LogAuditAction(
                    operationNameForAudit,
                    null,
                    AuditEventType.SoftwareUpdateDownload,
                    AuditEventState.Success);
            }
            catch (Exception ex)
            {
                // Update errors reach the session through the wrapper's notifier; here they are
                // logged and audited as failed, not rethrown, so the caller gets no fault.
                WinNccLogger.WriteError(ex, "Ошибка при загрузке обновления", "SoftwareUpdating");

                // The failure is audited with the same operation name and event type, differing
                // only in the Fault state.
                LogAuditAction(
                    operationNameForAudit,
                    null,
                    AuditEventType.SoftwareUpdateDownload,
                    AuditEventState.Fault);
            }
            finally
            {
                // Runs on both paths, so a failed update never leaves the session id stored.
                ClearPersistedSessionId();
            }
        }

        /// <summary>
        /// Ввод импортируемых данных.
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        public void ReceiveImport(NetworkInteractionData request)
        {
            // Requests the NetworkExchange complex block under this request's id. If it cannot be
            // taken, the import is dropped silently, with no event and no fault.
            if (!SetComplexBlock(request.RequestId, InternalLockState.NetworkExchange, true))
            {
                return;
            }

            try
            {
                // The DependencyOverride injects the singleton publisher wherever the loader needs
                // an IEventPublisher, so its events reach the same publisher used below.
                var eventPublisher = SingletonEventPublisher.Instance;
                var networkInteractionDataLoader =
                    ServiceLocator.Current.Resolve<NetworkInteractionDataLoader>(
                        new DependencyOverride<IEventPublisher>(eventPublisher));

                networkInteractionDataLoader.LoadImport(request);
                
                // Reached only if LoadImport succeeds. An exception skips publishing, propagates
                // to the caller, and still releases the block.
                var events = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId, events);
            }
            finally
            {
                // Releases the block taken above. The early return happens before the try, so the
                // release runs only when the block was actually set.
                ReleaseComplexBlock();
            }
        }

        /// <summary>
        /// Ввод входящего пакета клиента.
        /// </summary>
        /// <param name="package">
        /// Параметры запроса.
        /// </param>
        public void ReceiveIncomingPackage(IncomingPackageData package)
        {
            var stat = ServiceLocator.Current.Resolve<Core.IStatisticsController<StatisticsKeyForNccService>>();
            // The arrival is counted before processing, so packages that later fail still appear
            // in the statistics.
            stat.Pulse(package.EnvelopeFileName, StatisticsKeyForNccService.GetRplToNccService);

            var eventPublisher = SingletonEventPublisher.Instance;
            // Resolved before the try block, so the finally block can use it even when Process
            // throws.
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            var processor = ServiceLocator.Current.Resolve<IIncomingPackageDataProcessor>();
            try
            {
                processor.Process(eventPublisher, package);
            }
            finally
            {
                // Cached events are published even when processing fails. The exception then keeps
                // propagating to the caller after they are sent.
                var events = eventsCache.PopEventsData();
                eventPublisher.RaiseEvents(package.SessionId, package.RequestId, events);
            }
        }

        /// <summary>
        /// Обновление лицензии
        /// </summary>
        /// <param name="request">
        /// Параметры запроса.
        /// </param>
        /// <returns>
        /// Содержит результат загрузки эл.ключа.
        /// </returns>
        public LicenseUpdateResult UpdateLicense(LicenseContent request)
        {
            WinNccLogger.WriteMethodParameters(request, WinNccCategory.LicenseProcessing);

            // Takes the server block and passes a timeout message. If the block is refused, the
            // method returns failure before the try block, so it neither stores the session id nor
            // clears a block it does not hold.
            if (!serverStateService.EnableServerBlock(Communication.Server.Properties.Resources.WaitingTimeoutForProcessOfLoadingLicenseExceedOperationWillBeCanceled, request.SessionId, request.RequestId))
            {
                return new LicenseUpdateResult { Success = false };
            }

            StorePersistedSessionId(SessionId);
            try
            {
                // License update and network number registration run in one ReadCommitted
                // transaction. Complete is reached only when both steps succeed, so an exception
                // skips it.
                using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                {
                    using (var lController = ServiceLocator.Current.Resolve<LicenseController>())
                    {
                        lController.UpdateLicense(request);

                        // Only on a first load is the own network number read from the freshly
                        // loaded license and registered in the container under the name
                        // OwnNetworkNumber.
                        if (request.IsFirstLoad)
                        {
                            var ownNetworkNumber = ServiceLocator.Current.Resolve<LicenseContainer>().LicenseInfo.NetworkInformation.NetworkNumber;
                            ServiceLocator.Current.RegisterInstance("OwnNetworkNumber", ownNetworkNumber);
                        }

                        scope.Complete();
                    }
                }

                // Events are popped and published only after the transaction scope has been left.
                var events = ServiceLocator.Current.Resolve<IEventsCache>().PopEventsData();
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId, events);

                LogAuditAction(
                    AuditEventsLoggerConsts.OwnNetworkDescription,
                    null,
                    AuditEventType.LicenseUpdate,
                    AuditEventState.Success);
                
                // Success is reported only after the commit path, the event publishing and the
                // audit entry have all completed.
                return new LicenseUpdateResult { Success = true };
            }
            catch (Exception ex)
            {
                // Every failure, including those from the transaction or the container
                // registration, is reported to the session as an error event, audited as a fault,
                // and returned as Success false instead of a fault.
                SingletonEventPublisher.Instance.RaiseEvents(request.SessionId, request.RequestId, new InformationData
                    {
                        Message = ex.Message,
                        MessageType = MessageType.Error
                    });

                LogAuditAction(
                    AuditEventsLoggerConsts.OwnNetworkDescription,
                    null,
                    AuditEventType.LicenseUpdate,
                    AuditEventState.Fault);

                return new LicenseUpdateResult { Success = false };
            }
            finally
            {
                // The server block and the persisted session id are released on both paths. Both
                // were set only after the block was granted.
                serverStateService.ClearServerBlock();
                ClearPersistedSessionId();
            }
        }
        #endregion
    }
}
