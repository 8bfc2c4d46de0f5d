/*
 * Removes the selected applied-task (role) registrations from a collection after the user confirms
 * a dialog. The dialog text and warning depend on whether the collection's parent is an applied
 * task or a network node. Items that cannot be deleted are filtered out, and the remaining rows
 * are deselected. When the deleted roles include DNS or WINS, the matching servers are also
 * removed from the node's details view model. A single DeleteObjects request is then sent, and its
 * id is stored so that the inherited busy indication ends when the server reports the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;
using Lantevan.WinNcc.UICommon.Properties;
namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DeleteAppliedTaskRegistrationCommand : CommandWithBusyIndication
    {
        public DeleteAppliedTaskRegistrationCommand()
        {
            // The command receives the collection view model as its parameter, not a single item.
            ParameterType = CommandParameterType.Collection;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            var viewModelCollection = parameter as ICollectionViewModel;
            if (viewModelCollection == null)
            {
                return false;
            }

            // This override does not consult OperationStarted, so availability depends only on
            // there being at least one deletable selected item.
            return viewModelCollection.SelectedItemContexts.Any(model => model.CanBeDeleted);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var collectionViewModel = parameter as ICollectionViewModel;
            var currentNode = GetCurrentNetworkNode(collectionViewModel);

            var messageBoxWithWarningViewModel = new MessageBoxWithWarningViewModel
            {
                Message = GetMessage(collectionViewModel, currentNode),
                WarningMessage = GetWarning(collectionViewModel, currentNode),
                Caption = Resources.RemoveRegistrationRolesDescription
            };

            // Any result other than an explicit true cancels the deletion, whether the dialog
            // returned false or null.
            if (CustomMessageBox.Show(messageBoxWithWarningViewModel, 400) != true)
            {
                return;
            }

            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = Cursors.Wait;
                // StartOperation runs before the request is sent, so OperationStarted is already
                // true when the completion events arrive.
                StartOperation();
                DoExecute(collectionViewModel, currentNode);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }

        protected virtual List<AppliedTaskRegistrationDto> GetAppliedTaskRegistrationDtosFromViewModels(
            IEnumerable<IViewModel> selectedViewModels)
        {
            // Every selected context must hold an AppliedTaskRegistrationDto; otherwise Cast
            // throws InvalidCastException when the list is built.
            return selectedViewModels
                .Select(vm => vm.GetContext<BaseDto>().Value)
                .Cast<AppliedTaskRegistrationDto>().ToList();
        }

        private static bool HasDnsAndWinsRoles(List<AppliedTaskRegistrationDto> appliedTaskRegistrations)
        {
            // True only when the list contains both a DNS role and a WINS role.
            return appliedTaskRegistrations
                .Any(x => x.AppliedTask.Code == AppliedTaskNumber.ServerDNS) &&
                   appliedTaskRegistrations
                       .Any(x => x.AppliedTask.Code == AppliedTaskNumber.ServerWINS);
        }

        /// <summary>
        /// Чистка серверов DNS
        /// </summary>
        private void ClearDnsServiers(NetworkNodeDto node, List<AppliedTaskRegistrationDto> res, NetworkNodeDetailsViewModel networkNodeDetailsViewModel)
        {
            // Nothing is cleared when the collection does not belong to a node; the details view
            // model is used only when a DNS role is actually being removed.
            if (node != null)
            {
                //Проверяем есть ли роль DNS 
                if (res
                        .Any(x => x.AppliedTask.Code == AppliedTaskNumber.ServerDNS))
                {
                    //В таком случае удаляем все службы DNS из узла 
                    networkNodeDetailsViewModel.DeleteDnsServer(node.Id);
                }

            }

        }

        /// <summary>
        /// Чистка серверов WINS
        /// </summary>
        private void ClearWinsServers(NetworkNodeDto node, List<AppliedTaskRegistrationDto> res, NetworkNodeDetailsViewModel networkNodeDetailsViewModel)
        {
            // Same rule as for DNS: this acts only for a node parent that has a WINS role among
            // the deleted registrations.
            if (node != null)
            {
                //Проверяем есть ли роль WINS
                if (res
                       .Any(x => x.AppliedTask.Code == AppliedTaskNumber.ServerWINS))
                {
                    //В таком случае удаляем все службы WINS из узла 
                    networkNodeDetailsViewModel.DeleteWinsServer(node.Id);
                }

            }

        }

        private void DoExecute(ICollectionViewModel collectionView, NetworkNodeDto currentNode)
        {
            // Deselected first so the deleted rows do not stay selected; the selection is
            // captured before this loop.
            var itemsForDelete = collectionView.SelectedItemContexts.Where(i => i.CanBeDeleted).ToList();
            foreach (var viewModel in itemsForDelete)
            {
                viewModel.IsSelected = false;
            }

            // The DTOs are taken from the captured deletable items, so deselecting them does not
            // change what gets deleted.
            var appliedTaskRegistrations = GetAppliedTaskRegistrationDtosFromViewModels(itemsForDelete);
            // The parent may be of another type, in which case this is null.
            var networkNodeDetailsViewModel = collectionView.Parent as NetworkNodeDetailsViewModel;

            //Чистим сервера DNS и WINS из данного узла 
            ClearDnsServiers(currentNode, appliedTaskRegistrations, networkNodeDetailsViewModel);
            ClearWinsServers(currentNode, appliedTaskRegistrations, networkNodeDetailsViewModel);

            // The id is compared against incoming events by the inherited OnEventsOccured.
            requestId = Service.DeleteObjects(appliedTaskRegistrations);
        }

        private NetworkNodeDto GetCurrentNetworkNode(ICollectionViewModel viewModel)
        {
            // Returns null for a null collection, a parent that is not a DtoObjectViewModel, or a
            // parent context that is not a node.
            if (viewModel == null)
            {
                return null;
            }

            var networkNodeDetailsViewModel = viewModel.Parent as DtoObjectViewModel;
            if (networkNodeDetailsViewModel == null)
            {
                return null;
            }

            return networkNodeDetailsViewModel.Context.Value as NetworkNodeDto;
        }

        private string GetMessage(ICollectionViewModel collectionView, NetworkNodeDto node)
        {
            // Falls back to the generic question. An applied-task parent replaces it with that
            // task's name, and a node replaces it again with the node name, since the node check
            // runs last.
            string message = Resources.RemoveRegistrationRolesQuestion;
            var parentObject = collectionView.Parent as DtoObjectViewModel;
            if (parentObject == null)
            {
                return message;
            }

            var appliedTask = parentObject.Context.Value as AppliedTaskDto;
            if (appliedTask != null)
            {
                message = string.Format(Resources.UnregisterSelectedNetworkNodesInRoles, appliedTask.Name);
            }

            if (node != null)
            {
                message = string.Format(Resources.RemoveSelectedRolesRegisteredInNetworkNode, node.Name);
            }

            return message;
        }

        private string GetWarning(ICollectionViewModel collectionView, NetworkNodeDto node)
        {
            // Without a DtoObjectViewModel parent there is no warning text.
            var parentObject = collectionView.Parent as DtoObjectViewModel;
            if (parentObject == null)
            {
                return string.Empty;
            }

            var appliedTask = parentObject.Context.Value as AppliedTaskDto;
            if (appliedTask != null)
            {
                // For an applied-task parent, the warning is that single task's removal warning.
                return appliedTask.Code.GetAppliedTaskRemovalWarning();
            }

            if (node != null)
            {
                List<string> warnings = new List<string>();
                // Applies the same deletable-only filter that DoExecute uses, so the warning
                // describes exactly the rows that will be removed.
                var appliedTaskRegistrations = GetAppliedTaskRegistrationDtosFromViewModels(collectionView.SelectedItemContexts.Where(i => i.CanBeDeleted));
                if (HasDnsAndWinsRoles(appliedTaskRegistrations))
                {
                    // Example: selecting DNS, WINS and one other role gives one combined DNS/WINS
                    // warning. The two roles are then dropped, so only the other role's warning is
                    // added. A lone DNS or WINS selection keeps its own warning.
                    warnings.Add(Resources.UnregisterDnsWinRoleLeadToDnsWinsServerRemoval);
                    // Фильтруем для удаления роли DnsWinsServer в следующем циклеб если только роли DNS или WINS не были выбраны
                    appliedTaskRegistrations = appliedTaskRegistrations.Where(x => x.AppliedTask.Code != AppliedTaskNumber.ServerDNS
                        && x.AppliedTask.Code != AppliedTaskNumber.ServerWINS).ToList();
                }


                // Empty warnings are skipped, and the rest are joined one per line.
                warnings.AddRange(appliedTaskRegistrations.Select (x => x.AppliedTask.Code.GetAppliedTaskRemovalWarning()).Where(x => !string.IsNullOrEmpty(x)));
                return string.Join(Environment.NewLine, warnings); 
            }

            return string.Empty;
        }
    }
}
