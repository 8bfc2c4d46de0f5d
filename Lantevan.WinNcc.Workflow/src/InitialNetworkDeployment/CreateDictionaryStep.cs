/*
 * Builds directories for every node of the own network. Node ids are loaded once, and common
 * dictionaries are created for all of them. The ids are then split into batches, and each node in
 * a batch gets its directories in a separate transaction. Start and completion notices bracket the
 * work, and a failure for one node is logged while the remaining nodes still run.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Directories;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    internal class CreateDictionaryStep : BaseInitialNetworkDeployStep
    {
        public CreateDictionaryStep()
        {
            Description = Resources.DictionaryCreation;
        }

        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);

            var nodeIds = new List<int>();
            // GetNodeIds returns a new list built from the own-network query and does not fill the
            // list passed in, so the result has to be assigned back.
            nodeIds = GetNodeIds(nodeIds);
            CreateCommonDictionaries(nodeIds);

            // The part count is the node count divided by 100 in integer arithmetic, so each batch
            // holds roughly 100 ids. For example, 250 ids give 2 parts of 125, while 50 ids give
            // 0, which Split raises to a single part.
            var batches = Split(nodeIds, nodeIds.Count / 100);

            foreach (var batch in batches)
            {
                CreateDictionariesForNodes(batch);
            }

            SendDeployStepCompleted(Description);
        }

        /// <summary>
        /// Deals the items round-robin into groups by a running index modulo parts: with parts 3,
        /// the ids 10, 11, 12, 13 land as [10, 13], [11], [12]. A zero part count is raised to 1 so
        /// the modulo never divides by zero.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> Split<T>(IEnumerable<T> list, int parts)
        {
            int i = 0; //значение счетчика устанавливается нулем каждый раз, когда выполняется метод Split
            parts = parts == 0 ? 1 : parts;
            var splits = list.GroupBy(item => i++ % parts).Select(part => part.AsEnumerable());
            return splits;
        }


        /// <summary>
        /// InitializeCommonData is called once per batch, before any per-node manager is created.
        /// Each node then runs with its own transaction and repository. A failing node skips
        /// Complete and is only logged, and the rest of the batch continues.
        /// </summary>
        private static void CreateDictionariesForNodes(IEnumerable<int> batch)
        {
            var directoriesManagersFactory = ServiceLocator.Current.Resolve<DirectoriesManagerFactory>();
            directoriesManagersFactory.InitializeCommonData(batch);


            foreach (var nodeId in batch)
            {
                using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
                {
                    var node = repository.GetById<NetworkNode>(nodeId);

                    try
                    {
                        using (var directoriesManager = directoriesManagersFactory.GetDirectoriesManager())
                        {
                            directoriesManager.CreateDirectories(node, repository);
                        }
                        transaction.Complete();
                    }
                    catch (Exception ex)
                    {
                        WinNccLogger.WriteError(ex, $"Не удалось создать справочник для сетевого узла с именем {node.Name}", WinNccCategory.NetworkManagement);
                    }
                }
            }
        }

        /// <summary>
        /// Uses one repository and the full id list, with no transaction opened here, and runs
        /// before any batching begins.
        /// </summary>
        private static void CreateCommonDictionaries(List<int> nodesIds)
        {
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var directoriesManagersFactory = ServiceLocator.Current.Resolve<DirectoriesManagerFactory>();
                var directoriesManager = directoriesManagersFactory.GetDirectoriesManager();
                directoriesManager.CreateCommonDictionaries(nodesIds, repository);
            }
        }

        private List<int> GetNodeIds(List<int> nodesIds)
        {
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var networkNodes = GetNetworkNodesInOwnNetwork(repository);
                var ids = networkNodes.Select(i => i.Id);
                return ids.ToList();
            }
        }

        /// <summary>
        /// Finds the own network and queries the nodes whose Network.Id equals its id. The result
        /// is materialised with ToList while the caller's repository is still open.
        /// </summary>
        private List<NetworkNode> GetNetworkNodesInOwnNetwork(IEntityRepository repository)
        {
            var ownNetwork = RepositoryHelper.GetOwnNetwork(repository);
            var ownNetworkInNodeQuery = new Contracts.QueryObjects.QueryObject(
                Contracts.DomainModel.NetworkNode, useNot: false, useOrLink: false);
            ownNetworkInNodeQuery.Filters["Network.Id"] = ownNetwork.Id;
            var ownNetworklaunchAddresses = repository.GetNetworkNodesByQuery(ownNetworkInNodeQuery);
            return ownNetworklaunchAddresses.ToList();
        }
    }
}
