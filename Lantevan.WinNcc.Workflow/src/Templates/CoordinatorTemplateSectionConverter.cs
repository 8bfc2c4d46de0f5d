/*
 * For each given network node, yields three operations in order: retrieve the node's entity in its
 * own domain model, retrieve the coordinator named by the section, then an update that sets that
 * coordinator on the node entity and flags it as a template. The update refers to the two
 * retrieves by their operation Ids, so it depends on results produced earlier in the same
 * sequence.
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
    /// <summary>
    /// Represents base funtionality for converting <see cref="CoordinatorSection"/> to operations.
    /// </summary>
    internal class CoordinatorTemplateSectionConverter : TemplateSectionConverter
    {
        /// <summary>
        /// Creates new instance of the <see cref="CoordinatorTemplateSectionConverter"/>
        /// </summary>
        /// <param name="section">Template section to convert.</param>
        /// <param name="repository">Repository.</param>
        public CoordinatorTemplateSectionConverter(TemplateSection section, IEntityRepository repository)
            : base(section, repository)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<IOperation> GetOperations(IEnumerable<NetworkNode> networkNodes)
        {
            // Runs on first enumeration, not at call time, because this is an iterator method.
            var coordinatorSection = (CoordinatorSection)Section;
            foreach (var networkNode in networkNodes)
            {
                var nodeDomain = networkNode.GetDomainModel();
                var retrieveWorkstationOperation = CreateRetrieveOperation(networkNode.Id, nodeDomain);
                // A separate coordinator retrieve is created for every node, so three nodes yield
                // three coordinator retrieves.
                var retrieveCoordinatorOperation = CreateRetrieveOperation(coordinatorSection.CoordinatorId.Value, DomainModel.Coordinator);
                var updateOperation = CreateUpdateOperation(nodeDomain, retrieveWorkstationOperation.Id, retrieveCoordinatorOperation.Id);
                // Retrieves come before the update they feed.
                yield return retrieveWorkstationOperation;
                yield return retrieveCoordinatorOperation;
                yield return updateOperation;
            }
        }

        private OperationBase CreateUpdateOperation(DomainModel nodeDomain, Guid retrieveWorkstationOperationId, Guid retrieveCoordinatorOperationId)
        {
            var updateOperation = new OperationBase(nodeDomain, OperationMode.Update, null);
            // Values are retrieve-operation Ids, not entity Ids.
            updateOperation.OperationData.Add("Id", retrieveWorkstationOperationId);
            updateOperation.OperationData.Add("IsTemplate", true);
            updateOperation.OperationData.Add("Coordinator", retrieveCoordinatorOperationId);
            return updateOperation;
        }
    }
}
