/*
 * Links the workstations created earlier with other network nodes, and optionally their users. One
 * of three linkers is chosen by the request's linkage mode, and the linking runs between the
 * step's start and completion notifications.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.InitialNetworkDeployment.WorkstationsLinker;
using Lantevan.WinNcc.Core.Batchers;
using Lantevan.WinNcc.Workflow.Properties;


namespace Lantevan.WinNcc.Workflow.InitialNetworkDeployment
{
	/// <summary>
	/// Шаг связывания рабочих станций и пользователей
	/// </summary>
	class LinkWorkstationsAndUsersStep : BaseInitialNetworkDeployStep
	{
		#region Constructors

		/// <summary>
		/// Создается экземпляр <see cref="LinkWorkstationsAndUsersStep"/>.
		/// </summary>
		public LinkWorkstationsAndUsersStep()
		{
			Description = Resources.LinkingClientsAndUsers;
		}
		#endregion

		#region Methods

		public override void ExecuteDeploymentStep(InitialNetworkDeploymentRequest deployParams)
		{
			SendDeployStepStarted(Description);

			IWorkstationsAndUsersLinker workstationsAndUsersLinker = CreateWorkstationsAndUsersLinker(deployParams);

			workstationsAndUsersLinker.LinkWorkstationsAndUsers();

			SendDeployStepCompleted(Description);
		}

		private IWorkstationsAndUsersLinker CreateWorkstationsAndUsersLinker(
			InitialNetworkDeploymentRequest deployParams)
		{
			IWorkstationsAndUsersLinker workstationsAndUsersLinker = null;
			// Each of the three linkage values maps to its own linker, and all of them receive
			// LinkUsersOnLinkedNodes. For any other value the method returns null.
			switch (deployParams.WorkstationsLinkage)
			{
				case NewlyCreatedWorkstationsLinkage.LinkToAllNodes:
					workstationsAndUsersLinker = new AllWorkstationsToAllNodesLinker(deployParams.LinkUsersOnLinkedNodes);
					break;
				case NewlyCreatedWorkstationsLinkage.LinkToSiblings:
					workstationsAndUsersLinker = new SiblingsWorkstationsLinker(deployParams.LinkUsersOnLinkedNodes);
					break;
				case NewlyCreatedWorkstationsLinkage.LinkToCoordinator:
					workstationsAndUsersLinker = new WorkstationsToOwnCoordinatorLinker(deployParams.LinkUsersOnLinkedNodes);
					break;
			}
			return workstationsAndUsersLinker;
		}
		#endregion
	}
}
