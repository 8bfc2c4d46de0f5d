/*
 * Handles a create operation for a coordinator. It reads the name and the target network from the
 * operation, then either reuses a coordinator already stored under the given inner network
 * identifier in that network or builds a new one through a repository-bound factory. The
 * identifier path is taken only when the operation carries both an inner network identifier and a
 * number inside the network; otherwise the two-argument factory overload gets just the name and
 * the network. Any exception raises an error message naming the coordinator and is then rethrown
 * unchanged.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;
    using Properties;

    /// <summary>
    /// Provides methods for operation of creation of the coordinator.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.Coordinator, OperationMode = OperationMode.Create)]
    public class CreateCoordinatorOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        /// The execute operation.
        /// </summary>
        /// <param name="operation">
        /// The operation.
        /// </param>
        /// <param name="cache">
        /// The cache.
        /// </param>
        /// <param name="repository">
        /// The repository.
        /// </param>
        /// <returns>
        /// Operation result.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// Thrown when unsupported operation mode or omitted mandatory arguments.
        /// </exception>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Starts empty so the catch block can still build its message when the failure comes
            // before the Name value is read.
            var coordinatorName = string.Empty;
            try
            {
                // The attribute maps this executor to Create only, but the mode is checked again
                // so a mismatched dispatch fails with an ArgumentException that also passes
                // through the catch block.
                if (operation.OperationMode != OperationMode.Create)
                {
                    throw new ArgumentException(Resources.ImpossibleProcessOperationOfOtherTypesInCoordinatorCreation);
                }

                coordinatorName = this.GetValueFromOperationData<string>("Name", operation);
                Coordinator newCoordinator;
                var coordinatorsFactory = this.CreateRepositoryDependentObject<CoordinatorFactory>(repository);
                var network = this.GetValueFromCacheByParameterName<Network>("Network", operation, cache, repository);

                // Both keys must be present. With only one of them the operation falls through to
                // the plain factory call, and the supplied value is not used.
                if (operation.OperationData.Contains("InnerNetworkIdentifier")
                    && operation.OperationData.Contains("NumberInsideNetwork"))
                {
                    var internalIdentifier = this.GetValueFromOperationData<int>("InnerNetworkIdentifier", operation);
                    var numberInsideNetwork = this.GetValueFromOperationData<int>("NumberInsideNetwork", operation);
                    // The lookup is scoped to the network's id. A second operation with the same
                    // identifier in the same network gets the stored coordinator back instead of
                    // creating another one.
                    newCoordinator = GetExistingObject<Coordinator>(DomainModel.Coordinator, internalIdentifier, network.Id, repository);
                    if (newCoordinator == null)
                    {
                        newCoordinator = coordinatorsFactory.Create(
                            coordinatorName,
                            network,
                            true,
                            numberInsideNetwork,
                            internalIdentifier);
                    }
                }
                else
                {
                    newCoordinator = coordinatorsFactory.Create(coordinatorName, network);
                }

                // The result carries the id and the runtime type of the coordinator, whether it
                // was found or newly created.
                return new OperationResult(newCoordinator.Id, newCoordinator.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, coordinatorName, operation.OperationMode));

                throw;
            }
        }
    }
}
