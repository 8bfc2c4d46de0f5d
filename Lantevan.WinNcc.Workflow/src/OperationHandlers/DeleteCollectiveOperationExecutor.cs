/*
 * Removes a linkable network object's membership in a network node. The object and the node are
 * resolved from the cache. If either is missing, a not-found message is raised and an
 * ObjectNotFoundException is thrown. The catch block then raises a second, generic message. A User
 * is removed through the node itself, and for a Division the collective row joining it to the node
 * is looked up and deleted. Save runs afterwards for any type. The method always returns null
 * instead of an OperationResult.
 */
using System;
using System.Data;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции удаления коллектива.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.Collective | DomainModel.None,
        OperationMode = OperationMode.Delete)]
    public class DeleteCollectiveOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        ///     Выполнить операцию.
        /// </summary>
        /// <param name="operation">Данные операций.</param>
        /// <param name="cache">Кеш объектов репозитория.</param>
        /// <param name="repository">Репозиторий для выполнения операции.</param>
        /// <returns>Результат выполнения операции.</returns>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // Set only on the not-found path, so failures elsewhere are reported with an empty
            // name.
            var objectName = string.Empty;
            try
            {
                // Checked inside the try, so a wrong mode also triggers the catch message.
                if (operation.OperationMode != OperationMode.Delete)
                {
                    throw new ArgumentException(Resources.ImpossibleInOperationOfDeletionOfCollectiveProcessOperationOfAnotherType);
                }

                var linkableNetworkObject = GetValueFromCacheByParameterName<LinkableNetworkObject>(
                    "LinkableNetworkObject",
                    operation,
                    cache,
                    repository);
                var networkNode = GetValueFromCacheByParameterName<NetworkNode>(
                    "NetworkNode",
                    operation,
                    cache,
                    repository);

                if (linkableNetworkObject == null || networkNode == null)
                {
                    // Assigning the shared variable lets the catch message, reached by the throw
                    // below, carry the same object name.
                    objectName = linkableNetworkObject != null ? linkableNetworkObject.Name : null;
                    var nodeName = networkNode != null ? networkNode.Name : null;
                    var errorMessage = MessageBuilder.GetNotExistingErrorMessage(
                        operation.ObjectType,
                        objectName,
                        nodeName,
                        operation.OperationMode);
                    RaiseMessageGenerated(errorMessage);
                    throw new ObjectNotFoundException(errorMessage);
                }

                // User is tested before Division; an object of any other type removes nothing, but
                // the repository is still saved.
                if (linkableNetworkObject is User)
                {
                    networkNode.RemoveUser((User) linkableNetworkObject, repository);
                }
                else if (linkableNetworkObject is Division)
                {
                    // The collective is looked up by the node id and the object id together.
                    var collective = repository.GetCollectiveByNetworkNodeIdAndLinkableNetworkObjectId(
                        networkNode.Id,
                        linkableNetworkObject.Id);
                    repository.Delete(collective);
                }

                repository.Save();
                return null;
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, objectName, operation.OperationMode));
                throw;
            }
        }
    }
}
