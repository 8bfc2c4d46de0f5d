/*
 * Opens the column chooser for the collection view passed as parameter, saving its data settings
 * before the dialog and again on confirmation, then always reloads them.
 */
using Lantevan.WinNcc.UICommon.ViewModels;



namespace Lantevan.WinNcc.UICommon.Commands
{
	public class ChangeColumnVisibilityCommand : CommandBase
	{
		protected override void ExecuteCommand(object parameter)
		{
			var viewModel = parameter as ICollectionViewModel;
			var columnCollectionViewModel = new ColumnCollectionViewModel((parameter as ICollectionViewModel).Columns);
			viewModel.SaveDataSettings();
			var isSucceeded = this.DialogService.ShowDialog(columnCollectionViewModel);
			if (isSucceeded == true)
			{
				viewModel.SaveDataSettings();
			}

			viewModel.LoadDataSettings();
		}
	}
}
