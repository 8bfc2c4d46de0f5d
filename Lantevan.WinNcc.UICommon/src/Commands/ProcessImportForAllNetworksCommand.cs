/*
 * Lets the user choose trusted networks whose incoming imports still need processing and sends a
 * process-import request for them. Before any dialog opens, the command checks in turn that the
 * interface is not blocked, that some non-own network has a trusted gate coordinator, and that at
 * least one import has RequireProcessing status. It then builds a resizable dialog around a
 * MassOperationWithNetworksViewModel that lists networks matched to those imports, with columns
 * arranged by SetColumnsProperties. The OK button processes every filtered network and closes the
 * dialog with true. An extra first button processes only the selected networks and closes it with
 * false. Both buttons pass the common filter checkbox state as AutoAcceptLinks.
 */
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Dto.DtoComparers;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Команда обработки входящего импорта для всех доверенных сетей.
	/// </summary>
	public class ProcessImportForAllNetworksCommand : CommandBase
	{
		protected override bool CanExecuteCommand(object parameter)
		{
			// The command stays disabled until the own network exists.
			return this.ClientGlobalParams.IsOwnNetworkCreated;
		}

		protected override void ExecuteCommand(object parameter)
		{
			if (this.ClientGlobalParams.IsInterfaceBlocked)
			{
				this.ShowMessageBoxAboutBlockedUI();
				return;
			}

			// Only non-own networks are fetched. A network counts as trusted when its
			// TrustedGateCoordinator has a value.
			var	queryObject = new QueryObject(DomainModel.Network);
			queryObject.Filters["IsOwnNetwork"] = false;

			var	networks = Service.GetEntityObjectsByQuery(queryObject).OfType<NetworkDto>().ToArray();
			bool existsTrustedNetworks = networks.Any(item => item.TrustedGateCoordinator.HasValue);
			if (!existsTrustedNetworks)
			{
				DialogService.ShowMessageBox(Resources.InteractionWithTrustedNetworkIsNotSet, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}

			queryObject = new QueryObject(DomainModel.Import);
			// The filter is given the integer value of the enum, not the enum itself.
			queryObject.Filters["ImportStatus"] = (int)ImportStatus.RequireProcessing;

			var imports = Service.GetEntityObjectsByQuery(queryObject).OfType<ImportDto>().ToArray();
			if (!imports.Any())
			{
				DialogService.ShowMessageBox(Resources.NoIncomingImport, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}

			var dialog = new DialogPageViewModel
			{
				Size = new Size(690, 440),
				MinWidth = 690,
				MinHeight = 440,
				SizeToContent = SizeToContent.Manual,
				CanResize = true,
				ShowMaximizeButton = true,
				ShowMinimizeButton = false
			};
			dialog.OkCommand.Name = Resources.create3;

			var networkViewModel = new MassOperationWithNetworksViewModel(ContextFactory.GetCopyContext());
			networkViewModel.OperationDescription = Resources.ChooseTrustedNetworkWhoseImportToBeProcessed;
			networkViewModel.CommonFilterText = Resources.ConfirmAllLinksOfferedByTrustedNetworks;
			// CommonFilter starts true, so links are auto-accepted unless the user clears it
			// before pressing a button.
			networkViewModel.CommonFilter = true;
			networkViewModel.ShowCommonFilter = true;
			networkViewModel.ViewModelTemplate = "ChooseNodesTemplate";
			networkViewModel.OverlayText = Resources.TrustedNetworksThatNeedToHandleImportNotFound;
			networkViewModel.Icon = ResourceHelper.GetResource<ImageSource>("imgNetworkInteractionProcess");
			// Columns are adjusted through a delegate that the view model invokes with its column
			// collection.
			networkViewModel.SetColumnsDelegate = columns => this.SetColumnsProperties(columns);

			networkViewModel.QueryOfDefaultDataLoader = new QueryObject(DomainModel.Network);
			// The list is limited to networks whose Id appears among the Ids of the pending
			// imports. Refresh loads that list before the dialog is shown.
			networkViewModel.QueryOfDefaultDataLoader.Filters.AddProperty("Id", imports.Select(import => import.Id).ToArray(), FilterOperator.In);
			networkViewModel.Refresh();

			dialog.ContextView = networkViewModel;
			dialog.StatusView = networkViewModel.StatusView;

			// Only OK, Cancel and the inserted button remain visible.
			dialog.AcceptCommand.IsVisible = false;
			dialog.CancelCommand.Name = Resources.cancel2;
			dialog.OkCommand.Name = Resources.ProcessList;
			dialog.OkCommand.ExecuteDelegate = obj =>
			{
				// The request covers every row currently in FilteredObjects, not just the
				// selection. Each row whose Context.Value is a NetworkDto contributes its Number,
				// and obj is the dialog window that is then closed.
				var networkIds = networkViewModel.FilteredObjects
													.Select(item => item.Context.Value).OfType<NetworkDto>()
													.Select(item => item.Number);

				var processRequest = new ProcessImportRequest(networkIds, LoadType.MFTP)
				{
					AutoAcceptLinks = networkViewModel.CommonFilter
				};

			    Service.ProcessImport(processRequest);
			    
			    ((Window)obj).DialogResult = true;
			};

			// OK is disabled while the filtered list is null or empty, so a request is never sent
			// for zero networks.
			dialog.OkCommand.CanExecuteDelegate = obj => networkViewModel.FilteredObjects != null && networkViewModel.FilteredObjects.Any();
			dialog.OkCommand.UseDoubleMargin = true;
			
			// Отдельная кнопка для обработки сетей из списка выбранного.
			var processButton = new DelegateCommand
			{
				ExecuteDelegate = obj =>
				{
					// Only selected NetworkDto items are sent. The dialog still closes afterwards,
					// with DialogResult false instead of true.
					var networksIds = networkViewModel.SelectedItems.OfType<NetworkDto>().Select(net => net.Number);
					var processRequest = new ProcessImportRequest(networksIds, LoadType.MFTP)
					{
						AutoAcceptLinks = networkViewModel.CommonFilter
					};

				    Service.ProcessImport(processRequest);
				    
				    ((Window)obj).DialogResult = false;
				},
				Name = Resources.ProcessSelected,
				CanExecuteDelegate = obj => networkViewModel.SelectedItems != null && networkViewModel.SelectedItems.OfType<NetworkDto>().Any()
			};

			// Inserting at index 0 puts this button before the commands the dialog already holds.
			dialog.Commands.Insert(0, processButton);
			dialog.HelpTopicIdentifier = "Processing_Partner_Network_Information.htm";

			DialogService.ShowDialog(dialog);
		}

		/// <summary>
		/// Applies a fixed layout by column name. NetworkName and ImportStatusDateChange are always
		/// shown and cannot be hidden. Number, GateCoordinatorName and NetworkDescription start
		/// hidden but can be shown. No column here is given display index 3.
		/// </summary>
		private void SetColumnsProperties(ColumnModelCollection columnCollection)
		{
			foreach (GridColumnModel columnModel in columnCollection)
			{
				switch (columnModel.Name)
				{
					case "NetworkName":
						columnModel.DisplayIndex = 0;
						columnModel.CanChangeVisibility = false;
						columnModel.IsVisible = true;
						columnModel.ShowInContextMenu = true;
						columnModel.TemplateName = "TrustedNetworkNodeNameTemplate";
						break;

					case "Number":
						columnModel.DisplayIndex = 1;
						columnModel.CanChangeVisibility = true;
						columnModel.IsVisible = false;
						columnModel.ShowInContextMenu = true;
						break;

					case "GateCoordinatorName":
						columnModel.DisplayIndex = 2;
						columnModel.CanChangeVisibility = true;
						columnModel.IsVisible = false;
						columnModel.ShowInContextMenu = true;
						break;

					case "ImportStatusDateChange":
						columnModel.DisplayIndex = 4;
						columnModel.CanChangeVisibility = false;
						columnModel.IsVisible = true;
						columnModel.ShowInContextMenu = true;
						columnModel.DisplayName = Resources.ImportStatusDateChange;
						break;

					case "NetworkDescription":
						columnModel.DisplayIndex = 5;
						columnModel.CanChangeVisibility = true;
						columnModel.IsVisible = false;
						columnModel.ShowInContextMenu = true;
						break;

					// Any column not named above is hidden, cannot be shown, and is left out of
					// the context menu.
					default:
						columnModel.CanChangeVisibility = false;
						columnModel.IsVisible = false;
						columnModel.ShowInContextMenu = false;
						break;
				}
			}
		}
	}
}
