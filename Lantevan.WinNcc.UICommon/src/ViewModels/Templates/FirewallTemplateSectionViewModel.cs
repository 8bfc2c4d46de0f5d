/*
 * Edits the firewall part of a template section through a view model that mirrors the section's
 * firewall settings in private fields and writes them back on every change. The constructor loads
 * the fields from the settings and resolves the chosen coordinator through the service. Each
 * property setter then calls RebuildSettings, which copies the fields into the settings object of
 * the matching firewall type. When the selected firewall type differs from the settings object,
 * RebuildSettings asks the service for a new settings object and reloads the fields from it. Two
 * commands open a modal choice dialog, one for coordinators and one for coordinators and
 * endpoints; a confirmed choice becomes the coordinator and is written into the settings the same
 * way.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System;
    using System.Collections;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;

    using Collections;
    using UICommon;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Templates;
    using Lantevan.WinNcc.Edm.Entities;
    using Lantevan.WinNcc.Factories;
    using Lantevan.WinNcc.UICommon.Actions;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.Dialogs;
    using Lantevan.WinNcc.UICommon.Enums;
    using Lantevan.WinNcc.UICommon.Extensions;
    using Lantevan.WinNcc.UICommon.ViewModels;
    using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

    using Properties;

    using Unity;

    /// <summary>
    /// Вью-модель для секции настройки межсетевого экрана.
    /// </summary>
    public class FirewallTemplateSectionViewModel : TemplateSectionViewModel
    {
        #region Fields

        /// <summary>
        /// Секция настройки межсетевого экрана
        /// </summary>
        private readonly FirewallSettingsSection section;

        /// <summary>
        /// Координатор
        /// </summary>
        private NetworkNodeDto coordinatorDto;

        /// <summary>
        /// Id координатора
        /// </summary>
        private int? coordinatorId;

        /// <summary>
        /// Выбранный брандмауэр
        /// </summary>
        private SelectedFirewall firewallType;

        /// <summary>
        /// Флаг, перенаправлять трафик через IP сервер
        /// </summary>
        private bool redirectTrafficThroughIpServer;

        /// <summary>
        /// Секунды, за которые производится опрос сервера
        /// </summary>
        private int serverPollPeriod;

        /// <summary>
        /// Порт TCP туннеля.
        /// </summary>
        private int tcpTunnelPort;

        /// <summary>
        /// Флаг, позволяющий использование TCP туннеля.
        /// </summary>
        private bool useTcpTunnel;

        /// <summary>
        /// WAN порт
        /// </summary>
        private uint port = 55777;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="context">Контекст для секции шаблона</param>
        public FirewallTemplateSectionViewModel(IModelContext<TemplateSection> context)
            : base(context)
        {
            // The cast assumes the context holds a FirewallSettingsSection; any other section type
            // throws InvalidCastException here, before anything else is set up.
            section = (FirewallSettingsSection)Context.Value;

            ViewModelTemplate = "FirewallSettingSectionTemplate";

            Description = Resources.FirewallSetting;
            Name = Resources.Firewall;

            // The section counts as dirty only when one of these names appears in
            // ChangedProperties, so a property left out of this list does not mark the section
            // dirty through this check.
            CheckIsDirty = () => ChangedProperties.Intersect(
                new[]
                    {
                        "FirewallType", "UseFirewall", "CoordinatorName", "RedirectTrafficThroughIPServer",
                        "ServerPollPeriod", "Port", "UseTcpTunnel", "TcpTunnelPort"
                    }).Any();

            // Each pair joins a display text with the SelectedFirewall value it stands for, giving
            // the four choices, from no firewall to static NAT, that the FirewallType property can
            // take.
            FirewallTypesList = new[]
                                    {
                                        new Pair<string, SelectedFirewall>(
                                            Resources.DoNotUse, SelectedFirewall.None), 
                                        new Pair<string, SelectedFirewall>(
                                            Resources.CoordinatorAsFirewall, SelectedFirewall.Coordinator), 
                                        new Pair<string, SelectedFirewall>(
                                            Resources.WithDinamicNAT, SelectedFirewall.DynamicNAT), 
                                        new Pair<string, SelectedFirewall>(
                                            Resources.WithStaticNAT, SelectedFirewall.StaticNAT)
                                    };

            // An initial error state is computed here from the field defaults; it is computed
            // again after InitFirewallValues loads the coordinator and firewall type.
            this.HasError = this.IsNotSpecifiedFirewallCoordinator() || this.IsNotSpecifiedConnectionServer();

            // Both commands only open a dialog; the coordinator is changed later, and only when
            // the user confirms a selection in SetSelectedCoordinator.
            this.ShowCoordinators = new DelegateCommand { ExecuteDelegate = this.ExecuteSetCoordinator };
            this.ShowCoordinatorsAndEndpoints = new DelegateCommand
                                                    {
                                                        ExecuteDelegate =
                                                            this.ExecuteSetCoordinatorOrEndpoint
                                                    };

            // The load writes the backing fields directly, so it triggers neither RebuildSettings
            // nor property notifications, apart from the CoordinatorDto setter when a coordinator
            // id is present.
            this.InitFirewallValues(this.section.Settings);
            this.HasError = this.IsNotSpecifiedFirewallCoordinator() || this.IsNotSpecifiedConnectionServer();
        }

        #endregion

        /// <summary>
        /// Gets доменная модель координатора
        /// </summary>
        public DomainModel CoordinatorDomainType
        {
            get
            {
                // With no coordinator loaded the type falls back to DomainModel.None instead of
                // throwing.
                if (CoordinatorDto == null)
                {
                    return DomainModel.None;
                }

                return CoordinatorDto.DomainType;
            }
        }

        /// <summary>
        /// Gets or sets id координатора
        /// </summary>
        public int? CoordinatorId
        {
            get
            {
                return this.coordinatorId;
            }

            private set
            {
                // The backing field has to be set before RebuildSettings runs, because the rebuild
                // reads CoordinatorId to fill the coordinator id of the settings. This setter
                // sends no notification of its own; the displayed name is refreshed by the
                // CoordinatorDto setter.
                this.coordinatorId = value;
                this.RebuildSettings();
            }
        }

        /// <summary>
        /// Gets имя координатора
        /// </summary>
        public string CoordinatorName
        {
            get
            {
                // A null id and an id of 0 both count as no coordinator and give an empty string.
                if (CoordinatorIdIsEmpty())
                {
                    return string.Empty;
                }

                if (CoordinatorDto != null)
                {
                    return CoordinatorDto.Name;
                }

                // Null is returned when an id is set but no DTO was loaded for it, for example
                // when GetCoordinatorById found no node with that id.
                return null;
            }
        }

        /// <summary>
        /// Gets or sets тип брандмауэра
        /// </summary>
        public SelectedFirewall FirewallType
        {
            get
            {
                return this.firewallType;
            }

            set
            {
                // Choosing the current type again returns early, so the settings object is not
                // rebuilt or replaced.
                if (this.firewallType != value)
                {
                    this.firewallType = value;
                    // RebuildSettings sees the new firewall type here and, because it differs from
                    // the settings object, replaces that object and resets the coordinator.
                    this.RebuildSettings();
                    this.Notify("FirewallType");
                }
            }
        }

        /// <summary>
        /// Gets список доступных для выбора типов брандмауэра
        /// </summary>
        public IEnumerable FirewallTypesList { get; private set; }

        /// <summary>
        /// Gets or sets порт для установления соединений межсетевым экраном
        /// </summary>
        public uint Port
        {
            get
            {
                return this.port;
            }

            set
            {
                // Unlike FirewallType, this setter has no equality check, so assigning the same
                // value still rebuilds the settings and raises the notification.
                this.port = value;
                this.RebuildSettings();
                this.Notify("Port");
            }
        }

        /// <summary>
        /// Gets or sets перенаправлять трафик через координатора
        /// </summary>
        public bool RedirectTrafficThroughIPServer
        {
            get
            {
                return this.redirectTrafficThroughIpServer;
            }

            set
            {
                // The value reaches the settings only when they are dynamic NAT coordinator
                // settings; for other firewall types it stays only in the field.
                this.redirectTrafficThroughIpServer = value;
                this.RebuildSettings();
                this.Notify("RedirectTrafficThroughIPServer");
            }
        }

        /// <summary>
        /// Gets or sets секунды, за которые производится опрос сервера
        /// </summary>
        public int ServerPollPeriod
        {
            get
            {
                return this.serverPollPeriod;
            }

            set
            {
                // Like the redirect flag, the poll period is copied into the settings only for
                // dynamic NAT coordinator settings.
                this.serverPollPeriod = value;
                this.RebuildSettings();
                this.Notify("ServerPollPeriod");
            }
        }

        /// <summary>
        /// Показать список Координаторов
        /// </summary>
        public DelegateCommand ShowCoordinators { get; private set; }

        /// <summary>
        /// Показать Координаторов и Конечные точки.
        /// </summary>
        public DelegateCommand ShowCoordinatorsAndEndpoints { get; protected set; }

        /// <summary>
        /// Gets or sets порт TCP туннеля.
        /// </summary>
        public int TcpTunnelPort
        {
            get
            {
                return this.tcpTunnelPort;
            }

            private set
            {
                // The tunnel port and flag are copied into the settings for every firewall type,
                // because RebuildSettings writes them outside the type checks.
                this.tcpTunnelPort = value;
                this.RebuildSettings();
                this.Notify("TcpTunnelPort");
            }
        }

        /// <summary>
        /// Gets or sets флаг, позволяющий использование TCP туннеля.
        /// </summary>
        public bool UseTcpTunnel
        {
            get
            {
                return this.useTcpTunnel;
            }

            private set
            {
                this.useTcpTunnel = value;
                this.RebuildSettings();
                this.Notify("UseTcpTunnel");
            }
        }

        /// <summary>
        /// Gets or sets координатор
        /// </summary>
        private NetworkNodeDto CoordinatorDto
        {
            get
            {
                return this.coordinatorDto;
            }

            set
            {
                // Both dependent properties are notified because CoordinatorName and
                // CoordinatorDomainType are read from this DTO.
                this.coordinatorDto = value;
                this.Notify(() => CoordinatorName);
                this.Notify(() => CoordinatorDomainType);
            }
        }

        /// <summary>
        /// Проверяет свойство.
        /// </summary>
        /// <param name="columnName">Имя перемнной для валидации.</param>
        /// <returns>Текст ошибки или <see langword="null"/>.</returns>
        protected override string ValidateProperty(string columnName)
        {
            // The columnName argument is not used, so every validated property gets the same
            // message while either coordinator check fails. The firewall coordinator check comes
            // first, though the two checks need different firewall types and cannot both hold at
            // once.
            if (this.IsNotSpecifiedFirewallCoordinator())
            {
                return Resources.SpecifyCoordinatorFirewallCoordinator;
            }

            if (this.IsNotSpecifiedConnectionServer())
            {
                return Resources.SpecifyCoordinatorForOrganizingConnectionsWithExternalNodes;
            }

            return null;
        }

        /// <summary>
        /// Создать страницу диалога выбора объектов
        /// </summary>
        /// <param name="view">List view</param>
        /// <typeparam name="T">Dto-объект</typeparam>
        /// <returns>Страница</returns>
        private static DialogPageViewModel CreatePage<T>(ChooseObjectsViewModel<T, QueryObject> view)
            where T : NetworkNodeDto
        {
            // The dialog page uses the list view as its content and status source, so the
            // selection count drives whether OK can run.
            var page = new DialogPageViewModel { ContextView = view };
            page.OkCommand.Name = Resources.Choose;
            page.StatusView = view.StatusView;
            // OK is enabled only while at least one row is selected, so SetSelectedCoordinator
            // always has a selected item after a confirmed dialog.
            page.OkCommand.CanExecuteDelegate = (e) => view.SelectedItemsCount > 0;
            // The Return key and a left double-click are bound to the same OK command as the
            // button, so they also follow the selection check.
            view.Actions.Add(
                ActionManager.CreateAction(
                    new KeyGesture(Key.Return), page.OkCommand, null, string.Empty));

            view.Actions.Add(
                ActionManager.CreateAction(
                    new MouseGesture(MouseAction.LeftDoubleClick), page.OkCommand, null, string.Empty));

            return page;
        }

        /// <summary>
        /// Сконструировать диалог для выбора сервера
        /// </summary>
        /// <param name="query">Запрос на выбор</param>
        private void ConstructDialog(QueryObject query)
        {
            // The coordinator query becomes the only data loader of a list typed to
            // CoordinatorDto.
            var listView = this.CreateView<CoordinatorDto>(query);
            var page = CreatePage(listView);

            // The choose-coordinator column layout is set after the view is built, and before
            // SetSelectedCoordinator shows the dialog.
            listView.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
            this.SetSelectedCoordinator(page, listView);
        }

        /// <summary>
        /// Проверить, указан ли координатор прав доступа.
        /// </summary>
        /// <returns>Существует ли координатор прав доступа</returns>
        private bool CoordinatorIdIsEmpty()
        {
            if (CoordinatorId.HasValue)
            {
                // An id of 0 counts as empty. For example, CoordinatorId 0 gives true, 5 gives
                // false, and null gives true through the fall-through below.
                return CoordinatorId == 0;
            }

            return true;
        }

        /// <summary>
        /// Создать диалог выбора координаторов и конечных точек
        /// </summary>
        private void CreateCoordinatorAndEndpointDialog()
        {
            // This list uses the generic column setup, because no SetColumnsDelegate is assigned
            // for the combined coordinator and endpoint view.
            var queries = this.GetCoordinatorsAndEndpoints();

            var view = this.CreateView<NetworkNodeDto>(queries);

            var page = CreatePage(view);
            this.SetSelectedCoordinator(page, view);
        }

        /// <summary>
        /// Создать View для диалога с выбором объектов
        /// </summary>
        /// <param name="queries">Запросы</param>
        /// <typeparam name="T">Тип объекта</typeparam>
        /// <returns>Вью-модель диалога выбора</returns>
        private ChooseObjectsViewModel<T, QueryObject> CreateView<T>(params QueryObject[] queries)
            where T : NetworkNodeDto
        {
            // Activator.CreateInstance needs T to have a public parameterless constructor; without
            // one this throws at runtime. The filter drops null models from the list.
            var view = new ChooseObjectsViewModel<T, QueryObject>((T)Activator.CreateInstance(typeof(T)))
                           {
                               OperationDescription = Resources.SelectCoordinator,
                               ViewModelTemplate = "ChooseObjectTemplateWithoutSelector",
                               SelectionMode = System.Windows.Controls.DataGridSelectionMode.Single,
                               Filter = model => model != null
                           };

            // Each query gets its own data loader on the same view, so with two queries the dialog
            // shows the coordinators and the endpoints together in one list.
            queries.ToList().ForEach(
                (x) =>
                    {
                        var dataLoader = new QueryObjectDataLoader<T, QueryObject> { Query = x };
                        view.AddDataLoader(dataLoader);
                    });

            // The refresh runs after every loader has been added, so the first load already covers
            // all the queries.
            view.Refresh();

            return view;
        }

        /// <summary>
        /// Отобразить диалог выбора объекта
        /// </summary>
        /// <param name="param">Параметр команды</param>
        private void ExecuteSetCoordinator(object param)
        {
            // The query leaves out the coordinator that is already chosen, so the dialog offers
            // only other coordinators.
            var query = this.GetQuery();
            this.ConstructDialog(query);
        }

        /// <summary>
        /// Отобразить диалог выбора объекта
        /// </summary>
        /// <param name="param">Параметр команды</param>
        private void ExecuteSetCoordinatorOrEndpoint(object param)
        {
            this.CreateCoordinatorAndEndpointDialog();
        }

        /// <summary>
        /// Вернуть координатора по id
        /// </summary>
        /// <returns>Координатор</returns>
        private NetworkNodeDto GetCoordinatorById()
        {
            var query = new QueryObject(DomainModel.NetworkNode);
            // CoordinatorId.Value throws when the id is null, so callers check the id first, as
            // InitFirewallValues does.
            query.Filters["ID"] = CoordinatorId.Value;
            query.TakeFirst();

            // FirstOrDefault returns null when no network node has this id; CoordinatorName then
            // gives null while the id stays set.
            var firstOrDefault = ViewModel.service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();

            return firstOrDefault;
        }

        /// <summary>
        /// Получить выборку по координаторам и конечным точкам
        /// </summary>
        /// <returns>Запрос</returns>
        private QueryObject[] GetCoordinatorsAndEndpoints()
        {
            var queryCoordinators = new QueryObject
            {
                TargetType = DomainModel.Coordinator,
                IsDeepLoad = false
            };

            var queryEndpoint = new QueryObject
            {
                TargetType = DomainModel.Endpoint,
                IsDeepLoad = false
            };

            // Any non-null id, including 0, adds a not-equal filter on Id to both queries, so the
            // current node is left out of both lists.
            if (this.CoordinatorId != null)
            {
                queryCoordinators.Filters.AddProperty(
                    "Id", this.CoordinatorId.Value, FilterOperator.NotEquals);
                queryEndpoint.Filters.AddProperty(
                    "Id", this.CoordinatorId.Value, FilterOperator.NotEquals);
            }

            return new[] { queryCoordinators, queryEndpoint };
        }

        /// <summary>
        /// Вернуть запрос
        /// </summary>
        /// <returns>Запрос</returns>
        private QueryObject GetQuery()
        {
            var query = new QueryObject(DomainModel.Coordinator);

            // Same exclusion as in GetCoordinatorsAndEndpoints, applied to the coordinators query
            // alone.
            if (CoordinatorId != null)
            {
                query.Filters.AddProperty(
                    "Id", this.CoordinatorId.Value, FilterOperator.NotEquals);
            }

            return query;
        }

        /// <summary>
        /// Инициализировать данные о межсетевом экране.
        /// </summary>
        /// <param name="settings">Натройки межсетевого экрана</param>
        private void InitFirewallValues(BaseFirewallSettings settings)
        {
            // The selected type comes from the settings object itself, so the field matches
            // whatever settings class was loaded or newly created.
            this.firewallType = settings.GetSelectedFirewall();
            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.Coordinator)
            {
                // The casts assume the settings class matches its FirewallType; a mismatch throws
                // InvalidCastException.
                this.coordinatorId = ((CoordinatorFirewallSettings)settings).FirewallCoordinatorId;
            }

            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.DynamicNAT)
            {
                // Dynamic NAT settings of another class leave the coordinator id, redirect flag
                // and poll period fields with their earlier values.
                if (settings is DynamicNATCoordinatorSettings)
                {
                    this.coordinatorId = ((DynamicNATCoordinatorSettings)settings).InputConnectionsCoordinatorId;
                    this.redirectTrafficThroughIpServer =
                        ((DynamicNATCoordinatorSettings)settings).RedirectTrafficThroughIPServer;
                    this.serverPollPeriod = ((DynamicNATCoordinatorSettings)settings).ServerPollPeriod;
                }
            }

            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.StaticNAT)
            {
                this.port = ((StaticNATSettings)settings).Port;
            }

            // The tunnel fields are read for every firewall type, matching RebuildSettings, which
            // writes them for every type.
            this.useTcpTunnel = settings.UseTcpTunnel;
            this.tcpTunnelPort = settings.TcpTunnelPort;

            // The coordinator DTO is reloaded only when an id exists; otherwise the previous DTO
            // stays, while CoordinatorName reports empty for a null id.
            if (CoordinatorId != null)
            {
                CoordinatorDto = GetCoordinatorById();
            }
        }

        /// <summary>
        /// Проверить, указан ли координатор для организации подключений с внешниими узлами.
        /// </summary>
        /// <returns>Указан ли координатор для организации подключений с внешниими узлами.</returns>
        private bool IsNotSpecifiedConnectionServer()
        {
            // Example: with FirewallType DynamicNAT and CoordinatorId null or 0 this gives true,
            // and ValidateProperty returns the message asking for the connection coordinator.
            return this.FirewallType == SelectedFirewall.DynamicNAT && this.CoordinatorIdIsEmpty();
        }

        /// <summary>
        /// Проверить указан ли координатор межсетевого экрана.
        /// </summary>
        /// <returns>Указан ли координатор межсетевого экрана</returns>
        private bool IsNotSpecifiedFirewallCoordinator()
        {
            // True only for the Coordinator type without an id; other firewall types need no
            // firewall coordinator.
            return this.FirewallType == SelectedFirewall.Coordinator && this.CoordinatorIdIsEmpty();
        }

        /// <summary>
        /// Перестроить настройки межсетевого экрана.
        /// </summary>
        private void RebuildSettings()
        {
            // The fields are first written into the current settings object, even when it is about
            // to be replaced further down.
            var settings = this.section.Settings;

            // A null CoordinatorId leaves the id stored in the settings unchanged instead of
            // clearing it.
            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.Coordinator)
            {
                if (CoordinatorId != null)
                {
                    ((CoordinatorFirewallSettings)settings).FirewallCoordinatorId = this.CoordinatorId.Value;
                }
            }

            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.DynamicNAT)
            {
                if (settings is DynamicNATCoordinatorSettings)
                {
                    if (CoordinatorId != null)
                    {
                        ((DynamicNATCoordinatorSettings)settings).InputConnectionsCoordinatorId =
                            this.CoordinatorId.Value;
                    }

                    ((DynamicNATCoordinatorSettings)settings).RedirectTrafficThroughIPServer =
                        this.redirectTrafficThroughIpServer;
                    ((DynamicNATCoordinatorSettings)settings).ServerPollPeriod = this.serverPollPeriod;
                }
            }

            if (settings.FirewallType == Contracts.FirewallSettings.FirewallType.StaticNAT)
            {
                ((StaticNATSettings)settings).Port = this.port;
            }

            // These two fields are copied for every firewall type, so a tunnel change is kept
            // whatever firewall is selected.
            settings.TcpTunnelPort = this.tcpTunnelPort;
            settings.UseTcpTunnel = this.useTcpTunnel;

            // The type check comes after the copying, so a changed FirewallType leads to a fresh
            // settings object built by the service for the section's node type.
            if (settings.GetSelectedFirewall() != this.firewallType)
            {
                settings = ViewModel.service.CreateFirewallSettings(
                    this.firewallType.GetFirewallType(), this.section.NodeType);

                // UseFirewall is true for every selection except SelectedFirewall.None.
                settings.UseFirewall = this.firewallType != SelectedFirewall.None;

                // The field is cleared directly, because the CoordinatorId setter would call
                // RebuildSettings again from inside this call. InitFirewallValues may then read a
                // coordinator id from the new settings.
                this.coordinatorId = null;
                this.Notify(() => CoordinatorName);

                // This overwrites the port, tunnel and poll fields with the new object's values,
                // and those fields are notified afterwards so the screen shows them.
                this.InitFirewallValues(settings);
                this.Notify("Port");
                this.Notify("RedirectTrafficThroughIPServer");
                this.Notify("ServerPollPeriod");
                this.Notify("UseTcpTunnel");
                this.Notify("TcpTunnelPort");
            }

            // The section always receives the current object, and this assignment is what stores a
            // replaced settings object.
            this.section.Settings = settings;
        }

        /// <summary>
        /// Установить выбранный координатор
        /// </summary>
        /// <param name="page">Страница с текущими операциями</param>
        /// <param name="view">Список с объектами для выбора</param>
        /// <typeparam name="T">Тип объекта</typeparam>
        private void SetSelectedCoordinator<T>(DialogPageViewModel page, ChooseObjectsViewModel<T, QueryObject> view)
            where T : NetworkNodeDto
        {
            // The dialog service is resolved from the Unity container on each call rather than
            // held in a field.
            var dialogService = Factories.ModelsFactory.Container.Resolve<IDialogService>();
            T dto;

            // ShowDialog returns a nullable bool; only true counts as confirmation, so cancelling
            // leaves the coordinator unchanged.
            if (dialogService.ShowDialog(page) == true)
            {
                dto = (T)view.SelectedItem.GetContext<BaseDto>().Value;
                // The id is set before the DTO, so RebuildSettings writes the new id into the
                // settings, and the DTO setter then refreshes the displayed name and domain type.
                this.CoordinatorId = dto.Id;
                this.CoordinatorDto = dto;
            }
        }
    }
}
