/*
 * Deletes the divisions selected in a collection view after the user confirms in a message box,
 * which also says that the users in those divisions are not removed. The attributes register it
 * for DivisionDto as a toolbar button and as a context-menu item, and its parameter is the
 * collection view model. On confirmation it sets the wait cursor, starts the busy indication and
 * stores the id returned by the service's delete request. If the interface is blocked, it shows a
 * notice and sends nothing.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для удаления подразделения.
    /// </summary>
    [DefaultCommand(typeof(DivisionDto), "DeleteDivision", "", "",
        AutomationId = "DeleteDivisionToolBarButton",
        Icon = "imgDelete",
        DisplayIndex = 2,
        ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(DivisionDto), "delete2", "", "",
        AutomationId = "DeleteDivisionContextMenuItem",
        Icon = "imgDelete",
        DisplayIndex = 3,
        ParameterType = CommandParameterType.Collection)]
    public class DeleteDivisionCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// Sets the display name, the delete icon taken from resources and the Collection parameter
        /// type, which match the values declared in the attributes.
        /// </summary>
        public DeleteDivisionCommand()
        {
            Name = Resources.DeleteDivision;
            Icon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgDelete");
            ParameterType = CommandParameterType.Collection;
        }

        protected override void ExecuteCommand(object parameter)
        {
            // The template with a description area places the note about users below the main
            // message, and only the Yes and Cancel buttons are shown.
            var messageBoxModel = new MessageBoxViewModel
                                    {
                                        ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                                        Caption = Resources.DeletingDivision,
                                        Message = Resources.SelectedDivisionsWillBePermanentlyDeleted,
                                        ShowAdditionalInfo = true,
                                        Description = Resources.UsersInGroupWillNotBeRemoved,
                                        YesButtonText = Resources.DeleteGroups,
                                        IsNoButtonVisible = false,
                                        IsCancelButtonVisible = true,
                                    };

            var result = CustomMessageBox.Show(messageBoxModel, 400);
            // Only an explicit true continues. Cancel or closing the dialog gives false or null
            // and ends the command without contacting the server.
            if (result != true)
            {
                return;
            }

            // The block is checked after the confirmation, so a user who confirms while the
            // interface is blocked sees the blocked notice and nothing is deleted.
            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = Cursors.Wait;
                var viewModel = parameter as ICollectionViewModel;
                // The selection is copied into a list before the request, so it is fixed at the
                // moment of sending.
                var objects = viewModel.SelectedItems.Cast<BaseDto>().ToList();

                StartOperation();
                // The returned id goes into the inherited requestId field, which event handlers
                // compare with the RequestId of incoming events.
                requestId = Service.DeleteObjects(objects);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
