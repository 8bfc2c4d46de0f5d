/*
 * Variant of the generic link command for registering a workstation or coordinator in network
 * groups. It reuses the base chooser view model and switches it to the
 * ChooseObjectTemplateWithoutSelector template, with a node name template for the name column.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Models;


namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Cоздание связи (и вхождения) сетевых узлов с/в группу(ы).
    /// </summary>
    [DefaultCommand(typeof(WorkstationDto), "registerNetworkNodeInGroupOfNodes", "groupOfNodesThatAllowedRegistrationNetworkNode", AutomationId = "registerNetworkNodeInGroupOfNodesToolBarButton", Icon = "imgNetworkGroup", DisplayIndex = 4, ParameterType = CommandParameterType.CollectionSelectedItem)]
    /// <summary>
    /// Cоздание связи (и вхождения) сетевых координаторов с/в группу(ы).
    /// </summary>
    [DefaultCommand(typeof(CoordinatorDto), "registerCoordinatorInGroupOfNodes", "groupsOfNodesThatAreAllowedRegistrationCoordinator", AutomationId = "registerCoordinatorInGroupOfNodesToolBarButton", Icon = "imgNetworkGroup", DisplayIndex = 4, ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class CreateLinkCommandWithoutNetworkSelector : CreateLinkCommand<NetworkNodeDto, NetworkGroupDto>
    {
        protected override ChooseObjectsViewModel<NetworkGroupDto, QueryLinkObject> CreateNetworkNodesView(NetworkNodeDto model, QueryLinkObject query)
        {
            ChooseObjectsViewModel<NetworkGroupDto, QueryLinkObject> vm = base.CreateNetworkNodesView(model, query);
            // The base view model is kept; only its template and its column setup are changed.
            vm.ViewModelTemplate = "ChooseObjectTemplateWithoutSelector";
            // When invoked with the grid columns, the delegate gives the column named exactly
            // ObjectName (case-sensitive comparison) the NodeNameTemplate template. Other columns
            // keep their settings.
            vm.SetColumnsDelegate = delegate(ColumnModelCollection columns)
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                        column.TemplateName = "NodeNameTemplate";
                }
            };

            return vm;
        }
    }
}
