/*
 * Shows the own license in a read-only, resizable dialog with only a Close button. A boolean
 * parameter chooses between general and own mode; this sets the title and is passed to the view
 * model. License data comes from Service.GetOwnLicense, wrapped in a copy context.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Windows;

    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
    using Lantevan.WinNcc.UICommon.ViewModels.License;

    /// <summary>
    /// Команда для отображения информации о лицензии.
    /// </summary>
    public class ShowLicenseInformationCommand : CommandBase
    {
        /// <summary>
        /// The execute command.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            // A null parameter means own mode and true means general mode. A non-null value that
            // is not a boolean throws InvalidCastException on unboxing.
            var isGeneral = parameter != null && (bool)parameter;
            var dialogTitle = isGeneral
                              ? Resources.InformationAboutGeneralLicense
                              : Resources.InformationAboutOwnLicense;

            // The identifier is fixed, so both modes share it. The dialog starts at 800 by 500
            // with manual sizing.
            var dialogDialogPageViewModel = new DialogPageViewModel
                                                {
                                                    DialogIdentifier =
                                                        "94EEB064-1AF9-4E6F-AF78-10F7693FC07A",
                                                    Size =
                                                        new Size(
                                                        800,
                                                        500),
                                                    SizeToContent =
                                                        SizeToContent
                                                            .Manual,
                                                    CanResize = true,
                                                    ShowMaximizeButton
                                                        = true,
                                                    ShowMinimizeButton
                                                        = false,
                                                    DialogTitle =
                                                        dialogTitle
                                                };

            var ownLicenseDto = Service.GetOwnLicense();

            // The view gets a copy context of the license DTO, together with the mode flag.
            dialogDialogPageViewModel.ContextView = new ShowLicenseInformationViewModel(ContextFactory.GetCopyContext(ownLicenseDto), isGeneral);
            // Accept and OK are hidden, leaving Cancel, relabelled as close, as the only button.
            dialogDialogPageViewModel.AcceptCommand.IsVisible = false;
            dialogDialogPageViewModel.OkCommand.IsVisible = false;
            dialogDialogPageViewModel.CancelCommand.Name = Resources.close;
            // Reads the help topic from the view model, so this line must follow the ContextView
            // assignment.
            dialogDialogPageViewModel.HelpTopicIdentifier = dialogDialogPageViewModel.ContextView.HelpTopicIdentifier;
            dialogDialogPageViewModel.MinWidth = 800;
            dialogDialogPageViewModel.MinHeight = 600;

            DialogService.ShowDialog(dialogDialogPageViewModel);
        }
    }
}
