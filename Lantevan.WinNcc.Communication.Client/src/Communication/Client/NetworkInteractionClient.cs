/*
 * Client-side proxy for the network interaction service, covering import checks and processing,
 * export processing and notifications, software-update sending and DPI sending. Each method wraps
 * one service call with the same arguments in the inherited Run helper and returns the service's
 * result directly. SendDpi is the only one that logs its request, and the only one that goes
 * through RunSynchronously instead of Run. No argument is altered or checked before sending.
 */
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Client
{
    public class NetworkInteractionClient : BaseClient<INetworkInteractionService>, INetworkInteractionService
    {
        /// <summary>
        /// Uses the same "NetTcpBinding_INetworkManagementService" binding entry as
        /// ModificationClient, with the "NetworkInteractionService" endpoint.
        /// </summary>
        public NetworkInteractionClient(string userName = null)
            : this(Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"],
                Сonfigurator.GetEndpoint("NetworkInteractionService"), userName)
        {
        }

        public NetworkInteractionClient(Binding binding, EndpointAddress endpoint, string userName = null)
            : base(binding, endpoint, userName, DefaulRequestCount)
        {
        }

        public IEnumerable<ImportOperationDto> GetChangesInImport(int trustedNetworkNumber, LoadType loadType)
        {
            // The sequence comes back as produced by Run, with no copying or filtering here.
            return Run(service => service.GetChangesInImport(trustedNetworkNumber, loadType));
        }

        public void NotifyExportSaved(int networkNumber)
        {
            Run(service => service.NotifyExportSaved(networkNumber));
        }

        public bool NotProcessedImportExists(List<int> networkIds)
        {
            // The id list is forwarded as given; an empty or null list gets no special handling in
            // this method.
            return Run(service => service.NotProcessedImportExists(networkIds));
        }

        public void ProcessExportForNetwork(NetworkExportRequest request, ExportOperationType operationType)
        {
            // Both the request and the operation type go to the service unchanged; choosing the
            // operation type is left to the caller.
            Run(service => service.ProcessExportForNetwork(request, operationType));
        }

        public void ProcessImport(ProcessImportRequest request)
        {
            Run(service => service.ProcessImport(request));
        }

        public void ProcessInitialExportForNetwork(InitialNetworkExportRequest request)
        {
            Run(service => service.ProcessInitialExportForNetwork(request));
        }

        public void ProcessInitialImport(ProcessInitialImportRequest request)
        {
            Run(service => service.ProcessInitialImport(request));
        }

        public SendDpiResponse SendDpi(SendDpiRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            // Returns the SendDpiResponse obtained through RunSynchronously, after the request has
            // been logged above.
            return RunSynchronously(service => service.SendDpi(request));
        }

        public void SendSoftwareUpdates(SendSoftwareUpdateRequest request)
        {
            Run(service => service.SendSoftwareUpdates(request));
        }

        public IEnumerable<ImportErrorDescription> VerifyImport(int trustedNetworkNumber, LoadType loadType)
        {
            // Takes the same pair of arguments as GetChangesInImport and forwards them in the same
            // order.
            return Run(service => service.VerifyImport(trustedNetworkNumber, loadType));
        }
    }
}
