/*
 * Links one network group to network nodes chosen from a list, by overriding hooks of the generic
 * CreateLinkCommand base. It mirrors CreateLinkNetworkNodeWithNetworkGroupCommand with the roles
 * swapped: here the group is the model. The service overload takes the group id first and the list
 * of node ids second.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Presenters;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Представляет команду, устанавливающую связь между сетевой группой и узлами.
    /// </summary>
    public class LinkNodeWithNetworkGroupCommand : CreateLinkCommand<NetworkGroupDto, NetworkNodeDto>
    {
        #region CreateLink

        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        protected override Guid CreateLinksCore(NetworkGroupDto model, IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            List<int> networkNodeIds = res.Select(x => x.Id).ToList();
            return Service.CreateLinkBetweenNetworkGroupsAndNodes(model.Id, networkNodeIds);
        }

        protected override ChooseObjectsViewModel<NetworkNodeDto, QueryLinkObject> CreateNetworkNodesView(NetworkGroupDto model, QueryLinkObject query)
        {
            // The chooser from the base is reused, then set read-only with network selection
            // turned off.
            var targetsView = base.CreateNetworkNodesView(model, query);
            targetsView.ReadOnly = true;
            targetsView.IsNetworkSelectionEnabled = false;
            return targetsView;
        }

        /// <summary>
        /// Both arguments are ignored; every link is typed NetworkGroupNodeLink.
        /// </summary>
        protected override CrossType? GetLinkAssociationType(
            DomainModel first,
            DomainModel second)
        {
            return CrossType.NetworkGroupNodeLink;
        }

        #endregion 
    }
}
