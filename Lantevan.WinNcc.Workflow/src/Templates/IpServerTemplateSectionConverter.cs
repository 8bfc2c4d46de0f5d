/*
 * Turns an IP server template section into operations for a set of network nodes. For each node it
 * yields, in order, a retrieve of the node in its own domain model, a retrieve of the section's
 * coordinator, and an update of the node that refers to both retrieves by operation Id.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;

namespace Lantevan.WinNcc.Workflow.Templates
{
    internal class IpServerTemplateSectionConverter : TemplateSectionConverter
    {
        public IpServerTemplateSectionConverter(TemplateSection section, IEntityRepository repository)
            : base(section, repository)
        { }

        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            // Since the method is an iterator, this cast runs only once enumeration starts.
            var templateSection = (IPServerSection)Section;
            foreach (var networkNode in networkNodes)
            {
                DomainModel nodeDomain = networkNode.GetDomainModel();
                var retrieveNetworkNodeOperation = CreateRetrieveOperation(networkNode.Id, nodeDomain);
                // A new coordinator retrieve is made for every node, so two nodes yield six
                // operations.
                var retrieveCoordinatorOperation = CreateRetrieveOperation(templateSection.CoordinatorId.Value, DomainModel.Coordinator);

                yield return retrieveNetworkNodeOperation;
                yield return retrieveCoordinatorOperation;

                var updateOperation = CreateUpdateOperation(nodeDomain, retrieveNetworkNodeOperation.Id, retrieveCoordinatorOperation.Id);
                
                yield return updateOperation;
            }
        }

        private OperationBase CreateUpdateOperation(DomainModel nodeDomain, Guid retrieveWorkstationOperationId, Guid retrieveCoordinatorOperationId)
        {
            var result = new OperationBase(nodeDomain, OperationMode.Update);
            // These entries hold the Ids of the retrieve operations, not entities, so the update
            // must follow them in the sequence.
            result.OperationData.Add("Id", retrieveWorkstationOperationId);
            result.OperationData.Add("IpAdressesServer", retrieveCoordinatorOperationId);

            return result;
        }
    }
}
