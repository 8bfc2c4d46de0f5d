/*
 * Turns one link operation into at most one import-change entry that names both linked objects.
 * The domain model of each side comes from the link type: user-to-user and user-to-division links
 * have fixed models, and for network node links each node is read from stored data through the
 * base class helpers. The entry's category comes from the operation's LinkStatus value. Nothing is
 * produced unless both object names are present as strings.
 */
namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Class is responsible for processing operations for links
    /// </summary>
    internal class LinksProcessor : BaseChangesProcessor
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinksProcessor" /> class.
        /// </summary>
        /// <param name="repository">Repository for database access.</param>
        /// <param name="operations">Operations for import processing.</param>
        public LinksProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> operations)
            : base(repository, operations)
        {
        }

        /// <summary>
        /// Gets messages of import changes visualization from links operations.
        /// </summary>
        /// <param name="operation">Operation.</param>
        /// <returns>Messages of import changes visualization.</returns>
        public override IEnumerable<ImportOperationDto> GetMessage(IOperation operation)
        {
            string aName = null;
            string bName = null;

            // Each as cast gives null when its name value is not a string, and a null on either
            // side makes the method return no entries.
            aName = operation.OperationData.Get("FirstObjectName") as string;
            bName = operation.OperationData.Get("SecondObjectName") as string;

            // Link types other than the three handled below keep both models as None, because this
            // method does not reject them.
            DomainModel aModel = DomainModel.None;
            DomainModel bModel = DomainModel.None;

            if (operation.ObjectType == DomainModel.UsersLink)
            {
                aModel = DomainModel.User;
                bModel = DomainModel.User;
            }

            if (operation.ObjectType == DomainModel.UserDivisionLink)
            {
                aModel = DomainModel.User;
                bModel = DomainModel.Division;
            }

            if (operation.ObjectType == DomainModel.NetworkNodesLink)
            {
                // Both nodes are resolved through the base class from the ids stored under these
                // keys, and each side's model is derived from its resolved node.
                var firstNode = GetExistingEntityObject<NetworkNode>(operation, "FirstNetworkNode");
                var secondNode = GetExistingEntityObject<NetworkNode>(operation, "SecondNetworkNode");

                aModel = GetDomainModelForNetworkObject(firstNode);
                bModel = GetDomainModelForNetworkObject(secondNode);
            }

            // Example: a UserDivisionLink with names u1 and d1 and status EnabledInTrustedNetwork
            // yields one entry of (EnabledInTrustedNetworkLinks, User, u1, Division, d1).
            if (aName != null && bName != null)
            {
                var category = GetCategory(operation);
                return new[] { new ImportOperationDto(category, aModel, aName, bModel, bName) };
            }

            return Enumerable.Empty<ImportOperationDto>();
        }

        /// <summary>
        /// Gets the import changes category for link.
        /// </summary>
        /// <param name="operation">Import operation.</param>
        /// <returns>Import changes category.</returns>
        private ImportAnalyzerCategories GetCategory(IOperation operation)
        {
            // The stored value is unboxed straight to LinkStatus, and it is read only after both
            // names were found. Every status other than the two trusted-network ones maps to
            // DeletedLinks.
            var linkStatus = (LinkStatus)operation.OperationData.Get("LinkStatus");
            switch (linkStatus)
            {
                case LinkStatus.EnabledInTrustedNetwork:
                    return ImportAnalyzerCategories.EnabledInTrustedNetworkLinks;

                case LinkStatus.DisabledInTrustedNetwork:
                    return ImportAnalyzerCategories.DisabledInTrustedNetworkLinks;

                default:
                    return ImportAnalyzerCategories.DeletedLinks;
            }
        }
    }
}
