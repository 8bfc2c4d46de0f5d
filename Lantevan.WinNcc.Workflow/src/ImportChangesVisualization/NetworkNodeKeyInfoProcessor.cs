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
    internal class NetworkNodeKeyInfoProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkNodeKeyInfoProcessor" /> class.
        /// </summary>
        /// <param name="repository">Repository for database access.</param>
        /// <param name="operations">Operations for import processing.</param>
        public NetworkNodeKeyInfoProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Gets the messages of import changes visualization from network node key info operations.
        /// </summary>
        /// <param name="operation">Operation.</param>
        /// <returns>The collections of messages for network node key info.</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var message = new List<ImportOperationDto>();
            // Operations of other types return an empty list, because flag matching in the caller
            // may route them here.
            if (operation.ObjectType != DomainModel.NetworkNodeKeyInfo)
            {
                return message;
            }

            // The node is looked up through the operation's Id. When it is not found, no message
            // is produced.
            var selectedNetworkNode = GetExistingEntityObject<NetworkNode>(operation, "Id");

            if (selectedNetworkNode != null)
            {
                // Any node that is not a Workstation is reported under the coordinator category.
                var category = selectedNetworkNode is Workstation
                    ? ImportAnalyzerCategories.WorkstationPropertiesChangesCategory
                    : ImportAnalyzerCategories.CoordinatorPropertiesChangesCategory;

                var domainModel = GetDomainModelForNetworkObject(selectedNetworkNode);

                message.Add(new ImportOperationDto(
                        category,
                        domainModel,
                        string.Format(ImportAnalyzerMessages.VariantChangedMessage, selectedNetworkNode.Name)));
            }

            return message;
        }
    }
}
