/*
 * Adds network nodes to an existing network group through the generic link-creation flow, with the
 * group as source and nodes as linked objects. Only a few steps of that flow are replaced here.
 * The final service call registers the chosen node ids in the group, no busy window is shown, and
 * the chooser is read-only with network selection off. The no-candidates warning uses a text
 * specific to groups. The attributes register the command both as a context-menu item and as a
 * toolbar button for groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    ///     Добавление сетевого узла в существующую группу сетевых узлов
    /// </summary>
    [DefaultContextMenuCommand(typeof(NetworkGroupDto), "AddNetworkNodes", "", "",
        AutomationId = "RegisterNetworkNodeInGroupOfNodesContextMenuItem", AddSeparatorAfterSelf = true,
        GenericCommandArguments = new[] { typeof(NetworkGroupDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem, EnabledInReadOnlyMode = true, DisplayIndex = 2)]
    [DefaultCommand(typeof (NetworkGroupDto), "registerNetworkNodeInGroupOfNodes",
        "NetworkNodesThatAreNotRegisteredInNetworkGroup",
        AutomationId = "RegisterNetworkNodeInGroupOfNodesToolbarButton",
        Icon = "imgCreateLinkToNode", DisplayIndex = 3, ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class RegisterNodeInNetworkGroupCommand :
        CreateLinkCommand<NetworkGroupDto, NetworkNodeDto>
    {
        #region .Ctor

        /// <summary>
        ///     .ctor
        /// </summary>
        public RegisterNodeInNetworkGroupCommand()
        {
            // Cleared in the constructor, before any view is built. CreateNetworkNodesView sets
            // the view's ReadOnly directly.
            OverrideViewReadOnly = false;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Создать связи
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="optionalParametersView">Представление дополнительных параметров</param>
        /// <param name="res">Результат</param>
        /// <returns>Идентификатор операции</returns>
        protected override Guid CreateLinksCore(NetworkGroupDto model, IOptionalParametersView optionalParametersView, List<NetworkObjectDto> res)
        {
            // Only the group Id and the Id of each chosen object are sent; optionalParametersView
            // is not used. The returned Guid identifies the operation.
            return Service.RegisterNodesInNetworkGroup(model.Id, res.Select(n => n.Id));
        }
        // Returns false, so this command turns off the busy window.
        protected override bool ShowBusyWindow
        {
            get { return false; }
        }

        /// <summary>
        /// Создать ViewModel
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="query">Запрос</param>
        /// <returns>ViewModel</returns>
        protected override ChooseObjectsViewModel<NetworkNodeDto, QueryLinkObject> CreateNetworkNodesView(NetworkGroupDto model, QueryLinkObject query)
        {
            var view = base.CreateNetworkNodesView(model, query);
            // The chooser is always read-only with a fixed network, whatever the base view set.
            view.ReadOnly = true;
            view.IsNetworkSelectionEnabled = false;
            return view;
        }

        protected override string GetWarningDescription(DomainModel targetDomainType)
        {
            // The target domain type is ignored, and the NoNodesForGroup text is returned every
            // time.
            return Resources.NoNodesForGroup;
        }

        #endregion
    }
}
