/*
 * Asks the user to confirm sending network-interaction information to the one network passed as
 * the command parameter, then creates and sends its export through MFTP. The confirmation page
 * adds a footer warning when that network has unprocessed imports. On OK the export status is read
 * again from the service, so a change made while the dialog was open is seen: an Error or
 * TransportError export is not sent and a message box is shown instead.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
	using Contracts;
	using Contracts.Dto;
	using Contracts.Enumerations;
	using Contracts.QueryObjects;
	using Helpers;
	using Properties;
	using ViewModels;

	/// <summary>
	/// Формирует экспорт для отправки указанной в модели сети
	/// </summary>
	public class SendExportViewMftpCommandForSingleNetwork : CommandBase
	{
		#region Overrides of CommandBase

		/// <summary>
		/// Метод реализует логику команды
		/// </summary>
		/// <param name="parameter">Параметр команды</param>
		protected override void ExecuteCommand(object parameter)
		{
			// The parameter is expected to be a NetworkDto; its Number appears in the message and
			// its Id is used for the import and export lookups.
			var model = parameter as NetworkDto;

			// Yes, No and Cancel are hidden, so the dialog page's own buttons are the only way to
			// answer.
			var message = new MessageBoxViewModel
				{
					Message = string.Format(Resources.ContinueOnExportWillBeSentToNetwork, model.Number),
					IsCancelButtonVisible = false,
					IsNoButtonVisible = false,
					IsYesButtonVisible = false,
					ViewModelTemplate = "MessageBoxTemplate",
					ShowAdditionalInfo = false,
					Caption = Resources.ApplicationTitle
				};

			// Width is fixed at 450; the zero height gives way to the content's height.
			var page = new DialogPageViewModel
				{
					ContextView = message,
					CanResize = false,
					Size = new System.Windows.Size(450, 0),
					SizeToContent = System.Windows.SizeToContent.Height
				};

			page.OkCommand.Name = Resources.SendInformation;

			if (Service.NotProcessedImportExists(new System.Collections.Generic.List<int> {model.Id}))
			{
				page.FooterView = new WarningInfoViewModel { Text = Resources.NotProcessedImportsExists };
			}

			page.OkCommand.ExecuteDelegate = obj =>
			                                 	{
			                                 		// The dialog result is set before the export work
			                                 		// runs.
			                                 		page.SetDialogResut(true);

			                                 		var parameters = new QueryObject(DomainModel.Export);
			                                 		// Looks up the export whose Id equals the network's
			                                 		// Id.
			                                 		parameters.Filters.AddProperty("Id", new[] {model.Id}, FilterOperator.In);

			                                 		var exportStatus = Service.GetEntityObjectsByQuery(parameters).OfType<ExportDto>().First().
			                                 			ExportStatus;

			                                 		// A failed export is not resent here; the user gets
			                                 		// a 400-wide message saying no export is ready for
			                                 		// the network.
			                                 		if (exportStatus == ExportStatus.Error || exportStatus == ExportStatus.TransportError)
			                                 		{
			                                 			var messageBox = new MessageBoxViewModel
			                                 			                 	{
			                                 			                 		IsCancelButtonVisible = false,
			                                 			                 		IsNoButtonVisible = false,
			                                 			                 		IsExpanded = true,
			                                 			                 		Caption = Resources.SendingExport,
			                                 			                 		YesButtonText = Resources.close,
			                                 			                 		Message = Resources.ForSelectedNetworksIsNoExportReadyForSent
			                                 			                 	};

			                                 			CustomMessageBox.Show(messageBox, 400);
			                                 		}
			                                 		else
			                                 		{
			                                 			// The id returned by the service is kept in
			                                 			// requestId.
			                                 			requestId = Service.CreateExportForNetwork(new NetworkExportRequest(Service.SessionId, model.Number),
			                                 			                                           ExportOperationType.Create | ExportOperationType.SendViaMftp);
			                                 		}
			                                 	};

			DialogService.ShowDialog(page);
		}

		#endregion
	}
}
