/*
 * Removes selected network nodes from the exported-objects list of the trusted network held by the
 * base command. The own network's NCC node and the own gate coordinator are never removed. If
 * either is selected, an error box appears, and the remaining nodes still go on to confirmation
 * and a RemoveLinks call.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DeleteNetworkNodeFromExportedObjectsCommand : EditExportedObjectsCommandBaseCommand
    {
        public DeleteNetworkNodeFromExportedObjectsCommand()
        {
            DialogTitle = Resources.NetworkNodesOfMyNetwork;
            Name = Resources.Remove;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var vm = parameter as ICollectionViewModel;

            // OfType silently drops selected items that are not NetworkNodeDto.
            var l = vm.SelectedItems.OfType<NetworkNodeDto>().ToList();

            var own = Service.GetOwnNetwork();

            // A node is restricted when its id equals the own network's NccId or the trusted
            // network's OwnGateCoordinator.
            var restricted = l.Where(node => node.Id == own.NccId || node.Id == TrustedNetworkDto.OwnGateCoordinator);
            if (restricted.Any())
            {
                ShowError();
            }

            // Example: selecting the own NccId node and node X shows the error once, then asks to
            // remove only X.
            var toRemoved = l.Except(restricted);
            if (!toRemoved.Any())
            {
                return;
            }

            var model = new MessageBoxViewModel
            {
                Caption = CommandContext.Name,
                YesButtonText = Resources.removeFromList,
                NoButtonText = Resources.cancel,
                Message = Resources.selectedNodesWillBeRemovedFromList
            };

            var res = CustomMessageBox.Show(model, 400);
            if (res != true)
                return;

            ExecuteDeleteNetworkNodesOperation(toRemoved);

        }

        private void ExecuteDeleteNetworkNodesOperation(IEnumerable<NetworkNodeDto> nodesToRemove)
        {
            if (!nodesToRemove.Any())
            {
                return;
            }

            // The blocked-interface check comes after confirmation, so a user can confirm and
            // still get only the blocked message.
            if (ClientGlobalParams.IsInterfaceBlocked == false)
            {
                // The wait cursor is set and StartOperation is called before the service call; the
                // returned request id is kept in requestId.
                CommandContext.Cursor = System.Windows.Input.Cursors.Wait;
                StartOperation();

                requestId = Service.RemoveLinks(TrustedNetworkDto, nodesToRemove);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
                return;
            }
        }

        private void ShowError()
        {
            var model = new MessageBoxViewModel
            {
                Caption = CommandContext.Name,
                YesButtonText = Resources.close,
                IsNoButtonVisible = false,
                Message = Resources.nccAndGatewayCoordinatorCantBeRemovedFromList
            };
            CustomMessageBox.Show(model, 400);
        }
    }
}
