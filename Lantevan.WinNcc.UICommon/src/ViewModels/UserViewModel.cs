/*
 * View model for editing a user: it exposes the user's name with validation rules, lets the
 * operator pick a network node through a modal choose dialog, and derives DomainModel, IsGateway
 * and IsNcc from the chosen node. Name edits raise a flag, either through the UserName setter or
 * through a "Name" change on the context. On SaveData that flag triggers link queries for the
 * user's node and, when the user is the only user on a single node whose name differs, asks
 * whether to rename that node. The answer is kept and returned by GetOptionalParameters as an
 * extra save parameter.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель отображения пользователя.
    /// </summary>
    [ObjectOperationModel("NewUser", ImageName = "imgUser", ObjectType = typeof(UserDto))]
    public class UserViewModel : NetworkObjectViewModel, IOptionalParametersView
    {
        /// <summary>
        /// Read once in the constructor; used for the NccId comparison in IsNcc and as the network
        /// filter in IsWorkstationActionEnabled.
        /// </summary>
        private readonly NetworkDto ownNetwork;
        /// <summary>
        /// Set by any real name change; cleared only after the rename prompt is shown, so without a
        /// prompt it stays true until the next save.
        /// </summary>
        private bool nameIsChanged;
        /// <summary>
        /// Holds the last prompt answer; when the name is unchanged SaveData leaves it as it was,
        /// so an earlier answer persists.
        /// </summary>
        private bool renameWorkstationAction;
        private IViewModel selectedNetworkNode;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Модель, описывающая отображаемый объект.</param>
        public UserViewModel(IModelContext<BaseDto> model) : base(model)
        {
            ViewModelTemplate = "UserTemplate";
            ownNetwork = ViewModel.service.GetOwnNetwork();
            ShowNetworkNodes = new DelegateCommand { ExecuteDelegate = ExecuteSetNetworkNode };
            // The object counts as dirty only when Name or Description is among the changed
            // properties; other changes do not make it dirty.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "Name", "Description" }.Contains(s));
        }

        /// <summary>
        /// Доменная модель.
        /// </summary>
        public DomainModel DomainModel
        {
            // With no node selected this returns default(DomainModel); otherwise it takes the
            // domain type from the node's DTO.
            get { return (SelectedNetworkNode == null) ? default(DomainModel) : SelectedNetworkNode.GetContext<BaseDto>().Value.DomainType; }
        }

        /// <summary>
        /// Числовой идентификатор внутренней сети.
        /// </summary>
        public string InnerNetworkId
        {
            // Both values are written as four uppercase hex digits, separated by a space; for
            // example, a network number of 26 and an identifier of 300 give "001A 012C". A null
            // identifier formats as an empty string.
            get { return string.Format("{0:X4} {1:X4}", GetObject<NetworkDto>(this.DtoProxy.NetworkId).Number, (int?)this.DtoProxy.InnerNetworkIdentifier); }
        }

        /// <summary>
        /// Является ли выбранный узел континентальным.
        /// </summary>
        public bool IsGateway
        {
            // Both conditions must hold: the node's DTO is a coordinator and its proxy reports the
            // gateway flag.
            get { return SelectedNetworkNode.GetContext<BaseDto>().Value is CoordinatorDto && SelectedNetworkNode.GetContext<BaseDto>().Proxy.IsGateway; }
        }

        /// <summary>
        /// Является ли выбранный узел АРМ НЦУ.
        /// </summary>
        public bool IsNcc
        {
            get
            {
                var selectedWorkstation = SelectedNetworkNode.GetContext<BaseDto>().Value as WorkstationDto;
                // True only for a workstation whose Id equals the NccId of the own network read in
                // the constructor.
                return selectedWorkstation != null && selectedWorkstation.Id == this.ownNetwork.NccId;
            }
        }

        /// <summary>
        /// Сетевой узел, на котором расположен пользователь.
        /// </summary>
        public IViewModel SelectedNetworkNode
        {
            get { return selectedNetworkNode; }

            set
            {
                selectedNetworkNode = value;
                // DomainModel, IsGateway and IsNcc are computed from the selected node, so each
                // one is notified here for bindings to re-read it.
                Notify("SelectedNetworkNode");
                Notify(() => DomainModel);
                Notify(() => IsGateway);
                Notify(() => IsNcc);
            }
        }

        /// <summary>
        /// Команда отображения сетевых узлов.
        /// </summary>
        public DelegateCommand ShowNetworkNodes { get; private set; }

        /// <summary>
        /// Имя отображаемого объекта.
        /// </summary>
        [ContextDependentProperty]
        public string UserName
        {
            get { return this.DtoProxy.Name; }

            set
            {
                // The flag is raised only on a real change; assigning the same value still writes
                // and notifies, but does not mark the name as changed.
                if (this.DtoProxy.Name != value)
                {
                    nameIsChanged = true;
                }

                this.DtoProxy.Name = value;
                Notify("UserName");
            }
        }

        /// <summary>
        /// Сообщение, что имя не должно быть пустым.
        /// </summary>
        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Resources.UserNameCantBeEmpty; }
        }

        /// <summary>
        /// Сообщение, что имя не содержит недопустимых символов.
        /// </summary>
        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Resources.NameContainsInvalidSymbols; }
        }

        /// <summary>
        /// Максимально возможная длина имени.
        /// </summary>
        protected override int NetworkObjectNameMaxLength
        {
            // Used by the base name validation; it matches the 56-symbol limit in the message
            // below.
            get { return 56; }
        }

        /// <summary>
        /// Сообщение, что имя слишком длинное.
        /// </summary>
        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Resources.UserNameLengthCantExceed56Symbols; }
        }

        /// <summary>
        /// Имя свойства с именем отображаемого объекта.
        /// </summary>
        protected override string NetworkObjectNameProperty
        {
            // The base validation compares column names with this value to find which property
            // holds the name.
            get { return "UserName"; }
        }

        /// <summary>
        /// Проверить имя отображаемого объекта на уникальность и выдать всплывающее сообщение при ошибке.
        /// </summary>
        /// <returns>Признак уникальности имени.</returns>
        public override bool CheckNameUniquenessWithNotify()
        {
            // The check covers user and division names in the own network, and passes this
            // object's Id along with the name.
            var ownNetworkId = ViewModel.service.GetOwnNetwork().Id;
            if (!ViewModel.service.IsUserOrDivisionNameUniqueInNetwork(this.UserName, this.Context.Value.Id, ownNetworkId))
            {
                CustomMessageBox.Show(Resources.CannotCreateUserWithNameBecauseUserWithNameAlreadyExists);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Получение дополнительных параметров сохранения.
        /// </summary>
        /// <returns>Значения дополнительных параметров сохранения</returns>
        public ActionParameter GetOptionalParameters()
        {
            // The value reflects the outcome of the last SaveData call.
            return renameWorkstationAction ? ActionParameter.RenameWorkstationToMatchUser : ActionParameter.None;
        }

        /// <summary>
        /// Сохранить отображаемый объект на сервер.
        /// </summary>
        /// <returns>Результат сохранения.</returns>
        public override SaveDataResult SaveData()
        {
            // The rename prompt applies only if the name changed and IsWorkstationActionEnabled
            // finds a lone user on a single node with a different name; any other name change
            // resets the answer to false.
            if (nameIsChanged && this.IsWorkstationActionEnabled())
            {
                var messageBoxModel = new MessageBoxViewModel { Message = Resources.UserIsSingleOnHisNetworkNodeRenameNetworkNode };
                // Show returns a nullable bool, so only an explicit true enables renaming; closing
                // the box counts as no.
                renameWorkstationAction = CustomMessageBox.Show(messageBoxModel, 400) == true;
                nameIsChanged = false;
            }
            else if (nameIsChanged)
            {
                renameWorkstationAction = false;
            }

            return base.SaveData();
        }

        /// <summary>
        /// Обработчик события изменения свойств контекста отображаемого объекта.
        /// </summary>
        /// <param name="sender">Объект, породивший событие.</param>
        /// <param name="e">Аргумент события с именем изменённого свойства.</param>
        protected override void OnContextPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnContextPropertyChanged(sender, e);
            // Name changes made directly on the context raise the same flag as the UserName
            // setter.
            if (e.PropertyName == "Name")
            {
                nameIsChanged = true;
            }
        }

        /// <summary>
        /// Проверка установленного значения свойства на валидность.
        /// </summary>
        /// <param name="columnName">Имя свойства отображаемого объекта.</param>
        /// <returns>Сообщение, что значение недопустимо или null, если значение корректно.</returns>
        protected override string ValidateProperty(string columnName)
        {
            // Only the name is validated; any other column goes through the name validator with
            // its own column name.
            return ValidateNameProperty(columnName);
        }

        private void ExecuteSetNetworkNode(object param)
        {
            // Network nodes are queried without deep loading and filtered to the user's network.
            var query = new QueryObject(DomainModel.NetworkNode, false, false);
            query.Filters["Network.Id"] = this.DtoProxy.NetworkId;
            query.IsDeepLoad = false;

            var chooseObjectView = new ChooseObjectsViewModel<NetworkNodeDto, QueryObject>(this.Context)
            {
                QueryOfDefaultDataLoader = query,
                OperationDescription = Resources.ChooseNetworkNode,
                ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
            };

            chooseObjectView.Refresh();
            chooseObjectView.SelectionMode = DataGridSelectionMode.Single;
            chooseObjectView.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate;
            var dialogPageView = new DialogPageViewModel { ContextView = chooseObjectView };
            dialogPageView.OkCommand.Name = Resources.Choose;
            dialogPageView.StatusView = chooseObjectView.StatusView;
            // Choose stays disabled until at least one row is selected; single selection mode
            // limits it to one.
            dialogPageView.OkCommand.CanExecuteDelegate = e => chooseObjectView.SelectedItemsCount > 0;

            // Enter and a left double-click both run the same OK command as the button, so its
            // CanExecute rule still applies.
            chooseObjectView.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialogPageView.OkCommand));
            chooseObjectView.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogPageView.OkCommand));

            var dialogService = ModelsFactory.Container.Resolve<IDialogService>();
            // Only an explicit true result updates the node; cancelling keeps the previous
            // selection.
            if (dialogService.ShowDialog(dialogPageView) == true)
            {
                SelectedNetworkNode = chooseObjectView.SelectedItem;
            }
        }

        /// <summary>
        /// Returns true only when the user is linked to exactly one node in the own network, that
        /// node's name differs from the user's name, and that node has exactly one linked user.
        /// </summary>
        private bool IsWorkstationActionEnabled()
        {
            var query = new QueryLinkObject
            {
                AssociationType = CrossType.Collective,
                SourceType = DomainModel.User,
                TargetType = DomainModel.NetworkNode,
                IsLinked = true
            };
            // The context is taken to hold a UserDto; its Id is the source of the user-to-node
            // link query.
            query.SourceId = (Context.Value as UserDto).Id;
            query.Filters["Network.Id"] = ownNetwork.Id;

            var networkNodes = ViewModel.service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>();
            if (networkNodes.Count() == 1)
            {
                var networkNode = networkNodes.First();
                if (networkNode.Name == this.UserName)
                {
                    // The node already carries the user's name, so there is nothing to rename.
                    return false;
                }

                // Reverse query from the node to its users, to confirm the user is alone there.
                query = new QueryLinkObject
                {
                    AssociationType = CrossType.Collective,
                    SourceType = DomainModel.NetworkNode,
                    TargetType = DomainModel.User,
                    IsLinked = true
                };
                query.SourceId = networkNode.Id;
                query.Filters["Network.Id"] = ownNetwork.Id;

                var users = ViewModel.service.GetEntityObjectsByQuery(query);
                // Unlike the node query, this result is not filtered by type, so every returned
                // object counts toward the single-user check.
                if (users.Count() == 1)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
