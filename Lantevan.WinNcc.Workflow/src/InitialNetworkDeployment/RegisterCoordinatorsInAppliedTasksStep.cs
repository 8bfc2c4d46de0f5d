/*
 * Registers every coordinator of the own network in each applied task listed in the request's
 * coordinator roles, working on up to 32 coordinators at once.
 */
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	/// <summary>
	/// Шаг регистрации координаторов в прикладных задачах
	/// </summary>
	class RegisterCoordinatorsInAppliedTasksStep : BaseInitialNetworkDeployStep
	{
		#region Constructors

		/// <summary>
		/// Создается экземпляр <see cref="RegisterCoordinatorsInAppliedTasksStep"/>
		/// </summary>
		public RegisterCoordinatorsInAppliedTasksStep()
		{
			Description = Resources.CoordinatorAplliedTaskRegistration;
		}
		#endregion

		#region Methods

        /// <summary>
        /// Регистрация координаторов в прикладных задачах
        /// </summary>
		public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
		{
			SendDeployStepStarted(Description);
			// The coordinators are loaded through a repository that is disposed before the
			// parallel loop starts.
			var availableCoordinators = RepositoryHelper.GetDetachedCoordinatorsForOwnNetwork();
			const int threadsCounts = 32;
			Parallel.ForEach(availableCoordinators, new ParallelOptions()
			{
				MaxDegreeOfParallelism = threadsCounts,
			},
				                 coord => CheckAndRegisterCoordInAppliedTask(coord, deployParams)
				);
			SendDeployStepCompleted(Description);
		}

		private void CheckAndRegisterCoordInAppliedTask(Coordinator coord, InitialNetworkDeploymentRequest deployParams)
		{
			// Roles for one coordinator are registered one after another in list order; an empty
			// role list registers nothing.
			foreach (AppliedTaskElement role in deployParams.RolesForCoordinators)
			{
				RegisterNodeInAppliedTask(coord, role);
			}
		}


		#endregion
	}
}
