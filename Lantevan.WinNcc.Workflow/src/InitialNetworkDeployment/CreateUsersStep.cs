/*
 * Creates one user per node of the own network, named after the node, in two passes: a parallel
 * pass over all node ids, then a sequential retry of the ids that failed. Each attempt has its own
 * transaction and repository and receives the same detached own-network instance. After both
 * passes, that instance's CollectiveTypeIdentifier and UserIdentifier are written back to the
 * stored network in one transaction. A node that fails twice is only logged.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    internal class CreateUsersStep : BaseInitialNetworkDeployStep
    {
        public CreateUsersStep()
        {
            Description = Resources.UserCreation;
        }

        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);
            var nodesIds = GetNodesIdsForOwnNetwork();
            // A concurrent queue is used because failing node ids are enqueued from several
            // Parallel.ForEach threads at once.
            var exceptionPullWithId = new ConcurrentQueue<int>();

            // Loaded once and shared by every attempt in both passes.
            var ownNetwork = GetOwnNetwork();

            Parallel.ForEach(nodesIds, nodeId =>
            {
                var name = string.Empty;
                try
                {
                    name = CreateUserForNode(nodeId, ownNetwork);
                }
                catch (Exception ex)
                {
                    exceptionPullWithId.Enqueue(nodeId);
                    WriteErrorToLog(ex, name);
                }
            });

            // The retry runs one node at a time, after the parallel pass has finished, so it no
            // longer overlaps with other threads. Failures here are logged and not retried again.
            foreach (var nodeId in exceptionPullWithId)
            {
                var name = string.Empty;
                try
                {
                    name = CreateUserForNode(nodeId, ownNetwork);
                }
                catch (Exception ex)
                {
                    WriteErrorToLog(ex, name);
                }
            }

            SaveOwnNetwork(ownNetwork);

            SendDeployStepCompleted(Description);
        }

        private static void WriteErrorToLog(Exception ex, string userName)
        {
            WinNccLogger.WriteError(ex, $"Не удалось создать пользователя с именем {userName} на одноимённом узле.",
                    WinNccCategory.NetworkManagement);
        }

        /// <summary>
        /// Loads a fresh network entity in a new repository and copies the two identifier values
        /// from the instance used during user creation, so only those fields are saved.
        /// </summary>
        private static void SaveOwnNetwork(Network owNetwork)
        {
            using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var network = repository.GetOwnNetwork();
                network.CollectiveTypeIdentifier = owNetwork.CollectiveTypeIdentifier;
                network.UserIdentifier = owNetwork.UserIdentifier;
                repository.Save();
                transaction.Complete();
            }
        }

        /// <summary>
        /// Detached from the repository before it is disposed, so the returned instance is not tied
        /// to that repository.
        /// </summary>
        private static Network GetOwnNetwork()
        {
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var owNetwork = repository.GetOwnNetwork();
                repository.Detach(owNetwork);
                return owNetwork;
            }
        }

        /// <summary>
        /// Filters by both network and id, so a node outside the own network yields null.
        /// CreateUserForNode then throws on node.Name, and its caller catches and logs that.
        /// </summary>
        private NetworkNode GetNodeById(int nodeId, int ownNetworkId, IEntityRepository repository)
        {
            var query = new QueryObject { TargetType = Contracts.DomainModel.NetworkNode };
            query.Filters.AddProperty(nameof(NetworkNode.Network), ownNetworkId);
            query.Filters.AddProperty(nameof(NetworkNode.Id), nodeId);
            var node = repository.GetEntityObjectsByQuery<NetworkNode>(query).FirstOrDefault();
            return node;
        }

        /// <summary>
        /// Creates the user from the node's name and saves it, then registers it on the node with a
        /// collective factory built on the same repository and saves again. The scope is completed
        /// only after both saves, under ReadUncommitted isolation.
        /// </summary>
        private string CreateUserForNode(int nodeId, Network ownNetwork)
        {
            string name;

            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                ////Possible deadlock with creation collectives, due to creation logic, so tr one more time.

                var factory = CreateRepositoryDependentObject<UserFactory>(repository);

                var node = GetNodeById(nodeId, ownNetwork.Id, repository);

                var result = factory.Create(node.Name, ownNetwork);
                name = result.Name;
                repository.Save();

                node.RegisterUser(result, CreateRepositoryDependentObject<CollectiveFactory>(repository), repository);
                repository.Save();

                scope.Complete();
            }

            return name;
        }

        /// <summary>
        /// Returns the ids of the nodes whose Network property matches the own network's id.
        /// </summary>
        private IEnumerable<int> GetNodesIdsForOwnNetwork()
        {
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var ownNetwork = RepositoryHelper.GetOwnNetwork(repository);

                var query = new QueryObject { TargetType = Contracts.DomainModel.NetworkNode };
                query.Filters.AddProperty(nameof(NetworkNode.Network), ownNetwork.Id);
                return repository.GetObjectIdsByQuery(query);
            }
        }
    }
}
