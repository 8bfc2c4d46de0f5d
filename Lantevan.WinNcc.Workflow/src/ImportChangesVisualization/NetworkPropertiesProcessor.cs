namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    using System;
    using System.Collections.Generic;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Class is responsible for processing operations for networks
    /// </summary>
    internal class NetworkPropertiesProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkPropertiesProcessor" /> class.
        /// </summary>
        /// <param name="repository">Repository for database access.</param>
        /// <param name="operations">Operations for import processing.</param>
        public NetworkPropertiesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Gets the messages of import changes visualization from network properties operations.
        /// </summary>
        /// <param name="operation">Operation.</param>
        /// <returns>The collections of messages for network properties.</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            var messages = new List<ImportOperationDto>();
            // Operations of other types return an empty list, because flag matching in the caller
            // may route them here.
            if (operation.ObjectType != DomainModel.Network)
            {
                return messages;
            }

            // Each certificate file kind present in the data adds its own certificate message,
            // independent of the others.
            if (operation.OperationData.Contains("CrlFiles"))
            {
                messages.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.NetworkPropertiesChangesCategory,
                        DomainModel.CertificateFile,
                        ImportAnalyzerMessages.CertificateChangedMessage));
            }

            if (operation.OperationData.Contains("TrlFiles"))
            {
                messages.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.NetworkPropertiesChangesCategory,
                        DomainModel.CertificateFile,
                        ImportAnalyzerMessages.CertificateCreatedMessage));
            }

            if (operation.OperationData.Contains("P7SFiles"))
            {
                messages.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.NetworkPropertiesChangesCategory,
                        DomainModel.CertificateFile,
                        ImportAnalyzerMessages.CertificateUpdatedMessage));
            }

            // The network is looked up only once and is shared by both checks below. It can be
            // null.
            var network = GetExistingEntityObject<Network>(operation, "Id");

            // The imported value is the first format argument and the stored network's value the
            // second. With no stored network, a software type change is left out.
            if (network != null && operation.OperationData.Contains("SoftwareType"))
            {
                var softwareType = operation.OperationData.Get("SoftwareType");
                messages.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.NetworkPropertiesChangesCategory,
                        DomainModel.Network,
                        string.Format(ImportAnalyzerMessages.ExportSoftwareTypeChanged, softwareType, network.SoftwareType)));
            }

            if (operation.OperationData.Contains("TrustedGateCoordinator"))
            {
                // With no stored network, a gateway coordinator change is left out entirely.
                if (network != null)
                {
                    var coordinator = network.TrustedGateCoordinator;
                    var selectedCoordinatorName = GetNetworkObjectName(operation, "TrustedGateCoordinator");
                    // The message reads as a replacement when a stored coordinator exists.
                    // Otherwise it reads as a first assignment.
                    var coordinatorMessage = coordinator != null
                        ? string.Format(ImportAnalyzerMessages.TrustedGateCoordinatorChangedMessage, selectedCoordinatorName, coordinator.Name)
                        : string.Format(ImportAnalyzerMessages.TrustedGateCoordinatorSetMessage, selectedCoordinatorName);

                    messages.Add(new ImportOperationDto(
                        ImportAnalyzerCategories.NetworkPropertiesChangesCategory,
                        DomainModel.Coordinator,
                        coordinatorMessage));
                }
            }

            return messages;
        }
    }
}
