/*
 * Creates an inter-server channel between every pair of coordinators returned by the coordinator
 * query, then flags coordinator dictionaries for update in one final transaction. Each coordinator
 * is paired only with higher ids. Its partners are processed in batches of 10, each batch in its
 * own transaction, and a failed batch is logged by the error handler. Channels are created without
 * dictionary updates, so the single update step has to come after all batches.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    internal sealed class CreateInterServerChannelsStep : BaseInitialNetworkDeployStep
    {
        public CreateInterServerChannelsStep()
        {
            Description = Resources.InterNetworkChanelsCreation;
        }

        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);

            var coordinatorIds = GetAllCoordinatorIdsInOwnNetwork();

            foreach (var coordinatorId in coordinatorIds)
            {
                // The full id list is passed on purpose; the filter inside keeps only the ids
                // above coordinatorId.
                CreateInterServerChannels(coordinatorId, coordinatorIds);
            }

            UpdateAllCoordinatorDictionaries();

            SendDeployStepCompleted(Description);
        }

        /// <summary>
        /// The query filters only on the Coordinator target type. The ids are copied into a list
        /// because that list is enumerated again for every coordinator.
        /// </summary>
        private static List<int> GetAllCoordinatorIdsInOwnNetwork()
        {
            using (var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment())
            {
                var query = new Contracts.QueryObjects.QueryObject(Contracts.DomainModel.Coordinator, useNot: false, useOrLink: false);
                return repository.GetObjectIdsByQuery(query).ToList();
            }
        }

        private void CreateInterServerChannels(int coordinatorId, IEnumerable<int> destinationCoordinatorIds)
        {
            // Keeping only larger ids makes each unordered pair appear once. For ids 3, 7, 9:
            // coordinator 3 gets [7, 9], 7 gets [9], and 9 gets nothing and returns early.
            var list = destinationCoordinatorIds.Where(x => x > coordinatorId).ToList();

            if (list.Count == 0)
            {
                return;
            }

            Batcher.For(list, 10)
                .OnError((e, batch) => LogBatchFailedAndContinue(e, batch, coordinatorId))
                .Execute(batch => CreateBatchOfInterServerChannels(coordinatorId, batch));

        }

        /// <summary>
        /// One transaction covers the whole batch, so Complete is reached only if every channel in
        /// it was created. Each channel is saved right after its creation, inside that transaction.
        /// </summary>
        private void CreateBatchOfInterServerChannels(int coordinatorId, List<int> coordinatorIds)
        {
            using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment();
                var coordinator = repository.GetById<Coordinator>(coordinatorId);

                foreach (var otherCoordinatorId in coordinatorIds)
                {
                    var otherCoordinator = repository.GetById<Coordinator>(otherCoordinatorId);
                    coordinator.CreateInterserverChannelWithoutDictionaryUpdate(otherCoordinator, repository,
                        TechnicalLinkReasons.InterserverChannel);
                    repository.Save();
                }

                transaction.Complete();
            }
        }

        /// <summary>
        /// Logs the exception first, then a message listing the batch ids and the source
        /// coordinator, and returns true.
        /// </summary>
        private bool LogBatchFailedAndContinue(Exception e, List<int> batch, int coordinatorId)
        {
            var message = $"Не удалось создать межсерверный канал между координаторами: {string.Join(", ", batch)} с координатором {coordinatorId}";

            WinNccLogger.WriteError(e, WinNccCategory.NetworkManagement);
            WinNccLogger.WriteError(message, WinNccCategory.NetworkManagement);
            return true;
        }

        /// <summary>
        /// A failure here is logged and swallowed, so the step still reports completion afterwards.
        /// </summary>
        private void UpdateAllCoordinatorDictionaries()
        {
            try
            {
                using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                {
                    var repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment();
                    repository.AllCoordinatorsInOwnNetworkRequireDictionaryUpdate();
                    repository.Save();
                    transaction.Complete();
                }
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, WinNccCategory.NetworkManagement);
                WinNccLogger.WriteError($"Не удалось всем координаторам сбросить справочники", WinNccCategory.NetworkManagement);
            }
        }
    }
}
