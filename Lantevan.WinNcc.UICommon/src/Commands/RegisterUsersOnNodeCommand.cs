/*
 * Lets the operator link own-network users to a selected coordinator or workstation node.
 * ExecuteCommand queries users that have no collective link to the node in the own network. If
 * none are found, it shows a close-only message box. Otherwise it opens a selection dialog built
 * from the same query, with Enter and double-click wired to the OK command. On OK the selected
 * users are passed together with the node to Service.LinkObjects, and the returned id is kept in
 * requestId. While the client interface is blocked, no request is sent and a message is shown
 * instead.
 */
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.EventHandling;
using Lantevan.WinNcc.UICommon.Helpers;
using System.Windows.Media;
using Lantevan.WinNcc.Models;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда, позволяющая связать пользователя с рабочей станцией/координатором
    /// </summary>
    [DefaultCommand(typeof(CoordinatorDto), "RegisterUsersOnCoordinator", "", "",
        AutomationId="RegisterUsersOnCoordinatorToolBarButton",
        DisplayIndex = 5,
        Icon = "imgUserRegistration",
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    [DefaultCommand(typeof(WorkstationDto), "RegisterUsersOnWorkstation", "", "",
        AutomationId="RegisterUsersOnWorkstationToolBarButton",
        DisplayIndex = 5,
        Icon = "imgUserRegistration",
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class RegisterUsersOnNodeCommand : CommandWithBusyIndication
    {
        public RegisterUsersOnNodeCommand()
        {
            Name = Resources.RegisterUsersOnNetworkNode;
            Icon = ResourceHelper.GetResource<ImageSource>("imgUserRegistration");
            ParameterType = CommandParameterType.SingleValue;
        }

        /// <summary>
        /// Accepts any parameter that casts to NetworkNodeDto; null or another type disables the
        /// command and keeps ExecuteCommand's cast from being null.
        /// </summary>
        protected override bool CanExecuteCommand(object parameter)
        {
            return (parameter as NetworkNodeDto != null);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as NetworkNodeDto;
            // достаем пользователей, которые пока не связаны с выбранной рабочей станцией
            var query = new QueryLinkObject
            {
                SourceType = DomainModel.NetworkNode,
                TargetType = DomainModel.User,
                AssociationType = CrossType.Collective,
                SourceId = model.Id,
                IsLinked = false
            };
            // Filtering on the own network's id keeps the emptiness check and the dialog list on
            // the same set of users, since the dialog reuses this query.
            var ownNetImplementation = Service.GetOwnNetwork();
            query.Filters["Network.Id"] = ownNetImplementation.Id;

            // With no candidates, an information box with an empty caption is shown and no dialog
            // is opened.
            if (Service.GetObjectsCountByQuery(query) == 0)
            {
                // нет пользователей, 
                // которых можно связать с рабочей станцией/координатором

                CustomMessageBox.Show(new MessageBoxViewModel
                    {
                        IsYesButtonVisible = false,
                        NoButtonText = Resources.close,
                        Caption = string.Empty,
                        Message = Resources.NoUsersForClient
                    }, 400.0);
            }
            else
            {
                var chooseUsersViewModel =
                    new ChooseObjectsViewModel<UserDto, QueryLinkObject>(model)
                        {
                            Name = string.Format(Resources.UsersAvailableForRegistrationOnNetworkNode, model.Name),
                            QueryOfDefaultDataLoader = query,
                            ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
                        };

                // Refresh is called once the query has been assigned to the chooser, so the list
                // reflects unlinked users of this node.
                chooseUsersViewModel.Refresh();

                var pageData = new DialogPageViewModel();
                // Enter and left double-click both trigger the dialog's OK command, matching the
                // OK button.
                chooseUsersViewModel.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), pageData.OkCommand));
                chooseUsersViewModel.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), pageData.OkCommand));

                pageData.ContextView = chooseUsersViewModel;

                // по умолчанию делаем доступной в окне кнопку "Добавить"
                pageData.OkCommand.Name = Resources.add2;

                // окно связывается с выбором только той, модели,
                // операция с которой и вызвала появление окна
                pageData.StatusView = chooseUsersViewModel.StatusView;

                // установим заголовок окна
                pageData.DialogTitle = Resources.ChooseNetworkObjects;

                // The OK button is enabled only while at least one user is selected.
                pageData.OkCommand.CanExecuteDelegate = param =>
                    chooseUsersViewModel.SelectedItemsCount > 0;

                // The dialog must exist before ExecuteDelegate is set, because the delegate
                // assigns it as Owner of the busy indication.
                var dialog = DialogService.CreateDialog(pageData);

                pageData.OkCommand.ExecuteDelegate =
                    o =>
                        {
                            // Ignores OK while a previous link request is still running, so the
                            // same users are not linked twice.
                            if (OperationStarted)
                            {
                                return;
                            }

                            // While ClientGlobalParams.IsInterfaceBlocked is set, the wait cursor,
                            // busy indication and service call are all skipped, and only the
                            // blocked-UI message box is shown.
                            if (!ClientGlobalParams.IsInterfaceBlocked)
                            {
                                pageData.Cursor = Cursors.Wait;

                                Owner = dialog;
                                StartOperation(null);

                                // Selected items are cast to NetworkObjectDto for LinkObjects; the
                                // Select is an identity projection, so the list holds the selected
                                // objects themselves in selection order.
                                var users = chooseUsersViewModel.SelectedItems
                                    .Cast<NetworkObjectDto>()
                                    .Select(mdl => mdl)
                                    .ToList();

                                requestId =
                                    Service.LinkObjects(model, users);
                            }
                            else
                            {
                                ShowMessageBoxAboutBlockedUI();
                            }
                        };

                dialog.ShowDialog(pageData);
            }
        }
    }
}
