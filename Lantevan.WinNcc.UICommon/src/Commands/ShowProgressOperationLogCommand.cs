/*
 * Opens the progress log of an operation in a resizable dialog. The parameter must implement
 * IOperationLogSourceViewModel. CanExecuteCommand defers to the log's CanViewEvents, and
 * ExecuteCommand shows the log with its save command first and OK relabelled as close.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Windows.Input;

    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    /// <summary>
    /// Команда просмотра журнала прогресса операции
    /// </summary>
    public class ShowProgressOperationLogCommand : CommandBase
    {
        /// <summary>
        /// If this command can be executed.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        /// <returns>
        /// The System.Boolean.
        /// </returns>
        protected override bool CanExecuteCommand(object parameter)
        {
            // A parameter of any other type throws InvalidCastException here.
            var sourceViewModel = (IOperationLogSourceViewModel)parameter;
            return sourceViewModel.OperationLogViewModel.CanViewEvents;
        }

        /// <summary>
        /// The execute command.
        /// </summary>
        /// <param name="parameter">
        /// The parameter.
        /// </param>
        protected override void ExecuteCommand(object parameter)
        {
            var sourceViewModel = (IOperationLogSourceViewModel)parameter;

            // The cookie appends the request id, so each request gets its own value; for example,
            // RequestId 7 gives "OperationProgressLogWindow.7".
            var dialogPageViewModel = new DialogPageViewModel()
            {
                ContextView = sourceViewModel.OperationLogViewModel, 
                WindowCookie = "OperationProgressLogWindow." + sourceViewModel.OperationLogViewModel.RequestId,                  
            };

            // Cancel is hidden, so the OK button relabelled as close below is the only way to
            // dismiss the dialog.
            dialogPageViewModel.CancelCommand.IsVisible = false;
            dialogPageViewModel.DialogTitle = string.Format(Resources.OperationJournal, sourceViewModel.OperationTitle);
            // Inserting at index 0 places the log's save command before the dialog's existing
            // commands.
            dialogPageViewModel.Commands.Insert(0, sourceViewModel.OperationLogViewModel.SaveCommand);
            dialogPageViewModel.ShowMinimizeButton = true;
            dialogPageViewModel.CanResize = true;
            dialogPageViewModel.MinWidth = 800;
            dialogPageViewModel.MinHeight = 600;
            dialogPageViewModel.OkCommand.Name = Resources.close;

            DialogService.ShowDialog(dialogPageViewModel);
        }
    }
}
