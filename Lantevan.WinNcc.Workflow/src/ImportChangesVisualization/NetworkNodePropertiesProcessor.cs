/*
 * Turns update and delete operations on network objects into import-change entries about the
 * stored node they target. The base class looks the node up by the operation's Id, and the node's
 * stored type picks the workstation or coordinator category as well as its domain model. Changed
 * IP addresses, firewall settings and DNS names each add a formatted message. A delete also adds a
 * deletion entry, plus one more entry for each deleted-role marker found in the operation data.
 */
namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    using System;
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Class is responsible for processing operations for network nodes
    /// </summary>
    internal class NetworkNodePropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkNodePropertiesProcessor" /> class.
        /// </summary>
        /// <param name="repository">Repository for database access.</param>
        /// <param name="operations">Operations for import processing.</param>
        public NetworkNodePropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Gets the messages of import changes visualization from network node properties operations.
        /// </summary>
        /// <param name="operation">Operation.</param>
        /// <returns>The collections of messages for network node properties.</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var message = new List<ImportOperationDto>();
            // Because && binds before ||, only Update or Delete operations whose type is included
            // in the NetworkObject flag go on. Create operations always get an empty list.
            if (operation.OperationMode != OperationMode.Update && operation.OperationMode != OperationMode.Delete
                || !DomainModel.NetworkObject.HasFlag(operation.ObjectType))
            {
                return message;
            }

            var selectedNetworkNode = GetExistingEntityObject<NetworkNode>(operation, "Id");

            // With no stored node for the Id, the method returns nothing, and this holds even for
            // a delete.
            if (selectedNetworkNode == null)
            {
                return message;
            }

            // Any node that is not a Workstation is reported under the coordinator category.
            var category = selectedNetworkNode is Workstation
                ? ImportAnalyzerCategories.WorkstationPropertiesChangesCategory
                : ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory;

            var domainModel = GetDomainModelForNetworkObject(selectedNetworkNode);

            // The three property checks are independent of each other and also run for deletes.
            // One operation can therefore add up to three change messages here, in this order.
            if (operation.OperationData.Contains("IpAddresses"))
            {
                message.Add(new ImportOperationDto(
                        category,
                        domainModel,
                        string.Format(ImportAnalyzerMessages.IpAddressesChangedMessage, selectedNetworkNode.Name)));
            }

            if (operation.OperationData.Contains("FirewallSettings"))
            {
                message.Add(new ImportOperationDto(
                        category,
                        domainModel,
                        string.Format(ImportAnalyzerMessages.FirewallSettingsChangedMessage, selectedNetworkNode.Name)));
            }

            if (operation.OperationData.Contains("DnsNames"))
            {
                message.Add(new ImportOperationDto(
                        category,
                        domainModel,
                        string.Format(ImportAnalyzerMessages.DnsNamesChangedMessage, selectedNetworkNode.Name)));
            }

            // A delete adds one entry that carries only the node name, then one entry for each
            // role marker present. These entries use their own categories, not the one chosen
            // above.
            if (operation.OperationMode == OperationMode.Delete)
            {
                message.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.DeletedNetworkNodesCategory,
                        domainModel,
                        selectedNetworkNode.Name));

                // Example: deleting workstation W1 with DeleteFirewallSettings and
                // DnsServerDeleted present adds three entries, all named W1: deleted node, deleted
                // firewall and deleted DNS server.
                if (operation.OperationData.Contains(OperationProperties.DeleteFirewallSettings))
                {
                    message.Add(new ImportOperationDto(
                            ImportAnalyzerCategories.DeletedNetworkNodesAsFirewallCategory,
                            domainModel,
                            selectedNetworkNode.Name));
                }

                if (operation.OperationData.Contains(OperationProperties.DnsServerDeleted))
                {
                    message.Add(new ImportOperationDto(
                            ImportAnalyzerCategories.DeletedNetworkNodesAsDnsServerCategory,
                            domainModel,
                            selectedNetworkNode.Name));
                }

                if (operation.OperationData.Contains(OperationProperties.WinsServerDeleted))
                {
                    message.Add(new ImportOperationDto(
                            ImportAnalyzerCategories.DeletedNetworkNodesAsWinsServerCategory,
                            domainModel,
                            selectedNetworkNode.Name));
                }
            }

            // Entries come back in insertion order, and a single delete can produce at most seven.
            return message;
        }
    }
}
