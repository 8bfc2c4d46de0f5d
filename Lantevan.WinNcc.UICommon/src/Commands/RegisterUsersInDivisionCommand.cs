/*
 * Lets the operator register own-network users in a selected division by creating registration
 * records. ExecuteCommand builds a link query for users not yet linked to the division and
 * restricted to the own network, then counts the matches. On a zero count it shows a close-only
 * message box. Otherwise it opens a selection dialog over a ChooseObjectsViewModel that reuses the
 * same query. The dialog's OK command turns the chosen users into registration DTOs through
 * GetSelectedUsers, sends them with Service.CreateObjects and keeps the returned id in requestId,
 * with the dialog as owner of the busy indication.
 */
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Threading;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.EventHandling.Client;
using Lantevan.WinNcc.EventHandling;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Helpers;
using System.Windows.Media;
using Lantevan.WinNcc.Models;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Команда, позволяющая связать пользователя с подразделением
    /// </summary>
    [DefaultContextMenuCommand(typeof(DivisionDto), "AddUsers", "", "",
        AutomationId="RegisterUsersInDivisionContextMenuItem",
        AddSeparatorAfterSelf = true,
        DisplayIndex = 2,
        GenericCommandArguments = new[] { typeof(DivisionDto) },
        ParameterType = CommandParameterType.CollectionSelectedItem,
        EnabledInReadOnlyMode = true)]
    [DefaultCommand(typeof(DivisionDto), "RegisterUsersInDivision", "", "",
        AutomationId="RegisterUsersInDivisionToolBarButton",
        DisplayIndex = 4,
        Icon = "imgUserRegistration",
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class RegisterUsersInDivisionCommand : CommandWithBusyIndication
    {
        public RegisterUsersInDivisionCommand()
        {
            Name = Resources.RegisterUsersInDivision;
            Icon = ResourceHelper.GetResource<ImageSource>("imgUserRegistration");
            ParameterType = CommandParameterType.SingleValue;
        }

        // Enabled only when the parameter casts to DivisionDto; null or any other type yields
        // false, which is what lets ExecuteCommand dereference the cast result without a check.
        protected override bool CanExecuteCommand(object parameter)
        {
            return (parameter as DivisionDto != null);
        }

        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as DivisionDto;
            // достаем пользователей, которые пока не входят в выбранный отдел
            var query = new QueryLinkObject
            {
                AssociationType = CrossType.UserDivisionRegistration,
                SourceType = DomainModel.Division,
                TargetType = DomainModel.User,
                SourceId = model.Id,
                IsLinked = false
            };
            // The Network.Id filter limits candidates to the own network, and because the same
            // query object is handed to the dialog, the count check and the dialog list cover the
            // same set of users.
            var ownNetImplementation = Service.GetOwnNetwork();
            query.Filters["Network.Id"] = ownNetImplementation.Id;

            // A zero count ends here with an information box; its caption falls back to the
            // MakingLinks resource when the command context has no name.
            if (Service.GetObjectsCountByQuery(query) == 0)
            {
                // нет пользователей, 
                // которых можно добавить в отдел

                CustomMessageBox.Show(new MessageBoxViewModel
                {
                    IsYesButtonVisible = false,
                    NoButtonText = Resources.close,
                    Caption = string.IsNullOrEmpty(CommandContext.Name) ? Resources.MakingLinks : CommandContext.Name,
                    Message = Resources.AllUsersAlreadyIncludedInDivision
                }, 400.0);
            }
            else
            {
                // The division DTO is passed as the context of the chooser, and the title is
                // formatted with the division name.
                var chooseUsersViewModel =
                    new ChooseObjectsViewModel<UserDto, QueryLinkObject>(model)
                        {
                            Name = string.Format(Resources.UsersAvailableForRegistrationInDivision, model.Name),
                            QueryOfDefaultDataLoader = query,
                            ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
                        };

                // Refresh runs after the initializer has assigned QueryOfDefaultDataLoader, so it
                // works against the unlinked-users query built above.
                chooseUsersViewModel.Refresh();

                var pageData = new DialogPageViewModel();
                // Enter and a left double-click in the list are both bound to the dialog's OK
                // command, so they submit the selection the same way the OK button does.
                chooseUsersViewModel.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), pageData.OkCommand));
                chooseUsersViewModel.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), pageData.OkCommand));

                pageData.ViewModelTemplate = "CollectionModelTemplate";
                pageData.ContextView = chooseUsersViewModel;

                // по умолчанию делаем доступной в окне кнопку "Добавить"
                pageData.OkCommand.Name = Resources.add2;

                // окно связывается с выбором только той, модели,
                // операция с которой и вызвала появление окна
                pageData.StatusView = chooseUsersViewModel.StatusView;

                // установим заголовок окна
                pageData.DialogTitle = Resources.ChooseNetworkObjects;

                // OK is available only while SelectedItemsCount is above zero, so the button
                // cannot submit an empty selection.
                pageData.OkCommand.CanExecuteDelegate = param =>
                    chooseUsersViewModel.SelectedItemsCount > 0;

                // The dialog is created before ExecuteDelegate is assigned because the delegate
                // captures it and makes it the Owner of the busy indication.
                var dialog = DialogService.CreateDialog(pageData);

                pageData.OkCommand.ExecuteDelegate =
                    o =>
                        {
                            // A second OK while the previous create request is still in progress
                            // returns at once, so no duplicate records are sent.
                            if (OperationStarted)
                            {
                                return;
                            }

                            pageData.Cursor = Cursors.Wait;

                            Owner = dialog;
                            StartOperation(null);

                            var users = GetSelectedUsers(model, chooseUsersViewModel);

                            requestId = Service.CreateObjects(users);
                        };

                dialog.ShowDialog(pageData);
            }
        }

        // Builds one UserDivisionRegistrationDto per selected user, each with IsOpen set, and
        // keeps selection order. Example: selecting users 7 and 9 in division 3 gives two records,
        // (division 3, user 7) and (division 3, user 9). An empty selection gives an empty list.
        private static List<UserDivisionRegistrationDto> GetSelectedUsers(DivisionDto model,
            ChooseObjectsViewModel<UserDto, QueryLinkObject> view)
        {
            // выбранные пользователи
            var users = new List<UserDivisionRegistrationDto>();
            foreach (UserDto netObject in view.SelectedItems)
            {
                var userToAdd = ModelsFactory.Create<UserDivisionRegistrationDto>();
                userToAdd.DivisionId = model.Id;
                userToAdd.UserId = netObject.Id;
                userToAdd.IsOpen = true;

                users.Add(userToAdd);
            }

            return users;
        }
    }
}
