/*
 * Registers one user in divisions of the own network that the user is not yet registered in.
 * ExecuteCommand builds a link query for unregistered divisions, filtered to the own network, and
 * stops early when the base class's warning check fires. Otherwise it shows a selection dialog.
 * The dialog's OK action turns each selected division into a registration DTO and sends them all
 * in one create request. The returned request id is stored on the instance, and the
 * OperationStarted flag keeps OK from submitting again while a request is running.
 */
namespace Lantevan.WinNcc.UICommon.Commands
{
    using System.Collections.Generic;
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
    /// Команда регистрации пользователя в выбранных комплексах.
    /// </summary>
    [DefaultCommand(typeof(UserDto), "RegisterUserInDivisions", "RegisterUserInDivisionsToolBarButton", "",
        AutomationId = "RegisterUserInDivisionsToolbarButton", Icon = "imgDivisionRegistration",
        DisplayIndex = 6, ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class RegisterUserInDivisionsCommand : LinkCommandBase
    {
        #region Constructors and Destructors

        /// <summary>
        /// Инициализирует новый экземпляр класса RegisterUserInDivisionsCommand.
        /// </summary>
        public RegisterUserInDivisionsCommand()
        {
            Name = Resources.RegisterUserInDivisions;
            Icon = ResourceHelper.GetResource<ImageSource>("imgDivisionRegistration");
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
            // Only a UserDto enables the command; null or any other type disables it.
            // ExecuteCommand depends on this, because it uses the result of the as-cast without a
            // null check.
            return parameter is UserDto;
        }

        /// <summary>
        /// Метод выполнения команды.
        /// </summary>
        /// <param name="parameter">Параметр для которого выполняется команда.</param>
        protected override void ExecuteCommand(object parameter)
        {
            var model = parameter as UserDto;
            // With IsLinked false and SourceId set to the user, the query asks for divisions that
            // have no UserDivisionRegistration link to this user.
            var query = new QueryLinkObject
            {
                AssociationType = CrossType.UserDivisionRegistration,
                SourceType = DomainModel.User,
                TargetType = DomainModel.Division,
                IsLinked = false,
                SourceId = model.Id,
            };
            NetworkDto ownNetwork = Service.GetOwnNetwork();
            // The same query object later feeds the dialog's data loader, so this network filter
            // applies both to the warning check and to the list offered.
            query.Filters["Network.Id"] = ownNetwork.Id;
            // When the base check reports a warning for this query, the command ends without
            // opening a dialog. The override GetWarningDescription below supplies this command's
            // warning text.
            if (ShowWarningMessage(query, query.TargetType.Value))
            {
                return;
            }

            var view = new ChooseObjectsViewModel<DivisionDto, QueryLinkObject>(model)
            {
                Name = string.Format(
                        Resources.DivisionsAvailableForUserRegistration, model.Name),
                QueryOfDefaultDataLoader = query, 
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
            };

            // Refresh loads the initial list through QueryOfDefaultDataLoader before the dialog
            // page is assembled.
            view.Refresh();
            var page = new DialogPageViewModel();

            // Enter and double-click are routed to page.OkCommand, so they obey the same
            // CanExecuteDelegate as the OK button.
            view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), page.OkCommand, null));
            view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand, null));

            page.ContextView = view;
            page.OkCommand.Name = Resources.add2;
            page.StatusView = view.StatusView;
            page.DialogTitle = Resources.ChooseNetworkObjects;
            // OK is enabled only while at least one division is selected.
            page.OkCommand.CanExecuteDelegate = arg => view.SelectedItemsCount > 0;
            // The dialog is created before ExecuteDelegate is assigned, because the delegate
            // captures it and sets it as Owner.
            IDialog dialog = DialogService.CreateDialog(page);
            page.OkCommand.ExecuteDelegate = o =>
            {
                // A second OK press while a create request is still running is ignored.
                if (OperationStarted)
                {
                    return;
                }

                page.Cursor = Cursors.Wait;
                Owner = dialog;
                StartOperation(null);

                var userDivisionRegistrationDtos = GetSelectedDivisions(model, view);

                // All registrations go in a single CreateObjects call, and the returned id is kept
                // on the instance.
                this.requestId = Service.CreateObjects(userDivisionRegistrationDtos);
            };
            
            dialog.ShowDialog(page);
        }

        /// <summary>
        /// Метод получения текста сообщения о том, что не существует объекта типа targetDomainType, связанного с данной командой.
        /// </summary>
        /// <param name="targetDomainType">Тип объекта с которым связана команда.</param>
        /// <returns>Текст сообщения о том, что не существует объекта типа targetDomainType, связанного с данной командой.</returns>
        protected override string GetWarningDescription(DomainModel targetDomainType)
        {
            // The same text is returned whatever targetDomainType is passed.
            return Resources.NoDivisionForUser;
        }

        /// <summary>
        /// Метод получения информации о привязке комплексов к пользователю.
        /// </summary>
        /// <param name="model">Пользователь.</param>
        /// <param name="view">Данные для выбора.</param>
        private static List<UserDivisionRegistrationDto> GetSelectedDivisions(
            UserDto model, ChooseObjectsViewModel<DivisionDto, QueryLinkObject> view)
        {
            // Builds one DTO per selected division, each with IsOpen true and the same UserId. For
            // example, selecting 3 divisions gives 3 DTOs for one user; an empty selection gives
            // an empty list.
            var userDivisionRegistrationDtos = new List<UserDivisionRegistrationDto>();
            foreach (DivisionDto division in view.SelectedItems)
            {
                var newItem = Factories.ModelsFactory.Create<UserDivisionRegistrationDto>();
                newItem.DivisionId = division.Id;
                newItem.UserId = model.Id;
                newItem.IsOpen = true;
                userDivisionRegistrationDtos.Add(newItem);
            }

            return userDivisionRegistrationDtos;
        }

        #endregion
    }
}
