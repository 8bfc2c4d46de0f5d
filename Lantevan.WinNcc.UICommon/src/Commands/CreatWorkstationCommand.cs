/*
 * Creates a workstation through the generic object-creation command, after two checks. The first
 * is the limit on workstations in the own network; the second is that the own network has at least
 * one coordinator. Without a coordinator, a warning box offers to create one, and Yes runs the
 * coordinator creation command instead. Server events are handled only for this command's request.
 * If they carry errors, the errors are shown, the owned window is closed and the details window of
 * the returned object is opened; otherwise the base handling runs.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.ViewModels;
using System.Linq;
using System.Windows;

namespace Lantevan.WinNcc.UICommon.Commands
{
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// Команда для создания объекта "Рабочее место"
    /// </summary>
    [DefaultCommand(typeof(WorkstationDto), "CreateNewNetworkNode", "", "", AutomationId = "CreateNewNetworkNodeCommandButton",
        GenericCommandArguments = new[] { typeof(WorkstationDto) }, DisplayIndex = 0, Icon = "imgCreate", ParameterType = CommandParameterType.None)]
    [DefaultContextMenuCommand(typeof(WorkstationDto), "create2", "", "", AutomationId = "CreateNewNetworkNodeCommandMenuItem",
        GenericCommandArguments = new[] { typeof(WorkstationDto) }, DisplayIndex = 0, ParameterType = CommandParameterType.None)]
    public class CreatWorkstationCommand : CreateObjectCommand<WorkstationDto>
    {
        // Returns false when IsQuantityOfObjectsExceeds reports that the workstation count in the
        // own network exceeds the limit; that call receives the message text to show in that case.
        protected override bool CanCreateNetworkObject()
        {
            var exceedingQuantityErrorMessage = Resources.cantCreateNewClientAmountOfClientsInNetworkGotValueThatLicenseSet;
            return !IsQuantityOfObjectsExceeds(DomainModel.Workstation, ownNetwork.Id, exceedingQuantityErrorMessage);
        }

        protected override void ExecuteCommand(object parameter)
        {
            // A client node needs at least one coordinator in the own network, so the coordinators
            // there are counted.
            var coordinatorQuery = new QueryObject(DomainModel.Coordinator, false, false);
            coordinatorQuery.Filters["Network.Id"] = ownNetwork.Id;
            var coordinatorsCount = Service.GetObjectsCountByQuery(coordinatorQuery);
            // With zero coordinators the command stops at the warning; base.ExecuteCommand runs
            // only when one or more exist.
            if (coordinatorsCount <= 0)
            {
                ShowWarningMessage(parameter);
                return;
            }

            base.ExecuteCommand(parameter);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Events that answer other requests are ignored; only those matching this command's
            // requestId are handled.
            if (args.RequestId != requestId)
            {
                return;
            }

            InformationData[] errorMessages = GetErrorMessages(args);
            // Even on errors, the object is read from the event data (GetObject with null as its
            // second argument) and its details window is opened after the owned window is closed.
            if (errorMessages.Any())
            {
                ShowErrorMessage(errorMessages);
                CloseOwnedWindow();

                WorkstationDto model = GetObject(args, null);
                OpenDetailsWindow(model);
            }
            else
            {
                base.OnEventsOccured(sender, args);
            }
        }

        protected override string GetHelpTopicIdentifier()
        {
            // This is the help topic identifier used for this command's dialog.
            return "Adding_Client.htm";
        }

        private void ShowWarningMessage(object parameter)
        {
            // The caption falls back to an empty string when there is no active window.
            var activeWindow = DialogService.GetActiveWindow();

            var messageViewModel = new MessageBoxViewModel
                                       {
                                           ViewModelTemplate = "MessageBoxWithDescriptionTemplate",
                                           Caption = (activeWindow != null) ? activeWindow.Title : string.Empty,
                                           Message = Resources.CreateCoordinatorIfNotExists,
                                           ShowAdditionalInfo = true,
                                           ShowAdditionalInfoInExpander = false,
                                           Description = Resources.CreateCoordinatorIfNotExistsDescription,
                                       };
            // Yes first closes this message box with a true result through its DialogId, then runs
            // the coordinator creation command with the same parameter the workstation command
            // received.
            messageViewModel.YesCommand.ExecuteDelegate = obj =>
            {
                DialogService.SetDialogResultForWindow(messageViewModel.DialogId, true);
                var creatCoordinatorCommand = new CreateObjectCommand<CoordinatorDto>();
                creatCoordinatorCommand.Execute(parameter);
            };
            CustomMessageBox.Show(messageViewModel, 400);
        }
    }
}
