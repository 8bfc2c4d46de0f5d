/*
 * Adds or removes the link between a network node and a network group. The node and the group are
 * resolved from the operation's "FirstObject" and "SecondObject" parameters through the shared
 * cache and the repository. Only the NetworkNodeWithNetworkGroup association type changes anything
 * and saves the repository. Any failure raises an error message built from the association type
 * and both names, and then rethrows. The result is always null, so OperationContainerHandler
 * neither caches nor logs this operation.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Исполнитель операции на добавление сетевой группы к сетевому узлу.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.None,
        OperationMode = OperationMode.CreateAssociation)]
    [OperationExecutor(
        ObjectType = DomainModel.None,
        OperationMode = OperationMode.DeleteAssociation)]
    public class NetworkNodeOnNetworkGroupRegistrationOperationExecutor : OperationExecutorBase
    {
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation,
            IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // These are set before the try so the catch can always build its message. If loading
            // the node or the group fails, both names are still empty strings; if an entity comes
            // back null, its name is null.
            var associationType = AssociationType.None;
            var nodeName = string.Empty;
            var groupName = string.Empty;
            try
            {
                // This repeats the two modes in the class attributes, so a call with any other
                // mode fails before any data is read.
                if (operation.OperationMode != OperationMode.CreateAssociation && operation.OperationMode != OperationMode.DeleteAssociation)
                {
                    throw new ArgumentException(Resources.IncorrectTypeOfOperation, "operation");
                }

                associationType = GetValueFromOperationData<AssociationType>("AssociationType",
                    operation);

                // The node and the group are only read here; the names are taken from them after
                // both have been resolved.
                var networkNode = GetValueFromCacheByParameterName<NetworkNode>(
                    "FirstObject",
                    operation, cache,
                    repository);
                var networkGroup = GetValueFromCacheByParameterName<NetworkGroup>(
                    "SecondObject",
                    operation, cache,
                    repository);

                nodeName = networkNode != null ? networkNode.Name : null;
                groupName = networkGroup != null ? networkGroup.Name : null;

                // Any other association type passes through with no change and no save.
                if (associationType == AssociationType.NetworkNodeWithNetworkGroup)
                {
                    RegisterNetworkNodeOnNetworkGroup(networkNode, networkGroup, operation.OperationMode, repository);
                    // Save runs only after the link change succeeds, so a failed add or remove is
                    // reported and rethrown without saving.
                    repository.Save();
                }
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(associationType, nodeName,
                    groupName, operation.OperationMode));

                // A plain rethrow keeps the original stack trace for the caller.
                throw;
            }

            return null;
        }

        /// <summary>
        /// Create adds the group to the node, and every other mode removes it. The mode check in
        /// ExecuteOperation keeps this to the delete case.
        /// </summary>
        private void RegisterNetworkNodeOnNetworkGroup(
            NetworkNode node,
            NetworkGroup group,
            OperationMode operationMode,
            IEntityRepository repository)
        {
            if (operationMode == OperationMode.CreateAssociation)
            {
                node.AddNetworkGroup(group);
            }
            else
            {
                node.RemoveNetworkGroup(group, true);
            }
        }
    }
}
