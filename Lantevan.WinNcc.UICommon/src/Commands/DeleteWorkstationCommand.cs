/*
 * Deletes the workstations selected in a collection view. When exactly one workstation is
 * selected, it first asks the service how many Ncc applied-task registrations refer to that node.
 * If there are any, it shows a notice with a single OK button and stops. Otherwise the user
 * confirms in a dialog whose DeleteSingleUsers option becomes the
 * ActionParameter.DeleteUserOnNetworkNode flag. One delete request is then sent and its id stored
 * in requestId, or a notice is shown if the interface is blocked.
 */
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда для удаления рабочих станций.
    /// </summary>
    [DefaultCommand(typeof(WorkstationDto), "DeleteClients", "", "",
        AutomationId = "DeleteClientsToolBarButton",
        Icon = "imgDelete",
        DisplayIndex = 2,
        ParameterType = CommandParameterType.Collection)]
    [DefaultContextMenuCommand(typeof(WorkstationDto), "delete", "", "",
        AutomationId = "DeleteClientsContextMenuItem",
        Icon = "imgDelete",
        DisplayIndex = 6,
        ParameterType = CommandParameterType.Collection)]
    public class DeleteWorkstationCommand : CommandWithBusyIndication
    {
        public DeleteWorkstationCommand()
        {
            Name = Resources.DeleteClient;
            Icon = ResourceHelper.GetResource<System.Windows.Media.ImageSource>("imgDelete");
            ParameterType = CommandParameterType.Collection;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var viewModel = parameter as ICollectionViewModel;
            var objects = viewModel.SelectedItems.Cast<BaseDto>().ToList();

            //Если выбрана только одна рабочая станция и эта станция используется в задачах, то отображается сообщение, что ее нельзя удалять.
            if (objects.Count == 1)
            {
                // With a count of one, FirstOrDefault yields that item. The as cast gives null for
                // a non-workstation, and that skips the task check.
                var workStationDto = objects.FirstOrDefault() as WorkstationDto;
                if (workStationDto != null)
                {
                    // The query counts AppliedTaskRegistration objects and filters them by the
                    // node's Id and by the Ncc task code.
                    var query = new QueryObject(DomainModel.AppliedTaskRegistration, false, false);
                    query.Filters.AddProperty("NetworkNode", workStationDto.Id);
                    query.Filters.AddProperty("AppliedTaskCode", AppliedTaskNumber.Ncc);

                    // Any count above zero blocks the deletion. With two or more workstations
                    // selected, this check is skipped and all of them go to the confirmation
                    // dialog.
                    if (Service.GetObjectsCountByQuery(query) > 0)
                    {
                        // Only the Cancel button is visible, labelled with the OK text. The
                        // command returns after the dialog closes, whatever the user clicks.
                        var messageBoxModel = new MessageBoxViewModel
                                            {
                                                Caption = string.Empty,
                                                CancelButtonText = Resources.Ok,
                                                IsNoButtonVisible = false,
                                                IsYesButtonVisible = false,
                                                IsCancelButtonVisible = true,
                                                EnabledInReadOnlyState = true,
                                                Message = Resources.CannotDeleteWorkstationWithRegisteredWinNccTask,
                                            };

                        CustomMessageBox.Show(messageBoxModel, 400);
                        return;
                    }
                }
            }

            var messageBoxViewModel = new DeleteWorkstationParametersViewModel
            {
                Caption = string.Empty,
                Message = Resources.SelectedClientsWillBePermanentlyDeleted,
                ShowAdditionalInfo = true
            };
            var result = CustomMessageBox.Show(messageBoxViewModel, 400);
            // Any result other than true ends the command with nothing sent.
            if (result != true)
            {
                return;
            }

            if (!ClientGlobalParams.IsInterfaceBlocked)
            {
                CommandContext.Cursor = System.Windows.Input.Cursors.Wait;
                StartOperation();

                // The option is read after the dialog closes. When it is unset, the request
                // carries ActionParameter.None.
                var actionFlags = messageBoxViewModel.DeleteSingleUsers ? ActionParameter.DeleteUserOnNetworkNode : ActionParameter.None;

                // The list built at the start is sent, so it is the same selection that the
                // single-workstation check examined.
                requestId = Service.DeleteObjects(objects, actionFlags);
            }
            else
            {
                ShowMessageBoxAboutBlockedUI();
            }
        }
    }
}
