/*
 * Replaces the role (applied task) registered on a network node with another role the service
 * allows. ExecuteCommand fetches the allowed roles and, if there are none, shows a message and
 * stops. Otherwise it opens a single-selection dialog built by CreateDialogPage, whose OK action
 * writes the chosen role into the registration and sends the update. The request id it gets back
 * is kept, so OnEventsOccured reacts only to error events of this request and shows the first
 * error message.
 */
using System;
using System.Linq;
using System.Windows.Controls;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Представляет команду замены роли для узла.
    /// </summary>
    public class ReplaceAppliedTaskOnNodeCommand : CommandWithBusyIndication
    {
        /// <summary>
        /// Dialog page of the last opened dialog; CreateDialogPage sets it before it is passed to
        /// ShowDialog, so that call must come first.
        /// </summary>
        private DialogPageViewModel page;
        
        public ReplaceAppliedTaskOnNodeCommand()
        {
            ParameterType = CommandParameterType.CollectionSelectedItem;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // A null or any other type of selected item disables the command.
            return parameter is AppliedTaskRegistrationDto;
        }

        protected override void ExecuteCommand(object parameter)
        {
            var appliedTaskRegistrationDto = parameter as AppliedTaskRegistrationDto;

            var viewModel = new ApplicationTasksForNodeViewModel(
                    ContextFactory.GetCopyContext(appliedTaskRegistrationDto))
                {
                    Name = string.Format(Resources.RolesAvailableForRegistrationAtNode,
                        appliedTaskRegistrationDto.NetworkNodeId),
                };
            
            viewModel.OperationDescription = Resources.listOfRolesAllowedToReplaceSelectedRole;

            var availableRolesToReplace = Service.GetAvailableRolesToReplace(
                                                  appliedTaskRegistrationDto.AppliedTaskId);

            // The view is fed only the roles returned by the service, so the dialog lists no other
            // roles.
            viewModel.RemoveAllDataLoaders();
            viewModel.AddDataLoader(new DataLoaderBasedOnCollection<AppliedTaskDto>(availableRolesToReplace));
            viewModel.DomainModelToSelectViewModel = DomainModel.AppliedTask;
            // With an empty list no dialog is opened; the loader set above is simply left unused.
            if (!availableRolesToReplace.Any())
            {
                ShowNoRolesMessage();
                return;
            }

            viewModel.SelectionMode = DataGridSelectionMode.Single;
            viewModel.Refresh();
            
            var dialog = CreateDialogPage(viewModel, appliedTaskRegistrationDto);
            dialog.ShowDialog(page);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            base.OnEventsOccured(sender, args);

            // The error text is the Message of the first InformationData with the Error type; the
            // caption falls back to ReplaceErrorWindowTitle when no window is active.
            if (ContainsErrors(args))
            {
                var activeWindow = DialogService.GetActiveWindow();

                CustomMessageBox.Show(
                    args.EventsData.OfType<InformationData>()
                        .First(x => x.MessageType == MessageType.Error).Message,
                    activeWindow != null ? activeWindow.Title : Resources.ReplaceErrorWindowTitle);
            }
        }

        private bool ContainsErrors(VipNetEventArgs args)
        {
            // Events of other requests are ignored, even when they carry errors.
            if (args.RequestId == requestId)
            {
                return args.EventsData.OfType<InformationData>()
                    .Any(item => item.MessageType == MessageType.Error);
            }

            return false;
        }

        private IDialog CreateDialogPage(ApplicationTasksForNodeViewModel view, AppliedTaskRegistrationDto appliedTaskRegistrationDto)
        {
            page = new DialogPageViewModel();

            view.Actions.Add(
                    ActionManager.CreateAction(
                        new System.Windows.Input.KeyGesture(System.Windows.Input.Key.Return), page.OkCommand));
            view.Actions.Add(
                ActionManager.CreateAction(
                    new System.Windows.Input.MouseGesture(System.Windows.Input.MouseAction.LeftDoubleClick),
                    page.OkCommand));

            // OK is enabled only while at least one row is selected; Enter and a left double
            // click, added above, route to the same OkCommand.
            page.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;

            page.ContextView = view;
            page.StatusView = view.StatusView;
            page.OkCommand.Name = Resources.Replace;
            page.DialogTitle = Resources.ChooseNetworkObjects;

            var dialog = DialogService.CreateDialog(page);
            page.OkCommand.ExecuteDelegate = o =>
                {
                    // A second OK press while the request is running does nothing, so only one
                    // update is sent.
                    if (OperationStarted)
                    {
                        return;
                    }

                    if (!ClientGlobalParams.IsInterfaceBlocked)
                    {
                        page.Cursor = System.Windows.Input.Cursors.Wait;
                        Owner = dialog;

                        StartOperation();
                        var appliedTaskDto = view.SelectedItem.GetContext<BaseDto>().Value as AppliedTaskDto;

                        // The registration passed in as the command parameter is changed in place
                        // before it is sent as a one-item list.
                        appliedTaskRegistrationDto.AppliedTask = appliedTaskDto;
                        appliedTaskRegistrationDto.AppliedTaskId = appliedTaskDto.Id;

                        requestId =
                            Service.UpdateAppliedTaskRegistrations(
                                new System.Collections.Generic.List<AppliedTaskRegistrationDto>() { appliedTaskRegistrationDto });
                        // The id is kept in requestId, which ContainsErrors compares against, and
                        // is also added to RequestIdentifierCache.
                        RequestIdentifierCache.RequestIdentifiers.Add(requestId);
                    }
                    else
                    {
                        ShowMessageBoxAboutBlockedUI();
                    }
                };
            return dialog;
        }

        private void ShowNoRolesMessage()
        {
            var activeWindow = DialogService.GetActiveWindow();
            // Only one button is shown, labelled with the close resource; the caption is the
            // active window's title or empty.
            var viewModel = new MessageBoxViewModel
                                {
                                    IsYesButtonVisible = false,
                                    NoButtonText = Resources.close,
                                    Caption = activeWindow != null ? activeWindow.Title : string.Empty,
                                    Message = Resources.RolesToReplaceWithNotFound
                                };
            
            CustomMessageBox.Show(viewModel, 400);
        }
    }
}
