using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда отмены выполнения операции.
    /// </summary>
    public class CancelOperationCommand : CommandBase
    {
        /// <inheritdoc />
        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = (IOperationLogSourceViewModel)parameter;
            var confirmation = CustomMessageBox.Show(Resources.ConfirmCancellation, viewModel.OperationTitle, System.Windows.MessageBoxButton.YesNo);
            // Cancellation is skipped only on an explicit No; a dialog result without a value
            // still proceeds to cancel.
            if (confirmation.HasValue && !confirmation.Value)
            {
                return;
            }

            this.Service.CancelOperation(viewModel.RequestId);
        }
    }
}
