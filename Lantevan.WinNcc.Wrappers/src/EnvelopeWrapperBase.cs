/*
 * Builds, sends and journals outgoing transport envelopes from the local node registered for the
 * Ncc applied task: CRL files, export files, receipts, certificate and Rpl responses, software
 * updates and per-node key information. Each public entry point turns recipients into
 * NetworkNodeInfo addresses (hex NetworkAddress plus inner identifier) and passes a name-to-bytes
 * file dictionary to the envelope builder through CreateAndSendControlEnvelopeFile. It then saves
 * the envelope name and the per-recipient transport names through the envelope loader, and writes
 * a journal record through the envelope logger. Key information goes through SendKeyInformation,
 * which picks the envelope kinds from the node's status fields, archives key packs in a temporary
 * directory under a process-wide lock, adds dtm and cnf companion files, updates statuses and
 * saves the repository. The sender node is resolved once in the constructor and is the default
 * sender for every envelope.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Envelopes;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.Edm.Journals;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.NativeInterop;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using System.Text;
using Lantevan.WinNcc.Wrappers.Properties;

namespace Lantevan.WinNcc.Wrappers
{
    /// <summary>
    /// Обертка для работы с конвертами
    /// </summary>
    public class EnvelopeWrapperBase : IEnvelopeWrapper, IDisposable
    {
        /// <summary>
        /// Creates and sends the envelopes and reports the transport catalog path that decides
        /// whether sending is possible at all.
        /// </summary>
        private readonly IEnvelopeBuilder envelopeBuilder;
        /// <summary>
        /// Created here rather than injected; records each sent envelope's name, content type, UTC
        /// time and recipients with their transport envelope names.
        /// </summary>
        private readonly IEnvelopeLoader envelopeLoader;
        private readonly IEnvelopeLogger envelopeLogger;
        /// <summary>
        /// Unlike the other dependencies it is not checked for null; it is read only when a
        /// response envelope looks up the record of its request envelope.
        /// </summary>
        private readonly IJournalRepository journalRepository;
        private readonly INodeInformationService nodeInformationService;
        /// <summary>
        /// Owned by this wrapper: Dispose disposes it, and its Save call persists the status
        /// changes made on nodes, users and previous coordinators.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Set only by the constructor; used whenever no explicit sender is passed, with its
        /// NetworkAddress parsed as a hexadecimal number.
        /// </summary>
        private NetworkNode sender;
        /// <summary>
        /// Static, so Archiver.Archive calls are serialised across all instances of this class in
        /// the process, not just within one instance.
        /// </summary>
        private static readonly object archiverLock = new object();

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="nodeInformationService">Сервис получения информации о сетевом узле.</param>
        /// <param name="envelopeBuilder">Библиотека конвертов.</param>
        /// <param name="envelopeLogger">Ведение журнала конвертов.</param>
        /// <param name="journalRepository">Репозитьорий журналов ИБ.</param>
        public EnvelopeWrapperBase(IEntityRepository repository, INodeInformationService nodeInformationService,
            IEnvelopeBuilder envelopeBuilder, IEnvelopeLogger envelopeLogger, IJournalRepository journalRepository)
        {
            // Four dependencies are checked for null here; journalRepository is the one assigned
            // without a check.
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            if (nodeInformationService == null)
            {
                throw new ArgumentNullException("nodeInformationService");
            }
            if (envelopeBuilder == null)
            {
                throw new ArgumentNullException("envelopeBuilder");
            }
            if (envelopeLogger == null)
            {
                throw new ArgumentNullException("envelopeLogger");
            }
            this.journalRepository = journalRepository;
            this.repository = repository;
            this.nodeInformationService = nodeInformationService;
            this.envelopeBuilder = envelopeBuilder;
            this.envelopeLogger = envelopeLogger;
            envelopeLoader = new EnvelopeLoader();
            // Resolves the sender; throws BusinessRuleException when the own network is missing or
            // no node is registered for the Ncc task, so no instance exists without a sender.
            GetNccNetworkNodeInOwnNetwor();
        }

        /// <summary>
        /// Проверить указан ли путь к транспортному каталогу.
        /// </summary>
        /// <returns>true, если каталог не указан.</returns>
        public bool CheckTransportCatalog()
        {
            // Returns true when the path is null or empty, meaning sending is impossible; receipts
            // then return quietly, while control envelopes throw.
            return String.IsNullOrEmpty(envelopeBuilder.GetTransportCatalogPath());
        }

        /// <summary>
        /// Создать конверт с CRL'ами.
        /// </summary>
        /// <param name="crlPackages">CRL'ы для передачи.</param>
        public void CreateCrlEnvelope(IList<FileContainer> crlPackages)
        {
            IList<NetworkNode> recepients = repository.GetCrlDistributionList();
            // With an empty distribution list nothing is sent and crlPackages is not even
            // enumerated.
            if (!recepients.Any())
            {
                return;
            }
            // Addresses are built once as an array and reused, so each package becomes its own
            // envelope sent to the same full recipient list.
            IEnumerable<NetworkNodeInfo> addresses = GetNodesAddresses(recepients);
            foreach (FileContainer file in crlPackages)
            {
                CreateEnvelopeForCrl(file, addresses, recepients);
            }
        }

        /// <summary>
        /// Отправить конверт с данными об ключевой информации
        /// </summary>
        /// <param name="networkNodeId">Идентификатор сетевого узла. Если дата разослана или не требует отправки, ничего не делать.</param>
        /// <param name="updateTime">Время обновления.</param>
        /// <param name="delayUpdate">
        /// True, если требуется сдвинуть время отправки до тех пор, пока действует предыдущий координатор.
        /// False, если не требуется.
        /// </param>
        public void CreateDirectoriesAndKeysEnvelope(int networkNodeId, DateTime updateTime, bool delayUpdate)
        {
            WinNccLogger.WriteMethodParameters(networkNodeId, "SendEnvelopes");
            SendKeyInformation(networkNodeId, updateTime, delayUpdate);
        }

        /// <summary>
        /// Создать конверт экспорта
        /// </summary>
        /// <param name="exportFile">файл с данными для передачи.</param>
        /// <param name="recipient">узел для которого формируется конверт</param>
        /// <returns>информация об отправленном конверте.</returns>
        public EnvelopeInformation CreateExportEnvelope(FileContainer exportFile, NetworkNode recipient)
        {
            // The recipient must be non-null because its Id is read for the log before anything
            // else happens.
            WinNccLogger.WriteMethodParameters(string.Format("Recipient Id:{0}", recipient.Id), "SendEnvelopes");

            // The stream content is copied into a byte array keyed by the file's own name, so the
            // envelope carries the file under that name.
            var exportFileContents = new Dictionary<string, byte[]> { { exportFile.Name, exportFile.Content.ToByteArray() } };
            // Uses the recipient's own address directly, unlike key information, which may be
            // redirected through previous coordinators.
            List<NetworkNodeInfo> recipientsNodes = GetRecipientNodes(recipient);

            // Sends with the SendExportFiles command and saves context with the transport name
            // whose header address matches the recipient's.
            EnvelopeInformation info = CreateAndSendEnvelope(recipient, exportFileContents, recipientsNodes);
            // recipient.Network must be available, since its Name is stored in the journal
            // record's properties.
            var additional = new Dictionary<string, object> { { "NetworkName", recipient.Network.Name } };

            envelopeLogger.CreateEnvelopeRecord(info, EnvelopeType.Export, EnvelopeEventStatus.Sent,
                    new List<FileContainer> { exportFile }, additional);

            return info;
        }

        /// <summary>
        /// Создать конверт с квитанцией.
        /// </summary>
        /// <param name="contentName">Имя содержимого конверта.</param>
        /// <param name="content">Содержимое конверта.</param>
        /// <param name="recipientId">Получатель.</param>
        /// <param name="envelopeEventStatus">Статус конверта.</param>
        /// <param name="requestEnvelopeName">имя транспортного конверта, на запрос которого этот конверт отправляется.</param>
        public void CreateRcRensponseEnvelope(string contentName, byte[] content, int recipientId, EnvelopeEventStatus envelopeEventStatus, string requestEnvelopeName)
        {
            // An unknown id gives a null node, which is turned into an ArgumentException carrying
            // the parameter name.
            NetworkNode recipient = repository.GetById<NetworkNode>(recipientId);

            if (recipient == null)
            {
                throw new ArgumentException("recipientId");
            }
            EnvelopeInformation info;
            var fileContent = new Dictionary<string, byte[]> { { contentName, content } };
            // Sent from the wrapper's own sender with Certificate content type; transport names
            // are matched to recipients by inner network identifier.
            info = CreateControlEnvelope(fileContent, new[] { recipient }, EnvelopeContentType.Certificate, EnvelopeCommandType.SendFiles);

            // The response content is passed on so it is attached to the journal record as a file
            // container.
            CreateLogRecord(contentName, content, envelopeEventStatus, requestEnvelopeName, info, EnvelopeType.Certificate);
        }

        /// <summary>
        /// Создать конверт с квитанцией к конверту.
        /// </summary>
        /// <param name="recipientNodesInfo">Информация об узле кому отправляется конверт.</param>
        /// <param name="envelopeName">Имя конверта.</param>
        /// <param name="envelopeEventStatus">Статус.</param>
        /// <param name="envelopeCommandType">Команда.</param>
        /// <param name="envelopeKind">Вид транспортного конверта.</param>
        /// <param name="contentName">Имя содержимого конверта. Залоглируется. по умолчанию равно по имени конверта.</param>
        public void CreateReceiptEnvelopeFile(NetworkNodeInfo recipientNodesInfo, string envelopeName, EnvelopeEventStatus envelopeEventStatus, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SentFilesAck, EnvelopeKind envelopeKind = EnvelopeKind.TransportTicket, string contentName = null)
        {
            // Without an explicit content name, the envelope name being acknowledged is used as
            // the content name.
            if (contentName == null)
            {
                contentName = envelopeName;
            }
            // No exception and no journal record when the transport catalog path is not set; the
            // receipt is silently skipped.
            if (CheckTransportCatalog())
            {
                return;
            }
            // The sender address is built from the sender field; the receipt goes only to the
            // single node given.
            EnvelopeInformation info = envelopeBuilder.CreateAndSendReceiptEnvelopeFile(GetNetworkNodeInfo(sender),
                new[] { recipientNodesInfo }, contentName, envelopeCommandType, envelopeKind);

            // The acknowledged envelope name is stored both as a property and as the last argument
            // of the journal call; no files are attached.
            var additionalProperties = new Dictionary<string, object>
                                        {
                                            {"ReceiptEnvelopeName", envelopeName}
                                        };
            envelopeLogger.CreateEnvelopeRecord(info, EnvelopeType.Receipt, envelopeEventStatus,
                                                new List<FileContainer>(), additionalProperties, envelopeName);
        }

        /// <summary>
        /// Создать конверт с ответом на запрос РПЛ.
        /// </summary>
        /// <param name="contentName">Имя содержимого конверта.</param>
        /// <param name="content">Содержимое конверта.</param>
        /// <param name="recipientId">Получатель.</param>
        /// <param name="envelopeEventStatus">Статус конверта.</param>
        /// <param name="requestEnvelopeName">Имя транспортного конверта, на запрос которого этот конверт отправляется.</param>
        public void CreateRplResponseEnvelope(string contentName, byte[] content, int recipientId, EnvelopeEventStatus envelopeEventStatus, string requestEnvelopeName)
        {
            // Same recipient lookup and failure as the certificate response: an unknown id throws
            // ArgumentException.
            NetworkNode recipient = repository.GetById<NetworkNode>(recipientId);

            if (recipient == null)
            {
                throw new ArgumentException("recipientId");
            }
            EnvelopeInformation info;
            var fileContent = new Dictionary<string, byte[]> { { contentName, content } };
            info = CreateControlEnvelope(fileContent, new[] { recipient }, EnvelopeContentType.Rpl, EnvelopeCommandType.SendFiles);

            // Null content is passed on purpose, so unlike the certificate response no file
            // container is attached to the journal record.
            CreateLogRecord(contentName, null, envelopeEventStatus, requestEnvelopeName, info, EnvelopeType.Rpl);
        }

        /// <summary>
        /// Создать конверт обновлений.
        /// </summary>
        /// <param name="updateContainer">Файл обновления.</param>
        /// <param name="recipients">Получатели.</param>
        /// <param name="updateTime">Время со временем обновления.</param>
        /// <param name="shouldRestartAfterUpdate">Если выставлен в true, то после обновления перезагрузить компьютер.</param>
        /// <param name="updateType">Тип обновления.</param>
        public void CreateSoftwareUpdateEnvelope(FileContainer updateContainer, IEnumerable<NetworkNode> recipients, DateTime updateTime, bool shouldRestartAfterUpdate, SoftwareUpdateType updateType)
        {
            // A missing container fails before any name lookup or sending is done.
            if (updateContainer == null)
            {
                throw new ArgumentException(Resources.FileContainerForWithUpdatesNotFound);
            }
            // The file name comes from the SoftwareUpdateNameForSendAttribute on the enum member;
            // a member without it throws ArgumentException.
            string updateFileName = GetNameBySoftwareUpdateType(updateType);
            // The companion files share the stem: for an attribute name such as x.exe the envelope
            // also carries x.dtm and x.cnf.
            string updateFileNameWithoutExt = Path.GetFileNameWithoutExtension(updateFileName);
            // The update time doubles as the creation date, so the dtm buffer gets its created
            // field from the same moment.
            var dateCreated = updateTime;
            var files = new Dictionary<string, byte[]>
                                {
                                    { updateFileName, updateContainer.Content.ToByteArray() },
                                    { updateFileNameWithoutExt + ".dtm", GetDtmBuffer(updateTime, dateCreated) },
                                    { updateFileNameWithoutExt + ".cnf", GetCnfBuffer(shouldRestartAfterUpdate) }
                                };
            // Avoids a second copy when the caller already passed a list; the list is used twice,
            // for addresses and for matching transport names.
            IList<NetworkNode> recipientsNodes = recipients as IList<NetworkNode> ?? recipients.ToList();
            IEnumerable<NetworkNodeInfo> addresses = GetNodesAddresses(recipientsNodes);
            // No sender is passed, so the envelope goes out from the wrapper's own sender with the
            // SendFiles command.
            EnvelopeInformation info = CreateAndSendControlEnvelopeFile(files, addresses);

            // Transport names are matched to recipients by NetworkAddress string, so the header
            // address and the node address must be written identically.
            envelopeLoader.SaveContext(info.Name, EnvelopeContentType.SoftwareUpdate, DateTime.UtcNow,
                GetRecipientsWithTransportNamesByNetworkAddress(recipientsNodes, info), repository);

            var additional = new Dictionary<string, object>
                                {
                                    { "UpdateDate", updateTime },
                                    { "UpdateType", updateType },
                                    { "UpdateVersion", ((SoftwareUpdateFileContainer)updateContainer).Version }
                                };

            // Passing null attaches no file containers to the software update journal record.
            envelopeLogger.CreateEnvelopeRecord(info, EnvelopeType.SoftwareUpdate, EnvelopeEventStatus.Sent,
                    null, additional);
        }

        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        public void Dispose()
        {
            // Only the repository is disposed; the injected builder, logger and journal repository
            // are left to their owners.
            repository.Dispose();
        }

        /// <summary>
        /// False when there is no content object, an empty path, or no file on disk; used to decide
        /// whether a temporary directory needs removing.
        /// </summary>
        private bool ArchiveExists(EnvelopeContent archiveFilePath)
        {
            if (archiveFilePath == null || String.IsNullOrEmpty(archiveFilePath.ArchiveFilePath))
            {
                return false;
            }
            return File.Exists(archiveFilePath.ArchiveFilePath);
        }

        /// <summary>
        /// Common gateway for control envelopes: every path through it requires a transport catalog
        /// and throws BusinessRuleException otherwise.
        /// </summary>
        private EnvelopeInformation CreateAndSendControlEnvelopeFile(IDictionary<string, byte[]> files,
            IEnumerable<NetworkNodeInfo> recipientsNodesInfo,
            NetworkNodeInfo senderNodeInfo = null, EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SendFiles)
        {
            if (CheckTransportCatalog())
            {
                throw new BusinessRuleException(Resources.YouCanNotPerformNewsletterFromSiteIsNotRegisteredAsNCC);
            }
            // When no sender info is given it is built from the sender field; a NetworkAddress of
            // 1A2B parses as 6699.
            return envelopeBuilder.CreateAndSendControlEnvelopeFile(files, recipientsNodesInfo,
                senderNodeInfo ?? new NetworkNodeInfo(Int64.Parse(sender.NetworkAddress, NumberStyles.HexNumber), (short)sender.InnerNetworkIdentifier), envelopeCommandType);
        }

        private EnvelopeInformation CreateAndSendEnvelope(NetworkNode recipient, Dictionary<string, byte[]> exportFileContents, List<NetworkNodeInfo> recipientsNodes)
        {
            EnvelopeInformation info = CreateAndSendControlEnvelopeFile(exportFileContents, recipientsNodes, null, EnvelopeCommandType.SendExportFiles);
            // Picks the transport name for the recipient by plain string equality of addresses, so
            // case and leading zeros must match exactly.
            string envelopeName = info.PrivateHeaderInformation.FirstOrDefault(item => recipient.NetworkAddress == item.NetworkAdress).TransportEnvelopeName;
            envelopeLoader.SaveContext(info.Name, EnvelopeContentType.Export, DateTime.UtcNow,
                new[] { new Tuple<NetworkNode, string>(recipient, envelopeName) }, repository);

            return info;
        }

        /// <summary>
        /// Sends one key information kind (node key set, CA data update or dictionary) to a node,
        /// then updates that node's status.
        /// </summary>
        private void CreateAndSendEnvelopeForNode(NetworkNode recipient, KeyInformationType keyInformationType, DateTime updateTime, bool delayUpdate)
        {
            EnvelopeContent archiveFilePath = null;
            // A key set with nothing behind it is marked NotReadyToSend and saved without sending;
            // the caller's dictionary check later sees that status.
            if (keyInformationType == KeyInformationType.KeySet && recipient.IsKeySetNull())
            {
                recipient.SetKeySetStatus(KeyInformationStatus.NotReadyToSend, false);
                repository.Save();
                return;
            }

            // Likewise an empty CA data update is marked NotReadyToSend and saved, and no envelope
            // is built.
            if (keyInformationType == KeyInformationType.CADataUpdate && recipient.IsCADataUpdatesSetNull())
            {
                recipient.SetCAUpdateStatus(KeyInformationStatus.NotReadyToSend);
                repository.Save();
                return;
            }
            // The outer finally removes the temporary archive directory on both success and
            // failure; the inner catch only adds node context to the log before rethrowing.
            try
            {
                string fileName;
                Dictionary<string, byte[]> filesToAdd;
                List<NetworkNodeInfo> recipientNodesInfoList;
                try
                {
                    fileName = GetFileNameForNode(keyInformationType);
                    // Writes all key packs for the node into a fresh temp directory and archives
                    // them; the archive's date is the newest pack's DateCreated.
                    archiveFilePath = CreateUpdateArchiveforNode(recipient, keyInformationType, fileName);
                    filesToAdd = PrepareFilesToAddToEnvelope(recipient, updateTime, delayUpdate, archiveFilePath.ArchiveFilePath, fileName, archiveFilePath.DateCreated);
                    // The address may belong to a different node than the recipient, because it
                    // comes from GetNetworkAddressForEnvelope and accounts for previous
                    // coordinators.
                    recipientNodesInfoList = GetRecipientNodesWithRegardToPreviousCoordinators(recipient);

                    EnvelopeInformation envelopeInformation = CreateAndSendControlEnvelopeFile(filesToAdd, recipientNodesInfoList, null, EnvelopeCommandType.SendFiles);
                    // Dictionary envelopes are saved as Directories content; key set and CA data
                    // update envelopes both as NodeKeys.
                    envelopeLoader.SaveContext(envelopeInformation.Name,
                       keyInformationType == KeyInformationType.Dictionary ? EnvelopeContentType.Directories : EnvelopeContentType.NodeKeys, DateTime.UtcNow,
                        GetRecipientsWithTransportNamesByInnerNetworkIdentifier(envelopeInformation, new[] { recipient }), repository);

                    var additionalProperties = new Dictionary<string, object>();
                    // Journal containers are built from in-memory bytes, so they remain readable
                    // after the temp directory is deleted in the finally block.
                    var fileContainers =
                        filesToAdd.Select(@file => new FileContainer(@file.Key, new MemoryStream(@file.Value))).ToList();

                    // Only these three kinds change a status and add the summary content type; any
                    // other kind leaves both untouched.
                    switch (keyInformationType)
                    {
                        case KeyInformationType.Dictionary:
                            recipient.SetDictionaryStatus(KeyInformationStatus.Sent);
                            additionalProperties.Add("SummaryKeyInfoContentType", SummaryKeyInfoContentType.Directories);
                            break;
                        case KeyInformationType.KeySet:
                            recipient.SetKeySetStatus(KeyInformationStatus.Sent, true);
                            additionalProperties.Add("SummaryKeyInfoContentType", SummaryKeyInfoContentType.NodeKeys);
                            break;
                        case KeyInformationType.CADataUpdate:
                            recipient.SetCAUpdateStatus(KeyInformationStatus.Sent);
                            additionalProperties.Add("SummaryKeyInfoContentType", SummaryKeyInfoContentType.NodeKeys);
                            break;
                    }

                    // Only dictionary envelopes touch previous-coordinator records; other kinds
                    // return from it immediately.
                    UpdatePreviousCoordinators(envelopeInformation.Name, recipient, keyInformationType);
                    // The journal record is written on a background task that is not awaited, so a
                    // journal failure is only logged and never reaches the caller.
                    Task.Run(() => LogEnvelopeForNode(envelopeInformation, fileContainers, additionalProperties));
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, string.Format("Envelope creation of type '{0}' failed for node '{1}'", keyInformationType, recipient.Name));
                    throw;
                }
            }
            finally
            {
                DeleteTempDirectory(archiveFilePath);
            }
            // Persists the status changes only after a successful send; when an exception is
            // rethrown this Save is skipped.
            repository.Save();
        }

        /// <summary>
        /// Sends one user's key disk to the node in the same way as node key information, then
        /// marks the user's key disk as Sent.
        /// </summary>
        private void CreateAndSendEnvelopeForUser(NetworkNode recipient, User user, DateTime updateTime, bool delayUpdate)
        {
            byte[] keyDiskContent = user.GetKeyDisk(repository);
            DateTime? dateCreated = user.GetKeyDiskDateCreated(repository);
            // A null key disk throws before any temp files are written; a missing creation date
            // falls back to the current UTC time.
            if (keyDiskContent == null)
            {
                throw new BusinessRuleException(String.Format(Resources.ThereHasBeenMismatchOfDataOnStatusOfKeyDrivesForUser, user.Name));
            }

            EnvelopeContent archiveFilePath = null;
            try
            {
                string fileName;
                Dictionary<string, byte[]> filesToAdd;
                List<NetworkNodeInfo> recipientNodesInfoList;
                try
                {
                    fileName = GetFileNameForUser(user);
                    // The archive name starts with k, the user's inner identifier in four hex
                    // digits and three GUID characters.
                    archiveFilePath = CreateUpdateArchiveForUser(user, keyDiskContent, fileName, dateCreated ?? DateTime.UtcNow);
                    filesToAdd = PrepareFilesToAddToEnvelope(recipient, updateTime, delayUpdate, archiveFilePath.ArchiveFilePath, fileName, archiveFilePath.DateCreated);
                    recipientNodesInfoList = GetRecipientNodesWithRegardToPreviousCoordinators(recipient);

                    EnvelopeInformation envelopeInformation = CreateAndSendControlEnvelopeFile(filesToAdd, recipientNodesInfoList, null, EnvelopeCommandType.SendFiles);

                    envelopeLoader.SaveContext(envelopeInformation.Name, EnvelopeContentType.UserKeys, DateTime.UtcNow,
                        GetRecipientsWithTransportNamesByInnerNetworkIdentifier(envelopeInformation, new[] { recipient }), repository);

                    user.SetKeyDiskStatus(KeyInformationStatus.Sent);

                    // filesToAdd is handed to a background task that builds its own containers and
                    // user properties for the journal record.
                    Task.Run(() => LogEnvelopeForUser(user.Name, user.ViPNetIdentifier, filesToAdd, envelopeInformation));
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, string.Format("Key disk envelope creation of type  failed for node '{0}' user '{1}'", recipient.Name, user.Name));
                    throw;
                }
            }
            finally
            {
                DeleteTempDirectory(archiveFilePath);
            }
            // Saved only after the whole user envelope succeeded, as in the node path.
            repository.Save();
        }

        private void CreateAndSendKeyDisksEnvelopes(NetworkNode node, DateTime updateTime, bool delayUpdate)
        {
            // Selects users whose main collective lives on this node with key disks Loaded or
            // Sent, so a resend also covers disks sent earlier.
            IEnumerable<User> usersWithNotSentKeys = node.RegisteredUsers.Where(
                    user =>
                        user.MainCollective.NetworkNode.Id == node.Id &&
                        (user.KeyDiskStatus == KeyInformationStatus.Loaded || user.KeyDiskStatus == KeyInformationStatus.Sent));
            // Users are processed in order; the first failure is logged and rethrown, leaving
            // earlier users already sent and saved.
            foreach (User user in usersWithNotSentKeys)
            {
                try
                {
                    CreateAndSendEnvelopeForUser(node, user, updateTime, delayUpdate);
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "SendEnvelopes");
                    throw;
                }
            }
        }

        private void CreateAndSendKeySet(NetworkNode node, DateTime updateTime, bool delayUpdate)
        {
            // Sends the key set first; the CA status check below reads the status this call may
            // have just set.
            CreateAndSendEnvelopeForNode(node, KeyInformationType.KeySet, updateTime, delayUpdate);
            if (node.KeySetStatus == KeyInformationStatus.Sent &&
                node.CAUpdateStatus == KeyInformationStatus.Loaded &&
                !node.IsCAUpdateCreatedAfterKeySet(repository))
            {
                // Ключевая информация сформирована и отправлена, необходимых обновлений УЦ нет, такой случай возможен, когда на сетевой
                // узел назначен новый координатор, ключевая информация была отправлена старому координатору
                node.SetCAUpdateStatus(KeyInformationStatus.Sent);
                // Saves the CA status change made in the branch above, which sends no envelope.
                repository.Save();
            }
        }

        /// <summary>
        /// Archives the directory into a file inside that same directory under the shared lock and
        /// returns the archive path.
        /// </summary>
        private string CreateArchiveForFile(string filePath, string archiveName)
        {
            try
            {
                lock (archiverLock)
                { 
                    Archiver.Archive(filePath, Path.Combine(filePath, archiveName));
                }
            }
            catch
            {
                // On any archiving failure the whole temp directory is deleted before the
                // exception continues to the caller.
                if (Directory.Exists(filePath))
                {
                    Directory.Delete(filePath, true);
                }
                throw;
            }
            return Path.Combine(filePath, archiveName);
        }

        /// <summary>
        /// Sends to NetworkNode recipients with an optional sender override defaulting to the
        /// sender field, and saves context matched by inner identifier.
        /// </summary>
        private EnvelopeInformation CreateControlEnvelope(IDictionary<string, byte[]> files, IEnumerable<NetworkNode> recipients,
          EnvelopeContentType envelopeContentType,
          EnvelopeCommandType envelopeCommandType = EnvelopeCommandType.SendFiles, NetworkNode sender = null)
        {
            IEnumerable<NetworkNodeInfo> recepientsAddresses = GetNodesAddresses(recipients);
            NetworkNode envelopeSender = sender ?? this.sender;
            // The sender address is built here and passed explicitly, so the null fallback in
            // CreateAndSendControlEnvelopeFile is not used.
            var senderAddress = new NetworkNodeInfo(Int64.Parse(envelopeSender.NetworkAddress, NumberStyles.HexNumber),
                (short)envelopeSender.InnerNetworkIdentifier);
            EnvelopeInformation info = CreateAndSendControlEnvelopeFile(files, recepientsAddresses, senderAddress, envelopeCommandType);
            envelopeLoader.SaveContext(info.Name, envelopeContentType, DateTime.UtcNow,
                GetRecipientsWithTransportNamesByInnerNetworkIdentifier(info, recipients), repository);
            return info;
        }

        /// <summary>
        /// One envelope per CRL file, sent to the precomputed addresses; context is saved as Clr
        /// content and the journal record as Crl.
        /// </summary>
        private void CreateEnvelopeForCrl(FileContainer fileContainer, IEnumerable<NetworkNodeInfo> recepientsAddresses, IList<NetworkNode> recipients)
        {
            var files = new Dictionary<string, byte[]> { { fileContainer.Name, fileContainer.Content.ToByteArray() } };
            EnvelopeInformation info = CreateAndSendControlEnvelopeFile(files, recepientsAddresses, null, EnvelopeCommandType.SendFiles);

            // Recipients are matched to transport names by NetworkAddress string, as in the
            // software update path.
            IEnumerable<Tuple<NetworkNode, string>> recepientEnvelopeTransportNames = GetRecipientsWithTransportNamesByNetworkAddress(recipients, info);

            envelopeLoader.SaveContext(info.Name, EnvelopeContentType.Clr, DateTime.UtcNow,
                recepientEnvelopeTransportNames, repository);

            envelopeLogger.CreateEnvelopeRecord(info, EnvelopeType.Crl, EnvelopeEventStatus.Sent,
                    new List<FileContainer> { fileContainer }, new Dictionary<string, object>());
        }

        /// <summary>
        /// Decides which key information envelopes a node needs from its status fields and sends
        /// them in a fixed order.
        /// </summary>
        private void CreateKeyInformationEnvelopes(NetworkNode node, DateTime updateTime, bool delayUpdate)
        {
            // True when the node has no NetworkNodeKeyInfo record; then only the dictionary and
            // key disk branches below can run.
            bool needToCreateDitionary = repository.GetById<NetworkNodeKeyInfo>(node.Id) == null;
            // With all key information already sent and nothing newly loaded, everything is resent
            // and no other branch is tried.
            if (!needToCreateDitionary && NeedsResend(node))
            {
                ResendKeyInformation(node, updateTime, delayUpdate);
                return;
            }
            if (!needToCreateDitionary && node.KeySetStatus == KeyInformationStatus.Loaded)
            {
                CreateAndSendKeySet(node, updateTime, delayUpdate);
            }

            // A CA update newer than the key set, or made at the same time, is sent once; the
            // else-if keeps it from being sent twice.
            if (!needToCreateDitionary && node.CAUpdateStatus == KeyInformationStatus.Loaded && node.IsCAUpdateCreatedAfterKeySet(repository))
            {
                CreateAndSendEnvelopeForNode(node, KeyInformationType.CADataUpdate, updateTime, delayUpdate);
            }
            else if (!needToCreateDitionary &&
                     node.CAUpdateStatus == KeyInformationStatus.Loaded && node.IsCAUpdateAndKeySetCreatedAtOneTime(repository))
            {
                CreateAndSendEnvelopeForNode(node, KeyInformationType.CADataUpdate, updateTime, delayUpdate);
            }

            // If the key set was just marked NotReadyToSend, the dictionary is held back. Example:
            // key set Loaded but empty makes it NotReadyToSend, so a Loaded dictionary stays
            // unsent.
            if (node.DictionaryStatus == KeyInformationStatus.Loaded && node.KeySetStatus != KeyInformationStatus.NotReadyToSend)
            {
                CreateAndSendEnvelopeForNode(node, KeyInformationType.Dictionary, updateTime, delayUpdate);
            }

            // Key disks are sent last, only when the node-level key disk status is Loaded.
            if (node.KeyDiskStatus == KeyInformationStatus.Loaded)
            {
                CreateAndSendKeyDisksEnvelopes(node, updateTime, delayUpdate);
            }
        }

        /// <summary>
        /// Writes the journal record of a response envelope, linking it to its request envelope
        /// when a journal record for that request exists.
        /// </summary>
        private void CreateLogRecord(string contentName, byte[] content, EnvelopeEventStatus envelopeEventStatus,
            string requestEnvelopeName, EnvelopeInformation envelopeInformation, EnvelopeType envelopeType)
        {
            EnvelopeRecord requestEnvelopeRecord = GetEnvelopeRecordByEnvelopeName(requestEnvelopeName);
            IDictionary<string, object> properties;
            // A found request record gives its own properties to the response record; otherwise
            // the request name is cleared so no link is stored.
            if (requestEnvelopeRecord != null)
            {
                properties = requestEnvelopeRecord.Properties;
            }
            else
            {
                requestEnvelopeName = null;
                properties = new Dictionary<string, object>();
            }

            // Null content gives null containers, which is how the Rpl response omits its payload
            // from the journal.
            var fileContainers = content != null ? new[] { new FileContainer(contentName, new MemoryStream(content)) } : null;

            envelopeLogger.CreateEnvelopeRecord(envelopeInformation, envelopeType, envelopeEventStatus,
                fileContainers,
                properties,
                requestEnvelopeName);
        }

        /// <summary>
        /// Writes each key pack to a new GUID-named temp directory, archives them and deletes the
        /// loose files, leaving only the archive for DeleteTempDirectory.
        /// </summary>
        private EnvelopeContent CreateUpdateArchiveforNode(NetworkNode recipient, KeyInformationType keyInformationType, string fileName)
        {
            List<KeyInfoPack> keyInformation = nodeInformationService.GetKeyInformationForNode(recipient, keyInformationType);

            String keyInformationTempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(keyInformationTempDirectory);
            foreach (KeyInfoPack keyInfo in keyInformation)
            {
                // Pack names become file names; FileMode.Create overwrites, so two packs with one
                // name leave only the later content on disk.
                using (var file = new FileStream(Path.Combine(keyInformationTempDirectory, keyInfo.Name), FileMode.Create, FileAccess.Write))
                {
                    file.Write(keyInfo.Content, 0, keyInfo.Content.Length);
                }
            }
            try
            {
                string archiveFilePath = CreateArchiveForFile(keyInformationTempDirectory, fileName + ".lzh");
                foreach (KeyInfoPack keyInfo in keyInformation)
                {
                    File.Delete(Path.Combine(keyInformationTempDirectory, keyInfo.Name));
                }
                // Max throws InvalidOperationException on an empty pack list, so at least one pack
                // is required here.
                return new EnvelopeContent { ArchiveFilePath = archiveFilePath, DateCreated = keyInformation.Max(x => x.DateCreated) };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same layout as the node variant, but the loose files stay beside the archive until the
        /// whole directory is removed later.
        /// </summary>
        private EnvelopeContent CreateUpdateArchiveForUser(User user, byte[] keyDisk, string fileName, DateTime dateCreated)
        {
            Dictionary<string, byte[]> keyInformation = nodeInformationService.GetKeyInformationForUser(user, keyDisk);
            String keyInformationTempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(keyInformationTempDirectory);
            foreach (KeyValuePair<string, byte[]> keyInfo in keyInformation)
            {
                using (var file = new FileStream(Path.Combine(keyInformationTempDirectory, keyInfo.Key), FileMode.Create, FileAccess.Write))
                {
                    file.Write(keyInfo.Value, 0, keyInfo.Value.Length);
                }
            }
            try
            {
                var archiveFilePath = CreateArchiveForFile(keyInformationTempDirectory, fileName + ".lzh");
                // The creation date comes from the caller rather than from the key information.
                return new EnvelopeContent { ArchiveFilePath = archiveFilePath, DateCreated = dateCreated };
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes the directory that holds the archive, with everything in it; nothing is done
        /// when no archive file exists.
        /// </summary>
        private void DeleteTempDirectory(EnvelopeContent archiveFilePath)
        {
            if (!ArchiveExists(archiveFilePath))
            {
                return;
            }
            string directoryPath = Path.GetDirectoryName(archiveFilePath.ArchiveFilePath);
            try
            {
                Directory.Delete(directoryPath, true);
            }
            catch (IOException)
            {
                // на почте не успевает закрыться поток. Но удалить нужно. Нужно попробовать еще один раз
                Directory.Delete(directoryPath, true);
            }
        }

        /// <summary>
        /// Сформировать содержимое для файла cnf конверта обновления
        /// </summary>
        /// <param name="shouldRestartAfterUpdate">надо ли перезагружать сервер после обновления</param>
        /// <returns>содержимое файла</returns>
        private byte[] GetCnfBuffer(bool shouldRestartAfterUpdate)
        {
            // Two bytes: a constant 1, then 1 or 0 from the restart flag, since Convert.ToByte
            // maps true to 1 and false to 0.
            return new[] { (byte)1, Convert.ToByte(shouldRestartAfterUpdate) };
        }

        /// <summary>
        /// Reads the coordinator delay from the object operations settings; GetUpdateTime adds it
        /// as hours.
        /// </summary>
        private int GetDelayFromSettings()
        {
            var settingsManager = ServiceLocator.Current.Resolve<ISettingsManager>();
            var generalSettingsContext = settingsManager.LoadSettings(SettingsType.ObjectOperations) as ObjectOptionsSection;
            return generalSettingsContext.UpdatingCoordinatorDelay;
        }

        /// <summary>
        /// Packs three DOS times into 12 bytes: update time as given at 0 to 3, creation time at 4
        /// to 7, update time converted to UTC at 8 to 11.
        /// </summary>
        private byte[] GetDtmBuffer(DateTime dateUpdated, DateTime dateCreated)
        {
            var result = new byte[12];
            // BitConverter uses the machine's byte order; only the first four bytes of each value
            // are copied below.
            byte[] updatedDateBytesDos = BitConverter.GetBytes(DosTimeHelper.GetDosTime(dateUpdated));
            byte[] updatedDateForProtocolBytes = BitConverter.GetBytes(DosTimeHelper.GetDosTime(dateUpdated.ToUniversalTime()));
            byte[] createdDateBytes = BitConverter.GetBytes(DosTimeHelper.GetDosTime(dateCreated));

            Array.Copy(updatedDateBytesDos, 0, result, 0, 4);
            Array.Copy(createdDateBytes, 0, result, 4, 4);
            Array.Copy(updatedDateForProtocolBytes, 0, result, 8, 4);

            return result;
        }

        private EnvelopeRecord GetEnvelopeRecordByEnvelopeName(string envelopeName)
        {
            // Matches by transport envelope name; a miss leads CreateLogRecord to drop the request
            // link.
            return journalRepository.GetEnvelopeRecordByTransportName(envelopeName);
        }

        /// <summary>
        /// Each name is eight characters: a type prefix padded with leading hex characters of a
        /// fresh GUID, such as ap3f2a9c.
        /// </summary>
        private string GetFileNameForNode(KeyInformationType keyInformationType)
        {
            switch (keyInformationType)
            {
                case KeyInformationType.Dictionary:
                    return "ap" + Guid.NewGuid().ToString().Substring(0, 6);
                case KeyInformationType.Distributive:
                    return "dst" + Guid.NewGuid().ToString().Substring(0, 5);
                case KeyInformationType.KeySet:
                case KeyInformationType.CADataUpdate:
                    return "kea" + Guid.NewGuid().ToString().Substring(0, 4);
                default:
                    // Any other kind gets an empty name, so its archive would be named just .lzh.
                    return String.Empty;
            }
        }

        private string GetFileNameForUser(User user)
        {
            // Example: InnerNetworkIdentifier 26 gives k001A followed by three GUID characters,
            // eight characters in all.
            return "k" + user.InnerNetworkIdentifier.ToString("X4") + Guid.NewGuid().ToString().Substring(0, 3);
        }

        private string GetNameBySoftwareUpdateType(SoftwareUpdateType softwareUpdateType)
        {
            // Looks up the enum member's field by name to read the attribute attached to it.
            FieldInfo fi = softwareUpdateType.GetType().GetField(softwareUpdateType.ToString());
            var softwareUpdateNameForSendAttribute = (SoftwareUpdateNameForSendAttribute)fi.GetCustomAttributes(typeof(SoftwareUpdateNameForSendAttribute), false).FirstOrDefault();
            if (softwareUpdateNameForSendAttribute == null)
            {
                throw new ArgumentException(Resources.UndefinedUpdateFileNameForType);
            }
            return softwareUpdateNameForSendAttribute.FileName;
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Необходимо проверить несколько вариантов условий.")]
        private void GetNccNetworkNodeInOwnNetwor()
        {
            int taskRegisteredIn;
            if (!repository.IsTaskRegisteredInNetwork(AppliedTaskNumber.Ncc, GetOwnNetworkId(), out taskRegisteredIn))
            {
                throw new BusinessRuleException(Resources.NoNodeIsNotRegisteredInProblemOfNCC);
            }
            sender = repository.GetById<NetworkNode>(taskRegisteredIn);
        }

        private NetworkNodeInfo GetNetworkNodeInfo(NetworkNode networkNode)
        {
            // Parses the hex address, for example 00FF to 255, paired with the inner identifier
            // narrowed to short.
            return new NetworkNodeInfo(Int64.Parse(networkNode.NetworkAddress, NumberStyles.HexNumber),
                (short)networkNode.InnerNetworkIdentifier);
        }

        private IEnumerable<NetworkNodeInfo> GetNodesAddresses(IEnumerable<NetworkNode> nodes)
        {
            // ToArray parses every address immediately, so a malformed address fails before
            // anything is sent and the result can be enumerated repeatedly.
            return nodes.Select(node => new NetworkNodeInfo(Int64.Parse(node.NetworkAddress, NumberStyles.HexNumber), (short)node.InnerNetworkIdentifier)).ToArray();
        }

        private int GetOwnNetworkId()
        {
            Network ownNetwork = repository.GetOwnNetwork();
            if (ownNetwork == null)
            {
                // Without an own network no sender can be found, so construction of the wrapper
                // fails here.
                throw new BusinessRuleException(Resources.NDatabaseIsNotFoundItsNetwork);
            }
            return ownNetwork.Id;
        }

        private List<NetworkNodeInfo> GetRecipientNodes(NetworkNode recipient)
        {
            long nodeAddres = Int64.Parse(recipient.NetworkAddress, NumberStyles.HexNumber);

            return new List<NetworkNodeInfo> { new NetworkNodeInfo(nodeAddres, (short)recipient.InnerNetworkIdentifier) };
        }

        /// <summary>
        /// Uses the address returned by GetNetworkAddressForEnvelope, which can differ from the
        /// recipient's own NetworkAddress.
        /// </summary>
        private List<NetworkNodeInfo> GetRecipientNodesWithRegardToPreviousCoordinators(NetworkNode recipient)
        {
            long recipientNetworkAddress = Int64.Parse(recipient.GetNetworkAddressForEnvelope(repository), NumberStyles.HexNumber);
            var recipientInfo = new NetworkNodeInfo(recipientNetworkAddress, (short)recipient.InnerNetworkIdentifier);
            return new List<NetworkNodeInfo> { recipientInfo };
        }

        private List<Tuple<NetworkNode, string>> GetRecipientsWithTransportNamesByInnerNetworkIdentifier(EnvelopeInformation envelopeInformation, IEnumerable<NetworkNode> recipients)
        {
            // One tuple per private header entry; an entry with no recipient of the same inner
            // identifier yields a tuple with a null node.
            return envelopeInformation.PrivateHeaderInformation.Select(info => new Tuple<NetworkNode, string>(recipients.FirstOrDefault(node => node.InnerNetworkIdentifier == info.InnerIdentifier), info.TransportEnvelopeName)).ToList();
        }

        private List<Tuple<NetworkNode, string>> GetRecipientsWithTransportNamesByNetworkAddress(IList<NetworkNode> recipients, EnvelopeInformation envelopeInformation)
        {
            // Same pairing, but by NetworkAddress string equality against each header entry's
            // address.
            return envelopeInformation.PrivateHeaderInformation.Select(item => new Tuple<NetworkNode, string>(recipients.FirstOrDefault(node => node.NetworkAddress == item.NetworkAdress), item.TransportEnvelopeName)).ToList();
        }

        /// <summary>
        /// Computes the time written into the dtm file; a coordinator in the previous list is never
        /// given a time earlier than now plus the configured delay.
        /// </summary>
        private DateTime GetUpdateTime(NetworkNode recipient, DateTime updateTime, bool delayUpdate)
        {
            // Without delay the time is a day in the past, using local time. Example: delay off
            // and 24 hours configured gives the later value, now plus 24 hours.
            DateTime result = (delayUpdate ? updateTime : (DateTime.Now.AddDays(-1)));
            var coordinator = recipient as Coordinator;
            if (coordinator == null || !repository.IsCoordinatorInPreviousList(coordinator.Id))
            {
                return result;
            }
            DateTime currentDate = DateTime.Now.AddHours(GetDelayFromSettings());
            return result > currentDate ? result : currentDate;
        }

        private void LogEnvelopeForNode(EnvelopeInformation envelopeInformation, IEnumerable<FileContainer> fileContainers,
            IDictionary<string, object> additionalProperties)
        {

            try
            {
                // Runs on a background task with a logger resolved for this call and disposed
                // afterwards, instead of the injected field.
                using (var envelopeLogger = ServiceLocator.Current.Resolve<IEnvelopeLogger>())
                {
                    envelopeLogger.CreateEnvelopeRecord(envelopeInformation, EnvelopeType.DirectoriesKeysInformation, EnvelopeEventStatus.Sent,
                        fileContainers, additionalProperties);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "SendEnvelopes");
            }
        }

        private void LogEnvelopeForUser(string name, string viPNetIdentifier,
        IDictionary<string, byte[]> filesToAdd, EnvelopeInformation envelopeInformation)
        {
            try
            {
                using (var envelopeLogger = ServiceLocator.Current.Resolve<IEnvelopeLogger>())
                {
                    // Containers are built from the in-memory file bytes, so they do not depend on
                    // the deleted temp directory.
                    var fileContainers = filesToAdd.Select(file => new FileContainer(file.Key, new MemoryStream(file.Value))).ToList();
                    var additionalProperties = new Dictionary<string, object> { { "UserName", name }, { "UserIdentifier", viPNetIdentifier }, { "SummaryKeyInfoContentType", SummaryKeyInfoContentType.UserKeys } };
                    envelopeLogger.CreateEnvelopeRecord(envelopeInformation, EnvelopeType.DirectoriesKeysInformation, EnvelopeEventStatus.Sent, fileContainers, additionalProperties);
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "SendEnvelopes");
            }
        }

        /// <summary>
        /// True only when dictionary and key set are already Sent and neither key disks nor the CA
        /// update is waiting as Loaded.
        /// </summary>
        private bool NeedsResend(NetworkNode node)
        {
            return node.DictionaryStatus == KeyInformationStatus.Sent
                && node.KeySetStatus == KeyInformationStatus.Sent
                && node.KeyDiskStatus != KeyInformationStatus.Loaded
                && node.CAUpdateStatus != KeyInformationStatus.Loaded;
        }

        /// <summary>
        /// Returns three entries: name.dtm with the computed times, the archive under its own file
        /// name, and name.cnf holding a single byte 1.
        /// </summary>
        private Dictionary<string, byte[]> PrepareFilesToAddToEnvelope(NetworkNode recipient, DateTime updateTime, bool delayUpdate, string archiveFilePath, string name, DateTime dateCreated)
        {
            var archiveFile = new FileInfo(archiveFilePath);
            var dtmAttachment = GetDtmBuffer(GetUpdateTime(recipient, updateTime, delayUpdate), dateCreated);
            var filesToAdd = new Dictionary<string, byte[]>
                                 {
                                     { name + ".dtm", dtmAttachment }
                                 };
            byte[] archiveBytes;
            using (var archiveStream = new FileStream(archiveFilePath, FileMode.Open, FileAccess.Read))
            {
                archiveBytes = new byte[archiveStream.Length];
                // The whole archive is read with one Read call, with its length narrowed to int.
                archiveStream.Read(archiveBytes, 0, (int)archiveStream.Length);
                filesToAdd.Add(archiveFile.Name, archiveBytes);
            }
            // Differs from the software update cnf, which holds two bytes including the restart
            // flag.
            filesToAdd.Add(name + ".cnf", new[] { Convert.ToByte(1) });
            return filesToAdd;
        }

        /// <summary>
        /// Resends in order: key set, dictionary, key disks when already Sent, and a CA update when
        /// it is Sent and newer than the key set.
        /// </summary>
        private void ResendKeyInformation(NetworkNode node, DateTime updateTime, bool delayUpdate)
        {
            CreateAndSendKeySet(node, updateTime, delayUpdate);
            // The dictionary is resent without the NotReadyToSend check that the normal path
            // applies.
            CreateAndSendEnvelopeForNode(node, KeyInformationType.Dictionary, updateTime, delayUpdate);
            if (node.KeyDiskStatus == KeyInformationStatus.Sent)
            {
                CreateAndSendKeyDisksEnvelopes(node, updateTime, delayUpdate);
            }
            if (node.CAUpdateStatus == KeyInformationStatus.Sent && node.IsCAUpdateCreatedAfterKeySet(repository))
            {
                CreateAndSendEnvelopeForNode(node, KeyInformationType.CADataUpdate, updateTime, delayUpdate);
            }
        }

        private void SendKeyInformation(int networkNodeId, DateTime updateTime, bool delayUpdate)
        {
            NetworkNode node = repository.GetById<NetworkNode>(networkNodeId);
            // NotFormed and Sent states are left alone; the status fields of such a node are not
            // examined at all.
            if (node.SummaryKeyInfoState == SummaryKeyInfoState.NotFormed || node.SummaryKeyInfoState == SummaryKeyInfoState.Sent)
            {
                //  ничего делать не надо. Данные для этого узла уже разосланы
                return;
            }
            CreateKeyInformationEnvelopes(node, updateTime, delayUpdate);
            // Runs after all sends, so the summary state is recomputed from the statuses those
            // sends just set.
            UpdateSummaryStateIfNeeded(node);
        }

        /// <summary>
        /// Records which dictionary envelope belongs to previous-coordinator entries; the caller's
        /// Save persists these changes.
        /// </summary>
        private void UpdatePreviousCoordinators(string envelopeName, NetworkNode recipient,
            KeyInformationType keyInformationType)
        {
            if (keyInformationType != KeyInformationType.Dictionary)
            {
                return;
            }
            var coordinator = recipient as Coordinator;
            // For a coordinator recipient, every previous entry listed for it is stamped with the
            // envelope name and the current local time.
            if (coordinator != null)
            {
                //  отправленный конверт является справочником, всем предыдущим координаторам нужно отметить,
                // что это тот конверт, по которому можно узнать о сроках действия их полномочий
                foreach (PreviousCoordinator previousCoordinators in repository.GetPreviousListForNewCoordinator(coordinator.Id))
                {
                    previousCoordinators.SetNewCoordinatorEnvelopeInformation(envelopeName, DateTime.Now);
                }
            }
            else
            {
                // For another node, a previous-coordinator record with the same id gets the name
                // only when none is set yet, so the first dictionary envelope is kept.
                var previousCoordinator = repository.GetById<PreviousCoordinator>(recipient.Id);

                if (previousCoordinator != null && String.IsNullOrWhiteSpace(previousCoordinator.NetworkNodeDictionaryEnvelopeName))
                {
                    previousCoordinator.SetNetworkNodeEnvelopeName(envelopeName);
                }
            }
        }

        /// <summary>
        /// Only nodes waiting for keys or ready to send get a recomputed summary state, which is
        /// saved at once.
        /// </summary>
        private void UpdateSummaryStateIfNeeded(NetworkNode node)
        {
            if (node.SummaryKeyInfoState == SummaryKeyInfoState.WaitingForKeys ||
                node.SummaryKeyInfoState == SummaryKeyInfoState.ReadyToSend)
            {
                node.SetSummaryKeyInfoState();
                repository.Save();
            }
        }

        /// <summary>
        /// Carries the archive path to send and delete later, and the creation date written into
        /// the dtm file.
        /// </summary>
        private class EnvelopeContent
        {
            public string ArchiveFilePath { get; set; }
            public DateTime DateCreated { get; set; }
        }
    }
}
