/*
 * Collects a current password and a new password typed twice, validates them through
 * IDataErrorInfo and submits the change through the client service. The Continue command is
 * enabled only when all three fields pass the same ValidateProperty checks that supply the
 * per-field error messages. On Continue the secure strings are copied to byte arrays and the two
 * new entries are compared. The service then changes the password, the fields are cleared, and the
 * dialog closes with a true result before the service is reinitialized for the current user. The
 * byte copies are wiped in every case.
 */
using System;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Input;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using System.ComponentModel;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Unity;

namespace Lantevan.WinNcc.UICommon.Presenters
{
    /// <summary>
    /// Interaction logic for ChangePasswordPresenter.xaml
    /// </summary>
    public partial class ChangePasswordPresenter : Window, IWinNccWindow, IDataErrorInfo
    {
        /// <summary>
        /// Resolved once from the container in the constructor and used both to change the password
        /// and to reinitialize afterwards.
        /// </summary>
        private readonly IClientService service;

        public ChangePasswordPresenter()
        {
            Title = Properties.Resources.StartWorking;
            Id = Guid.NewGuid();
            ContinueCommand = new RoutedCommand();
            CloseCommand = new RoutedCommand();
            // CanExecuteContinueCommand re-runs IsValid, so the Continue command tracks validation
            // of the three password fields.
            CommandBindings.Add(new CommandBinding(ContinueCommand, ExecuteContinueCommand,
                                                   CanExecuteContinueCommand));
            CommandBindings.Add(new CommandBinding(CloseCommand, ExecuteCloseCommand));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Help, (sender, args) =>
            {
                ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic, "Changing_Password.htm");
            }));

            service = ModelsFactory.Container.Resolve<IClientService>();
            InitializeComponent();
        }

        public RoutedCommand CloseCommand { get; private set; }
        public RoutedCommand ContinueCommand { get; private set; }
        public SecureString CurrentPassword { get; set; }
        public string Error { get; private set; }
        public SecureString FirstPassword { get; set; }
        public Guid Id { get; set; }
        public SecureString SecondPassword { get; set; }

        public string this[string columnName]
        {
            // Per-field validation for data binding: returns an error message for the named
            // property, or null when it is valid or not one of the three password fields.
            get { return ValidateProperty(columnName); }
        }  
      
        public void SetDialogResult(bool? result)
        {
            this.DialogResult = result;
        }

        private void CanExecuteContinueCommand(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsValid();
        }

        private void ExecuteCloseCommand(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void ExecuteContinueCommand(object sender, ExecutedRoutedEventArgs e)
        {
            // Copies the three secure strings to plain byte arrays; the finally block below wipes
            // them whether the method returns early, succeeds or throws.
            byte[] currentPasswordBytes = HashProvider.GetBytesFromSecureString(CurrentPassword),
                   firstPasswordBytes = HashProvider.GetBytesFromSecureString(FirstPassword),
                   secondPasswordBytes = HashProvider.GetBytesFromSecureString(SecondPassword);
            try
            {
                // A mismatch between the two new entries stops before any call to the service and
                // leaves the dialog open.
                if (!firstPasswordBytes.SequenceEqual(secondPasswordBytes)) {
                    MessageBox.Show(Properties.Resources.PasswordsDontEqual, Properties.Resources.PasswordChange);
                    return;
                }

                // A false result from the service shows a failure message and keeps the typed
                // values so the user can retry.
                if (!service.ChangePassword(currentPasswordBytes, firstPasswordBytes))
                {
                    MessageBox.Show(Properties.Resources.FailedToChangePassword, Properties.Resources.PasswordChange);
                    return;
                }

                CurrentPassword.Clear();
                FirstPassword.Clear();
                SecondPassword.Clear();

                // On a window shown with ShowDialog, setting DialogResult closes it; the method
                // still continues to the Initialize call below.
                DialogResult = true;

                service.Initialize(service.CurrentUserName);
            }
            finally
            {
                HashProvider.CleanByteArray(currentPasswordBytes);
                HashProvider.CleanByteArray(firstPasswordBytes);
                HashProvider.CleanByteArray(secondPasswordBytes);
            }
        }

        private bool IsValid()
        {
            // Stops at the first failing field and uses the same rules as the indexer.
            if (ValidateProperty("CurrentPassword") != null)
            {
                return false;
            }

            if (ValidateProperty("FirstPassword") != null)
            {
                return false;
            }

            if (ValidateProperty("SecondPassword") != null)
            {
                return false;
            }
            return true;
        }

        private string ValidateProperty(string columnName)
        {
            // Each field's null-or-empty test comes before its length test, so the length checks
            // never read Length of a null value.
            if (columnName == "CurrentPassword" && 
                (CurrentPassword == null || CurrentPassword.Length == 0))
            {
                return Properties.Resources.PasswordCantBeEmpty;
            }

            // The current password accepts 6 to 32 characters, the new ones 8 to 32. A 7-character
            // value passes for CurrentPassword but fails for FirstPassword and SecondPassword.
            if (columnName == "CurrentPassword" &&
                (CurrentPassword.Length > 32 ||
                 CurrentPassword.Length < 6))
            {
                return Properties.Resources.PasswordMustContainFrom6To32Symbols;
            }

            if (columnName == "FirstPassword" && (FirstPassword == null || FirstPassword.Length == 0))
            {
                return Properties.Resources.PasswordCantBeEmpty;
            }

            if (columnName == "FirstPassword" && (FirstPassword.Length > 32 ||
                FirstPassword.Length < 8))
            {
                return Properties.Resources.PasswordLengthMustBeBetween8And32Symbols;
            }

            // The symbol check runs only after the length check passes, and it applies to the new
            // entries, not to the current password.
            if (columnName == "FirstPassword" && !SymbolsChecker.CheckAllowedSymbols(FirstPassword))
            {
                return Properties.Resources.InvalidPassword;
            }

            if (columnName == "SecondPassword" && (SecondPassword == null || SecondPassword.Length == 0))
            {
                return Properties.Resources.PasswordCantBeEmpty;
            }

            if (columnName == "SecondPassword" &&
                (SecondPassword.Length > 32 ||
                 SecondPassword.Length < 8))
            {
                return Properties.Resources.PasswordLengthMustBeBetween8And32Symbols;
            }

            if (columnName == "SecondPassword" && !SymbolsChecker.CheckAllowedSymbols(SecondPassword))
            {
                return Properties.Resources.InvalidPassword;
            }

            // Reached for valid values and for any column name other than the three password
            // properties.
            return null;
        }

        /// <summary>
        /// Explicit interface members forward to the Window's own IsActive and Close.
        /// </summary>
        bool IWinNccWindow.IsActive
        {
            get { return IsActive; }
        }

        void IWinNccWindow.Close()
        {
            Close();
        }
    }
}
