/*
 * Deletes the link between two network nodes. If either node is not resolved, the method returns
 * null without error. The link is fetched for the pair and removed only when it belongs to the own
 * network. It is taken out of both nodes' collections, then deleted, and saved unless "DelaySave"
 * is true. The result carries the link id and runtime type, and links of other networks are left
 * in place with null returned.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции удаления связи между сетевыми узлами.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.NetworkNodesLink | DomainModel.None,
        OperationMode = OperationMode.Delete)]
    public class DeleteNetworkNodeLinkOperationExecutor : BaseLinkOperationExecutor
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
            // Declared outside the try so the catch can name the nodes; the null-conditional
            // access yields null names if resolution failed first.
            NetworkNode firstNode = null;
            NetworkNode secondNode = null;
            try
            {
                firstNode = GetValueFromCacheByParameterName<NetworkNode>("FirstNetworkNode", operation, cache, repository);
                secondNode = GetValueFromCacheByParameterName<NetworkNode>("SecondNetworkNode", operation, cache, repository);
                if(firstNode == null || secondNode == null)
                {
                    return null;
                }
                var link = repository.GetNetworkNodeLink(firstNode, secondNode);
                if (link.IsOwnNetworkLink)
                {
                    // Both nodes drop the link from their collections before the delete, so
                    // neither in-memory node still refers to it.
                    firstNode.RemoveNetworkNodesLinkFromCollections(link);
                    secondNode.RemoveNetworkNodesLinkFromCollections(link);
                    repository.Delete(link);
                    // Saves when the key is missing or false; a caller setting it to true can
                    // delete several links and save once.
                    if (!operation.OperationData.Contains("DelaySave") || !(bool)operation.OperationData.Get("DelaySave"))
                    {
                        repository.Save();
                    }
                    return new OperationResult(link.Id, link.GetType());
                }
                return null;
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, firstNode?.Name, secondNode?.Name, operation.OperationMode));
                throw;
            }
        }
    }
}
