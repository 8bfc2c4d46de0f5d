/*
 * Removes the selected networks from the trusted networks, after confirmation, by passing their
 * numbers to the service.
 */
using Lantevan.WinNcc.Contracts.Dto;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Удаление доверенных сетей
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkDto), "DeleteTrustedNetwork", "", "",
        EnabledInReadOnlyMode = true,
        ParameterType = CommandParameterType.Collection, DisplayIndex = 9)]
    public class DeleteTrustedNetworkCommand : CommandBase
    {
        protected override void ExecuteCommand(object parameter)
        {
            // OfType skips selected items that are not NetworkDto, while a non-collection
            // parameter makes the as-cast null and fails here.
            var selectedNetworks = (parameter as ICollectionViewModel).SelectedItems.OfType<NetworkDto>();
            // ToList takes the numbers before the dialog opens, so the request uses the selection
            // as it was when the command ran.
            var trustedNetworkNumbers = selectedNetworks.Select(network => network.Number).ToList();
            var removeTrustedNetworksViewModel = new RemoveTrustedNetworksMessageBoxViewModel();
            var isConfirmed = CustomMessageBox.Show(removeTrustedNetworksViewModel, 400);
            // Only a true (Yes) result sends the removal request.
            if (isConfirmed.GetValueOrDefault() && isConfirmed.HasValue)
            {
                Service.RemoveTrustedNetworks(trustedNetworkNumbers);
            }
        }
    }
}
