/*
 * Context-menu command over a collection of selected NetworkDto items, enabled even in read-only
 * mode. It narrows the selection to networks that have an import awaiting processing and asks for
 * confirmation with an auto-accept-links option. If confirmed, it sends one process-import request
 * for those networks.
 */
using System.Linq;
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Dto.DtoComparers;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	///     Команда обработки входящего импорта для выбранных доверенных сетей.
	/// </summary>
	[DefaultContextMenuCommand(typeof(NetworkDto),
		"AutomaticProcessingNetworkInteraction",
		"",
		"",
		EnabledInReadOnlyMode = true,
		ParameterType = CommandParameterType.Collection,
		DisplayIndex = 10)]
	public class ProcessImportForNetworksCommand : CommandBase
	{
		protected override void ExecuteCommand(object parameter)
		{
			// A parameter that is not a collection view model is ignored without a message.
			var collection = parameter as ICollectionViewModel;
			if (collection == null)
			{
				return;
			}

			var networks = collection.SelectedItems.OfType<NetworkDto>().ToArray();
			// The command stops only when nothing is selected or no selected network has a trusted
			// gate coordinator. If at least one has one, all selected networks go on to the import
			// match.
			if (!networks.Any() || networks.All(item => !item.TrustedGateCoordinator.HasValue))
			{
				DialogService.ShowMessageBox(Resources.InteractionWithSelectedTrustedNetworkIsNotSet, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}

			var	queryObject = new QueryObject(DomainModel.Import);
			queryObject.Filters["ImportStatus"] = (int)ImportStatus.RequireProcessing;

			var imports = Service.GetEntityObjectsByQuery(queryObject).OfType<ImportDto>().ToArray();
			// Intersect keeps the distinct selected networks that BaseDtoComparer considers equal
			// to some pending import. The elements kept come from the networks sequence, so
			// OfType<NetworkDto> keeps them all.
			var networksWithImport = networks.Intersect(imports, new BaseDtoComparer()).OfType<NetworkDto>().ToArray();
			if (!networksWithImport.Any())
			{
				DialogService.ShowMessageBox(Resources.NoImportForSelectedNetwork, Resources.ApplicationTitle, MessageBoxButton.OK);
				return;
			}

			// IsApproved starts true, and its value after the dialog closes becomes
			// AutoAcceptLinks in the request.
			var viewModel = new ApproveMessageBoxViewModel(false)
			{
				YesButtonText = Resources.Process,
				IsCancelButtonVisible = true,
				CancelButtonText = Resources.cancel,
				IsNoButtonVisible = false,
				Caption = Resources.ApplicationTitle,
				Message = Resources.ImportWillBeProcessedForSelectedNetworks,
				WarningMessage = Resources.ConfirmAllLinksOfferedByTrustedNetworks2,
				ShowAdditionalInfoInExpander = false,
				IsExpanded = true,
				IsApproved = true
			};

			var result = CustomMessageBox.Show(viewModel, 400);
			// A null or false result means the user cancelled, and nothing is sent.
			if (!result.HasValue || !result.Value)
			{
				return;
			}

			var processRequest = new ProcessImportRequest(networksWithImport.Select(net => net.Number), LoadType.MFTP)
			{
				AutoAcceptLinks = viewModel.IsApproved
			};

		    Service.ProcessImport(processRequest);
		}
	}
}
