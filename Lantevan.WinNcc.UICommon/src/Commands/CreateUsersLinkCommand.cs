using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Models;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.Commands
{
    /// <summary>
    /// Создание связей пользователя с другими пользователями
    /// </summary>
    [DefaultCommand(typeof (UserDto), "AssociateUserWithUsers", "UsersWhoAreNotRelatedToTheUser",
        AutomationId = "AssociateUserWithUsersToolBarButton",
        Icon = "imgCreateLinkToUser", GenericCommandArguments = new[] {typeof(UserDto), typeof(UserDto)}, DisplayIndex = 3,
        ParameterType = CommandParameterType.CollectionSelectedItem)]
    public class CreateUsersLinkCommand : CreateLinkCommand<UserDto, UserDto>
    {
        #region Fields

        /// <summary>
        /// Сеть пользователя
        /// </summary>
        private readonly NetworkDto network;

        // Если в списке ранее выбранных и новых объектов есть объекты пользователя с неопределенным идентификатором общего типа, то после создания связей
        // необходимо будет выдать информационное сообщение о том, что связи пользователя с неопределенным идентификатором общего типа не созданы
        /// <summary>
        /// Существует ли неопределенный идентификатор коллектива
        /// </summary>
        private bool existsNullableCollectiveTypeIdentifier;

        #endregion

        #region .ctor

        /// <summary>
        /// .ctor
        /// </summary>
        public CreateUsersLinkCommand()
        {
        }

        /// <summary>
        /// .ctor
        /// </summary>
        /// <param name="network"></param>
        public CreateUsersLinkCommand(NetworkDto network)
        {
            this.network = network;
        }

        #endregion

        #region Overidden Methods

        /// <summary>
        /// Создать связи
        /// </summary>
        /// <param name="page">Страница</param>
        /// <param name="dialog">Диалоговое окно</param>
        /// <param name="view">Представление</param>
        /// <param name="model">Модель</param>
        protected override void CreateLinkOperation(DialogPageViewModel page, Dialogs.IDialog dialog,
            ChooseObjectsViewModel<UserDto, QueryLinkObject> view, UserDto model)
        {
            // These are the selected users whose collective type identifier is null or zero, that
            // is, the ones no link will be created for.
            var selectedItems = view.SelectedItems.OfType<UserDto>().Where(u => !u.CollectiveTypeIdentifier.HasValue || u.CollectiveTypeIdentifier.Value == 0).ToArray();
            //Если количество выбранных объектов равно количеству объектов с неопределенным идентификатором общего типа
            if (view.SelectedItemsCount == selectedItems.Length)
            {
                //Выдать сообщение о том, что связи пользователей с неопределенным идентификатором общего типа не создаются
                ShowMessageBox(string.Format(Resources.UsersLinksWithNullableCollectiveTypeIdentifierNotCreate, Environment.NewLine));
                return;
            }
            // With some of the selection in that group, links are still created for the rest and
            // the message is deferred until OnOperationDone.
            existsNullableCollectiveTypeIdentifier = false;
            if (selectedItems.Any())
            {
                existsNullableCollectiveTypeIdentifier = true;
            }
            base.CreateLinkOperation(page, dialog, view, model);
        }

        /// <summary>
        /// Создать ViewModel
        /// </summary>
        /// <param name="model">Модель</param>
        /// <param name="query">Запрос</param>
        /// <returns>ViewModel</returns>
        protected override ChooseObjectsViewModel<UserDto, QueryLinkObject> CreateNetworkNodesView(UserDto model, QueryLinkObject query)
        {
            var view = base.CreateNetworkNodesView(model, query);
            // With a network supplied, the view is limited to that network together with its
            // trusted networks instead of the own-network filter.
            if (network != null)
            {
                view.SelectedNetworks = new List<int> {network.Id};
                view.UseOwnNetworkFilter = false;
                view.UseTrustedNetworksFilter = true;
                view.RefreshNetworksFilter();
            }
            // The tooltip explaining unlinkable users is shown only in editable mode.
            if (!ReadOnly)
            {
                view.GetToolTipDelegate = GetInfoText;
                view.ShowToolTip = true;
            }
            return view;
        }

        /// <summary>
        /// Получить выделенные объекты связи
        /// </summary>
        /// <param name="view">Представление выбора сетевых объектов</param>
        /// <returns>Коллекция выделенных объетов связи</returns>
        protected override IEnumerable GetSelectedItems(ChooseObjectsViewModel<UserDto, QueryLinkObject> view)
        {
            // Users whose identifier is null or zero are removed before linking.
            return base.GetSelectedItems(view).OfType<UserDto>()
                .Where(u => u.CollectiveTypeIdentifier.HasValue && u.CollectiveTypeIdentifier.Value != 0);
        }

        /// <summary>
        /// Обработка завершения операции
        /// </summary>
        protected override void OnOperationDone()
        {
            base.OnOperationDone();
            // This runs after the base completion handling, so the partial-result message appears
            // once the operation has finished.
            if (existsNullableCollectiveTypeIdentifier)
            {
                ShowMessageBox(Resources.AnyUsersLinksWithNullableCollectiveTypeIdentifierNotCreate);
            }
        }

        /// <summary>
        /// Метод фабрики ViewModel
        /// </summary>
        /// <param name="model">Модель</param>
        /// <returns>ViewModel</returns>
        protected override ChooseObjectsViewModel<UserDto, QueryLinkObject> ViewModelFactoryMethod(UserDto model)
        {
            return new LinkUsersViewModel(model);
        }

        #endregion

        #region Methods

        private string GetInfoText(BaseDto dto)
        {
            var userDto = dto as UserDto;
            if (userDto != null)
            {
                // A null identifier compares unequal to 0, so only users with an explicit zero get
                // this tooltip.
                if (userDto.CollectiveTypeIdentifier == 0)
                {
                    return string.Format(Resources.UsersLinksWithNullableCollectiveTypeIdentifierNotCreate, Environment.NewLine);
                }
            }
            return null;
        }

        private void ShowMessageBox(string message)
        {
            var window = DialogService.GetActiveWindow();
            var msg = new MessageBoxViewModel
            {
                IsYesButtonVisible = false,
                NoButtonText = Resources.close,
                Caption = window != null ? window.Title : string.Empty,
                Message = message
            };
            CustomMessageBox.Show(msg, 400);
        }

        #endregion
    }
}
