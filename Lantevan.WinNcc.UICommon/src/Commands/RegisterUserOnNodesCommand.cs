/*
 * Registers a user on network nodes, meaning workstations or coordinators, of the own network that
 * are not yet linked to the user. ExecuteCommand counts matching nodes through the service and
 * shows its own message box when there are none. Otherwise it opens a selection dialog built the
 * same way as the division registration dialog. OK casts the selected items to NetworkObjectDto
 * and links them to the user in one LinkObjects request. The OperationStarted check keeps OK from
 * submitting again while a request runs.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Models;
    using Lantevan.WinNcc.UICommon.Actions;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    /// <summary>
    /// Команда регистрации пользователя на сетевых узлах.
    /// </summary>
    [DefaultCommand(
        typeof(UserDto), 
        "RegisterUserOnNetworkNode", 
        "", 
        "",
        AutomationId = "RegisterUserOnNetworkNodeToolBarCommand", 
        Icon = "imgWorkstation",
        DisplayIndex = 5,
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class RegisterUserOnNodesCommand : CommandWithBusyIndication
    {
        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует новый экземпляр класса RegisterUserOnNodesCommand.
        /// </summary>
        public RegisterUserOnNodesCommand()
        {
            Name = Resources.RegisterUserOnNetworkNode;
            Icon = ResourceHelper.GetResource<ImageSource>("imgWorkstation");
            // When UICommandManager builds this command, FillCommandValues later overwrites this
            // value with the attribute's ParameterType, CollectionSelectedItem.
            ParameterType = CommandParameterType.SingleValue;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Метод проверки возможности выполнения команды.
        /// </summary>
        /// <param name="parameter">Параметр для которого выполняется команда.</param>
        /// <returns>True, если выполнение команды возможно. False - в противном случае.</returns>
        protected override bool CanExecuteCommand(object parameter)
        {
            // Only a UserDto enables the command. ExecuteCommand uses the result of its as-cast
            // without a null check.
            return parameter is UserDto;
        }

        /// <summary>
        /// Метод выполнения команды.
        /// </summary>
        /// <param name="parameter">Параметр для которого выполняется команда.</param>
        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as UserDto;
            var query = new QueryLinkObject
            {
                SourceType = DomainModel.User,
                TargetType = DomainModel.Workstation | DomainModel.Coordinator,
                AssociationType = CrossType.Collective,
                IsLinked = false,
                SourceId = model.Id,
            };
            NetworkDto ownNetwork = Service.GetOwnNetwork();
            // This own-network filter is set before counting, so both the count and the dialog
            // list are limited to the own network.
            query.Filters["Network.Id"] = ownNetwork.Id;
            // The count uses the same query as the dialog, so a zero here means the dialog would
            // show no candidates.
            int count = Service.GetObjectsCountByQuery(query);
            if (count == 0)
            {
                // The message box shows only a close button: the yes button is hidden and the no
                // button is relabelled.
                var message = new MessageBoxViewModel
                {
                    IsYesButtonVisible = false,
                    NoButtonText = Resources.close,
                    Caption = string.Empty,
                    Message = Resources.NoNodesForUser
                };
                CustomMessageBox.Show(message, 400);
                return;
            }

            var view = new ChooseObjectsViewModel<NetworkNodeDto, QueryLinkObject>(model)
            {
                Name = string.Format(Resources.NetworkNodesThatAvailableToUserRegistration, model.Name),
                QueryOfDefaultDataLoader = query, 
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
            };
            view.Refresh();
            // This assigns the column setup for network nodes on the view, replacing the view's
            // default columns.
            view.SetColumnsDelegate = ViewModels.CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;
            var page = new DialogPageViewModel();

            // Enter and double-click invoke page.OkCommand, so they obey the same
            // CanExecuteDelegate as the OK button.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand, null));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand, null));

            page.ContextView = view;
            page.OkCommand.Name = Resources.add2;
            page.StatusView = view.StatusView;
            page.DialogTitle = Resources.ChooseNetworkObjects;
            // OK is enabled only while at least one node is selected.
            page.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;
            // The dialog is created before ExecuteDelegate is assigned, because the delegate
            // captures it and sets it as Owner.
            IDialog dialog = DialogService.CreateDialog(page);
            page.OkCommand.ExecuteDelegate = o =>
            {
                // A repeated OK press during a running link request is ignored.
                if (OperationStarted)
                {
                    return;
                }

                page.Cursor = Cursors.Wait;
                Owner = dialog;
                StartOperation(null);
                // Cast requires every selected item to be a NetworkObjectDto; any other item
                // throws InvalidCastException when the list is built.
                var selectedItems = view.SelectedItems.Cast<NetworkObjectDto>().Select(mdl => mdl).ToList();
                // The user and all selected nodes are passed in one call, and the returned id is
                // kept on the instance.
                this.requestId = Service.LinkObjects(model, selectedItems);
            };

            dialog.ShowDialog(page);
        }

        #endregion
    }
}
