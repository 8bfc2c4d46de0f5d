/*
 * Links each workstation to every other workstation under the same coordinator. Both directions of
 * each pair are linked, so with workstations 4 and 9 on one coordinator both (4, 9) and (9, 4) are
 * created. Coordinator ids, each coordinator's workstation ids and the own network's NCC-task node
 * id are loaded before any linking starts. Coordinators are then processed in parallel, with each
 * pair linked in its own ReadUncommitted transaction.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker
{
	internal class SiblingsWorkstationsLinker : BaseWorkstationsAndUsersLinker, IWorkstationsAndUsersLinker
	{

		internal SiblingsWorkstationsLinker(bool linkUsers) : base(linkUsers)
		{
		}

		public void LinkWorkstationsAndUsers()
		{
			int nccNodeId;
			IEnumerable<int> coordinatorsId = GetCoordinatorsIdsForOwnNetwork();
			// The dictionary is filled before the parallel loop and only read inside it, so the
			// workers don't write to it.
			IDictionary<int, IEnumerable<int>> workstationIds = new Dictionary<int, IEnumerable<int>>();

			using (IEntityRepository repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
			{
				Network network = repository.GetOwnNetwork();
				NetworkNode networkNode = repository.GetNodeWithNccTask(network.Number);
				nccNodeId = networkNode.Id;
				foreach (int coordinatorId in coordinatorsId)
				{
					workstationIds[coordinatorId] = GetWorkstationsForCoordinator(coordinatorId, repository);
				}
			}

			int treadsCount = 32;
			// There is no retry list here: an exception thrown by a link leaves this loop and
			// reaches the caller wrapped in an AggregateException.
			Parallel.ForEach(coordinatorsId, new ParallelOptions { MaxDegreeOfParallelism = treadsCount }, coordId =>
			{
				foreach (int workstationId in workstationIds[coordId])
				{
					foreach (int nodeId in workstationIds[coordId])
					{
						if (workstationId != nodeId)
						{
							using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
							{
								using (IEntityRepository repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
								{
									LinkWorkstationToNodeAndLinkUsers(workstationId, nodeId, nccNodeId, repository);
								}
								scope.Complete();
							}
						}
					}
				}
			});
		}

		private static IEnumerable<int> GetCoordinatorsIdsForOwnNetwork()
		{
			using (IEntityRepository repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
			{
				var coordinatorsIdsQueryObject = new Contracts.QueryObjects.QueryObject
				{
					TargetType = Contracts.DomainModel.Coordinator
				};
				// The query has no filter, so ids of all coordinators are returned.
				return repository.GetObjectIdsByQuery(coordinatorsIdsQueryObject);
			}
		}

		private static IEnumerable<int> GetWorkstationsForCoordinator(int coordId, IEntityRepository repository)
		{
			var queryObject = new Contracts.QueryObjects.QueryObject
			{
				TargetType = Contracts.DomainModel.Workstation
			};
			// Restricts the workstation query to those whose Coordinator property equals coordId.
			queryObject.Filters.AddProperty("Coordinator", coordId);
			return repository.GetObjectIdsByQuery(queryObject);
		}
	}
}
