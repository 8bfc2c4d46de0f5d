/*
 * Renames a network group. The group is loaded by its "Id" through the cache and repository, given
 * the "Name" from the operation data, and saved. The result carries the group's id and type.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Исполнитель операции на обновление сетевой группы.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.NetworkGroup, OperationMode = OperationMode.Update)]
    public class UpdateNetworkGroupOperationExecutor : OperationExecutorBase
    {
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            // This is declared outside the try so the catch can name the group; it stays null if
            // validation or loading fails.
            NetworkGroup networkGroup = null;
            try
            {
                if (operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(
                        Resources.ImpossibleInOperationOfNetworkGroupUpdationProcessOperationOfOtherType);
                }

                // "Id" is required before any lookup. Without it, the update fails with a specific
                // error.
                if (!operation.OperationData.Contains("Id"))
                {
                    throw new ArgumentException(
                        Resources.ImpossibleInOperationNetworkGroupUpdationProcessDataWithoutId);
                }

                networkGroup = this.GetValueFromCacheByParameterName<NetworkGroup>("Id", operation, cache, repository);

                var name = this.GetValueFromOperationData<string>("Name", operation);
                // The repository is passed to SetName together with the new name.
                networkGroup.SetName(name, repository);

                // Save runs only after the rename succeeds.
                repository.Save();

                return new OperationResult(networkGroup.Id, networkGroup.GetType());
            }
            catch (Exception)
            {
                // Every failure, including the two argument checks above, is reported through this
                // message and then rethrown.
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, networkGroup,
                    operation.OperationMode));

                throw;
            }
        }
    }
}
