/*
 * Serves as the base for commands that let the user pick network nodes in bulk. CreateView builds
 * the selection list, fed by a data loader that queries the Network domain, with its filter
 * expanded and its context menus turned off. CreatePresenter wraps such a view in a resizable 800
 * by 480 dialog page that takes its status view from the view. CreatePresenter expects a view
 * built by CreateView.
 */
using System.Windows;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.CustomControl;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    public abstract class MassOperationWithNetworkNodesCommand : CommandWithWaitingIndication
    {
        #region Methods

        protected static DialogPageViewModel CreatePresenter(MassOperationWithNetworkNodesViewModel view)
        {
            return new DialogPageViewModel
            {
                MinHeight = 480,
                MinWidth = 800,
                Size = new Size(800, 480),
                StatusView = view.StatusView,
                ContextView = view,
                OkCommand = {CanExecuteDelegate = obj => view.SelectedItemsCount > 0},
                ShowMaximizeButton = false,
                ShowMinimizeButton = false,
                CanResize = true
            };
        }

        protected MassOperationWithNetworkNodesViewModel CreateView()
        {
            // The view works on a copy context, and the filter overlay text asks the user to
            // search network nodes.
            var view = new MassOperationWithNetworkNodesViewModel(ContextFactory.GetCopyContext(null))
            {
                DomainModelToSelectViewModel =
                    DomainModel.NetworkObject | DomainModel.NetworkObject | DomainModel.Network
            };
            var loader =
                new QueryObjectDataLoader<NetworkObjectDto, QueryObject>
                {
                    Query = new QueryObject(DomainModel.Network, false)
                };
            view.AddDataLoader(loader);
            view.RefreshNetworksFilter();

            view.ShowColumnsContextMenu = false;
            view.IsFilterExpanded = true;
            view.ShowItemsContextMenu = false;
            view.ViewModelTemplate = "ChooseNodesTemplate";
            view.Columns.FilterOverlayText = Resources.FindInNetwrkNodes;
            return view;
        }

        #endregion
    }
}
