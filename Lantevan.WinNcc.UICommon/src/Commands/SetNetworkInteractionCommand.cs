/*
 * Opens the wizard that sets up network interaction with one partner network from its imported
 * data, given that network's number. Import verification runs before the wizard is shown, and its
 * result both fills the shared wizard context and decides the page chain: with errors the user
 * passes a conflict page before the changes and loading pages, without them that page is skipped.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction;
using System.Linq;
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
	using Contracts.Enumerations;

	/// <summary>
	/// Команда организации сетевого взаимодействия с указанной сетью
	/// </summary>
	public class SetNetworkInteractionCommand : CommandBase
	{
		public SetNetworkInteractionCommand()
		{
			// Icon shown wherever this command is bound.
			Icon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");
		}

		#region Implementation of overrides from CommandBase

		/// <summary>
		/// Метод реализует логику команды
		/// </summary>
		/// <param name="parameter">Параметр команды</param>
		protected override void ExecuteCommand(object parameter)
		{
			// Anything other than a boxed int is ignored.
			if (!(parameter is int))
				return;

			// Closes any wizard already open before this one is shown.
			DialogService.CloseActiveWizard();

			var networkNumber = (int) parameter;
			var importSettingViewModel = new NetworkInteractionCreateNewTrustedNetworkPageViewModel
				{
					Description = Resources.SpecifyNameAndDescriptionForNetwork,
					HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
				};

			var wizardContext = new NetworkInteractionLoadImportWizardContext();

			// Clears, then refills the error list with verification results for a user-started
			// load.
			wizardContext.ErrorData.Clear();
			wizardContext.ErrorData.AddRange(Service.VerifyImport(networkNumber, LoadType.User));
			wizardContext.Number = networkNumber;
			wizardContext.IsMainNetwork = false;
			// Name built from the network number through a localized format string.
			wizardContext.Name = string.Format(Resources.NetworkWithNumberDescription, networkNumber);

			// Example: one verification error gives name page, conflict page, changes page,
			// loading page; no errors gives name page, changes page, loading page.
			if (wizardContext.ErrorData.Any())
			{
				importSettingViewModel.NextPage = new NetworkInteractionShowImportConflictInconsistentDataViewModel(networkNumber, LoadType.User)
					{
						HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
					};
				importSettingViewModel.NextPage.NextPage = new NetworkInteractionShowImportChangesPageViewModel(networkNumber, LoadType.User)
					{
						HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
					};
				importSettingViewModel.NextPage.NextPage.NextPage = new NetworkInteractionLoadingSetInitialPageViewModel()
					{
						HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
					};
			}
			else
			{
				importSettingViewModel.NextPage = new NetworkInteractionShowImportChangesPageViewModel(networkNumber, LoadType.User)
					{
						HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
					};
				importSettingViewModel.NextPage.NextPage = new NetworkInteractionLoadingSetInitialPageViewModel()
					{
						HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm"
					};
			}

			// Back is hidden, and the hash string is a constant, so every run of this wizard
			// yields the same key.
			var wizardViewModel = new WizardViewModel(importSettingViewModel)
				{
					Context = wizardContext,
					DialogTitle = Resources.settingInternetworkInteraction,
					IsBackButtonVisible = false,
					GetHashStringDelegate = () => "SetNetworkInteractionWizard"
				};

			// The first page's load handler runs before the wizard is displayed.
			importSettingViewModel.OnPageLoaded();
			DialogService.ShowWizard(wizardViewModel);
		}
		#endregion
	}
}
