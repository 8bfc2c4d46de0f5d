/*
 * Creates a link from every workstation to every network node id, passing the id of the node that
 * holds the NCC task of the own network into each link. All ids are read first through one
 * short-lived repository. Workstations are then processed in parallel, each link in its own
 * ReadUncommitted transaction. Pairs whose link throws are collected and retried one at a time
 * once the parallel pass ends.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker
{
	internal class AllWorkstationsToAllNodesLinker : BaseWorkstationsAndUsersLinker, IWorkstationsAndUsersLinker
	{
		internal AllWorkstationsToAllNodesLinker(bool linkUsers) : base(linkUsers)
		{
		}

		public void LinkWorkstationsAndUsers()
		{
			IEnumerable<int> nodeIds;
			int nccNodeId;
			IEnumerable<int> workstationIds;
			using (IEntityRepository repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
			{
				Network network = repository.GetOwnNetwork();
				NetworkNode networkNode = repository.GetNodeWithNccTask(network.Number);
				nccNodeId = networkNode.Id;
				workstationIds = GetWorkstationIds(repository);
				nodeIds = GetNodesIds(repository);
			}
			int threadsCount = 24;
			var forRetry = new List<KeyValuePair<int, int>>();
			// A set gives fast lookup of whether a node id is also a workstation, which the pair
			// check below relies on.
			var workstationIdSet = new HashSet<int>(workstationIds);

			Parallel.ForEach(workstationIds, new ParallelOptions {MaxDegreeOfParallelism = threadsCount}, workstationId =>
			{
				foreach (int nodeId in nodeIds)
				{
					// Self-pairs are skipped, so a workstation is never linked to itself.
					if (workstationId != nodeId)
					{
						// Between two workstations only pairs with workstationId greater than nodeId
						// are linked, so a pair such as (7, 3) is created once and (3, 7) is skipped.
						if (workstationId >= nodeId || !workstationIdSet.Contains(nodeId))
						{
							try
							{
								CreateLink(workstationId, nodeId, nccNodeId);

							}
							catch
							{
								// Worker threads share forRetry, so each add is locked; a failed
								// pair is recorded for retry instead of stopping the loop.
								lock (forRetry)
								{
									forRetry.Add(new KeyValuePair<int, int>(workstationId, nodeId));
								}
							}
						}
					}
				}
			});

			// Retries run one after another after every parallel worker has finished; a second
			// failure throws out of the method and leaves the remaining pairs unlinked.
			foreach (var keyValuePair in forRetry)
			{
				CreateLink(keyValuePair.Key, keyValuePair.Value, nccNodeId);
			}
		}

		private static IEnumerable<int> GetNodesIds(IEntityRepository repository)
		{
			var queryObject = new Contracts.QueryObjects.QueryObject
			{
				TargetType = Contracts.DomainModel.NetworkNode
			};
			return repository.GetObjectIdsByQuery(queryObject);
		}

		private static IEnumerable<int> GetWorkstationIds(IEntityRepository repository)
		{
			var queryObject = new Contracts.QueryObjects.QueryObject
			{
				TargetType = Contracts.DomainModel.Workstation
			};
			return repository.GetObjectIdsByQuery(queryObject);
		}

		/// <summary>
		/// Each link gets its own transaction scope and repository, and Complete is reached only if
		/// linking did not throw.
		/// </summary>
		private void CreateLink(int id, int nodeId, int nccNodeId)
		{
			using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
			{
				using (IEntityRepository repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment()
					)
				{
					LinkWorkstationToNodeAndLinkUsers(id, nodeId, nccNodeId, repository);
				}
				scope.Complete();
			}
		}
	}
}
