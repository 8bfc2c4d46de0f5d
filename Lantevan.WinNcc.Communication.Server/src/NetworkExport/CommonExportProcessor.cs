/*
 * Creates and/or sends exports for each trusted network listed in a request, depending on the
 * flags in the operation type. ProcessRequest goes through the network numbers in order. For each
 * one it reports progress, runs the base class's CreateExport and audits the creation. When
 * sending is requested, it then calls SendExportViaMftpForTrustedNetwork. The sending method loads
 * the stored export, wraps it in an envelope addressed to the network's NCC node, marks the export
 * as Sent and saves it. A failure for one network is logged and audited, and the loop then moves
 * on to the next network.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Envelopes.EnvelopeBuilder;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Wrappers;
using Lantevan.WinNcc.Communication.Server.Properties;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
    public class CommonExportProcessor : ExportProcessorBase<NetworkExportRequest>
    {
        public CommonExportProcessor(IOperationProgressNotifier notifier, INetworkExportBuilder builder, int ownNetworkNumber, IEntityRepository repository, IJournalRepository journalRepository) : base(notifier, builder, ownNetworkNumber, repository, journalRepository)
        {            
        }

        public override void ProcessRequest(NetworkExportRequest request, ExportOperationType operationType = ExportOperationType.Create)
        {
            // Only Error-level builder messages reach the notifier; messages of every other type
            // are dropped here.
            ExportBuilder.ExportMessageGenerated += (sender, args) =>
            {
                if (args.MessageType == ConverterMessageType.Error)
                {
                    Notifier.NotifyAboutError(args.Message);
                }
            };

            // The network numbers are read into an array once, so the count sent to
            // NotifyAboutOperationStarted matches the networks the loop walks.
            var trustedNetworks = request.NetworkNumbers.ToArray();            

            Notifier.NotifyAboutOperationStarted((uint)trustedNetworks.Count(), new uint?());
            int i = 0;
            // The send text wins whenever SendViaMftp is set, even together with Create; for
            // example, Create|SendViaMftp reports the sending text.
            var actionDescription = operationType.HasFlag(ExportOperationType.SendViaMftp) ? Resources.SendingInformationToNetwork : Resources.InformationCrationForNetwork;
            foreach (var networkNumber in trustedNetworks)
            {
                WinNccLogger.WriteDebug($"Началось создание экспорта для сети {networkNumber}", "Export");
                // The step index is the number of networks handled before this one: the first
                // network reports 0, because i is incremented only later.
                Notifier.NotifyAboutOperationProgress(string.Format(actionDescription, networkNumber), string.Format(actionDescription, networkNumber), (uint)i);
                // This lookup is outside the try; a network with no record gives a null name, and
                // the audit below then names the network by its number.
                var trustedNetworkName = Repository.GetNetworkByNumber(networkNumber)?.Name;

                try
                {
                    // The counter goes up before the work, so a network whose export fails still
                    // moves the progress on.
                    i++;
                    // The two flags are checked separately, and creation runs before sending when
                    // both are set.
                    if (operationType.HasFlag(ExportOperationType.Create))
                    {
                        CreateExport(networkNumber);

                        LogExportAuditAction(request.SessionId, trustedNetworkName ?? networkNumber.ToString(), networkNumber,
                            AuditEventType.ImportCreation, AuditEventState.Success);
                    }
                    // The send method catches and audits its own failures, so this block then goes
                    // on to the information log.
                    if (operationType.HasFlag(ExportOperationType.SendViaMftp))
                    {
                        SendExportViaMftpForTrustedNetwork(request.SessionId, networkNumber);

                        WinNccLogger.WriteInformation($"Экспорт для сети {networkNumber} отправлен по MFTP", "Export");
                    }
                }
                catch (Exception e)
                {
                    // A creation failure is audited under ImportCreation as a fault and then
                    // logged; it is not rethrown, so the next network is still processed.
                    LogExportAuditAction(request.SessionId, trustedNetworkName ?? networkNumber.ToString(), networkNumber,
                        AuditEventType.ImportCreation, AuditEventState.Fault);
                    WinNccLogger.WriteError(e, "Export");
                }
            }

            // Completion is reported as true whatever happened to the individual networks.
            Notifier.NotifyAboutOperationCompleted(true);
        }
        
        private void SendExportViaMftpForTrustedNetwork(Guid sessionId, int trustedNetworkNumber)
        {
            // The name is declared outside the try so the catch can use it; it stays null until
            // the lookup succeeds, and the audit then falls back to the number.
            string trustedNetworkName = null;

            try
            {
                var network = Repository.GetNetworkByNumber(trustedNetworkNumber);

                if (network == null)
                {
                    throw new BusinessRuleException(string.Format(Resources.TrustedNetworkNotFound, trustedNetworkNumber));
                }

                trustedNetworkName = network.Name;

                var envelopeBuilder = ServiceLocator.Current.Resolve<IEnvelopeBuilder>();
                var logger = ServiceLocator.Current.Resolve<IEnvelopeLogger>();
                var wrapper = new EnvelopeWrapperBase(Repository, new DatabaseNodeInformationService(Repository), envelopeBuilder, logger, JournalRepository);

                // The loader is built with this network's own number and returns the stored export
                // for the trusted network's id.
                var exportBuilder = new NetworkExportLoader(OwnNetworkNumber);
                var export = exportBuilder.GetExport(network.Id, Repository);

                // A missing export, or one with no content, raises a business error; the catch
                // below turns it into an ImportSend fault audit.
                if (export == null || export.Content == null)
                {
                    throw new BusinessRuleException(string.Format(Resources.NoNetworkInformationToSend,
                        network.Number));
                }

                // The stored bytes are handed to the envelope as a file under the export's stored
                // file name.
                var fileContainer = new FileContainer(export.FileName, new System.IO.MemoryStream(export.Content));

                // The query selects the NetworkNode whose Id is the NCC chosen for the network;
                // First throws if there is none, and the catch handles that.
                var queryObject = new QueryObject(DomainModel.NetworkNode | DomainModel.None, false, false);
                var nccId = GetNccForNetwork(network, Repository);
                queryObject.Filters["Id"] = nccId;
                var ncc = Repository.GetEntityObjectsByQuery(queryObject).OfRealType<NetworkNode>().First();

                var response = wrapper.CreateExportEnvelope(fileContainer, ncc);
                // The envelope name and the Sent status are recorded only after the envelope was
                // created, and both are persisted by the following Save.
                export.EnvelopeName = response.Name;
                export.SetExportStatus(ExportStatus.Sent);
                Repository.Save();

                LogExportAuditAction(sessionId, trustedNetworkName, trustedNetworkNumber,
                    AuditEventType.ImportSend, AuditEventState.Success);
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "Export");
                Notifier.NotifyAboutError(e);
                LogExportAuditAction(sessionId, trustedNetworkName ?? trustedNetworkNumber.ToString(),
                    trustedNetworkNumber, AuditEventType.ImportSend, AuditEventState.Fault);
            }
        }
    }
}
