/*
 * Deletes the coordinators and endpoints selected in a grid after the service has checked how each
 * one is used. Nodes reported as a gate coordinator or Ncc are never deleted and are listed in an
 * error box. Nodes used for firewall settings or as a server IP address are deleted only if the
 * user accepts an extra warning. The remaining nodes are sent in one DeleteObjects request,
 * together with the user's choice about deleting single users.
 */
using System;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Commands
{
    [DefaultCommand(typeof(CoordinatorDto), "DeleteCoordinator", "", "", AutomationId = "DeleteCoordinatorToolBarButton", DisplayIndex = 3, Icon = "imgDelete", ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(CoordinatorDto), "delete2", "", "", DisplayIndex = 8, EnabledInReadOnlyMode = false, AutomationId = "DeleteCoordinatorContextMenuItem", Icon="imgDelete", ParameterType = CommandParameterType.Collection)]
    public class DeleteCoordinatorCommand : CommandWithBusyIndication
    {
        public DeleteCoordinatorCommand()
            : base()
        {
            Name = Properties.Resources.DeleteCoordinator;
            Icon = ResourceHelper.GetResource<ImageSource>("imgDelete");
            ParameterType = CommandParameterType.Collection;
        }

        protected override void ExecuteCommand(object parameter)
        {

            if (ClientGlobalParams.IsInterfaceBlocked)
            {
                ShowMessageBoxAboutBlockedUI();
                return;
            }

            // The command takes the grid view model itself, since ParameterType is Collection.
            var gridViewModel = parameter as ICollectionViewModel;

            var endpoints = gridViewModel.SelectedItems.OfType<EndpointDto>().ToList();
            var coordinators = gridViewModel.SelectedItems.OfType<CoordinatorDto>().ToList();

            // Union drops ids found in both lists, so each selected node is checked once.
            var idsCoord = coordinators.Select(c => c.Id).Union(endpoints.Select(e => e.Id)).ToList();
            IDictionary<int, UsageCheckResult> resultCoordinatorsCheck = Service.CheckCoordinatorsOnRemoving(idsCoord);

            // Goes on only if at least one checked node has neither the GateCoordinator nor the
            // Ncc flag. Otherwise every selected item is listed as not removable.
            if (resultCoordinatorsCheck.Any(coord => !coord.Value.HasFlag(UsageCheckResult.GateCoordinator) && !coord.Value.HasFlag(UsageCheckResult.Ncc)))
            {
                string message = Properties.Resources.SelectedCoordinatorsWillBeRemovedPermanently;


                if (coordinators.Any())
                {
                    message = Properties.Resources.SelectedCoordinatorsAndClientsBehindThemWillBeRemovedPermanently;
                }

                DeleteCoordinatorParametersViewModel view = new DeleteCoordinatorParametersViewModel
                {
                    Caption = Properties.Resources.DeletingCoordinators,
                    Message = message,
                    ShowAdditionalInfo = true,
                    ShowAdditionalInfoInExpander = false
                };

                // A null result, such as closing the box, counts as cancel.
                var dialogResult = CustomMessageBox.Show(view, 400d);

                if (!(dialogResult ?? false))
                {
                    return;
                }
                var parameterType = view.DeleteSingleUsers ? ActionParameter.DeleteUserOnNetworkNode : ActionParameter.None;

                // A node can be in both lists. Error ids are removed first, so the warning never
                // brings a blocked node back.
                var warningCoordinatorsId = resultCoordinatorsCheck.Where(c => c.Value.HasFlag(UsageCheckResult.FirewallSettingsNode) || c.Value.HasFlag(UsageCheckResult.ServerIpAddress)).Select(c => c.Key).ToList();
                var errorCoordinatorsId = resultCoordinatorsCheck.Where(c => c.Value.HasFlag(UsageCheckResult.GateCoordinator) || c.Value.HasFlag(UsageCheckResult.Ncc)).Select(c => c.Key).ToList();
                
                // The warning lists only selected grid rows whose DtoProxy id is a warning id.
                // When no such row exists, it returns false and those ids are dropped from the
                // deletion.
                var showWarningMessage = ShowWarningMessage(gridViewModel.SelectedItemContexts.OfType<NetworkNodeInListViewModelBase>().Where(node => warningCoordinatorsId.Contains((int)node.DtoProxy.Id)));
                // For example, with check results {5: Ncc, 7: none, 9: ServerIpAddress} and the
                // warning declined, only 7 is left to remove.
                IEnumerable<int> resultCoordinatorsToRemove = resultCoordinatorsCheck.Select(coord => coord.Key).Except(errorCoordinatorsId);

                if (!showWarningMessage)
                {
                    resultCoordinatorsToRemove = resultCoordinatorsToRemove.Except(warningCoordinatorsId);
                }

                // When nothing is left, no request is sent, but the error box below is still
                // shown.
                if (resultCoordinatorsToRemove.Any())
                {
                    CommandContext.Cursor = Cursors.Wait;
                    StartOperation(null);
                    // Both endpoints and coordinators are narrowed to the allowed ids.
                    IEnumerable<NetworkNodeDto> endpointNodesToRemove = endpoints.Where(e => resultCoordinatorsToRemove.Contains(e.Id)).Cast<NetworkNodeDto>();
                    // Union merges the two filtered lists without duplicates, using default
                    // equality.
                    List<NetworkNodeDto> nodesToRemove = endpointNodesToRemove.Union(coordinators.Where(c => resultCoordinatorsToRemove.Contains(c.Id))).ToList();
                    requestId = Service.DeleteObjects(nodesToRemove, parameterType);
                }
                // Runs after the deletion request is sent, listing the selected rows whose ids
                // were blocked.
                ShowErrorMessage(gridViewModel.SelectedItemContexts.OfType<NetworkNodeInListViewModelBase>().Where(node => errorCoordinatorsId.Contains((int)node.DtoProxy.Id)));
            }
            else
            {
                // Every selected item is listed as not removable here, not just the rows reported
                // as blocked.
                ShowErrorMessage(gridViewModel.SelectedItemContexts.OfType<DtoObjectViewModel>());
            }
        }

        /// <summary>
        /// Shows nothing for an empty sequence. Only the No button is visible, and it is labelled
        /// as close.
        /// </summary>
        private static void ShowErrorMessage(IEnumerable<DtoObjectViewModel> coordinators)
        {
            if (coordinators.Any())
            {
                var view = new MessageBoxWithNetworkNodesListViewModel
                {
                    Caption = Properties.Resources.DeletingCoordinators,
                    Message = Properties.Resources.SomeCoordinatorsFailedToRemove,
                    NetworkNodes = coordinators,
                    AdditionalInfoText = Properties.Resources.CannotBeDeleteCoordinatorWithLinkedNcc,
                    IsYesButtonVisible = false,
                    IsCancelButtonVisible = false,
                    IsNoButtonVisible = true,
                    NoButtonText = Properties.Resources.close
                };

                CustomMessageBox.Show(view, 400d);
            }
        }

        /// <summary>
        /// Returns true only when the user explicitly confirms. An empty sequence returns false
        /// without showing a dialog.
        /// </summary>
        private static bool ShowWarningMessage(IEnumerable<DtoObjectViewModel>coordinators)
        {
            bool destroyNode = false;
            if (coordinators.Any())
            {
                var view = new MessageBoxWithNetworkNodesListViewModel
                {
                    Caption = Properties.Resources.DeletingCoordinators,
                    Message = Properties.Resources.RemoveCoordinatorsWhichAreUsedAsFirewallsOrServersIpAddresses,
                    NetworkNodes = coordinators
                };

                var dialogResult = CustomMessageBox.Show(view, 400d);

                if (dialogResult == true)
                {
                    destroyNode = true;
                }
            }
            return destroyNode;
        }
    }
}
