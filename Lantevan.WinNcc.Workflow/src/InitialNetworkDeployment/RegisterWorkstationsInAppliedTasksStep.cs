/*
 * Registers every workstation of the own network in each applied task listed in the request's
 * workstation roles, handling up to 32 workstations concurrently.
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
	/// Шаг регистрации рабочих станций в прикладных заданиях
	/// </summary>
	class RegisterWorkstationsInAppliedTasksStep : BaseInitialNetworkDeployStep
	{
		#region Constructors

		/// <summary>
		/// Создается экземпляр <see cref="RegisterWorkstationsInAppliedTasksStep"/>
		/// </summary>
		public RegisterWorkstationsInAppliedTasksStep()
		{
			Description = Resources.ClientAplliedTaskRegistration;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Регистрация рабочих станций в прикладных заданиях
		/// </summary>
		public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
		{
			SendDeployStepStarted(Description);
			// The workstations come from a repository that is already disposed when the parallel
			// loop begins.
			var availableWorkstations = RepositoryHelper.GetDetachedWorkstationsForOwnNetwork();
			const int threadsCounts = 32;
			Parallel.ForEach(availableWorkstations, new ParallelOptions()
				{
					MaxDegreeOfParallelism = threadsCounts,
				},
				workstation => CheckAndRegisterWorkstationInAppliedTasks(workstation, deployParams)
				);
			SendDeployStepCompleted(Description);
		}

		private void CheckAndRegisterWorkstationInAppliedTasks(Workstation workstation, InitialNetworkDeploymentRequest deployParams)
		{
			// For a single workstation the roles are applied sequentially in list order; with no
			// roles configured nothing happens.
			foreach (AppliedTaskElement role in deployParams.RolesForWorkstations)
			{
				RegisterNodeInAppliedTask(workstation, role);
			}
		}
		#endregion
	}
}
