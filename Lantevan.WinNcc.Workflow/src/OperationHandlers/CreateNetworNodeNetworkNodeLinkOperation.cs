/*
 * Creates a link between two network nodes taken from the operation and saves it. When
 * LinkUsersOnMainCollectives is true, it also links every user whose main collective is on the
 * first node with every user whose main collective is on the second node. Start and end times are
 * written to the shared RPL statistics context around the work. There is no catch block, so an
 * exception propagates directly and the end time is recorded only on success.
 */
namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Provides methods for operation of creation of link between network nodes.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.NetworkNodesLink, OperationMode = OperationMode.Create)]
    public class CreateNetworNodeNetworkNodeLinkOperation : OperationExecutorBase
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
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            RplStatisticsContext.RplOperations.NetworkNodeLinksCreation.StartTime = DateTimeOffset.UtcNow;
            var firstNetworkNode = this.GetValueFromCacheByParameterName<NetworkNode>("FirstNetworkNode", operation, cache, repository);
            var secondNetworkNode = this.GetValueFromCacheByParameterName<NetworkNode>("SecondNetworkNode", operation, cache, repository);
            var linkUsersOnMainCollectives = this.GetValueFromOperationData<bool>("LinkUsersOnMainCollectives", operation);

            // технологическая связь не обрабатывается, по умолчанию устанавливаем технологические причины
            var networkNodesLink = firstNetworkNode.CreateLinkWithNetworkNode(
                secondNetworkNode,
                repository,
                TechnicalLinkReasons.None);

            // The node link is saved on its own before any of the user links below are made.
            repository.Save();
            
            if (linkUsersOnMainCollectives)
            {
                var firstNetworkNodeUsers = repository.GetUsersWhichHaveMainCollectiveWithNetworkNode(firstNetworkNode.Id).ToList();
                // When both nodes are the same, the first list is reused instead of querying
                // again. Each user on that node is then paired with every user on it, including
                // itself.
                var secondNetworkNodeUsers = firstNetworkNode.Id == secondNetworkNode.Id
                    ? firstNetworkNodeUsers
                    : repository.GetUsersWhichHaveMainCollectiveWithNetworkNode(secondNetworkNode.Id).ToList();

                // The nested loops form a cross product. With 3 users on the first node and 4 on
                // the second, LinkWithUser runs 12 times, and the repository is saved after each
                // call, giving 12 saves in all.
                foreach (var firstNetworkNodeUser in firstNetworkNodeUsers)
                {
                    foreach (var secondNetworkNodeUser in secondNetworkNodeUsers)
                    {
                        firstNetworkNodeUser.LinkWithUser(secondNetworkNodeUser, repository);
                        repository.Save();
                    }
                }
            }

            RplStatisticsContext.RplOperations.NetworkNodeLinksCreation.EndTime = DateTimeOffset.UtcNow;
            return new OperationResult(networkNodesLink.Id, networkNodesLink.GetType());
        }
    }
}
