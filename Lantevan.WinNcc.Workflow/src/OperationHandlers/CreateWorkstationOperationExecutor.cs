/*
 * Handles a create operation for a workstation and records its start and end times in the shared
 * RPL statistics context. Without an InnerNetworkIdentifier, the workstation is created under the
 * coordinator from the operation. With one, CreateWorkstationWithInnerNetworkIdentifier first
 * looks for an existing workstation with that identifier in the target network and creates one
 * only when none is found. Either way, the workstation is registered in default roles before the
 * repository is saved. Failures raise an error message naming the workstation and are rethrown.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;
    using Properties;

    /// <summary>
    /// Provides methods for operation of creation of the workstation.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.Workstation, OperationMode = OperationMode.Create)]
    public class CreateWorkstationOperationExecutor : NetworkNodeOperationExecutorBase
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
            // The start time is set before the try, while the end time is set only after a
            // successful save. A failed run therefore updates only the start time.
            RplStatisticsContext.RplOperations.WorkstationCreation.StartTime = DateTimeOffset.UtcNow;
            // The factory is created before Name is read, so a failure while creating it produces
            // a message with an empty name.
            string workstationName = string.Empty;

            try
            {
                var factory = this.CreateRepositoryDependentObject<WorkstationFactory>(repository);
                workstationName = this.GetValueFromOperationData<string>("Name", operation);
                Workstation newWorkstation;

                if (operation.OperationData.Contains("InnerNetworkIdentifier"))
                {
                    newWorkstation = this.CreateWorkstationWithInnerNetworkIdentifier(operation, cache, repository, factory, workstationName);
                }
                else
                {
                    var coordinator = this.GetValueFromCacheByParameterName<Coordinator>("Coordinator", operation, cache, repository);
                    newWorkstation = factory.Create(workstationName, coordinator, true);
                }

                // Runs before Save, so the role registrations go into the same save as the
                // workstation. It applies to reused workstations as well as new ones.
                this.RegisterInDefaultRoles(repository, newWorkstation, operation);

                repository.Save();
                RplStatisticsContext.RplOperations.WorkstationCreation.EndTime = DateTimeOffset.UtcNow;
                return new OperationResult(newWorkstation.Id, newWorkstation.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, workstationName, operation.OperationMode));

                throw;
            }
        }

        /// <summary>
        /// Reuses or builds a workstation when the operation carries an inner network identifier.
        /// NumberOnCoordinator and InnerNetworkIdentifier are read first and are required in both
        /// branches. With a Coordinator entry, the network comes from that coordinator. Without
        /// one, the Network entry and CoordinatorNumber are used instead, and the workstation is
        /// created against the network and that number.
        /// </summary>
        private Workstation CreateWorkstationWithInnerNetworkIdentifier(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository, WorkstationFactory workstationFactory, string workstationName)
        {
            Workstation newWorkstation;
            var numberOnCoordinator = this.GetValueFromOperationData<int>("NumberOnCoordinator", operation);
            var internalIdentifier = this.GetValueFromOperationData<int>("InnerNetworkIdentifier", operation);

            if (operation.OperationData.Contains("Coordinator"))
            {
                var coordinator = this.GetValueFromCacheByParameterName<Coordinator>("Coordinator", operation, cache, repository);
                // The lookup is scoped to the coordinator's network, so the same identifier in
                // another network does not match.
                newWorkstation = GetExistingObject<Workstation>(DomainModel.Workstation, internalIdentifier, coordinator.Network.Id, repository);
                if (newWorkstation == null)
                {
                    newWorkstation = workstationFactory.Create(workstationName, coordinator, true, internalIdentifier, numberOnCoordinator);
                }
            }
            else
            {
                // Without a coordinator, CoordinatorNumber is passed to the factory together with
                // the network in its place.
                var packetFilterNumber = this.GetValueFromOperationData<int>("CoordinatorNumber", operation);
                var network = this.GetValueFromCacheByParameterName<Network>("Network", operation, cache, repository);

                newWorkstation = GetExistingObject<Workstation>(DomainModel.Workstation, internalIdentifier, network.Id, repository);

                if (newWorkstation == null)
                {
                    newWorkstation = workstationFactory.Create(workstationName, network, packetFilterNumber, true, internalIdentifier, numberOnCoordinator);
                }
            }

            return newWorkstation;
        }
    }
}
