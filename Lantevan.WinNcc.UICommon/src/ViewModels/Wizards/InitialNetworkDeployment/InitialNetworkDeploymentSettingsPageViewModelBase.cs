/*
 * Common base for the deployment settings pages. Subclasses choose which node settings, role list
 * and texts a page shows, while this class exposes the wizard context taken from PageContext and
 * rejects the page when licenses fall short. Validate works on whatever role list the subclass
 * returns, so it checks coordinator or workstation roles depending on the page.
 */
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment;
using PropertiesRes = Lantevan.WinNcc.UICommon.Properties.Resources;
using Lantevan.WinNcc.UICommon.Commands;

namespace Lantevan.WinNcc.UICommon.ViewModels.Wizards.InitialNetworkDeployment
{
	public abstract class InitialNetworkDeploymentSettingsPageViewModelBase : WizardPageViewModel
	{
		protected InitialNetworkDeploymentSettingsPageViewModelBase()
		{
			HelpTopicIdentifier = "Creating_Network_by_Using_Wizard.htm";

			SetPermissionLevelCommand = new SetPermissionLevelInInitialDeploymentCommand();

			// A placeholder that subclass constructors overwrite after this base constructor runs.
			AutomationId = "AutomationId.Empty";
		}

		public string AutomationId { get; set; }

		public InitialNetworkDeploymentContext Context
		{
			// Direct cast of PageContext; it throws InvalidCastException if the wizard set an
			// object of another type.
			get { return (InitialNetworkDeploymentContext)PageContext; }
		}

		public abstract INetworkNodesDeploymentSettings DeploymentSettingsContext
		{
			get;
		}

		public abstract string FormatOfNameDescriptionText
		{
			get;
		}

		public abstract string FormatOfNameText
		{
			get;
		}

		public abstract string NetworkNodeType
		{
			get;
		}

		public abstract string QuantityText
		{
			get;
		}

		public abstract ICollection<AppliedTaskRegistrationDeploymentSettings> RegistrationInRolesDeploymentSettings
		{
			get;
		}

		public abstract string RegistrationInRolesText
		{
			get;
		}

		public ICommandBase SetPermissionLevelCommand { get; set; }

		public override bool Validate()
		{
			// The dialog model is built on every call, even when validation passes and it is never
			// shown.
			var message = new ValidationErrorMessageBoxViewModel(new List<string>() { PropertiesRes.ChangeNetworkStructureOrSendRequestForNewLicense });

			message.ShowAdditionalInfo = true;

			message.Caption = PropertiesRes.CreationNetworkViPNet;

			// Only active roles count, so an inactive role with too few licenses passes. For
			// example, one active role whose NumberOfAvailableLicensesIsSufficient is false makes
			// the whole page invalid.
			bool insufficientNumberOfLicenses = RegistrationInRolesDeploymentSettings.FirstOrDefault(item => !item.NumberOfAvailableLicensesIsSufficient && item.IsActive) != null;

			if (insufficientNumberOfLicenses)
			{
				message.Message = PropertiesRes.UnsufficientNumberOfLicensesForAddedRolesOnNetworkNodes;

				// The dialog is shown before returning false, so the false result always comes
				// with an explanation to the user.
				CustomMessageBox.Show(message, 400);

				return false;
			}

			return true;
		}
	}
}
