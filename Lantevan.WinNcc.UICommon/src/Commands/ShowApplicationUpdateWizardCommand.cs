/*
 * Opens the software update wizard, and is enabled only once the client's own network has been
 * created. ExecuteCommand builds a fixed chain of pages by setting each page's NextPage. The chain
 * runs from an introductory page through file selection, node selection, activation date and
 * package sending to the sending progress page. The wizard holds one
 * SoftwareUpdateWizardContextDtoModel as its context, and every page and the wizard use the same
 * help topic.
 */
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.UpdateApplication;
using Lantevan.WinNcc.Models;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда вызова мастера обновления клиентского приложения
	/// </summary>
	public class ShowApplicationUpdateWizardCommand : CommandBase
	{

		/// <summary>
		/// The command can run only while ClientGlobalParams.IsOwnNetworkCreated is true.
		/// </summary>
		protected override bool CanExecuteCommand(object parameter)
		{
			return this.ClientGlobalParams.IsOwnNetworkCreated;
		}

		/// <summary>
		/// Обработчик команды
		/// </summary>
		/// <param name="parameter">Null</param>
		protected override void ExecuteCommand(object parameter)
		{
			var wizardContext = new SoftwareUpdateWizardContextDtoModel();

			// Pages are created in display order and linked forward only. The chain ends at the
			// progress page, whose NextPage is never set.
			var selectFileWizardPageViewModel = new UpdateAppsWizardPageViewModel
			{
				HelpTopicIdentifier = "Updating_Software.htm"
			};

			var nodeSelectionWizardPageViewModel = new ShowNetworkNodesForUpdateWizardPageViewModel
				{
					HelpTopicIdentifier = "Updating_Software.htm"
				};
			selectFileWizardPageViewModel.NextPage = nodeSelectionWizardPageViewModel;

			var updateActivationDateWizardPageViewModel = new SoftwareUpdateDateActivationWizardPageViewModel
				{
					HelpTopicIdentifier = "Updating_Software.htm"
				};
			nodeSelectionWizardPageViewModel.NextPage = updateActivationDateWizardPageViewModel;

			var filesPackagesSelectionWizardPageViewModel = new SendSoftwareUpdateWizardPageViewModel
				{
					HelpTopicIdentifier = "Updating_Software.htm"
				};
			updateActivationDateWizardPageViewModel.NextPage = filesPackagesSelectionWizardPageViewModel;

			var sendingInstallerFilePackageProgressWizardPageViewModel =
				new SendingSoftwareUpdateProgressWizardPageViewModel
					{
						HelpTopicIdentifier =
							"Updating_Software.htm"
					};
			filesPackagesSelectionWizardPageViewModel.NextPage = sendingInstallerFilePackageProgressWizardPageViewModel;

			// This descriptive page is the one the wizard view model is constructed with, so it is
			// shown first and leads into the chain.
			var softwareUpdateWizardPageViewModel = new WizardPageViewModel
				{
					PageTitle = Resources.SoftwareUpdateViPNetNetwork,
					Description = Resources.SoftwareUpdateProcessDescription,
					PageIcon = ResourceHelper.GetResource<ImageSource>("imgUpdateSoft"),
					NextPage = selectFileWizardPageViewModel,
					HelpTopicIdentifier = "Updating_Software.htm"
				};

			// GetHashStringDelegate returns the same fixed string every time, whatever the context
			// holds.
			var softwareUpdateWizardViewModel = new WizardViewModel(softwareUpdateWizardPageViewModel)
			{
				Context = wizardContext,
				DialogTitle = Resources.SoftwareUpdateViPNetNetwork,
				HelpTopicIdentifier = "Updating_Software.htm",
				GetHashStringDelegate = () => "ShowApplicationUpdateWizard",

			};

			// The command does nothing after ShowWizard returns.
			DialogService.ShowWizard(softwareUpdateWizardViewModel);
		}
	}
}
