/*
 * Handles a create operation for a network group. It reads the group name and target network,
 * creates the group through a repository-bound factory and saves it. If the operation has an
 * InnerNetworkIdentifier, the factory overload taking that identifier is used; otherwise the group
 * is created with an empty string as its second argument and no identifier. Failures raise an
 * error message with the group name and are rethrown.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    #region Using Directives

    using System;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Workflow.Properties;

    #endregion

    /// <summary>
    /// Provides methods for operation of creation of network group.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.NetworkGroup, OperationMode = OperationMode.Create)]
    public class CreateNetworkGroupOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        /// Performs operation.
        /// </summary>
        /// <param name="operation">Operation instance.</param>
        /// <param name="cache">Operations containers handler.</param>
        /// <param name="repository">Entities repository.</param>
        /// <returns>Operation result.</returns>
        /// <exception cref="ArgumentException">
        /// Thrown when unsupported operation mode or omitted mandatory arguments.
        /// </exception>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Stays empty until the Name value is read, so a message built in the catch block
            // before that point carries an empty name.
            var networkGroupName = string.Empty;
            try
            {
                // Guards against dispatch with another mode. The thrown ArgumentException also
                // goes through the catch block and its error message.
                if (operation.OperationMode != OperationMode.Create)
                {
                    throw new ArgumentException(Resources.ImpossibleProcessOperationOfOtherTypesInNetworkGroup);
                }

                networkGroupName = this.GetValueFromOperationData<string>("Name", operation);
                NetworkGroup newNetworkGroup;
                var factory = this.CreateRepositoryDependentObject<INetworkGroupFactory>(repository);
                var network = this.GetValueFromCacheByParameterName<Network>("Network", operation, cache, repository);

                // Unlike the coordinator and workstation executors, no existing group is looked up
                // by this identifier before the factory is called.
                if (!operation.OperationData.Contains("InnerNetworkIdentifier"))
                {
                    newNetworkGroup = factory.Create(networkGroupName, string.Empty, network);
                }
                else
                {
                    var internalIdentifier = this.GetValueFromOperationData<int>("InnerNetworkIdentifier", operation);
                    newNetworkGroup = factory.Create(networkGroupName, network, internalIdentifier);
                }

                repository.Save();

                return new OperationResult(newNetworkGroup.Id, newNetworkGroup.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, networkGroupName, operation.OperationMode));

                throw;
            }
        }
    }
}
