/*
 * Lets the user pick coordinators in the own network that have no channel to a given coordinator
 * yet, and sends a request to create interserver channels to them. ExecuteCommand builds the
 * chooser through CreateNetworkNodesView, may stop early on the base class's warning check, then
 * wraps the chooser in a dialog page. That page's OK command starts the operation and calls the
 * service with the context coordinator and the selected items. SetColumnsForListOfCoordinators is
 * attached as the chooser's column setup, and GetWarningDescription supplies the text for the
 * empty-list case.
 */
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using System.Windows.Input;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Actions;
 
namespace Lantevan.WinNcc.UICommon.Commands
{
    public class CreateInterserverChannelCommand : LinkCommandBase
    {
        public CreateInterserverChannelCommand()
            : base()
        {
            // The command's parameter type is None, yet CanExecuteCommand still accepts only a
            // CoordinatorDto parameter.
            this.ParameterType = CommandParameterType.None;
        }

        protected override bool CanExecuteCommand(object parameter)
        {
            return parameter is CoordinatorDto;
        }

        /// <summary>
        /// Builds a chooser of coordinators in the own network that are not linked to the given
        /// coordinator. The coordinator itself is excluded by the Id NotEquals filter.
        /// </summary>
        protected virtual ChooseObjectsViewModel<CoordinatorDto, QueryLinkObject> CreateNetworkNodesView(CoordinatorDto model)
        {
            ChooseObjectsViewModel<CoordinatorDto, QueryLinkObject> view = new ChooseObjectsViewModel<CoordinatorDto, QueryLinkObject>(model)
            {
                Name = string.Format(Properties.Resources.coordinatorsWhichDontHaveInternetworkChannelWithCoordinator,model.Name),
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelector",
            };

            QueryLinkObject queryForView = new QueryLinkObject()
            {
                SourceType = DomainModel.Coordinator,
                TargetType = DomainModel.Coordinator,
                IsLinked = false,
                SourceId = model.Id,
            };
            queryForView.Filters.SetProperty(nameof(EndpointDto.Id), model.Id, Contracts.Enumerations.FilterOperator.NotEquals);
            queryForView.Filters["Network." + nameof(NetworkDto.Id)] = Service.GetOwnNetwork().Id;
            // The chooser's hash string comes from the fixed HashCodeStringForNodes constant.
            view.GetHashStringDelegate = () => HashCodeStringForNodes;
            view.QueryOfDefaultDataLoader = queryForView;
            view.Refresh();

            view.SetColumnsDelegate = (columns) => SetColumnsForListOfCoordinators(view);

            return view;
        }


        protected override void ExecuteCommand(object parameter)
        {

            CoordinatorDto coordinator = parameter as CoordinatorDto;
            if (coordinator == null)
                return;

            var view = CreateNetworkNodesView(coordinator);
            
            // A true result from the base check ends the command before any dialog is built.
            if (ShowWarningMessage(view.QueryOfDefaultDataLoader, view.QueryOfDefaultDataLoader.TargetType.Value))
                return;

            DialogPageViewModel page = new DialogPageViewModel
            {
                ContextView = view,
                DialogTitle = Properties.Resources.ChooseNetworkObjects,
                StatusView = view.StatusView,
            };
            page.OkCommand.Name = Properties.Resources.add2;
            
            // OK stays disabled until at least one coordinator is ticked; the Enter key and
            // double-click below go through the same command and its guard.
            page.OkCommand.CanExecuteDelegate = (param) => { return view.SelectedItemsCount > 0; };
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand));

            IDialog dialog = DialogService.CreateDialog(page);

            page.OkCommand.ExecuteDelegate = (o) =>
            {
                    // Ignores repeated OK presses while a request is already running.
                    if (OperationStarted)
                        return;

                    if (ClientGlobalParams.IsInterfaceBlocked)
                    {
                        ShowMessageBoxAboutBlockedUI();
                        return;
                    }

                    page.Cursor = Cursors.Wait;
                    // The dialog becomes the owner of the started operation before StartOperation
                    // runs, and the request id is kept in requestId.
                    Owner = dialog;
                    StartOperation(null);
                    var items = view.SelectedItems.Cast<CoordinatorDto>().ToList();
                    requestId = Service.CreateInterserverChannels(view.Context.Value as CoordinatorDto, items);
            };


            dialog.ShowDialog(page);
        }

      private const string HashCodeStringForNodes = "1EFC711F-EB7A-4E1C-82C5-E184857C1340";

      /// <summary>
      /// Ignores the target type and returns the same message for every type.
      /// </summary>
      protected override string GetWarningDescription(DomainModel targetDomainType)
        {
            return Properties.Resources.NoCoordinatorsForChannel;
        }

        /// <summary>
        /// Leaves the name column permanently visible. InnerNetworkId, NetworkAddress and
        /// ObjectDescription start hidden but can be switched on from the context menu. Every other
        /// column is hidden and can't be shown.
        /// </summary>
        private void SetColumnsForListOfCoordinators(ChooseObjectsViewModel<CoordinatorDto, QueryLinkObject> view)
        {
            foreach (var column in view.Columns)
            {
                if (column.Name == "ObjectName")
                {
                    column.IsVisible = true;
                    column.CanChangeVisibility = false;
                    column.ShowInContextMenu = true;
                    column.TemplateName = "NodeNameTemplate";
                }
                else if (column.Name == nameof(NetworkNodeInListViewModelBase.InnerNetworkId) || column.Name == nameof(NetworkNodeDto.NetworkAddress))
                {
                    column.IsVisible = false;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                }
                else if (column.Name == "ObjectDescription")
                {
                    column.IsVisible = false;
                    column.CanChangeVisibility = true;
                    column.ShowInContextMenu = true;
                }
                else
                {
                    column.IsVisible = false;
                    column.CanChangeVisibility = false;
                    column.ShowInContextMenu = false;
                }
            }
        }
    }
}
