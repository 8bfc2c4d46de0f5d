/*
 * Creates a new coordinator, or an endpoint bound to a chosen coordinator, through the
 * CreateObjectCommand<NetworkNodeDto> flow. Creation is refused once the number of coordinators in
 * the own network reaches the licensed count. The DTO that is saved depends on the state of
 * NewCoordinatorViewModel. The service request id is kept so that only events for this request are
 * handled. If those events carry errors, they are shown, the owned window is closed, and an edit
 * window for the created object may be opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.Properties;
namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Registers the command as the default toolbar button and context-menu item for CoordinatorDto
    /// lists.
    /// </summary>
    [DefaultCommand(typeof(CoordinatorDto), "createNewCoordinator", GenericCommandArguments = new[]{typeof(CoordinatorDto)},
        DisplayIndex = 0, Icon = "imgCreate", ParameterType = CommandParameterType.None, AutomationId = "CreateNewCoordinatorCommandButton")]
    [DefaultContextMenuCommand(typeof(CoordinatorDto), "createCoordinatorInContextMenu", GenericCommandArguments = new[] { typeof(CoordinatorDto) },
        DisplayIndex = 0, ParameterType = CommandParameterType.None, AutomationId = "CreateNewCoordinatorCommandMenuItem")]
    public class CreateCoordinatorCommand : CreateObjectCommand<NetworkNodeDto>
    {
        protected override bool CanCreateNetworkObject()
        {
            var messagePattern = Resources.cantCreateNewCoordinatorAmountOfCoordinatorsInNetworkGotValueThatLicenseSet;
            // The license message pattern is passed along so that the quantity check can report
            // the refusal.
            return !IsQuantityOfObjectsExceeds(DomainModel.Coordinator, ownNetwork.Id, messagePattern);
        }
        protected override void CreateNetworkNodeWithTemplates(NetworkNodeDto model, List<int> templateIds, ActionParameter actionParameter)
        {
            var networkNode = GetNetworkObjectForSave(model);
            // One object is sent with the selected templates; the returned id is matched in
            // OnEventsOccured.
            requestId = Service.CreateObjectsWithTemplates(new List<NetworkObjectDto> { networkNode }, templateIds, actionParameter);
        }
        protected override string GetDefaultNameForObject()
        {
            return Service.GetDefaultName(DomainModel.Coordinator);
        }

        protected override string GetHelpTopicIdentifier()
        {
            return "Adding_Coordinator.htm";
        }

        protected override Type GetViewModelType()
        {
            return typeof(NewCoordinatorViewModel);
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Events for other requests are dropped here and never reach the base handler.
            if (args.RequestId != requestId)
            {
                return;
            }

            var errorMessages = GetErrorMessages(args);
            if (!errorMessages.Any())
            {
                // Without errors the base class completes the normal creation flow.
                base.OnEventsOccured(sender, args);
                return;
            }

            ShowErrorMessage(errorMessages);
            CloseOwnedWindow();
            // On error the created object is still read from the event data, so its details can be
            // opened for correction.
            var model = GetObject(args);
            OpenDetailsNewNetworkObjectWindow(model);
        }

        private NetworkNodeDto GetNetworkObjectForSave(NetworkNodeDto model)
        {
            // For any other view type, the view's own context DTO is saved unchanged and the model
            // argument is not used.
            var newCoordinatorViewModel = view as NewCoordinatorViewModel;
            if (newCoordinatorViewModel == null)
            {
                return view.Context.Value as NetworkNodeDto;
            }

            // Only NetworkId and Name are copied from model. With WithoutVpnServerFunction set, an
            // EndpointDto under SelectedCoordinatorId is built; otherwise a CoordinatorDto is
            // built.
            if (newCoordinatorViewModel.WithoutVpnServerFunction)
            {
                return new EndpointDto
                {
                    CoordinatorId = newCoordinatorViewModel.SelectedCoordinatorId,
                    NetworkId = model.NetworkId,
                    Name = model.Name
                };
            }

            return new CoordinatorDto
                {
                    NetworkId = model.NetworkId,
                    Name = model.Name
                };
        }

        private void OpenDetailsNewNetworkObjectWindow(NetworkNodeDto model)
        {
            // The details window opens only when the user ticked the details option in the
            // creation dialog.
            if (selectDetailsViewModel == null || !selectDetailsViewModel.IsSelectedOption)
            {
                return;
            }

            var newCoordinatorViewModel = view as NewCoordinatorViewModel;
            if (newCoordinatorViewModel == null)
            {
                return;
            }

            // The edit command's type argument matches the DTO type that GetNetworkObjectForSave
            // built for the same flag.
            if (newCoordinatorViewModel.WithoutVpnServerFunction)
            {
                new EditObjectCommand<EndpointDto>
                    {
                        ParameterType = CommandParameterType.SingleValue
                    }.Execute(model);
            }
            else
            {
                new EditObjectCommand<CoordinatorDto>
                    {
                        ParameterType = CommandParameterType.SingleValue
                    }.Execute(model);
            }
        }
    }
}
