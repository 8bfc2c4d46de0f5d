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
            // Only an explicit Yes cancels; a dialog closed without an answer does not.
            if (confirmation != true)
            {
                return;
            }

            this.Service.CancelOperation(viewModel.RequestId);
        }
    }
}
