/*
 * Lets the user push network-interaction exports to trusted partner networks through MFTP, either
 * for every network shown or only for the selected ones. Before building the dialog it loads all
 * exports (Id to status) and all networks (Id to trusted gate coordinator) once, and the list
 * filter and the early-exit checks all read these two dictionaries. A
 * MassOperationWithNetworksViewModel shows the networks inside a DialogPageViewModel, and its
 * filtered or selected items decide which network numbers go into a NetworkExportRequest. Both
 * send actions ask the service to create the export and send it in a single call.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using Contracts;
	using Contracts.Dto;
	using Contracts.QueryObjects;
	using Contracts.Requests;
	using Helpers;
	using Properties;
	using ViewModels;
	using ViewModels.Dialogs;

	/// <summary>
	/// Команда формирования экспорта для выбранных пользователем сетей
	/// </summary>
	public class SendExportViaMftpWithNetworksSelectionCommand : CommandBase
	{
		#region Implementation of overrides from CommandBase

		/// <summary>
		/// The command is enabled only once the global flag says the own network has been created.
		/// </summary>
		protected override bool CanExecuteCommand(object parameter)
		{
			return ClientGlobalParams.IsOwnNetworkCreated;
		}

		/// <summary>
		/// Метод реализует логику команды
		/// </summary>
		/// <param name="parameter">Параметр команды</param>
		protected override void ExecuteCommand(object parameter)
		{
			// Stops before any service call when the UI is blocked, showing a notice instead of
			// the dialog.
			if (ClientGlobalParams.IsInterfaceBlocked) //Если UI заблокирован
			{
				ShowMessageBoxAboutBlockedUI();

				return;
			}

			// Resizable, maximisable dialog whose minimum size equals its starting size of 680 by
			// 440.
			var viewModel = new DialogPageViewModel
				{
					HelpTopicIdentifier = "Sending_Partner_Network_Information.htm",
					Size = new Size(680, 440),
					MinWidth = 680,
					MinHeight = 440,
					SizeToContent = SizeToContent.Manual,
					CanResize = true,
					ShowMaximizeButton = true,
					ShowMinimizeButton = false
				};
			viewModel.OkCommand.Name = Resources.create3;

			var massOperationWithNetworksViewModel = new MassOperationWithNetworksViewModel(ContextFactory.GetCopyContext());

			var networksParameters = new QueryObject(DomainModel.NetworkObject);

			massOperationWithNetworksViewModel.OperationDescription = Resources.ChooseTrustedNetworksToSendExport;
			massOperationWithNetworksViewModel.CommonFilterText = Resources.DisplayNetworksWhichDoNotRequireUpdatingNetworkInteraction;
			massOperationWithNetworksViewModel.ViewModelTemplate = "ChooseNodesTemplate";
			massOperationWithNetworksViewModel.OverlayText = Resources.TrustedNetworksThatRequireNetworkInteractionNotFound;
			massOperationWithNetworksViewModel.Icon = ResourceHelper.GetResource<ImageSource>("imgLoadNetworkInteraction");

			//получаем экспорты для сетей
			var exportQuery = new QueryObject(DomainModel.Export);
			// Status of every export keyed by its Id; the filter and checks below look exports up
			// with the same Id they use for networks.
			var exports = Service.GetEntityObjectsByQuery(exportQuery).OfType<ExportDto>().ToDictionary(obj => obj.Id, obj => obj.ExportStatus);

			//получаем список сетей
			var networks = Service.GetEntityObjectsByQuery(networksParameters).OfType<NetworkDto>().ToDictionary(obj => obj.Id, obj => obj.TrustedGateCoordinator);

			// A network row is kept only if it has an export and a trusted gate coordinator value.
			// With the common filter off only RequireSending exports pass; with it on, Sent ones
			// pass too. Example: a network whose export is Sent stays hidden until the user turns
			// the common filter on.
			massOperationWithNetworksViewModel.Filter = dtoModel =>
			                                            	{
			                                            		var key = dtoModel.Id;
			                                            		if (!exports.ContainsKey(key))
			                                            		{
			                                            			return false;
			                                            		}

			                                            		if (!networks[key].HasValue)
			                                            		{
				                                            		return false;
			                                            		}

			                                            		if (!massOperationWithNetworksViewModel.CommonFilter)
			                                            			return exports[key] == ExportStatus.RequireSending;

			                                            		return exports[key] == ExportStatus.RequireSending ||
			                                            		       exports[key] == ExportStatus.Sent;
			                                            	};

			// Column order and visibility come from SetColumnsProperties below.
			massOperationWithNetworksViewModel.SetColumnsDelegate = SetColumnsProperties;

			//Проверяем наличие внешних сетей
			networksParameters.Filters["IsOwnNetwork"] = false;

			// The IsOwnNetwork filter just set narrows only the query handed to the loader later;
			// here "external" means any fetched network with a trusted gate coordinator value.
			var externalNetworksExists = networks.Any(net => net.Value.HasValue);

			// With no such network the user is told interaction is not set, and the dialog is not
			// opened.
			if (!externalNetworksExists)
			{
				DialogService.ShowMessageBox(Resources.InteractionWithTrustedNetworkIsNotSet, Resources.ApplicationTitle, MessageBoxButton.OK);

				return;
			}

			//Проверяем наличие экспортов готовых к отправке или отправляемых

			var existExportReadyOrSending = exports.Any(ex => networks[ex.Key].HasValue && (ex.Value == ExportStatus.RequireSending || ex.Value == ExportStatus.Sent) ||
			                                                  ex.Value == ExportStatus.Sent);

			// Passes if any export is Sent, or if any export is RequireSending for a network with
			// a trusted gate coordinator; otherwise the user is told there is nothing to send and
			// the dialog is not opened.
			if (!existExportReadyOrSending)
			{
				DialogService.ShowMessageBox(Resources.NoNetworkInteractionInformationToBeSentToTrustedNetwork, Resources.ApplicationTitle, MessageBoxButton.OK);

				return;
			}

			// Adds a footer warning when any fetched network still has an unprocessed import;
			// sending stays possible.
			if (Service.NotProcessedImportExists(networks.Keys))
			{
				viewModel.FooterView = new WarningInfoViewModel { Text = Resources.NotProcessedImportsExists };
			}

			// The loader query now excludes the own network; Refresh loads the rows, which then
			// pass through the filter above.
			massOperationWithNetworksViewModel.QueryOfDefaultDataLoader = networksParameters;
			massOperationWithNetworksViewModel.Refresh();

			viewModel.ContextView = massOperationWithNetworksViewModel;
			viewModel.StatusView = massOperationWithNetworksViewModel.StatusView;

			// OK sends every row the filter currently shows, not just the selection.
			viewModel.OkCommand.Name = Resources.SendEntireList;
			viewModel.OkCommand.ExecuteDelegate = obj =>
			                                      {
			                                      	// Numbers are read through each row's DTO proxy and
			                                      	// cast to int for the request.
			                                      	var networkNumbers = massOperationWithNetworksViewModel.FilteredObjects.Select(item => (int)item.DtoProxy.Number).ToList();
			                                      	// One call both creates the export and sends it
			                                      	// through MFTP, as the combined flags ask.
			                                      	Service.CreateExportForNetwork(new NetworkExportRequest(Service.SessionId, networkNumbers), ExportOperationType.Create | ExportOperationType.SendViaMftp);
			                                      	((Window)obj).DialogResult = true;
			                                      };

			// Disabled while the filtered list is missing or empty.
			viewModel.OkCommand.CanExecuteDelegate = obj =>
			                                         massOperationWithNetworksViewModel.FilteredObjects != null &&
			                                         massOperationWithNetworksViewModel.FilteredObjects.Any();

			viewModel.OkCommand.UseDoubleMargin = true;
			viewModel.AcceptCommand.IsVisible = false;
			viewModel.CancelCommand.Name = Resources.cancel2;

			// Extra button acting on the selected rows only; it closes the dialog with
			// DialogResult false, whereas OK sets true.
			var sendSelectedNetworksCommand = new DelegateCommand
				{
					ExecuteDelegate = obj =>
					                  	{
					                  		var networkNumbers = massOperationWithNetworksViewModel.SelectedItems.OfType<NetworkDto>().Select(item => item.Number).ToList();
					                  		Service.CreateExportForNetwork(new NetworkExportRequest(Service.SessionId, networkNumbers),
					                  		                               ExportOperationType.Create | ExportOperationType.SendViaMftp);
					                  		((Window)obj).DialogResult = false;
					                  	},
					Name = Resources.SendSelected,
					CanExecuteDelegate = obj =>
					                     massOperationWithNetworksViewModel.SelectedItems != null &&
					                     massOperationWithNetworksViewModel.SelectedItems.OfType<NetworkDto>().Any()
				};

			// Index 0 places this button ahead of the dialog's other commands.
			viewModel.Commands.Insert(0, sendSelectedNetworksCommand);
			viewModel.HelpTopicIdentifier = "Sending_Partner_Network_Information.htm";
			DialogService.ShowDialog(viewModel);
		}

		/// <summary>
		/// Fixes order and visibility of six known columns: network name at 0 and never hideable,
		/// number at 1, own gate coordinator at 2, export status at 3, status change date at 4 with
		/// a localized header and date-time formatting, description at 5. Number, coordinator and
		/// description start hidden but can be shown from the context menu.
		/// </summary>
		void SetColumnsProperties(ColumnModelCollection columns)
		{
			foreach (var col in columns)
			{
				switch (col.Name)
				{
					case "NetworkName":
						col.DisplayIndex = 0;
						col.CanChangeVisibility = false;
						col.IsVisible = true;
						col.ShowInContextMenu = true;
						break;
					case "Number":
						col.DisplayIndex = 1;
						col.CanChangeVisibility = true;
						col.IsVisible = false;
						col.ShowInContextMenu = true;
						break;
					case "OwnGateCoordinator":
						col.DisplayIndex = 2;
						col.CanChangeVisibility = true;
						col.IsVisible = false;
						col.ShowInContextMenu = true;
						break;
					case "DisplayExportStatus":
						col.DisplayIndex = 3;
						col.CanChangeVisibility = true;
						col.IsVisible = true;
						col.ShowInContextMenu = true;
						break;
					case "ExportStatusDateChange":
						col.DisplayIndex = 4;
						col.CanChangeVisibility = true;
						col.IsVisible = true;
						col.ShowInContextMenu = true;
						col.DisplayName = Resources.DateOfChangeStatus;
						col.DateTimeFormatRequired = true;
						break;
					case "NetworkDescription":
						col.DisplayIndex = 5;
						col.CanChangeVisibility = true;
						col.IsVisible = false;
						col.ShowInContextMenu = true;
						break;
					// Any other column is hidden, cannot be made visible and is left out of the
					// context menu.
					default:
						col.CanChangeVisibility = false;
						col.IsVisible = false;
						col.ShowInContextMenu = false;
						break;
				}
			}
		}
		#endregion
	}
}
