/*
 * Creates the requested number of coordinators in the own network during initial network
 * deployment. ExecuteDeploymentStep raises the started event, numbers the coordinators from one up
 * to the requested count, and gives those numbers to the batcher with a size of ten. It then
 * raises the completed event. Each batch builds names from the mask and creates its coordinators
 * inside its own transaction, and failures go to a handler that logs them.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using System.Data;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
    /// <summary>
    /// Шаг создания координаторов при развертывании сети ViPNet Корпоративные сети.
    /// </summary>
    public sealed class CreateCoordinatorsStep : BaseInitialNetworkDeployStep
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public CreateCoordinatorsStep()
        {
            Description = Properties.Resources.CoordinatorCreation;
        }

        /// <summary>
        /// Выполнение шага развертывания сети ViPNet Корпоративные сети
        /// </summary>
        /// <param name="deployParams">Структура с параметрами развертывания.</param>
        public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
        {
            SendDeployStepStarted(Description);
            // Indexes start at one, so 25 coordinators give 1..25; a count of zero gives an empty
            // list, and a negative count makes Enumerable.Range throw.
            var indexes = Enumerable.Range(1, deployParams.NumberOfCoordinators).ToList();
            Batcher.For(indexes, 10).OnError(LogBatchFailedAndContinue).Execute(x => CreateBatchOfCoordinators(x, deployParams));
            SendDeployStepCompleted(Description);
        }       

        private static string CreateName(int coordinatorIndex, InitialNetworkDeploymentRequest deployParams)
        {
            return MaskNameResolver.ResolveCoordName(deployParams.CoordinatorNameMask, coordinatorIndex, deployParams.NumberOfCoordinators);
        }

        private void CreateBatchOfCoordinators(List<int> coordinatorIndexes, InitialNetworkDeploymentRequest deployParams)
        {
            // Each batch gets its own read-committed transaction and repository, so the
            // coordinators of one batch are saved together, separately from other batches.
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                IEntityRepository repository = null;
                repository = RepositoryHelper.GetRepositoryForInitialNetworkDeployment();
                var coordinatorFactory = CreateRepositoryDependentObject<CoordinatorFactory>(repository);
                // The own network is looked up once per batch and reused for every coordinator in
                // that batch.
                var ownNetwork = RepositoryHelper.GetOwnNetwork(repository);

                foreach (var i in coordinatorIndexes)
                {
                    var name = CreateName(i, deployParams);
                    coordinatorFactory.CreateWithoutLicenseChecking(name, ownNetwork, null);
                }
                // Complete is reached only after Save returns; an exception during creation or
                // saving leaves the scope uncompleted and propagates out of this method.
                repository.Save();
                scope.Complete();
            }
        }

        private bool LogBatchFailedAndContinue(System.Exception e, List<int> batch)
        {
            WinNccLogger.WriteError(e, "NetworkManagement");
            WinNccLogger.WriteError(string.Format("Не удалось создать пачку координаторов: {0}", string.Join(", ", batch)), "NetworkManagement");
            // Logs the exception and the failed indexes, e.g. "11, 12, 13", and always returns
            // true.
            return true;
        }
    }
}
