/*
 * Binds the shared settings page to the coordinator side of the wizard context. Each override
 * returns the coordinator node settings, the coordinator role list or a coordinator resource text,
 * while validation and the permission level command come from the base class. Every property reads
 * Context on each access, so the page shows the current state of the context.
 */
using System.Collections.Generic;
using System.Windows.Media;

using Lantevan.WinNcc.UICommon.Helpers;

using PropertiesRes = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
	/// <summary>
	/// Класс, описывающий модель страницы мастера начального развертывания сети ViPNet с установкой количества координаторов.
	/// </summary>
	public class InitialNetworkDeploymentCoordinatorsSettingsPageViewModel : InitialNetworkDeploymentSettingsPageViewModelBase
	{
		public InitialNetworkDeploymentCoordinatorsSettingsPageViewModel()
		{
			PageTitle = PropertiesRes.CoordinatorsOfProtectedNetworkViPNet;
			Description = PropertiesRes.SetNumberOfCoordinatorsInYourNetworkViPNet;

			PageIcon = ResourceHelper.GetResource<ImageSource>("imgInitialNetworkDeployment");

			ViewModelTemplate = "InitialNetworkDeploymentSettingsPageTemplate";

			// Replaces the placeholder set by the base constructor, which has already run by this
			// point.
			AutomationId = "CoordinatorsCountTextBox";
		}

		public override INetworkNodesDeploymentSettings DeploymentSettingsContext
		{
			get { return Context.CoordinatorsDeploymentSettings; }
		}

		public override string FormatOfNameDescriptionText
		{
			get { return PropertiesRes.NumberIsSerialNumberOfCoordinator; }
		}

		public override string FormatOfNameText
		{
			get { return PropertiesRes.CoordinatorNameFormat; }
		}

		public override string NetworkNodeType
		{
			get { return "Coordinator"; }
		}

		public override string QuantityText
		{
			get { return PropertiesRes.AmountOfCoordinators; }
		}

		public override ICollection<AppliedTaskRegistrationDeploymentSettings> RegistrationInRolesDeploymentSettings
		{
			get { return Context.CoordinatorTaskRegistrationDeploymentSettings; }
		}

		public override string RegistrationInRolesText
		{
			get
			{
				// The list is empty when every coordinator role was filtered out while the context
				// was built, by the license or permission level checks, so the page says that no
				// roles can be added.
				if (Context.CoordinatorTaskRegistrationDeploymentSettings.Count > 0)
				{
					return PropertiesRes.RolesWhichCanBeAddedOnCreatedCoordinators;
				}
				else
				{
					return PropertiesRes.RolesCantBeAddedToCoordinators;
				}
			}
		}
	}
}
