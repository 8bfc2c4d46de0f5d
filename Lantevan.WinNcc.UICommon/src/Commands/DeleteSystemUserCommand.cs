/*
 * Deletes the user accounts selected in a collection, after confirmation, by passing their names
 * to the service. The command stops on an empty selection, when the selection includes the current
 * session's account, on any answer but Yes, and when the interface is blocked (a message is shown
 * instead). Otherwise it shows the wait cursor, starts the busy indication and keeps the returned
 * requestId.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Linq;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Удаление учетной записи пользователя.
    /// </summary>
    [DefaultCommand(typeof(SystemUserDto), "DeleteSystemUser", "", "", AutomationId = "DeleteSystemUserToolBarButton", Icon = "imgDelete", DisplayIndex = 2,  ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(SystemUserDto), "delete2", "", "", AutomationId = "DeleteSystemUserContextMenuItem", Icon = "imgDelete", DisplayIndex = 100, ParameterType = CommandParameterType.Collection)]
    public class DeleteSystemUserCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// Выполняет операцию по удалению объектов МеНС.
        /// </summary>
        /// <param name="parameter">Список выбранных объектов в коллекции.</param>
        protected override void ExecuteCommand(object parameter)
        {
            // The as-cast gives null for a non-collection parameter, which then fails at
            // SelectedItems. Cast throws if any selected item is not a SystemUserDto.
            var model = parameter as ICollectionViewModel;
            var items = model.SelectedItems.Cast<SystemUserDto>().ToList();
          
            if (!items.Any())
            {
                return;
            }

            SystemUserDto currentSystemUser = Service.GetCurrentUser();
            // Accounts are matched by Id; a null current user skips this check.
            if ((currentSystemUser != null) && items.Any(x => x.Id == currentSystemUser.Id))
            {
                CustomMessageBox.Show(
                   Resources.ItIsImpossibleToDeleteAccountRunningInCurrentSession,
                    Resources.ApplicationTitle);
                return;
            }

            var confirmationMessageBoxViewModel = new MessageBoxViewModel
                                                      {
                                                          Caption = Resources.ApplicationTitle,
                                                          Message = Resources.SelectedAccountsWillBePermanentlyDeleted,
                                                          YesButtonText = Resources.DeleteRecords,
                                                          NoButtonText = Resources.cancel,
                                                          IsYesButtonVisible = true,
                                                          IsNoButtonVisible = true,
                                                      };
            var isConfirmed = CustomMessageBox.Show(confirmationMessageBoxViewModel, 400);
            // Only a true result continues; No, or closing the box (null), returns.
            if (!isConfirmed.GetValueOrDefault() || !isConfirmed.HasValue)
            {
                return;
            }
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                // When CommandContext is null, the cursor is left unchanged.
                if (this.CommandContext != null)
                { 
                    this.CommandContext.Cursor = Cursors.Wait;
                    }

                this.StartOperation(null);
                // The delete request identifies the users by Name, not by Id.
                this.requestId = Service.DeleteSystemUsers(items.Select(item => item.Name));
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
