/*
 * Shows a dialog for switching to another user and, only when it closes with a true result, starts
 * a new copy of the client and shuts the current one down.
 */
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ChangeUserCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            // The ChangeUserViewModel becomes the dialog's content below.
            var page = new ChangeUserViewModel();            
            var dialogViewModel = new DialogPageViewModel
            {
                DialogTitle = Properties.Resources.ApplicationTitle,
                Size = new Size(560.0, 220.0)
            };

            // Accept is hidden, OK is relabeled as Continue and Cancel as Close.
            dialogViewModel.AcceptCommand.IsVisible = false;
            dialogViewModel.OkCommand.Name = Properties.Resources.btnContinue;
            dialogViewModel.CancelCommand.Name = Properties.Resources.close;
            dialogViewModel.CanResize = false;
            dialogViewModel.ShowMaximizeButton = false;
            dialogViewModel.ShowMinimizeButton = false;
            dialogViewModel.ShowTitleIcon = false;
            dialogViewModel.ShowGradientBackground = true;
            dialogViewModel.ContextView = page;

            // A false or null result leaves the running session untouched.
            if (DialogService.ShowDialog(dialogViewModel) == true)
            {
                // Another user logs in through the client's start-up login screen: the client is
                // started again and this instance closes, which ends its session on exit.
                System.Diagnostics.Process.Start(System.Windows.Application.ResourceAssembly.Location);
                // Shutdown is called after the new process has been started.
                System.Windows.Application.Current.Shutdown();
            }
        }
    }
}
