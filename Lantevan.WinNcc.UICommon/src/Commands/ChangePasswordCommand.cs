/*
 * Shows a password-change dialog and, when OK is pressed, checks that the new password was typed
 * the same twice, asks the service to change it and then closes the dialog. The passwords travel
 * from secure strings into byte arrays that are wiped in a finally block whatever the outcome.
 * Nothing is sent to the service while the client interface is blocked, and a failed change leaves
 * the dialog open with a message.
 */
using System;
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class ChangePasswordCommand : CommandWithBusyIndication
    {
        protected override void ExecuteCommand(object parameter)
        {
            var mainViewModel = new ChangePasswordViewModel();

            // A fixed 500 by 220 window that cannot be resized, maximized or minimized, as set
            // below.
            var dialogViewModel = new DialogPageViewModel
            {
                DialogTitle = UICommon.Properties.Resources.changingPassword,
                Size = new System.Windows.Size(500, 220.0)
            };
            // Only OK and Cancel stay in use; the Accept button is hidden.
            dialogViewModel.AcceptCommand.IsVisible = false;
            dialogViewModel.HelpTopicIdentifier = "Changing_Password.htm";
            dialogViewModel.CanResize = false;
            dialogViewModel.ShowMaximizeButton = false;
            dialogViewModel.ShowMinimizeButton = false;
            dialogViewModel.ShowTitleIcon = false;
            dialogViewModel.ShowGradientBackground = false;
            dialogViewModel.ContextView = mainViewModel;

            // OK stays disabled while the view model reports an error, so the handler below only
            // runs on input it considered valid.
            dialogViewModel.OkCommand.CanExecuteDelegate = o => !mainViewModel.HasError;

            dialogViewModel.OkCommand.ExecuteDelegate = c =>
                                                    {
                                                        // All three byte arrays are created before the try,
                                                        // so the finally block can wipe each of them on
                                                        // every exit path, including the early returns and
                                                        // any exception.
                                                        byte[] oldPasswordBytes = HashProvider.GetBytesFromSecureString(mainViewModel.CurrentPassword);
                                                        byte[] newPasswordBytes = HashProvider.GetBytesFromSecureString(mainViewModel.FirstPassword);
                                                        byte[] confirmNewPasswordBytes = HashProvider.GetBytesFromSecureString(mainViewModel.SecondPassword);

                                                        try
                                                        {
                                                            // Compares the new and confirmation passwords byte
                                                            // by byte; on a mismatch a message is shown, the
                                                            // service is never called and the dialog stays open.
                                                            var compareResult = newPasswordBytes.SequenceEqual(confirmNewPasswordBytes);
                                                            if (!compareResult)
                                                            {
                                                                MessageBox.Show(Properties.Resources.enteredPasswordsAreNotIdentical, Properties.Resources.changingPassword);
                                                                return;
                                                            }

                                                            // While the interface is blocked, only a message is
                                                            // shown and no change request is made.
                                                            if (!ClientGlobalParams.IsInterfaceBlocked)
                                                            {
                                                                var result = Service.ChangePassword(oldPasswordBytes, newPasswordBytes);
                                                                // A false result from the service shows a failure
                                                                // message and returns, leaving the dialog and the
                                                                // entered passwords in place.
                                                                if (!result)
                                                                {
                                                                    MessageBox.Show(Properties.Resources.FailedToChangePassword,
                                                                                    Properties.Resources.PasswordChange);
                                                                    return;
                                                                }

                                                                // After a successful change, the secure strings are
                                                                // cleared before the dialog closes.
                                                                mainViewModel.CurrentPassword.Clear();
                                                                mainViewModel.FirstPassword.Clear();
                                                                mainViewModel.SecondPassword.Clear();
                                                                // Picks the first open CommonDialog that owns no
                                                                // other windows; if none is found, the service is
                                                                // not reinitialized and no dialog is closed.
                                                                var currentDialog = Application.Current.Windows.OfType<CommonDialog>().FirstOrDefault(w => w.OwnedWindows.Count == 0);
                                                                if (currentDialog != null)
                                                                {
                                                                    var dataContext = currentDialog.DataContext as DialogPageViewModel;
                                                                    // Reinitializes the service for the current user
                                                                    // name after the password change, but only when the
                                                                    // dialog's DataContext is a DialogPageViewModel.
                                                                    if (dataContext != null)
                                                                        Service.Initialize(Service.CurrentUserName);
                                                                    // Setting DialogResult to true closes the dialog;
                                                                    // this happens even when the DataContext check above
                                                                    // fails.
                                                                    currentDialog.DialogResult = true;
                                                                }
                                                            }
                                                            else
                                                                ShowMessageBoxAboutBlockedUI();
                                                        }
                                                        finally
                                                        {
                                                            // Clears the raw password bytes on every exit,
                                                            // whether the passwords did not match, the interface
                                                            // was blocked, the change failed or an exception was
                                                            // thrown.
                                                            HashProvider.CleanByteArray(oldPasswordBytes);
                                                            HashProvider.CleanByteArray(newPasswordBytes);
                                                            HashProvider.CleanByteArray(confirmNewPasswordBytes);
                                                        }
                                                    };
            // Shows the configured dialog; the OK handler above runs while it is open.
            DialogService.ShowDialog(dialogViewModel);
        }
    }
}
