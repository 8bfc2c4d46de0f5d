/*
 * Lets the user register nodes of the own network in a given applied task, shown as a role.
 * ExecuteCommand builds a view of nodes not yet linked to the task, re-reads the task from the
 * service to check it is valid and has licences left, fetches the node ids allowed for it, and
 * only then opens a dialog. Its OK handler sends one registration per selected node and stores the
 * request id. OnEventsOccured ends the busy operation when an added AppliedTaskRegistration
 * arrives under that id, and OnOperationDone resets the cursor and closes the busy window through
 * the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Lantevan.WinNcc.Common;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System.Windows;
using System.Windows.Input;
using Unity;
using System.Windows.Threading;
using Lantevan.WinNcc.UICommon.Models;

namespace Lantevan.WinNcc.UICommon.Commands
{
	/// <summary>
	/// Registers the command for AppliedTaskDto both as a context-menu item, which stays enabled in
	/// read-only mode, and as a toolbar command.
	/// </summary>
	[DefaultContextMenuCommand(typeof(AppliedTaskDto), "AddToNodes", "", "", AutomationId = "AddToNodesContextmenuItem", DisplayIndex = 2, GenericCommandArguments = new[] { typeof(AppliedTaskDto) }, EnabledInReadOnlyMode = true, ParameterType = CommandParameterType.CollectionSelectedItem, ShowOnlyText = true)]
    [DefaultCommand(typeof(AppliedTaskDto), "AddToNodes2", "", "", AutomationId = "AddToNodesToolBarButton", DisplayIndex = 2, GenericCommandArguments = new[] { typeof(AppliedTaskDto) }, ParameterType = CommandParameterType.CollectionSelectedItem, ShowOnlyText = true)]
    public class RegisterNodeInAppliedTaskCommand : CommandWithBusyIndication
    {
        public RegisterNodeInAppliedTaskCommand()
        {
            ParameterType = CommandParameterType.SingleValue;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            // Only an AppliedTaskDto enables the command; null or other types disable it.
            return parameter is AppliedTaskDto;
        }

        protected override void ExecuteCommand(object parameter)
        {
            AppliedTaskDto task = parameter as AppliedTaskDto;
            var page = new DialogPageViewModel();
            page.DialogIcon = "imgWorkstation";
            page.DialogTitle = Properties.Resources.ChooseNetworkObjects;
            var view = new ChooseObjectsViewModel<NetworkNodeDto, QueryLinkObject>(task)
                       {
                         HelpText = string.Format(Properties.Resources.ListsNetworkNodesWhichMayBeAddedToRole, task.Name),
                         OperationDescription = Properties.Resources.SelectNetworkNodesToBeAddedRole
                       };
            page.StatusView = view.StatusView; 
            // Asks for nodes not yet linked to this task through AppliedTaskRegistration; the
            // own-network filter is added just below.
            view.QueryOfDefaultDataLoader = new QueryLinkObject()
                                            {
                                                AssociationType = CrossType.AppliedTaskRegistration,                            
                                                SourceType = DomainModel.AppliedTask, 
                                                TargetType = DomainModel.NetworkNode,                                   
                                                SourceId = task.Id,
                                                IsLinked = false
                                            };
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));
            var networkId = Service.GetOwnNetwork().Id;
            // Restricts the query to nodes whose network id equals the id of the network the
            // service reports as its own.
            view.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            view.Refresh();
            view.ViewModelTemplate = "ChooseObjectTemplateWithoutSelector";
            view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;
            // The task is read again by id from the service; a null result or an invalid task
            // stops here with the forbidden message.
            var freshAppliedTask = GetFreshAppliedTaskDto(task);
            if (freshAppliedTask == null || !freshAppliedTask.IsValid)
            {
                DialogService.ShowMessageBox(Properties.Resources.AddingNetworkNodesIdForbidden, Properties.Resources.NetworkNodes2, MessageBoxButton.OK);
                return;
            }
            // With no available licence the message shows the count of already registered nodes,
            // e.g. 0 available and 5 registered reports 5.
            if (freshAppliedTask.NumberOfAvailableLicenses < 1)
            {
                DialogService.ShowMessageBox(string.Format(Properties.Resources.NumberOfNodesMayBeRegisteredAsNotExceed, freshAppliedTask.NumberOfRegisteredNodes), Properties.Resources.NetworkNodes2, MessageBoxButton.OK);
                return;
            }
            // Node ids the service allows for this task; an empty list stops with its own message
            // before any dialog opens.
            var allowedNodes = Service.GetNetworkNodesIdByTaskId(task.Id).ToList();
            if(!allowedNodes.Any())
            {
                DialogService.ShowMessageBox(Properties.Resources.NodesWhichCanAddRoleNotFound, Properties.Resources.NetworkNodes2, MessageBoxButton.OK);
                return;
            }
            // Only rows whose id the service returned for this task are shown.
            view.Filter = model => allowedNodes.Contains(model.Id);
            view.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            // OK stays disabled until at least one node is selected.
            page.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;
            page.ContextView = view;
            page.OkCommand.Name = Resources.add2;
            page.StatusView = view.StatusView;
            // The dialog is created before ExecuteDelegate is assigned because the handler
            // captures it as Owner.
            var dialog = DialogService.CreateDialog(page);
            page.OkCommand.ExecuteDelegate = o =>
            {
                // Further OK clicks while a request is in flight are ignored.
                if (OperationStarted)
                {
                    return;
                }
                page.Cursor = Cursors.Wait;
                Owner = dialog;
                // StartOperation receives the page here, and requestId is only set once the create
                // call returns.
                StartOperation(page);
                IEnumerable<AppliedTaskRegistrationDto> registrations = CreateRegistrationsForSelectedNodes(task, view);
                // ToList runs the deferred selection, so the registration DTOs are actually built
                // at this point.
                requestId = Service.CreateObjects(registrations.ToList());
            };
            dialog.ShowDialog(page);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs vipNetEventArgs)
        {
            // Completion needs both the stored request id and at least one
            // CompositeObjectEventData reporting an added AppliedTaskRegistration; every event
            // still reaches the base handler afterwards.
            if (requestId == vipNetEventArgs.RequestId && vipNetEventArgs.EventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == DomainModel.AppliedTaskRegistration && arg.EventType == DomainEventType.Added))
            {
                OnOperationDone();
            }
            base.OnEventsOccured(sender, vipNetEventArgs);
        }

        protected override void OnOperationDone()
        {
            // The cursor reset goes through DispatcherHelper and is skipped when CommandContext is
            // null.
            DispatcherHelper.Invoke(new Action(() =>
                                    {
                                        if (CommandContext != null)
                                        {
                                            CommandContext.Cursor = null;
                                        }
                                    }));
            // The flag is cleared before the close is dispatched, so a second call does not try to
            // close the busy dialog again.
            if (IsBusyWindowShown)
            {
                IsBusyWindowShown = false;
                DispatcherHelper.Invoke(new Action(() => BusyDialog.Close()));
            }
            // Base completion runs only after the cursor and busy window are handled.
            base.OnOperationDone();
        }

        private static IEnumerable<AppliedTaskRegistrationDto> CreateRegistrationsForSelectedNodes(AppliedTaskDto task, ChooseObjectsViewModel<NetworkNodeDto, QueryLinkObject> view)
        {
            // Deferred: the Select runs only when the caller enumerates, and selected items that
            // are not NetworkNodeDto are skipped by OfType.
            IEnumerable<AppliedTaskRegistrationDto> registrations = view.SelectedItems.OfType<NetworkNodeDto>().Select(model =>
            {
                var registrationDto = ModelsFactory.Create<AppliedTaskRegistrationDto>();
                registrationDto.AppliedTaskId = task.Id;
                registrationDto.NetworkNodeId = model.Id;
                // KcaAdministrator gets no permission level; any other task gets '2' if it defines
                // at least one permission level, otherwise null, e.g. two levels give '2' and none
                // gives null.
                if (task.Code == AppliedTaskNumber.KcaAdministrator)
                {
                    registrationDto.PermissionLevel = null;
                }
                else
                {
                    registrationDto.PermissionLevel = (task.PermissionLevels.Count > 0 ? '2' : default(char?));
                }
                return registrationDto;
            });
            return registrations;
        }

        private AppliedTaskDto GetFreshAppliedTaskDto(AppliedTaskDto task)
        {
            var query = new QueryObject(DomainModel.AppliedTask, false, false);
            query.Filters["Id"] = task.Id;
            // Only the first matching task is used; no match returns null, which ExecuteCommand
            // treats like an invalid task.
            var freshAppliedTask = Service.GetEntityObjectsByQuery(query).OfType<AppliedTaskDto>().FirstOrDefault();
            return freshAppliedTask;
        }
	}
}
