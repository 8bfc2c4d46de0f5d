/*
 * Links one network node to network groups chosen from a list, by overriding hooks of the generic
 * CreateLinkCommand base. The query behind the list keeps only objects whose
 * InnerNetworkIdentifier is not 0. The chooser is made read-only with network selection turned
 * off. The ids of the chosen groups go with the node's id to
 * CreateLinkBetweenNetworkGroupsAndNodes, and its Guid result is returned.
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
    /// Представляет команду создания связи "сетевой узел - узел входящий в сетевую группу".
    /// </summary>
    public class CreateLinkNetworkNodeWithNetworkGroupCommand : CreateLinkCommand<NetworkNodeDto, NetworkGroupDto>
    {
        #region ShowBusyWindow

        /// <summary>
        /// Always false, so this command asks for no busy window.
        /// </summary>
        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        protected override Guid CreateLinksCore(NetworkNodeDto model, IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            // Only the ids of the chosen objects are sent; for chosen groups with ids 5 and 9 and
            // node 3, the call gets [5, 9] and 3.
            var networkGroupIds = res.Select(x => x.Id).ToList();
            return Service.CreateLinkBetweenNetworkGroupsAndNodes(networkGroupIds, model.Id);
        }

        protected override ChooseObjectsViewModel<NetworkGroupDto, QueryLinkObject> CreateNetworkNodesView(NetworkNodeDto model, QueryLinkObject query)
        {
            var targetsView = base.CreateNetworkNodesView(model, query);
            targetsView.ReadOnly = true;
            targetsView.IsNetworkSelectionEnabled = false;
            return targetsView;
        }

        protected override QueryLinkObject CreateQueryLinkObject(
            NetworkNodeDto tmpModel,
            NetworkGroupDto target,
            NetworkNodeDto model)
        {
            var queryLinkObject = base.CreateQueryLinkObject(tmpModel, target, model);
            queryLinkObject.Filters.SetProperty(
                "InnerNetworkIdentifier",
                0,
                FilterOperator.NotEquals);
            return queryLinkObject;
        }

        protected override CrossType? GetLinkAssociationType(DomainModel first, DomainModel second)
        {
            return CrossType.NetworkGroupNodeLink;
        }
    }

    #endregion 
}
