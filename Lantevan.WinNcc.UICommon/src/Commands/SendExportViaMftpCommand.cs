/*
 * Sends the exports of the selected networks over MFTP. It loads the export records for all
 * selected network ids in one query. If every record has status NoExport, a close-only message is
 * shown. Otherwise a confirmation page is shown, with a warning footer when unprocessed imports
 * exist. Pressing OK closes the page and asks the service to create exports for networks that have
 * a ready export and an own gateway coordinator. The returned request id is kept in the inherited
 * requestId field.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System.Collections;
using System.Windows;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.Windows.Controls;
using System.Linq;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.Commands
{
	[DefaultContextMenuCommand(typeof(NetworkDto),
		"SendExport", "", "", DisplayIndex = 4,
		GenericCommandArguments = new System.Type[] { typeof(NetworkDto) }, ParameterType = CommandParameterType.Collection,
		EnabledInReadOnlyMode = true, Icon = "imgDetails")]
	public class SendExportViaMftpCommand : CommandBase
	{
        protected override void ExecuteCommand(object parameter)
        {
            // The parameter is used as a collection view model, and Cast throws if any selected
            // item is not a NetworkDto.
            IEnumerable<NetworkDto> networks = (parameter as ICollectionViewModel).SelectedItems.Cast<NetworkDto>();

            QueryObject query = new QueryObject(DomainModel.Export, false, false);
            // One In filter covers all selected network ids, so a single query returns every
            // export record.
            query.Filters.AddProperty("Id", networks.Select(network => network.Id).ToArray(), FilterOperator.In);
            var exportStatuses = Service.GetEntityObjectsByQuery(query).OfType<ExportDto>().ToList();

            MessageBoxViewModel mbvm;
            // All returns true for an empty list, so finding no export records shows the same
            // nothing-to-send message.
            if (exportStatuses.All(export => export.ExportStatus == ExportStatus.NoExport))
            {
                mbvm = new MessageBoxViewModel
                {
                    IsNoButtonVisible = false,
                    IsExpanded = true,
                    IsCancelButtonVisible = false,
                    YesButtonText = Resources.close,
                    Message = Resources.ForSelectedNetworksIsNoExportReadyForSent
                };

                CustomMessageBox.Show(mbvm, 400d);
                return;
            }

            // Yes, No and Cancel are all hidden, so the page's OK command is the only action
            // besides closing.
            mbvm = new MessageBoxViewModel()
            {
                ViewModelTemplate = "MessageBoxTemplate",
                IsNoButtonVisible = false,
                IsExpanded = true,
                IsCancelButtonVisible = false,
                IsYesButtonVisible = false,
                Message = Resources.ExportIsSentToSelectedNetworks,
                ShowAdditionalInfo = false,
            };

            // A width of 450 with a zero height and SizeToContent.Height lets the page grow to fit
            // its message and footer.
            var page = new DialogPageViewModel()
            {
                ContextView = mbvm,
                CanResize = false,
                Size = new Size(450, 0),
                SizeToContent = SizeToContent.Height,
            };

            page.OkCommand.Name = Resources.SendInformation;

            // The unprocessed-imports warning only informs the user; sending is still allowed.
            if (Service.NotProcessedImportExists(networks.Select(x => x.Id).ToList()))
            {
                page.FooterView = new WarningInfoViewModel { Text = Resources.NotProcessedImportsExists };
            }

            page.OkCommand.ExecuteDelegate = obj =>
            {
                page.SetDialogResut(true);
                // Export ids are matched against network ids, so an export record shares its id
                // with its network.
                var exportsToSend = exportStatuses.Where(export => export.ExportStatus != ExportStatus.NoExport).Select(export => export.Id);
                var networkNumbers = networks
                    .Where(network => exportsToSend.Contains(network.Id))
                    .Where(i => i.OwnGateCoordinator.HasValue)
                    .Select(model => model.Number).ToArray();

                requestId = Service.CreateExportForNetwork(new NetworkExportRequest(Service.SessionId, networkNumbers),
                                ExportOperationType.SendViaMftp);
            };

            DialogService.ShowDialog(page);
        }
	}
}
