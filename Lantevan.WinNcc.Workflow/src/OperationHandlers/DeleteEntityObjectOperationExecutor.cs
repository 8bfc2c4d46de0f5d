/*
 * Deletes one stored object of any domain type listed in the attribute. It resolves the object
 * from the operation's Id entry, deletes it, saves, and returns the deleted object's id and type.
 * Failures raise an error message built from the object and are rethrown.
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
    /// Provides methods for operation of deletion of the entity object with specified type.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.Coordinator | DomainModel.Workstation | DomainModel.User | DomainModel.Division | DomainModel.Endpoint | DomainModel.NetworkGroup, OperationMode = OperationMode.Delete)]
    public class DeleteEntityObjectOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        /// Executes operation.
        /// </summary>
        /// <param name="operation">Operation instance.</param>
        /// <param name="cache">Operations containers handler.</param>
        /// <param name="repository">Entities repository.</param>
        /// <returns>Operation result.</returns>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Stays null if the failure happens before the object is resolved. In that case the
            // message builder receives null.
            NetworkObject forRemove = null;
            string message;
            try
            {
                if (operation.OperationMode != OperationMode.Delete)
                {
                    throw new ArgumentException(Resources.ImpossibleInOperationOfDeletionOfObjectProcessOperationOfOtherType);
                }

                // Checked before the lookup, so a missing Id gives its own specific
                // ArgumentException rather than a failure inside the lookup.
                if (!operation.OperationData.Contains("Id"))
                {
                    throw new ArgumentException(Resources.ImpossibleInOperationOfDeletionProcessDataWithoutId);
                }

                forRemove = this.GetValueFromCacheByParameterName<NetworkObject>("Id", operation, cache, repository);
                repository.Delete(forRemove);
                repository.Save();

                // The id and type are read from the in-memory object after its deletion has been
                // saved.
                return new OperationResult(forRemove.Id, forRemove.GetType());
            }
            catch (Exception)
            {
                message = MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, forRemove, operation.OperationMode);
                RaiseMessageGenerated(message);
                throw;
            }
        }
    }
}
