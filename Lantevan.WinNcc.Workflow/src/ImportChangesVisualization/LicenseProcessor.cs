namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Exceptions;

    /// <summary>
    /// License processor
    /// </summary>
    internal class LicenseProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LicenseProcessor"/> class.
        /// </summary>
        /// <param name="repository">Repository for database access</param>
        /// <param name="operations">Operations for import processing</param>
        public LicenseProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Gets the messages of import changes visualization from license properties operations.
        /// </summary>
        /// <param name="operation">Operation</param>
        /// <returns>The collections of messages for license</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            // Returns nothing for non-licence operations, because flag matching in the caller may
            // route other types here.
            if (operation.ObjectType != DomainModel.License)
            {
                return Enumerable.Empty<ImportOperationDto>();
            }

            var result = new List<ImportOperationDto>();
            // The dependency notice is added before the general licence notice, so it appears
            // first to the administrator.
            if (operation.OperationData.Contains("DependentNetwork"))
            {
                result.Add(new ImportOperationDto(ImportAnalyzerCategories.NetworkPropertiesChangesCategory, DomainModel.License, ImportAnalyzerMessages.OwnNetworkBecomesDependentMessage));
            }

            // Every licence operation reports a licence change, whatever its operation data holds.
            result.Add(new ImportOperationDto(ImportAnalyzerCategories.NetworkPropertiesChangesCategory, DomainModel.License, ImportAnalyzerMessages.LicenseChangedMessage));
                        
            return result;
        }
    }
}
