/*
 * Creates the workstations of the deployed network behind every coordinator in the repository. The
 * NCC workstation is created first behind the first coordinator, and its index seeds that
 * coordinator's numbering. Workstations for all coordinators are then created in parallel, in
 * transactional batches. A batch that throws is queued as an unstarted task and retried
 * sequentially after the parallel loop. The own network is loaded once, detached and shared by
 * every creation call, and at the end its NetworkObjectIdentifier is written back.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	public sealed class CreateWorkstationsStep : BaseInitialNetworkDeployStep
	{
		/// <summary>
		/// Filled from OnError callbacks that can run on several Parallel.ForEach threads at once.
		/// The tasks are created unstarted and run only after the parallel loop ends.
		/// </summary>
		private readonly ConcurrentQueue<Task> delayedTasks = new ConcurrentQueue<Task>();
		public CreateWorkstationsStep()
		{
			Description = Resources.ClientCreation;
		}

		public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
		{
			SendDeployStepStarted(Description);
			IEnumerable<int> allCoordinatorIds = GetAllCoordinatorIds();
			// First throws if the repository holds no coordinators. The first id is the one that
			// receives the NCC workstation.
			var firstCoordinatorId = allCoordinatorIds.First();
			var ownDetachedNetwork = GetOwnDetachedNetwork();
			int nccIndex = CreateNccWorkstation(firstCoordinatorId, deployParams, ownDetachedNetwork);
			Parallel.ForEach(allCoordinatorIds, coordinatorId =>
				{
					// The first coordinator's indexer starts at the NCC index and every other
					// starts at 0. Example: 5 per coordinator and nccIndex 1 gives indices 2..5
					// for four more workstations here, and 1..5 behind the others.
					WorkstationIndexer indexer = new WorkstationIndexer(coordinatorId == firstCoordinatorId ? nccIndex : 0);
					int couintToCreate = deployParams.NumberOfWorkstationsBehindCoordinator;
					if (coordinatorId == firstCoordinatorId)
						couintToCreate--;//если координатор ncc, уже создали клиента с nccIndex (чтобы нумерация шла подряд)
					
					CreateWorkstationsForCoordinator(coordinatorId, deployParams, ownDetachedNetwork, indexer, couintToCreate);
				});
			// если еще не создали всех рабочих станций,задерживаем создание до конца, запуская последовательно
			foreach (var task in delayedTasks)
			{
				// Each delayed task retries one failed batch on this thread, in queue order. Its
				// own failure is logged and swallowed, so the step still completes. Indices drawn
				// by the failed attempt are not reused, because the indexer only counts up.
				task.RunSynchronously();
			}

			SaveOwnNetwork(ownDetachedNetwork);
			SendDeployStepCompleted(Description);
		}

		private static Network GetOwnDetachedNetwork()
		{
			using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
			{
				var ownNetwork = repository.GetOwnNetwork();
				repository.Detach(ownNetwork);
				return ownNetwork;
			}
		}

		private static List<int> GetAllCoordinatorIds()
		{
			using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
			{
				var queryObject = new QueryObject(DomainModel.Coordinator);
				return repository.GetObjectIdsByQuery(queryObject).ToList();
			}
		}

		/// <summary>
		/// Reloads the own network in a new ReadCommitted transaction and copies back only
		/// NetworkObjectIdentifier from the detached instance.
		/// </summary>
		private static void SaveOwnNetwork(Network owNetwork)
		{
			using (var uow = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
			{
				using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
				{
					var network = repository.GetOwnNetwork();
					network.NetworkObjectIdentifier = owNetwork.NetworkObjectIdentifier;
					repository.Save();
					uow.Complete();
				}
			}
		}

		/// <summary>
		/// Creates exactly count workstations in one transaction. The loop counter advances only
		/// after a create and save succeed, and a name clash just draws the next index. Example:
		/// indexer at 3, count 3, index 5 taken gives workstations 4, 6 and 7.
		/// </summary>
		private void CreateBatchOfWorkstationsForCoordinator(InitialNetworkDeploymentRequest deployParams, int coordinatorId,
															WorkstationIndexer indexer, Network ownNetwork, int count)
		{
			using (var uow = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
			{
				var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment();
				var factory = ServiceLocator.Current.Resolve<WorkstationFactory>();
				var coordinator = repository.GetById<Coordinator>(coordinatorId);

				for (int i = 0; i < count;)
				{
					var workstationName = MaskNameResolver.ResolveWorkstationName(deployParams,
													coordinator.Name, indexer.GetNextIndex());
					try
					{
						factory.CreateWithoutLicenseChecking(workstationName, coordinator, ownNetwork);
						repository.Save();
						i++;
					}
					catch (NameNotUniqueException)
					{
						WinNccLogger.WriteDebug("Name {0} in use, trying next", workstationName);
					}
				}
				uow.Complete();
			}
		}

		/// <summary>
		/// Tries indices 1, 2, ... until the factory accepts a name and returns the index used. The
		/// workstation is then registered in the Ncc task, and in PolicyManager when the license
		/// has one, with license constraints checked there.
		/// </summary>
		private int CreateNccWorkstation(int nccCoordinatorId, InitialNetworkDeploymentRequest deployParams, Network ownNetwork)
		{
			int index = 1;
			using (var uow = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
			{
				var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment();
				var factory = ServiceLocator.Current.Resolve<WorkstationFactory>();
				var coordinator = repository.GetById<Coordinator>(nccCoordinatorId);

				Workstation workstation;
				while (true)
				{
					var workstationName = MaskNameResolver.ResolveWorkstationName(deployParams, coordinator.Name, index);
					try
					{
						workstation = factory.CreateWithoutLicenseChecking(workstationName, coordinator, ownNetwork);
						break;
					}
					catch (NameNotUniqueException)
					{
						index++;
						WinNccLogger.WriteDebug(string.Format("Name {0} not unique, trying next", workstationName), "DomainLogic");
					}
				}
				RegisterWorkstationInAppliedTask(workstation, AppliedTaskNumber.Ncc, repository);
				if (repository.GetOwnLicense().Content.HasPolicyManagerLicense())//если есть владелец политики антивирусов, то регсируем его
					RegisterWorkstationInAppliedTask(workstation, AppliedTaskNumber.PolicyManager, repository);

				repository.Save();
				uow.Complete();
			}
			return index;
		}

		/// <summary>
		/// The items 0..count-1 only fix the batch sizes, with 10 passed as the batch size; names
		/// come from the indexer. A batch that throws is recreated later with the same coordinator
		/// and indexer.
		/// </summary>
		private void CreateWorkstationsForCoordinator(int coordinatorId, InitialNetworkDeploymentRequest deployParams,
													Network ownNetwork, WorkstationIndexer indexer, int count)
		{
			var items = Enumerable.Range(0, count).ToList();
			Batcher.For(items, 10)
				.OnError((e, batch) => //если не удалось создать, откладываем создание рабочих станций
					{
						delayedTasks.Enqueue(new Task(() =>
							{
								try
								{
									CreateBatchOfWorkstationsForCoordinator(deployParams, coordinatorId, indexer, ownNetwork, batch.Count);
								}
								catch (Exception exception)
								{
									LogBatchFailedAndContinue(exception,batch, coordinatorId);
								}
							}));
						return true;
					})
				.Execute(batch => CreateBatchOfWorkstationsForCoordinator(deployParams, coordinatorId, indexer, ownNetwork, batch.Count));
		}

		private bool LogBatchFailedAndContinue(Exception e, List<int> batch, int coordinatorId)
		{
			WinNccLogger.WriteError(e, "NetworkManagement");
			var msg = string.Format("Не удалось создать пачку клиентов: {0} для координатора {1}", string.Join(", ", batch), coordinatorId);
			WinNccLogger.WriteError(msg, "NetworkManagement");
			return true;
		}

		private void RegisterWorkstationInAppliedTask(Workstation workstation, AppliedTaskNumber appliedTaskNumber, IEntityRepository repository)
		{
			var nccBaseFuncAppliedTask = repository.GetDefaultAppliedTaskByCode(appliedTaskNumber);
			var factory = CreateRepositoryDependentObject<AppliedTaskRegistrationFactory>(repository);

			factory.Create(workstation, nccBaseFuncAppliedTask, checkLicenseConstraints: true);
		}

		/// <summary>
		/// Starting value n makes the first returned index n + 1. The lock keeps the increment and
		/// the read together, so two callers never get the same index.
		/// </summary>
		private class WorkstationIndexer
		{
			private int currentIndex;
			public WorkstationIndexer(int currentIndex)
			{
				this.currentIndex = currentIndex;
			}
			public int GetNextIndex()
			{
				lock (this)
				{
					currentIndex++;
					return currentIndex;
				}
			}


		}

	}

}
