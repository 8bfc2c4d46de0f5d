/*
 * Deletes the network groups selected in a collection view after the user confirms. ExecuteCommand
 * first checks the blocked-interface flag. It then shows an approval message box stating that
 * member nodes are not deleted. Finally it passes the group ids, together with the approval flag
 * read from that box, to the service and keeps the returned request id.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows;
using System.Windows.Media;
using Lantevan.WinNcc.UICommon.ViewModels.MessageBoxViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Registered both as a context menu item and as a toolbar command for NetworkGroupDto. Each
    /// receives the whole collection view model as its parameter.
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkGroupDto), "delete", Icon = "imgDelete",
        AutomationId = "DeleteNetworkGroupContextMenuItem", DisplayIndex = 3,
        ParameterType = CommandParameterType.Collection)]
    [DefaultCommand(typeof(NetworkGroupDto), "DeleteNetworkGroup", Icon = "imgDelete",
        AutomationId = "DeleteNetworkGroupToolBarButton", DisplayIndex = 2,
        ParameterType = CommandParameterType.Collection)]
    public class DeleteNetworkGroupCommand : CommandBase
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public DeleteNetworkGroupCommand()
        {
            Name = Resources.DeleteNetworkGroup;
            Icon = Helpers.ResourceHelper.GetResource<ImageSource>("imgDelete");
            ParameterType = CommandParameterType.Collection;
        }

        /// <summary>
        /// Выполнение логики команды.
        /// </summary>
        /// <param name="parameter">Параметр.</param>
        protected override void ExecuteCommand(object parameter)
        {
            if (ClientGlobalParams.IsInterfaceBlocked == false)
            {
                var vm = parameter as ICollectionViewModel;

                // Every selected item must be a NetworkGroupDto, since Cast throws on any other
                // type.
                var selectedItemsGroups = vm.SelectedItems.Cast<NetworkGroupDto>().ToList();

                var messageBoxViewModel = new ApproveMessageBoxViewModel(false)
                {
                    ViewModelTemplate = "MessageBoxWithDescriptionAndApprovingTemplate",
                    Caption = Resources.DeletetingNetworkGroups,
                    Message = Resources.SelectedNetworkGroupsWillBePermanentlyDeleted,
                    ShowAdditionalInfo = true,
                    Description = Resources.NetworkNodesThatAreIncludedInTheGroupWillNotBeDeleted,
                    YesButtonText = Resources.DeleteGroups,
                    IsNoButtonVisible = false,
                    IsCancelButtonVisible = true,
                };
                messageBoxViewModel.WarningMessage = Resources.DeleteLinksForRemovingNetworkGroups;
                var res = CustomMessageBox.Show(messageBoxViewModel, 400);
                // Cancel, closing the box, or any other result that is not true leaves the groups
                // untouched.
                if (res != true)
                    return;
                bool stillExportLinks;
                // IsApproved is read after the box closes, so it reflects the user's final choice
                // in the approval part of the dialog. It goes to the service as the second
                // argument.
                stillExportLinks = messageBoxViewModel.IsApproved;
                // The returned request id is stored in the inherited requestId field.
                requestId = Service.DeleteNetworkGroup(
                    selectedItemsGroups.Select(group => group.Id).ToList(),
                    stillExportLinks);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
                return;
            }
        }
    }
}
