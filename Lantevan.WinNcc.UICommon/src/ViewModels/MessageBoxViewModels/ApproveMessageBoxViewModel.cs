/*
 * Confirmation dialog whose Yes command, by default, is enabled only while IsApproved is true;
 * passing false leaves Yes as the base dialog sets it up. Cancel closes the dialog with result
 * false.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels
{
    /// <summary>
    /// ViewModel для диалога подтверждения действий пользователя.
    /// </summary>
    public class ApproveMessageBoxViewModel : MessageBoxViewModel
    {
        public ApproveMessageBoxViewModel(bool approveAction = true)
        {
            ShowAdditionalInfo = true;

            ViewModelTemplate = "ApproveActionTemplate";

            if (approveAction)
            {
                YesCommand.CanExecuteDelegate = o => IsApproved;
            }

            CancelCommand.ExecuteDelegate = o => { DialogService.SetDialogResultForWindow(DialogId, false); };
        }

        /// <summary>
        /// Plain property without change notification.
        /// </summary>
        public bool IsApproved { get; set; }

        public string WarningMessage { get; set; }
    }
}
