/*
 * Opens the wizard that loads network interaction data from files. The two attributes register it
 * for NetworkDto as a text-only toolbar button and as a context-menu item, both available in
 * read-only mode. It is enabled only once the own network has been created. When the interface is
 * blocked, it shows a message instead of the wizard.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards;
using Lantevan.WinNcc.UICommon.ViewModels.Wizards.NetworkInteraction;

namespace Lantevan.WinNcc.UICommon.Commands
{
    [DefaultCommand(typeof(NetworkDto), "LoadNetworkInteraction", "", "",
        GenericCommandArguments = new[] { typeof(NetworkDto) },
        AutomationId = "LoadNetworkInteractionToolBarButton", DisplayIndex = 100,
        ParameterType = CommandParameterType.None,
        EnabledInReadOnlyMode = true, ShowOnlyText = true)]
    [DefaultContextMenuCommand(typeof(NetworkDto), "LoadNetworkInteractionFromFile", "", "",
        GenericCommandArguments = new[] { typeof(NetworkDto) },
        AutomationId = "LoadNetworkInteractionFromFileContextMenuItem", DisplayIndex = 6,
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true)]

    public class LoadNetworkInteractionCommand : CommandBase
    {
        public LoadNetworkInteractionCommand()
        {
            Icon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgLoadNetworkInteraction");
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            return ClientGlobalParams.IsOwnNetworkCreated;
        }

        protected override void ExecuteCommand(object parameter)
        {
            if (ClientGlobalParams.IsInterfaceBlocked)
            {
                // Returning here keeps the wizard closed while the interface is blocked.
                ShowMessageBoxAboutBlockedUI();
                return;
            }

            // The wizard starts at the file-choosing page with no way back, and the back button is
            // hidden as well.
            var wizardPageViewModel = new NetworkInteractionChooseFilesPageViewModel()
            {
                AllowBack = false
            };
            // Each run gets a fresh load-import context. The hash delegate returns the same fixed
            // string for every run.
            var wizardViewModel = new WizardViewModel(wizardPageViewModel)
            {
                Context = new NetworkInteractionLoadImportWizardContext(),
                DialogTitle = Resources.LoadingNetworkInteraction,
                HelpTopicIdentifier = "Processing_Partner_Network_Information_for_Single_Network.htm",
                IsBackButtonVisible = false,
                GetHashStringDelegate = () => "LoadNetworkInteractionWizard"
            };

            DialogService.ShowWizard(wizardViewModel);
        }
    }
}
