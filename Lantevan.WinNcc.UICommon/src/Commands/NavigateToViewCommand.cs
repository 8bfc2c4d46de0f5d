/*
 * Navigates to a view by marking the given view model as selected. The command is enabled only
 * when the parameter is an IViewModel, so the cast in ExecuteCommand cannot yield null.
 */
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class NavigateToViewCommand : CommandBase
    {
        protected override bool CanExecuteCommand(object parameter)
        {
            return parameter is IViewModel;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = parameter as IViewModel;
            viewModel.IsSelected = true;
        }
    }
}
