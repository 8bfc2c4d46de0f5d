/*
 * Dialog page for entering a user alias, sized 300 by 150 with no maximize or minimize buttons. OK
 * asks the service whether the alias is unique in the network before closing, and is enabled only
 * when the context view is a DtoObjectViewModel with no validation errors.
 */
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	public class UserAliasDialogViewModel : DialogPageViewModel
	{
		public UserAliasDialogViewModel()
		{
			Size = new Size(300, 150);
			ShowMaximizeButton = false;
			ShowMinimizeButton = false;
			OkCommand.ExecuteDelegate = o =>
			                            	{
				var contextView = (DtoObjectViewModel) ContextView;
				string alias = contextView.Context.Proxy.Name;
				int userId = contextView.Context.Proxy.Id;
				// A duplicate alias shows a close-only message box and returns, leaving the dialog
				// open for editing.
				if (!ViewModel.service.IsUserAliasUniqueInNetwork(userId, alias))
				{
					var monboxModel = new MessageBoxViewModel()
					                  	{
					                  		Message = Resources.UserAliasIsAlreadyInUse,
					                  		IsNoButtonVisible = false,
					                  		YesButtonText = Resources.close
					                  	};
					CustomMessageBox.Show(monboxModel, 400);
					return;
				}
				((Window)o).DialogResult = true;
			                            	};
			OkCommand.CanExecuteDelegate = o =>
			                               	{
			                               		var dto = ContextView as DtoObjectViewModel;
			                               		return dto != null && !dto.GetValidationErrors().Any();
			                               	};
		}
	}
}
