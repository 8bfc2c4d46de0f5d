/*
 * Base for model edit dialogs: OK runs GetDialogResult and passes its outcome to SetDialogResut,
 * and derived dialogs extend the check by overriding it. Validation errors come from the edited
 * DtoObjectViewModel and are listed together in one message box. ShowErrorMessage displays a
 * single text in a reusable box with only an OK button.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    public abstract class ModelEditDialogViewModel : DialogPageViewModel
    {   
        private readonly MessageBoxViewModel messageBoxOnValidationError;

        protected ModelEditDialogViewModel()
        {
            Size = new Size(280, 210);

            // Created once and reused; each ShowErrorMessage call overwrites its Message.
            this.messageBoxOnValidationError = new MessageBoxViewModel
            {
                Caption = string.Empty,
                Message = string.Empty,
                YesButtonText = Resources.Ok,
                IsCancelButtonVisible = false,
                IsNoButtonVisible = false,
                IsYesButtonVisible = true
            };

            OkCommand.ExecuteDelegate = param => SetDialogResut(GetDialogResult());
        }

        /// <summary>
        /// Определяет какое было нажатие - отменить или хорошо.
        /// </summary>
        /// <returns>true - хорошо, false - отменить.</returns>
        protected virtual bool GetDialogResult()
        {
            // ContextView must be a DtoObjectViewModel, otherwise the as cast yields null and the
            // call throws. ToList evaluates the errors once, for both the check and the message
            // box.
            var validationErrors = (ContextView as DtoObjectViewModel).GetValidationErrors().ToList();
            if (validationErrors.Any())
            {
                var viewModel = new ValidationErrorMessageBoxViewModel(validationErrors)
                {
                    ShowAdditionalInfo = true
                };
                CustomMessageBox.Show(viewModel, 400);
                return false;
            }
            return true;
        }

        protected void ShowErrorMessage(string message)
        {
            messageBoxOnValidationError.Message = message;
            CustomMessageBox.Show(messageBoxOnValidationError, 400);
        }
    }
}
