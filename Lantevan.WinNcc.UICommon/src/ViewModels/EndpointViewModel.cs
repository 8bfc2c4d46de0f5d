/*
 * A view model for editing or creating an endpoint. It edits the endpoint through DtoProxy, lets
 * the user pick the endpoint's parent coordinator in a modal dialog, and derives the coordinator
 * name, a gateway flag and the node's network address by looking objects up through GetObject and
 * service. The constructor loads the owning network and wires the coordinator command. It also
 * reads the account-creation setting, sets the dirty check and records once whether endpoint
 * template containers exist. The coordinator name is cached in a field, and that cache is cleared
 * on context refresh and after each new coordinator choice, so it is recomputed from the current
 * SelectedCoordinatorId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Commands.HelpCommands;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Это модель конечной станции
    /// </summary>
    [ObjectOperationModel("NewEndpoint", ImageName = "imgCoordinator", ObjectType = typeof(EndpointDto))]
    public class EndpointViewModel : NetworkNodeViewModel
    {
        /// <summary>
        /// Lazily filled cache behind CoordinatorName. Null or empty means the name must be looked
        /// up again from SelectedCoordinatorId.
        /// </summary>
        private string coordinatorName;
        /// <summary>
        /// Raw value set by the user. HideApplicableTemplatesList only reports it when template
        /// containers exist.
        /// </summary>
        private bool hideApplicableTemplatesList;

        /// <summary>
        /// Менеджер настроек для получения настройки создавать ли учетную запись для конечной станции
        /// </summary>
        private readonly SettingsManager manager =
            Factories.ModelsFactory.Container.Resolve<SettingsManager>("Settings");

        /// <summary>
        /// Инициализирует новый экземпляр класса EndpointViewModel.
        /// </summary>
        /// <param name="model">Модель DTO.</param>
        public EndpointViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // The network is resolved once, from the NetworkId of the DTO passed in.
            // NetworkNodeAddress reuses its Number for every address it builds.
            network = GetObject<NetworkDto>(((EndpointDto)model.Value).NetworkId);

            // Clicking the coordinator command opens the choose-coordinator flow in
            // SetCoordinator, which may return early without opening a dialog.
            ShowCoordinators = new DelegateCommand { ExecuteDelegate = SetCoordinator };
            // This is only the starting value from the settings section. The property stays
            // writable, and GetOptionalParametersCore reads it later.
            CreateUserOnCreation = manager.ObjectOptionsSection.CreateUserOnNetworkNode;
            ViewModelTemplate = "EndpointTemplate";
            // The view model counts as dirty only when Name, Description or CoordinatorId is among
            // the changed properties and there are no validation errors. A change to any other
            // property, or a change while HasError is true, leaves it clean.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<String> { "Name", "Description", "CoordinatorId" }.Contains(s)) && !HasError;
            // This is computed once here, so template containers added while the view model is
            // alive are not seen by HideApplicableTemplatesList.
            TemplateContainersExists = GetTemplateContainerExists();
        }

        /// <summary>
        /// Получает и задает имя координатора для отображения.
        /// </summary>
        /// <value>Имя координатора.</value>
        [ContextDependentProperty]
        public string CoordinatorName
        {
            get
            {
                // A lookup happens only when nothing is cached and a coordinator is set. With
                // SelectedCoordinatorId equal to 0, the cached value, null or empty, is returned
                // unchanged.
                if (string.IsNullOrEmpty(coordinatorName) && SelectedCoordinatorId != 0)
                {
                    coordinatorName = GetObject<CoordinatorDto>(SelectedCoordinatorId).Name;
                }

                return coordinatorName;
            }
        }

        /// <summary>
        /// Получает или задает значени по которому определяется создавать ли учетную запись для конечной станции
        /// </summary>
        public bool CreateUserOnCreation { get; set; }

        /// <summary>
        /// Получает или задает значение, определяющее скрывать ли список применяемых шаблонов.
        /// </summary>
        public bool HideApplicableTemplatesList
        {
            get
            {
                // When no template container exists, the list is hidden whatever was assigned. For
                // example, TemplateContainersExists false and the setter given false still returns
                // true.
                return !TemplateContainersExists || hideApplicableTemplatesList;
            }

            set
            {
                hideApplicableTemplatesList = value;
            }
        }

        /// <summary>
        /// Получает значение, определяющее является ли координатор конечной станции шлюзом
        /// </summary>
        public bool IsGateway
        {
            get
            {
                // Id 0 means no coordinator is selected, so the endpoint is reported as not being
                // a gateway without any query.
                if (SelectedCoordinatorId != 0)
                {
                    var coordinator = GetObject<CoordinatorDto>(SelectedCoordinatorId);
                    // The coordinator counts as a gateway if any network names it as its own gate
                    // coordinator or as its trusted gate coordinator. Every read of this property
                    // loads all networks.
                    return service.GetEntityObjectsByQuery(new QueryObject(DomainModel.Network, false, false))
                        .Cast<NetworkDto>().Any(n => n.OwnGateCoordinator == coordinator.Id || n.TrustedGateCoordinator == coordinator.Id);
                }

                return false;
            }
        }

        /// <summary>
        /// Возвращает адрес сетевого объекта в сети, обновляется при смене родительского координатора или имени конечного узла
        /// </summary>
        /// <value>Адрес сетевого объекта.</value>
        [ContextDependentProperty]
        public NetworkNodeAddress NetworkNodeAddress
        {
            get
            {
                // A positive CoordinatorNumber on the proxy is used directly with
                // NumberOnCoordinator. For network 5, coordinator number 3 and number 7, the
                // address is (5, 3, 7).
                if (DtoProxy.CoordinatorNumber > 0)
                {
                    return new NetworkNodeAddress(network.Number, (int)DtoProxy.CoordinatorNumber, (int)DtoProxy.NumberOnCoordinator);
                }

                // Otherwise the coordinator number comes from the coordinator stored on the
                // context's endpoint. Missing numbers become 0 through GetValueOrDefault.
                var endpoint = Context.Value as EndpointDto;
                var coord = GetObject<CoordinatorDto>(endpoint.CoordinatorId);
                if (coord != null)
                {
                    return new NetworkNodeAddress(network.Number, coord.NumberInsideNetwork.GetValueOrDefault(), endpoint.NumberOnCoordinator.GetValueOrDefault());
                }

                // There is no address when the endpoint's coordinator cannot be resolved.
                return null;
            }
        }

        /// <summary>
        /// Получает или задает Id координатор
        /// </summary>
        /// <value>Id координатора.</value>
        public int SelectedCoordinatorId
        {
            get
            {
                return DtoProxy.CoordinatorId;
            }

            set
            {
                DtoProxy.CoordinatorId = value;
            }
        }

        /// <summary>
        /// Получает команду выбора координатора.
        /// </summary>
        public DelegateCommand ShowCoordinators { get; private set; }

        /// <summary>
        /// Получает и задает имя для отображения.
        /// </summary>
        /// <value>Имя.</value>
        [ContextDependentProperty]
        public string EndpointName
        {
            get
            {
                return DtoProxy.Name;
            }

            set
            {
                DtoProxy.Name = value;
                // The notified name matches NetworkObjectNameProperty, so a name change raises the
                // same property name that validation is keyed to.
                Notify("EndpointName");
            }
        }

        /// <summary>
        /// Получает текст сообщения о пустом имени.
        /// </summary>
        protected override string NetworkObjectNameCantBeEmptyMessage
        {
            get { return Properties.Resources.EndpointNameCantBeEmpty; }
        }

        /// <summary>
        /// Получает текст сообщения о недопустимых символах в имени.
        /// </summary>
        protected override string NetworkObjectNameContainsInvalidSymbolsMessage
        {
            get { return Properties.Resources.NameContainsInvalidSymbols; }
        }

        /// <summary>
        /// Получает текст сообщения о превышении максимальной длины имени.
        /// </summary>
        protected override string NetworkObjectNameMaxLengthMessage
        {
            get { return Properties.Resources.EndpointNameLengthCantExceed50Symbols; }
        }

        /// <summary>
        /// Получает имя свойства, в котором хранится имя сетевого объекта.
        /// </summary>
        protected override string NetworkObjectNameProperty
        {
            get
            {
                return "EndpointName";
            }
        }

        /// <summary>
        /// Получает ActionParameter для создания учетной записи
        /// </summary>
        /// <returns>ActionParameter.</returns>
        protected override ActionParameter GetOptionalParametersCore()
        {
            // A user account is requested only when creating a new endpoint with the setting on.
            // Edit mode or a disabled setting both give ActionParameter.None.
            return !CreateUserOnCreation || IsInEditMode ?  ActionParameter.None : ActionParameter.CreateUserOnNetworkNode;
        }

        /// <summary>
        /// Получает тип шаблона.
        /// </summary>
        /// <returns>Тип шаблона.</returns>
        protected override TemplateNodeType GetTemplateNodeType()
        {
            return TemplateNodeType.Endpoint;
        }

        /// <summary>
        /// Обработчик события OnContextRefreshed
        /// </summary>
        protected override void OnContextRefreshed()
        {
            // The cached coordinator name is cleared before the base refresh, so the next read of
            // CoordinatorName fetches the name for the refreshed data instead of a stale one.
            coordinatorName = null;
            base.OnContextRefreshed();
        }

        /// <summary>
        /// Определяет наличие контейнера шаблона по умолчанию для конечных станций
        /// </summary>
        /// <returns>true, если контейнер шаблонов есть, false иначе</returns>
        private bool GetTemplateContainerExists()
        {
            var queryObject = new QueryObject(DomainModel.TemplateContainer, false, false);
            queryObject.Filters["NodeType"] = TemplateNodeType.Endpoint;
            // Any non-zero count of template containers with the Endpoint node type is enough to
            // return true.
            if (service.GetObjectsCountByQuery(queryObject) != 0)
            {
                return true;
            }

            queryObject.Filters["NodeType"] = TemplateNodeType.Endpoint;
            if (service.GetObjectsCountByQuery(queryObject) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Валидация свойства EndpointName
        /// </summary>
        /// <param name="columnName">Имя свойства</param>
        /// <returns>Сообщение с ошибкой</returns>
        protected override string ValidateProperty(string columnName)
        {
            return ValidateNameProperty(columnName);
        }

        /// <summary>
        /// Устанавливает координатор
        /// </summary>
        /// <param name="o">Параментр</param>
        private void SetCoordinator(object o)
        {
            // An Id of 0 marks an endpoint that has not been saved yet. Only existing endpoints
            // need confirmation before their coordinator changes.
            var creationMode = Context.Value.Id == 0;

            // Подтверждение смены координатора в режиме редактирования
            if (!creationMode && !UserConfirmedCoordinatorChange())
            {
                return;
            }

            var queryCoordinators = new QueryObject(DomainModel.Coordinator, false, false);
            queryCoordinators.Filters["Network.Id"] = DtoProxy.NetworkId;
            // The list offers coordinators of the same network except the current one. In creation
            // mode, SelectedCoordinatorId may be 0, so no coordinator is excluded.
            queryCoordinators.Filters.AddProperty("Id", SelectedCoordinatorId, FilterOperator.NotEquals);

            // If the current coordinator is the only one in the network, the count is 0. The user
            // is told a change is impossible, and no dialog opens.
            if (service.GetObjectsCountByQuery(queryCoordinators) == 0)
            {
                CustomMessageBox.Show(Properties.Resources.ThereIsOnlyOneCoordinatorInNetworkThusCoordinatorChangeIsImpossible);
                return;
            }

            var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(Context.Value)
            {
                QueryOfDefaultDataLoader = queryCoordinators,
                OperationDescription = Properties.Resources.SelectCoordinator,
                IsNetworkSelectionEnabled = false,
            };

            // The view loads its data from QueryOfDefaultDataLoader before it is placed in the
            // dialog.
            view.Refresh();
            view.SelectionMode = DataGridSelectionMode.Single;
            view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;

            var dialogPageViewModel = new Lantevan.WinNcc.UICommon.ViewModels.Dialogs.DialogPageViewModel { ContextView = view };
            dialogPageViewModel.OkCommand.Name = Properties.Resources.Choose;
            dialogPageViewModel.StatusView = view.StatusView;
            // OK stays disabled until at least one row is selected. Single selection mode keeps
            // that to one coordinator.
            dialogPageViewModel.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;
            // Enter and a double-click on a row both run the same OK command as the button, so
            // they obey the same selection check.
            view.Actions.Add(UICommon.Actions.ActionManager.CreateAction(new KeyGesture(System.Windows.Input.Key.Enter), dialogPageViewModel.OkCommand));
            view.Actions.Add(UICommon.Actions.ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogPageViewModel.OkCommand));

            var dialogService = Factories.ModelsFactory.Container.Resolve<IDialogService>();

            var result = dialogService.ShowDialog(dialogPageViewModel);

            // ShowDialog returns a nullable result. Only an explicit true applies the selection;
            // false and null leave the coordinator unchanged.
            if (result != null && result.Value)
            {
                var coordinator = (CoordinatorDto)view.SelectedItem.GetContext<BaseDto>().Value;
                SelectedCoordinatorId = coordinator.Id;
                // The cache is cleared before notifying, so bindings that re-read CoordinatorName
                // get the new coordinator's name. IsGateway is notified as well because it depends
                // on the same Id.
                coordinatorName = null;
                Notify(() => CoordinatorName);
                Notify(() => IsGateway);
            }
        }

        /// <summary>
        /// Подтверждение смены координатора
        /// </summary>
        /// <returns>Признак подтверждения</returns>
        private bool UserConfirmedCoordinatorChange()
        {
            var nccSetCoordinatorMessageBoxViewmodel = new MessageBoxViewModel()
            {
                ViewModelTemplate = "MessageBoxWithHyperlinkTemplate",
                TextBeforeHyperLink = Properties.Resources.ChangeCoordinatorWarning1,
                TextAfterHyperLink = Properties.Resources.ChangeCoordinatorWarning2,
                HyperLinkText = Properties.Resources.ChangeCoordinatorHelpText,
                YesButtonText = Properties.Resources.ChangeCoordinator,
                NoButtonText = Properties.Resources.cancel,
                Caption = Properties.Resources.EndpointProperties + EndpointName,
                ShowAdditionalInfo = true,
                CollapseMessage = true,
                HelpTopicIdentifier = "Registering_Client_on_Another_Coordinator.htm"
            };
            // The hyperlink in the message opens the help topic named by HelpTopicIdentifier.
            nccSetCoordinatorMessageBoxViewmodel.HypeLinkCommand.ExecuteDelegate = (parameter) => ShowHelpCommandBase.ShowHelp(HelpNavigator.Topic,
            nccSetCoordinatorMessageBoxViewmodel.HelpTopicIdentifier, 0);

            // Only a true result counts as confirmation. Any other outcome cancels the coordinator
            // change in SetCoordinator.
            return CustomMessageBox.Show(nccSetCoordinatorMessageBoxViewmodel, 400) == true;
        }
    }
}
