/*
 * Updates server-side records when a delivery receipt arrives for an envelope the server sent
 * earlier. ProcessReceipt loads the original envelope and its journal record by the request
 * envelope name, then ProcessReceiptForEnvelope branches on the receipt's command type. Export
 * receipts mark the matching export as delivered. Dictionary, key and software-update receipts
 * update the sender node and any previous-coordinator handover records. Journal entries for the
 * receipt itself are written on thread-pool tasks that run separately from the caller, using the
 * journal record found at the start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Envelopes;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.Edm.Repositories;
using System.Threading.Tasks;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Процессор квитанции
    /// </summary>
    public class ReceiptProcessor : IDisposable
    {
        /// <summary>
        /// Entity store shared by every step; all node, export and previous-coordinator changes go
        /// through it and are committed with its Save.
        /// </summary>
        private readonly IEntityRepository entityRepository;

        /// <summary>
        /// Parsed receipt header (command type, sender address, inner network id, envelope names)
        /// that every decision in this class reads.
        /// </summary>
        private readonly ReceiptEnvelopeInformation receiptEnvelopeInfo;

        /// <summary>
        /// Journal store; it is disposed by Dispose, unlike the entity repository.
        /// </summary>
        private readonly IJournalRepository repository;
        
        /// <summary>
        /// Only stores its arguments; no lookups happen until ProcessReceipt is called.
        /// </summary>
        public ReceiptProcessor(ReceiptEnvelopeInformation receiptEnvelopeInfo, IJournalRepository repository, IEntityRepository entityRepository)
        {
            this.entityRepository = entityRepository;
            this.receiptEnvelopeInfo = receiptEnvelopeInfo;
            this.repository = repository;
        }

        /// <summary>
        /// Single public entry point; call it once per receipt, then Dispose.
        /// </summary>
        public void ProcessReceipt()
        {
            var envelopeLoader = new EnvelopeLoader();
            // Either lookup may come back null; ProcessReceiptForEnvelope handles a missing
            // envelope or a missing record.
            var envelope = envelopeLoader.LoadContext(receiptEnvelopeInfo.RequestEnvelopeName, entityRepository);
            var envelopeRecord = repository.GetEnvelopeRecordByTransportName(receiptEnvelopeInfo.RequestEnvelopeName);
            this.ProcessReceiptForEnvelope(envelope, envelopeRecord);
        }

        public void Dispose()
        {
            if (repository != null)
            {
                repository.Dispose();
            }
        }

        /// <summary>
        /// Uses its own repository without events, so the node is reloaded by id there and the
        /// change event is raised by hand after that save.
        /// </summary>
        private void ChangeDictionaryKeyInfoStatusForNode(int receiptSenderNodeId)
        {
            using (var repo = RepositoryFactory.CreateWithoutEvents())
            {
                var node = repo.GetById<NetworkNode>(receiptSenderNodeId);
                // Only nodes in the Delivered or Sent state move on; Accepted, CannotBeAccepted
                // and other states are left unchanged and raise no event.
                if (node.SummaryKeyInfoState == SummaryKeyInfoState.Delivered || node.SummaryKeyInfoState == SummaryKeyInfoState.Sent)
                {
                    var summaryKeyInfoStatus = this.GetNewDictionaryOrDistributiveStatus(node.SummaryKeyInfoState, this.receiptEnvelopeInfo.EnvelopeCommandType);
                    node.SetSummaryKeyInfoState(summaryKeyInfoStatus);
                    repo.Save();
                    var eventData = new SummaryKeyInfoStateEventData(receiptSenderNodeId, node.GetDomainModel());
                    // The event is raised only after Save succeeds, so subscribers see the stored
                    // state.
                    SingletonEventPublisher.Instance.RaiseEvents(Guid.Empty, Guid.Empty, new BaseEventData[] { eventData });
                }
            }
        }

        /// <summary>
        /// Finds the export by its envelope name and sets it to Delivered. When no export matches,
        /// it logs a warning and returns without throwing.
        /// </summary>
        private void ChangeExportStatus(string envelopeName)
        {
            var query = new QueryObject { TargetType = DomainModel.Export };
            query.Filters["EnvelopeName"] = envelopeName;
            // If several exports share the name, only the first returned is updated.
            var export = entityRepository.GetEntityObjectsByQuery<Export>(query).FirstOrDefault();
            if (export == null)
            {
                WinNccLogger.WriteWarning(string.Format("Получен конверт {0} о доставке экспорта, записи о котором отсутствует в базе.", envelopeName), "Export");
                return;
            }
            export.SetExportStatus(ExportStatus.Delivered);
            this.entityRepository.Save();
        }

        /// <summary>
        /// Nodes with no SoftwareUpdateType are skipped entirely. For any other node the timestamp
        /// is refreshed even when the command type matches no case below (for example Anup2Cmd), in
        /// which case the status stays as it was.
        /// </summary>
        private void ChangeSoftwareUpdateStatusForNode(NetworkNode receiptSenderNode)
        {
            if (!receiptSenderNode.SoftwareUpdateType.HasValue)
            {
                return;
            }

            receiptSenderNode.SoftwareStatusDateUpdated = DateTime.Now;
            // Changes are made on the tracked entity only; the caller saves them.
            switch (receiptEnvelopeInfo.EnvelopeCommandType)
            {
                case EnvelopeCommandType.SoftwareUpdateInformationDelivered:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.Delivered;
                    break;
                case EnvelopeCommandType.Anup0Cmd:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.Delivered;
                    break;
                case EnvelopeCommandType.UpdateInformationWasExecutedInWrongOrder:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.NotReceivedUpdate;
                    break;
                case EnvelopeCommandType.UpdateInformationExecuted:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.ReceivedUpdate;
                    break;
                case EnvelopeCommandType.NAckSWCmd:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.NotReceivedUpdate;
                    break;
                case EnvelopeCommandType.TransportUpdateResultReceived:
                    receiptSenderNode.SoftwareUpdateStatus = SoftwareUpdateStatus.Delivered;
                    break;
            }
        }

        /// <summary>
        /// Writes a journal entry of type Receipt for this receipt. It returns without writing when
        /// no journal record was found for the request envelope.
        /// </summary>
        private void CreateEnvelopeRecord(EnvelopeRecord envelopeRecord, EnvelopeEventStatus envelopeStatus)
        {
            if (envelopeRecord == null)
            {
                return;
            }
            var envInformation = new EnvelopeInformation(this.receiptEnvelopeInfo.TransportEnvelopeName, new[]
                                                                                                  {
                                                                                                      new EnvelopePrivateHeader
                                                                                                          {
                                                                                                              // X12 gives 12 upper-case hex digits, zero-padded;
                                                                                                              // sender address 0xA100000042 becomes
                                                                                                              // "00A100000042".
                                                                                                              NetworkAdress = this.receiptEnvelopeInfo.SenderAddress.ToString("X12"),
                                                                                                              TransportEnvelopeName = this.receiptEnvelopeInfo.RequestEnvelopeName
                                                                                                          }
                                                                                                  });
            // The logger is resolved fresh and disposed after each entry, because this runs on a
            // thread-pool task apart from the caller.
            using (var envelopeLogger = ServiceLocator.Current.Resolve<IEnvelopeLogger>())
            {
                envelopeLogger.CreateEnvelopeRecord(
                    envInformation, 
                    EnvelopeType.Receipt, 
                    envelopeStatus, 
                    null, 
                    new Dictionary<string, object> { { "ReceiptEnvelopeName", receiptEnvelopeInfo.RequestEnvelopeName } },
                    receiptEnvelopeInfo.RequestEnvelopeName
                    );
            }
        }

        /// <summary>
        /// Removes a completed previous-coordinator record, checks whether the old coordinator
        /// needs its dictionaries resent, and only then commits.
        /// </summary>
        private void DeletePreviousCoordinators(PreviousCoordinator previousCoordinator, int networkNumber)
        {
            // защита от удаления и дальнейшего обновления объекта в сессии nhibernate
            var pcNumber = previousCoordinator.PreviousCoordinatorNumber;
            previousCoordinator.NetworkNode = null; 
            entityRepository.Delete(previousCoordinator);
            ResendDictionariesForCoordinatorIfItIsNotPreviousCoordinatorForAnyNode(networkNumber, pcNumber);
            // One Save commits both the deletion and any changes made by the resend.
            entityRepository.Save();
        }

        /// <summary>
        /// Resends only when the repository reports a count of exactly 1; 0 or more than 1 skip it,
        /// as does a coordinator not found in the given network.
        /// </summary>
        private void ResendDictionariesForCoordinatorIfItIsNotPreviousCoordinatorForAnyNode(int networkNumber, int previousCoordinatorNumber)
        {
            var count = entityRepository.GetPreviousCoordinators(previousCoordinatorNumber);
            if (count == 1)
            {
                var previousCoordinatorForDistribution = entityRepository.GetCoordinatorByNumberInsideNetwork(networkNumber, previousCoordinatorNumber);
                if (previousCoordinatorForDistribution != null)
                {
                    previousCoordinatorForDistribution.ResendDictionaries(entityRepository);
                }
            }
        }

        /// <summary>
        /// Maps a receipt command to the journal status. Any command not listed gives None, which
        /// makes ProcessReceiptForEnvelope log an error instead of writing a journal entry.
        /// </summary>
        private EnvelopeEventStatus GetEnvelopeEventStatus(EnvelopeCommandType receiptEnvelopeCommandInfoType)
        {
            switch (receiptEnvelopeCommandInfoType)
            {
                    case EnvelopeCommandType.SoftwareUpdateInformationDelivered:
                        return EnvelopeEventStatus.Delivered;
                    case EnvelopeCommandType.Anup0Cmd:
                        return EnvelopeEventStatus.Delivered;
                    case EnvelopeCommandType.UpdateInformationWasExecutedInWrongOrder:
                        return EnvelopeEventStatus.NotReceivedUpdate;
                    case EnvelopeCommandType.UpdateInformationExecuted:
                        return EnvelopeEventStatus.ReceivedUpdate;
                    case EnvelopeCommandType.NAckSWCmd:
                        return EnvelopeEventStatus.NotReceivedUpdate;
                    case EnvelopeCommandType.Anup2Cmd:
                        return EnvelopeEventStatus.Delivered;
                    case EnvelopeCommandType.TransportUpdateResultReceived:
                        return EnvelopeEventStatus.Delivered;
                default:
                    return EnvelopeEventStatus.None;
            }
        }

        /// <summary>
        /// Any command not listed returns the old status unchanged. So with old status Sent and
        /// command Anup0Cmd the node stays Sent.
        /// </summary>
        private SummaryKeyInfoState GetNewDictionaryOrDistributiveStatus(SummaryKeyInfoState oldStatus, EnvelopeCommandType receiptEnvelopeCommandInfoType)
        {
            var newStatus = oldStatus;
            switch (receiptEnvelopeCommandInfoType)
            {
                case EnvelopeCommandType.SentFilesAck: //Подтверждение получения словаря
                    newStatus = SummaryKeyInfoState.Delivered;
                    break;
                case EnvelopeCommandType.DictionaryReceived: //Подтверждение установки словаря
                    newStatus = SummaryKeyInfoState.Accepted;
                    break;
                case EnvelopeCommandType.UpdateInformationWasExecutedInWrongOrder:
                case EnvelopeCommandType.UpdateInformationExecuted:
                case EnvelopeCommandType.NAckSWCmd:
                    newStatus = SummaryKeyInfoState.Accepted;
                    break;
                case EnvelopeCommandType.NAckLicCmd: //Подтверждение невозможности предъявления предъявленных словарей (код команды 204)
                    newStatus = SummaryKeyInfoState.CannotBeAccepted;
                    break;
            }
            return newStatus;
        }

        private NetworkNode GetSenderNodeByAddress()
        {
            // Bits 32 to 47 of the 48-bit sender address hold the coordinator number. For
            // 0x00A100000042, masking gives 0x00A100000000 and shifting by 32 gives 0xA1 = 161.
            // Values of 0x8000 and above wrap to negative in the short cast.
            var coordinatorNumber = (short)((this.receiptEnvelopeInfo.SenderAddress & 0xFFFF00000000L) >> 32);
            // May return null when no node matches; the caller then stops without changes.
            return entityRepository.GetNetworkNodeByInnerNetworkId(coordinatorNumber, receiptEnvelopeInfo.InnerNetworkIdentifier);
        }

        /// <summary>
        /// Selects the command types handled by ProcessAnswerToDictionariesKeyInfoOrSWUpdate. It
        /// lists the same commands that GetEnvelopeEventStatus maps to a non-None status.
        /// </summary>
        private bool IsAnswerToDictonariesKeyInfoOrSWUpdate(EnvelopeCommandType envelopeCommandType)
        {
            switch (envelopeCommandType)
            {
                case EnvelopeCommandType.SoftwareUpdateInformationDelivered:
                case EnvelopeCommandType.Anup0Cmd:
                case EnvelopeCommandType.UpdateInformationWasExecutedInWrongOrder:
                case EnvelopeCommandType.UpdateInformationExecuted:
                case EnvelopeCommandType.NAckSWCmd:
                case EnvelopeCommandType.Anup2Cmd:
                case EnvelopeCommandType.TransportUpdateResultReceived:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Both the command type and the envelope content must indicate an export; an export
        /// command on any other content falls through to the next branch.
        /// </summary>
        private bool IsAnswerToExport(EnvelopeCommandType envelopeCommandType, EnvelopeContentType envelopeContentType)
        {
            return ((envelopeCommandType == EnvelopeCommandType.AckExpFilesCmd) || (envelopeCommandType == EnvelopeCommandType.AckPrimExpFiles_Cmd)) && (envelopeContentType == EnvelopeContentType.Export);
        }

        /// <summary>
        /// True only when a coordinator confirms installing a directories envelope; it is then the
        /// new coordinator side of a handover.
        /// </summary>
        private bool NeedsUpdateNewCoordinatorStateForPreviousCoordinators(EnvelopInfo envelope, NetworkNode receiptSenderNode)
        {
            return receiptSenderNode is Coordinator && envelope.ContentType == EnvelopeContentType.Directories && receiptEnvelopeInfo.EnvelopeCommandType == EnvelopeCommandType.DictionaryReceived;
        }

        /// <summary>
        /// True when the sender has a previous-coordinator record tied to this exact directories
        /// envelope and the receipt confirms installation.
        /// </summary>
        private bool NeedsUpdateNetworkNodeStateForPreviousCoordinators(EnvelopInfo envelope, PreviousCoordinator previousCoordinator)
        {
            return previousCoordinator != null 
                && previousCoordinator.NetworkNodeDictionaryEnvelopeName == envelope.Name
                && envelope.ContentType == EnvelopeContentType.Directories 
                && receiptEnvelopeInfo.EnvelopeCommandType == EnvelopeCommandType.DictionaryReceived;
        }

        /// <summary>
        /// Order matters here. The sender must be known and be a current recipient; then handover
        /// records are updated and saved. Only after that do the separate dictionary-status save
        /// and the software-update status run.
        /// </summary>
        private void ProcessAnswerToDictionariesKeyInfoOrSWUpdate(EnvelopInfo envelope)
        {
            var receiptSenderNode = this.GetSenderNodeByAddress();
            if (receiptSenderNode == null)
            {
                return;
            }
            // A false result here ends processing silently, so no node state changes.
            if (!this.ReceiptSenderIsAmongEnvelopeRecipients(envelope))
            {
                return; // квитанции могут приходить и от агентов прочитавших конверт ранее (грузовые конверты прогоняются по всей сети)
            }
            if (NeedsUpdateNewCoordinatorStateForPreviousCoordinators(envelope, receiptSenderNode))
            {
                UpdateNewCoordinatorStateForPreviousCoordinators(receiptSenderNode, envelope.Name);
            }
            LoadCoordinatorPropertyIfNeed(receiptSenderNode);
            // The sender node's id is used as the previous-coordinator id, so a record exists only
            // for nodes that changed coordinator.
            UpdateForPreviousCoordinators(receiptSenderNode.NetworkNumber, receiptSenderNode, envelope);
            entityRepository.Save();
            // Directories, node keys and user keys all share the node's single summary key-info
            // state.
            if (envelope.ContentType == EnvelopeContentType.Directories || envelope.ContentType == EnvelopeContentType.NodeKeys || envelope.ContentType == EnvelopeContentType.UserKeys)
            {
                this.ChangeDictionaryKeyInfoStatusForNode(receiptSenderNode.Id);
            }
            if (envelope.ContentType == EnvelopeContentType.SoftwareUpdate)
            {
                // The node is reloaded first so the software status is applied to current data,
                // not to the copy read before the earlier saves.
                entityRepository.Refresh(new EntityKeyObject[] { receiptSenderNode });
                ChangeSoftwareUpdateStatusForNode(receiptSenderNode);
                entityRepository.Save();
            }
        }

        /// <summary>
        /// Workstations and endpoints get their Coordinator reference loaded before the handover
        /// update; other node types are left as they are.
        /// </summary>
        private void LoadCoordinatorPropertyIfNeed(NetworkNode receiptSenderNode)
        {
            var wks = receiptSenderNode as Workstation;
            if (wks != null)
            {
                entityRepository.LoadProperty(wks.Coordinator);
            }
            else
            {
                var ep = receiptSenderNode as Endpoint;
                if (ep != null)
                {
                    entityRepository.LoadProperty(ep.Coordinator);
                }
            }
        }

        /// <summary>
        /// Dispatches a receipt. With no envelope it only journals the receipt as None. Export
        /// answers mark delivery, dictionary or update answers update nodes, and any other command
        /// type does nothing.
        /// </summary>
        private void ProcessReceiptForEnvelope(EnvelopInfo envelope, EnvelopeRecord envelopeRecord)
        {
            if (envelope == null)
            {
                if (envelopeRecord != null)
                {
                    // Task.Run is not awaited, so journaling runs in parallel and its exceptions
                    // never reach the caller.
                    System.Threading.Tasks.Task.Run(() => { this.CreateEnvelopeRecord(envelopeRecord, EnvelopeEventStatus.None); });
                }
                return;
            }
            if (IsAnswerToExport(receiptEnvelopeInfo.EnvelopeCommandType, envelope.ContentType))
            {
                try
                {
                    ChangeExportStatus(receiptEnvelopeInfo.RequestEnvelopeName);
                    // Journaling starts only when the export update did not throw; a
                    // BusinessRuleException is logged and skips the journal entry.
                    System.Threading.Tasks.Task.Run(() => { this.CreateEnvelopeRecord(envelopeRecord, EnvelopeEventStatus.Delivered); });
                }
                catch (BusinessRuleException e)
                {
                    WinNccLogger.WriteError(e, "Export");
                }
            }
            else if (IsAnswerToDictonariesKeyInfoOrSWUpdate(receiptEnvelopeInfo.EnvelopeCommandType))
            {
                try
                {
                    ProcessAnswerToDictionariesKeyInfoOrSWUpdate(envelope);
                }
                finally
                {
                    // Runs in finally, so the receipt is journaled or the error logged even when
                    // node processing throws; that exception still propagates afterwards.
                    var envelopeStatus = GetEnvelopeEventStatus(receiptEnvelopeInfo.EnvelopeCommandType);
                    if (envelopeStatus != EnvelopeEventStatus.None)
                    {
                        System.Threading.Tasks.Task.Run(() => { this.CreateEnvelopeRecord(envelopeRecord, envelopeStatus); });
                    }
                    else
                    {
                        WinNccLogger.WriteError(string.Format("Код команды {0} не соответствует типу содержимого конверта {1}", (int)receiptEnvelopeInfo.EnvelopeCommandType, envelope.ContentType), "Dictionary");
                    }
                }
            }
        }

        private bool ReceiptSenderIsAmongEnvelopeRecipients(EnvelopInfo envelope)
        {
            return entityRepository.IsEnvelopeLast(envelope.Id, envelope.ContentType, receiptEnvelopeInfo.InnerNetworkIdentifier);
        }
        
        /// <summary>
        /// A handover record carries two flags, one for the node and one for the new coordinator.
        /// Whichever side confirms second finds the other flag set and deletes the record; the
        /// first side only sets its own flag.
        /// </summary>
        private void UpdateForPreviousCoordinators(int networkNumber, NetworkNode receiptSenderNode, EnvelopInfo envelope)
        {
            var previousCoordinator = entityRepository.GetById<PreviousCoordinator>(receiptSenderNode.Id);
            if (NeedsUpdateNetworkNodeStateForPreviousCoordinators(envelope, previousCoordinator))
            {
                // A nullable flag compared with true, so null counts as not updated.
                if (previousCoordinator.NewCoordinatorUpdated == true)
                {
                    DeletePreviousCoordinators(previousCoordinator, networkNumber);
                }
                else
                {
                    previousCoordinator.SetNetworkNodeUpdated();
                }
            }
        }

        /// <summary>
        /// Mirror of UpdateForPreviousCoordinators from the new coordinator's side. Only records
        /// whose new-coordinator envelope name equals this envelope are touched, and each either
        /// gets its flag set or is deleted.
        /// </summary>
        private void UpdateNewCoordinatorStateForPreviousCoordinators(NetworkNode receiptSenderNode, string envelopeName)
        {
            // Copied to an array so that deleting records inside the loop does not change the
            // sequence being enumerated.
            PreviousCoordinator[] previousCoordinators = entityRepository.GetPreviousListForNewCoordinator(receiptSenderNode.Id).ToArray();
            foreach (PreviousCoordinator previousCoordinator in previousCoordinators)
            {
                if (previousCoordinator.NewCoordinatorDictionaryEnvelopeName != envelopeName)
                {
                    continue;
                }
                if (previousCoordinator.NetworkNodeUpdated == true)
                {
                    int networkNumber = receiptSenderNode.NetworkNumber;
                    DeletePreviousCoordinators(previousCoordinator, networkNumber);
                    // After a deletion the loop moves on, so later records for the same
                    // envelope are also flagged or deleted on this receipt.
                    continue;
                }
                // Only the flag is set here; the caller's later Save commits it.
                previousCoordinator.SetNewCoordinatorUpdated();
            }
        }
    }
}
