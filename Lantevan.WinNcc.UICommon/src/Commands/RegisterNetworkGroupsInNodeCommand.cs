/*
 * Registers network groups on one network node, by overriding hooks of the generic
 * CreateLinkCommand base. The ids of the chosen groups and the node's id go to
 * RegisterNetworkGroupsInNode, and the returned Guid is passed back. Unlike the two linking
 * commands, it sets no link type and supplies its own warning text.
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
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Представляет команду регистрации сетевых групп на сетевом узле.
    /// </summary>
    public class RegisterNetworkGroupsInNodeCommand : CreateLinkCommand<NetworkNodeDto, NetworkGroupDto>
    {
        #region Operation

        /// <summary>
        /// Always false, so this command asks for no busy window.
        /// </summary>
        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        protected override Guid CreateLinksCore(NetworkNodeDto model, IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            List<int> ids = res.Select(x => x.Id).ToList();
            return Service.RegisterNetworkGroupsInNode(ids, model.Id);
        }

        #endregion

        #region CreateLink

        protected override ChooseObjectsViewModel<NetworkGroupDto, QueryLinkObject> CreateNetworkNodesView(NetworkNodeDto model, QueryLinkObject query)
        {
            var targetsView = base.CreateNetworkNodesView(model, query);
            targetsView.ReadOnly = true;
            targetsView.IsNetworkSelectionEnabled = false;
            return targetsView;
        }
        
        #endregion

        /// <summary>
        /// The argument is ignored: whatever the target type, the warning is the NoNetworkGroups
        /// resource.
        /// </summary>
        protected override string GetWarningDescription(DomainModel targetDomainType)
        {
            return Resources.NoNetworkGroups;
        }
    }
}
