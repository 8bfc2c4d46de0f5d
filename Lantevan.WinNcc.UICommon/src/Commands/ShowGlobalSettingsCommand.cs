/*
 * Opens the global settings as a dialog by hosting a SettingsManagerViewModel as the content of a
 * resizable DialogPageViewModel. The dialog's OK command is enabled only while the manager reports
 * no validation errors. When run, it saves the settings and then closes the window.
 */
using System.Windows;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using System.Linq.Expressions;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Unity;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Presenters;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ShowGlobalSettingsCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            var manager = new SettingsManagerViewModel();
            // The initial size equals the minimum size, so the dialog opens at 850 by 600 and can
            // only grow.
            var dialog = new DialogPageViewModel
            {
                DialogTitle = Resources.OptionsViPNetAdministrator,
                Size = new Size(850, 600),
                MinWidth = 850,
                MinHeight = 600,
            };                        

            // The accept button is hidden, which leaves OK as the way to save the settings.
            dialog.AcceptCommand.IsVisible = false;

            dialog.CanResize = true;
            dialog.ShowMaximizeButton = true;
            dialog.ShowMinimizeButton = false;
            dialog.ShowTitleIcon = false;
            dialog.ShowGradientBackground = true;

            dialog.OkCommand.CanExecuteDelegate = (o) => !manager.GetValidationErrors().Any();

            dialog.OkCommand.ExecuteDelegate = (o) =>
            {
                manager.SaveSettings();
                var window = (o as Window);
                // The window arrives as the command parameter, and DialogResult is set only if it
                // is still unset. In WPF, setting DialogResult on a modally shown window closes
                // that window.
                if (window != null && !window.DialogResult.HasValue)
                    window.DialogResult = true;
            };

            dialog.ContextView = manager;

            DialogService.ShowDialog(dialog);
        }
    }
}
