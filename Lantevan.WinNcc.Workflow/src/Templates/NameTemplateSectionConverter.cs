/*
 * Gives network nodes sequential names from a template mask. A starting number is read from the
 * repository for the section's prefix and postfix. For each node it yields a retrieve operation
 * and an update operation that sets the name prefix + number + postfix.
 */
namespace Lantevan.WinNcc.Workflow.Templates
{
    using System.Collections.Generic;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Edm;

    internal class NameTemplateSectionConverter : TemplateSectionConverter
    {
        public NameTemplateSectionConverter(TemplateSection section, IEntityRepository repository) : base(section, repository)
        {
        }

        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            var nameSection = (NameSection)Section;
            var indexOfMaxNumber = Repository.GetMaxNumberForNetworkNodeNameMask(nameSection.MaskPrefix, nameSection.MaskPostfix);

            foreach (var networkNode in networkNodes)
            {
                // The number is incremented before use. If the repository returns 4 with prefix
                // "pc-" and an empty postfix, the nodes become pc-5, pc-6 and so on. The
                // repository is queried again each time the sequence is enumerated.
                indexOfMaxNumber++;
                var nodeType = GetNetworkNodeType(networkNode.Id);
                var retrieveOperation = CreateRetrieveOperation(networkNode.Id, nodeType);
                var updateOperation = CreateUpdateOperation(retrieveOperation.Id, nodeType, nameSection.MaskPrefix + indexOfMaxNumber + nameSection.MaskPostfix);
                yield return retrieveOperation;
                yield return updateOperation;
            }
        }

        private OperationBase CreateUpdateOperation(System.Guid retrieveOperationId, DomainModel nodeType, string newName)
        {
            var result = new OperationBase(nodeType, OperationMode.Update);
            result.OperationData.Add("Id", retrieveOperationId);
            result.OperationData.Add(OperationProperties.Name, newName);
            return result;
        }
    }
}
