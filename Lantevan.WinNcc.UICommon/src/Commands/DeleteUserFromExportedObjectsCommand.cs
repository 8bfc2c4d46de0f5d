/*
 * Removes selected users from the exported-objects list of the trusted network held by the base
 * command. It asks for a yes/no confirmation first, then calls RemoveLinks with the selected
 * users.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Windows;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public class DeleteUserFromExportedObjectsCommand : EditExportedObjectsCommandBaseCommand
    {
        private readonly string warningDescription;

        public DeleteUserFromExportedObjectsCommand()
        {
            warningDescription = Resources.deleteSelectedUsers;

            Name = Resources.Remove;
        }

        protected override void ExecuteCommand(object parameter)
        {
            ExecuteCommandOperation(parameter);
        }

        private void ExecuteCommandOperation(object parameter)
        {
            // A parameter that is not a collection view model, or a selection with no UserDto
            // items, ends the command without any message.
            var vm = parameter as ICollectionViewModel;
            var title = CommandContext.Name;
            if (vm != null)
            {
                var selectedItems = vm.SelectedItems.OfType<UserDto>().ToArray();
                if (selectedItems.Any())
                {
                    // The caption falls back to DeletingExportingUsers when the command context
                    // has no name.
                    var result = CustomMessageBox.Show(warningDescription,string.IsNullOrEmpty(title)? Resources.DeletingExportingUsers : title, MessageBoxButton.YesNo);
                    // Anything other than an explicit true, including a null result, cancels the
                    // removal.
                    if (result != true)
                    {
                        return;
                    }

                    // Blocking is checked only after confirmation. When the interface is blocked,
                    // the user gets the blocked-interface message instead of the request.
                    if (ClientGlobalParams.IsInterfaceBlocked == false)
                    {
                        // The wait cursor and StartOperation precede RemoveLinks, whose request id
                        // is kept in requestId.
                        CommandContext.Cursor = System.Windows.Input.Cursors.Wait;
                        StartOperation();

                        requestId = Service.RemoveLinks(TrustedNetworkDto, selectedItems);
                    }
                    else
                    {
                        ShowMessageBoxAboutBlockedUI();
                        return;
                    }
                }
            }
        }
    }
}
