/*
 * Lets the user pick applied tasks, shown as roles, that a given network node is not yet
 * registered in, and sends one registration object per chosen task to the service. ExecuteCommand
 * collects the allowed task ids, sets up a filtered view and opens a selection dialog whose OK
 * handler starts the busy operation and stores the returned request id. OnEventsOccured matches
 * later events on that id and reports errors. The page field is shared by ExecuteCommand,
 * InitializeView and ShowSelectTaskDialog, so it must be created before the last two run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Models;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Contracts.QueryObjects;
using System.Windows;
using Lantevan.WinNcc.UICommon.Helpers;
using System.Windows.Threading;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.UICommon.Commands
{
	public class RegisterAppliedTaskOnNodeCommand : CommandWithBusyIndication
	{
        /// <summary>
        /// Dialog page for the current run, recreated on each execution that finds tasks to offer;
        /// InitializeView and ShowSelectTaskDialog bind to its OkCommand.
        /// </summary>
        private DialogPageViewModel page;

		public RegisterAppliedTaskOnNodeCommand()
		{
            ParameterType = CommandParameterType.CollectionSelectedItem;
		}

		protected override bool CanExecuteCommand(object parameter)
		{
			// Only a network node enables the command; null or any other type disables it.
			return parameter is NetworkNodeDto;
		}

	    protected override void ExecuteCommand(object parameter)
	    {
            NetworkNodeDto ownerNode = parameter as NetworkNodeDto;	        
	        // The view works on a copy context of the node and narrows its rows with the Filter
	        // set later in InitializeView.
	        ApplicationTasksForNodeViewModel view = new ApplicationTasksForNodeViewModel(ContextFactory.GetCopyContext(ownerNode))
	                                                {
	                                                    Name = String.Format(Resources.RolesAvailableForRegistrationAtNode, ownerNode.Name), 
                                                        FilterByViewModel = true
	                                                };
            // Ids of tasks not yet registered on the node, minus any with IgnoredTaskCode; the
            // dialog shows only these ids.
            List<int> allowedTasks = Service.GetNotRegisteredTasksByNode(ownerNode.Id)
                .OfType<AppliedTaskDto>()
                .Where(a => a.Code != AppliedTaskNumber.IgnoredTaskCode)
                .Select(c => c.Id)
                .ToList();

            view.AddDataLoader(new AppliedTaskDataLoader<QueryLinkObject>());
            // With nothing to offer, the user only sees an informational box and no selection
            // dialog is opened.
            if (!allowedTasks.Any())
            {
                ShowNoRolesMessage();
                return;
            }
            // Must exist before InitializeView, which binds Enter and double-click to this page's
            // OkCommand.
            page = new DialogPageViewModel();

            InitializeView(view, allowedTasks, ownerNode);
	        ShowSelectTaskDialog(view, ownerNode);
	    }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
	    {
            // Base handling runs first; errors are then looked for only in events carrying this
            // command's request id.
            base.OnEventsOccured(sender, args);
            if (ContainsErrors(args))
            {
                Window ownerWindow = DialogService.GetActiveWindow();
                // The busy operation ends before the error box appears, captioned with the active
                // window's title or, with no active window, a generic error caption.
                OnOperationDone();
                CustomMessageBox.Show(Resources.UnableToAddSomeRoleInNetworkNode, (ownerWindow != null ? ownerWindow.Title : Resources.creationObjectError));
            }
        }

        private QueryLinkObject BuildQuery(NetworkNodeDto networkNodeDto)
        {
            // Asks for applied tasks not linked to this node through AppliedTaskRegistration.
            QueryLinkObject queryLink = new QueryLinkObject()
                                            {
                                                AssociationType = CrossType.AppliedTaskRegistration, 
                                                SourceType = DomainModel.NetworkNode, 
                                                TargetType = DomainModel.AppliedTask, 
                                                IsLinked = false, 
                                                SourceId = networkNodeDto.Id
                                            };
            return queryLink;
        }

        private bool ContainsErrors(VipNetEventArgs args)
        {
            // requestId is set by the OK handler, so events of any other request never count as
            // errors here.
            if (args.RequestId == requestId)
            {
                // A single InformationData with MessageType.Error anywhere in the batch marks the
                // whole request as failed.
                return args.EventsData.OfType<InformationData>().Any(item => item.MessageType == MessageType.Error);
            }
            return false;
        }

        private List<AppliedTaskRegistrationDto> CreateRegistrationForSelectedAppliedTasks(NetworkNodeDto model, ApplicationTasksForNodeViewModel view)
        {
            var list = new List<AppliedTaskRegistrationDto>();
            AppliedTaskRegistrationDto registrationDto;
            // One registration per selected task; Cast throws InvalidCastException if a selected
            // item is not an AppliedTaskDto.
            foreach (AppliedTaskDto item in view.SelectedItems.Cast<AppliedTaskDto>())
            {
                registrationDto = ModelsFactory.Create<AppliedTaskRegistrationDto>();
                registrationDto.AppliedTaskId = item.Id;
                registrationDto.NetworkNodeId = model.Id;
                // Tasks with the default code, ConfigurationSettings, MonitoringAgent or
                // SoftwareUpdateWithReboot get permission level '2'; other codes keep what
                // ModelsFactory set, except KcaAdministrator, which is cleared to null below.
                if (new[] { default(AppliedTaskNumber), AppliedTaskNumber.ConfigurationSettings, AppliedTaskNumber.MonitoringAgent, AppliedTaskNumber.SoftwareUpdateWithReboot }.Contains(item.Code))
                {
                    registrationDto.PermissionLevel = '2';
                }
                if (item.Code == AppliedTaskNumber.KcaAdministrator)
                {
                    registrationDto.PermissionLevel = null;
                }
                list.Add(registrationDto);
            }
            return list;
        }

        private void InitializeView(ApplicationTasksForNodeViewModel view, List<int> allowedTasks, NetworkNodeDto networkNodeDto)
        {
            // A row shows only if its id is among allowedTasks and its available licence count is
            // not negative, so a task with zero licences still appears.
            view.Filter = dtoModel =>
            {
                AppliedTaskDto task = dtoModel;
                return allowedTasks.Contains(task.Id) && task.NumberOfAvailableLicenses >= 0;
            };
            view.QueryOfDefaultDataLoader = BuildQuery(networkNodeDto);
            // Refresh runs after both the filter and the query are set, so the loaded rows respect
            // both.
            view.Refresh();
            // Enter and double-click go through the page's OK command and so obey its
            // selection-count check.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));
        }

        private void ShowNoRolesMessage()
        {
            Window ownerWindow = DialogService.GetActiveWindow();
            MessageBoxViewModel message = new MessageBoxViewModel
            {
                IsYesButtonVisible = false,
                NoButtonText = Resources.close,
                Caption = ownerWindow != null ? ownerWindow.Title : string.Empty,
                Message  = Resources.RolesThatYouCanAddNodeNotFound
            };
            CustomMessageBox.Show(message, 400.0);
        }

        private void ShowSelectTaskDialog(ApplicationTasksForNodeViewModel view, NetworkNodeDto networkNodeDto)
        {
            // OK stays disabled until at least one task is selected.
            page.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;
            page.ContextView = view;
            page.StatusView = view.StatusView;
            page.OkCommand.Name = Resources.add2;
            page.DialogTitle = Resources.ChooseNetworkObjects;
            // The dialog is created before ExecuteDelegate is assigned because the handler
            // captures it as Owner.
            IDialog dialog = DialogService.CreateDialog(page);
            page.OkCommand.ExecuteDelegate = x =>
            {
                // Further OK clicks while a request is in flight are ignored.
                if (OperationStarted)
                {
                    return;
                }
                // When the interface is blocked nothing is sent and the user gets a message
                // instead.
                if (!ClientGlobalParams.IsInterfaceBlocked)
                {
                    page.Cursor = Cursors.Wait;
                    Owner = dialog;
                    StartOperation();
                    List<AppliedTaskRegistrationDto> dtos = CreateRegistrationForSelectedAppliedTasks(networkNodeDto, view);
                    // The id is kept for matching in ContainsErrors and also added to the shared
                    // request-id cache.
                    requestId = Service.CreateObjects(dtos);
                    RequestIdentifierCache.RequestIdentifiers.Add(requestId);
                    return;
                }
                ShowMessageBoxAboutBlockedUI();
            };
            dialog.ShowDialog(page);
        }
    }
}
