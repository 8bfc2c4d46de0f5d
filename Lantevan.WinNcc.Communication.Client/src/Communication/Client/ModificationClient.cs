/*
 * Client-side proxy for the modification service. Every public method except
 * CheckExistenceOfOwnNetwork sends its single request through the inherited Run helper to the
 * service's Execute operation, whatever the method is called. The ModifyData overloads differ only
 * in the request type they accept and in whether they log: object-modification, template-creation,
 * dictionary-creation and association requests are written to the "ServerInteraction" log before
 * sending, and the others are not. No session id is stamped on requests here, unlike
 * FileTransferClient.
 */
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Communication.Client
{
    public class ModificationClient : BaseClient<IModificationService>, IModificationService
    {
        /// <summary>
        /// Takes its binding from the "NetTcpBinding_INetworkManagementService" entry, paired with
        /// the "ModificationService" endpoint.
        /// </summary>
        public ModificationClient(string userName = null)
            : this(Сonfigurator.Bindings["NetTcpBinding_INetworkManagementService"],
                Сonfigurator.GetEndpoint("ModificationService"), userName)
        {

        }
        public ModificationClient(Binding binding, EndpointAddress endpoint, string userName = null)
            : base(binding, endpoint, userName, DefaulRequestCount)
        {
        }

        /// <summary>
        /// Despite its name, sends the template request through Execute, exactly like the
        /// ModifyData overloads.
        /// </summary>
        public void ApplyTemplateToNodes(TemplateApplyingRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void ModifyData(ObjectModificationRequest request)
        {
            // Logs the request before sending; the next three overloads do the same for their
            // request types.
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            Run(service => service.Execute(request));
        }

        public void ModifyData(CreateWithTemplatesRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            Run(service => service.Execute(request));
        }

        public void ModifyData(CreateDictionariesRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            Run(service => service.Execute(request));
        }

        public void ModifyData(AssociationModificationRequest request)
        {
            WinNccLogger.WriteMethodParameters(request, "ServerInteraction");
            Run(service => service.Execute(request));
        }

        public void ModifyData(CreateLinkBetweenNetworkGroupsAndNodesRequest request)
        {
            // This overload and the link, import-clearing and registration overloads after it go
            // straight to Execute without logging.
            Run(service => service.Execute(request));
        }

        public void ModifyData(DeleteLinkBetweenNetworkGroupsAndNodesRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void ModifyData(CreateLinkBetweenNetworkGroupsRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void ModifyData(DeleteLinkBetweenNetworkGroupsRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void ModifyData(ClearLastProcessedImportRequest request)
        {
            Run(service => service.Execute(request));
        }


        public void ModifyData(RegisterNodeInNetworkGroupRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void CheckExistenceOfOwnNetwork()
        {
            Run(service => service.CheckExistenceOfOwnNetwork());
        }

        /// <summary>
        /// Accepts any BaseRequest. Passing one of the typed requests here instead of its
        /// ModifyData overload skips that overload's logging.
        /// </summary>
        public void Execute(BaseRequest request)
        {
            Run(service => service.Execute(request));
        }

        public void UpdateAppliedtaskRegistrations(ReplaceAppliedTaskRegistrationRequest replaceAppliedTaskRegistrationRequest)
        {
            // Also routed through Execute, not through an operation named after this method.
            Run(service => service.Execute(replaceAppliedTaskRegistrationRequest));
        }
    }
}
