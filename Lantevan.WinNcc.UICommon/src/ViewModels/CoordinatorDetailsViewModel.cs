/*
 * Builds the edit view model for a coordinator's properties as a set of child tab view models,
 * each with its own query, commands and grid column rules. The constructor first works out whether
 * the coordinator belongs to the own network. It then creates every list and binds its query
 * through InitCollections and RefreshChildQueries, and only after that configures and adds the
 * tabs in a fixed order, ending with tunnel settings and, for an own coordinator, DNS and WINS
 * tabs. The coordinator id taken from DtoProxy is the key that nearly every query filters on.
 * Event handling and read-only switching then act on the same list fields: matching association
 * events reload a list, and the read-only flag turns selection and checking on or off.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Attributes;
    using Lantevan.WinNcc.UICommon.Collections;
    using Lantevan.WinNcc.UICommon.DataLoaders;
    using Lantevan.WinNcc.UICommon.Enums;
    using Lantevan.WinNcc.UICommon.ViewModels.AppliedTaskTemplateViewModels;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using System.Windows.Input;
    using Wnc = Lantevan.WinNcc.UICommon.Properties.Resources;

    /// <summary>
    /// Вью модель свойств координатора.
    /// </summary>
    [ObjectOperationModel(
        "CoordinatorProperties2",
        ImageName = "imgCoordinator",
        ObjectType = typeof(CoordinatorDto),
        OperationType = OperationType.Edit)]
    public class CoordinatorDetailsViewModel : NetworkNodeDetailsViewModel
    {
        /// <summary>
        /// Group shared by the general tab and all list tabs of this view; the extranet address,
        /// firewall and tunnel tabs use the inherited SettingsGroupName instead, which splits the
        /// children into two groups.
        /// </summary>
        private const string PropertiesGroupName = "PropertiesGroupName";

        /// <summary>
        /// True only when the edited value is a CoordinatorDto whose NetworkId equals the own
        /// network's Id; any other value leaves it false. Being readonly, it is fixed at
        /// construction and decides whether help topics and the DNS and WINS tabs are attached.
        /// </summary>
        private readonly bool isOwnCoordinator;

        /// <summary>
        /// This and every other list field below is null until InitCollections creates it, so no
        /// Init method and no query refresh may run before that call.
        /// </summary>
        private AppliedTaskListForNetworkNodeViewModel appliedTasks;

        private CoordinatorFirewallSettingsViewModel coordinatorFirewallSettingsViewModel;

        private NetworkNodesCollectionViewModel endpointNodes;

        /// <summary>
        /// Holds other coordinators linked to this one; RefreshChildQueries limits it to the own
        /// network and leaves out this coordinator itself.
        /// </summary>
        private QueryCollectionViewModel<CoordinatorDto, QueryLinkObject> interServerChannels;

        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> linkedNetworkGroups;

        private CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject> linkedNodes;

        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> networkGroups;

        private QueryCollectionViewModel<UserDto, QueryLinkObject> registeredUsers;

        /// <summary>
        /// Unlike the other lists, filled by a delegate loader rather than a query object, and it
        /// has no commands, selection or checking.
        /// </summary>
        private QueryCollectionViewModel<NetworkDto, QueryObject> trustedNetworks;

        /// <summary>
        /// Created in InitializeWorkstationFirewallSettings, not in InitCollections, so it is null
        /// until the constructor reaches that call.
        /// </summary>
        private WorkstationBehindIpServerFirewallSettingViewModel workstationBehindIpServerFirewallSettingViewModel;

        private NetworkNodesCollectionViewModel workstations;

        public CoordinatorDetailsViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // The null check comes before any use of context.Value, so a null context ends
            // construction with ArgumentNullException before the own-network lookup is made.
            if (context == null)
            {
                throw new ArgumentNullException(Wnc.ModelObjectCantBeNull);
            }

            // If the value is not a CoordinatorDto the cast yields null, the service is not asked
            // for the own network, and isOwnCoordinator keeps its default false.
            var coordinator = context.Value as CoordinatorDto;
            if (coordinator != null)
            {
                NetworkDto ownNetwork = ViewModel.service.GetOwnNetwork();
                // Example: own network Id 5 and coordinator NetworkId 5 give true; NetworkId 7
                // gives false, and every help topic identifier set below becomes null.
                isOwnCoordinator = ownNetwork.Id == coordinator.NetworkId;
            }

            // Сначала инициализируем коллекции, т.к. к ним будут обращаться из конструкторов представлений.
            InitCollections();

            // Общие свойства.
            var propertiesVm = new CoordinatorViewModel(Context)
            {
                HelpTopicIdentifier = isOwnCoordinator ? "Properties_Coordinator_General.htm" : null,
                Name = Wnc.MainProperties,
                Description = Wnc.MainCoordinatorProperties,
                GroupName = PropertiesGroupName,
                ViewModelTemplate = "CoordinatorTemplate",
                IsInEditMode = true,
                IsSelected = true
            };
            // The general properties tab opens selected and in edit mode, so it is the tab shown
            // first when the view appears.
            AddChildView(propertiesVm);

            // Конечные узлы.
            InitEndpointNodes();

            // Клиенты за координатором.
            InitWorkstations();

            // Связи с узлами.
            InitLinkedNodes();

            // Связи с группами узлов.
            InitLinkedNetworkGroups();

            // Пользователи, зарегистрированные на координаторе.
            InitRegisteredUsers();

            // Группы узлов.
            InitNetworkGroups();

            // Каналы связи.
            InitChannels();

            // Межсетевые каналы на шлюзе.
            InitTrustedNetworks();

            // Роли узла.
            InitAppliedTasks();

            // Адреса во внешней сети для шлюзов и межсетевых экранов.
            var extranetAddressesVm = new NetworkNodeAddressesViewModel(Context)
            {
                HelpTopicIdentifier = isOwnCoordinator ? "Properties_IP-Addresses_Host.htm" : null,
                GroupName = SettingsGroupName,
                Description = Wnc.CoordinatorExtranetSettings,
                EnabledInReadOnlyState = true
            };
            // The extranet addresses tab stays enabled even when the view is read-only, unlike
            // most list tabs, which set EnabledInReadOnlyState to false.
            AddChildView(extranetAddressesVm);
            // Настройки сетевого экрана координатора.
            InitializeCoordinatorFirewallSettings();

            // Настройки сетевого экрана клиента за координатором.
            InitializeWorkstationFirewallSettings();

            // Настройки туннеля.
            var tunnelVm = new CoordinatorTunnelSettingsViewModel(Context)
            {
                HelpTopicIdentifier = isOwnCoordinator ? "Properties_Coordinator_Tunneling.htm" : null,
                Name = Wnc.Tunnelling,
                Description = Wnc.TunnelledConnectionsSetting,
                GroupName = SettingsGroupName
            };
            // The tunnel tab is added after both firewall tabs and before the DNS and WINS tabs,
            // which are added last and only for an own coordinator.
            AddChildView(tunnelVm);

            if (isOwnCoordinator)
            {
                // DNS и WINS - только для собственных координаторов, т.к. там прописываются эти параметры для ВНС-клиентов.
                AddDnsServersTab(Wnc.DnsServersOnCoordinatorDescription);
                AddWinsServersTab(Wnc.WinsServersOnCoordinatorDescription);
            }
        }

        /// <summary>
        /// /// docs - inheritdoc.
        /// </summary>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Without a context there is no DtoProxy id to match events against, so the handler
            // does nothing.
            if (Context == null)
            {
                return;
            }

            // Any node-to-group link event reloads the linked groups list, without checking
            // whether the event concerns this coordinator.
            if (args.EventsData.OfType<CompositeObjectEventData>()
                .Any(a => a.EntityType == DomainModel.NetworkGroupNodeLink))
            {
                linkedNetworkGroups.ClearCheckedItemsWithRefresh();
            }

            // Only coordinator association events whose identifiers include this coordinator's id
            // are kept; ToArray runs the filter once for the five checks below.
            var associatedEvents = args.EventsData.OfType<CompositeAssociationEventData>().Where(
                arg => arg.ObjectIdentifiers.Contains(this.DtoProxy.Id) && arg.EntityType == DomainModel.Coordinator)
                .ToArray();

            // обработка добавления связей через меню параметров самих связей
            if (associatedEvents.Any(x => x.AssociationType == AssociationType.NetworkNodeWithNetworkNode))
            {
                // Each association type maps to one list. Example: a CoordinatorWithWorkstation
                // event carrying this id clears checks and reloads only the workstations list. The
                // linked nodes, roles and trusted networks lists are not reloaded by any event
                // here.
                interServerChannels.ClearCheckedItemsWithRefresh();
            }

            if (associatedEvents.Any(x => x.AssociationType == AssociationType.Collective))
            {
                registeredUsers.ClearCheckedItemsWithRefresh();
            }

            if (associatedEvents.Any(x => x.AssociationType == AssociationType.CoordinatorWithEndpoint))
            {
                endpointNodes.ClearCheckedItemsWithRefresh();
            }

            if (associatedEvents.Any(x => x.AssociationType == AssociationType.CoordinatorWithWorkstation))
            {
                workstations.ClearCheckedItemsWithRefresh();
            }

            if (associatedEvents.Any(x => x.AssociationType == AssociationType.NetworkNodeWithNetworkGroup))
            {
                networkGroups.ClearCheckedItemsWithRefresh();
            }
        }

        /// <summary>
        /// /// docs - inheritdoc.
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // Read-only gives single-row selection; editable gives extended selection, so several
            // rows can be picked for a command.
            var mode = ReadOnly ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;

            // Only these four lists follow the read-only flag; channels, workstations, node
            // groups, trusted networks and roles keep what their Init methods set.
            linkedNodes.UseCheckingBehavior = !ReadOnly;
            linkedNodes.SelectionMode = mode;
            linkedNodes.IsSelectionEnabled = !ReadOnly;

            registeredUsers.IsSelectionEnabled = !ReadOnly;
            registeredUsers.UseCheckingBehavior = !ReadOnly;
            registeredUsers.SelectionMode = mode;

            linkedNetworkGroups.SelectionMode = mode;
            linkedNetworkGroups.IsSelectionEnabled = !ReadOnly;
            linkedNetworkGroups.UseCheckingBehavior = !ReadOnly;

            endpointNodes.SelectionMode = mode;
            endpointNodes.IsSelectionEnabled = !ReadOnly;
            endpointNodes.UseCheckingBehavior = !ReadOnly;
        }

        /// <summary>
        /// /// docs - inheritdoc.
        /// </summary>
        protected override void RefreshChildQueries()
        {
            // Every list gets a freshly built query from the current DtoProxy and is then
            // reloaded. InitCollections calls this before any tab is configured, so all list
            // fields must already exist when it runs.
            networkGroups.QueryOfDefaultDataLoader = QueryObjectFactory.GetQueryLinkObjectForNetworkGroups(this.DtoProxy.Id, DtoProxy.NetworkId);
            networkGroups.Refresh();

            workstations.QueryOfDefaultDataLoader = new QueryObject
            {
                TargetType = DomainModel.NetworkNode
            };
            // Lists network nodes whose Coordinator filter equals this coordinator's id, that is,
            // the clients behind it.
            workstations.QueryOfDefaultDataLoader.Filters["Coordinator"] = this.DtoProxy.Id;
            workstations.Refresh();

            registeredUsers.QueryOfDefaultDataLoader = new QueryLinkObject
            {
                AssociationType = CrossType.Collective,
                SourceType = DomainModel.NetworkNode,
                TargetType = DomainModel.User,
                SourceId = DtoProxy.Id,
                IsLinked = true
            };
            // Users in a collective link with this node, narrowed to the node's own network by an
            // Equals filter.
            registeredUsers.QueryOfDefaultDataLoader.Filters.SetProperty("Network", DtoProxy.NetworkId, FilterOperator.Equals);
            registeredUsers.Refresh();

            // Coordinator-to-coordinator links that start from this coordinator and are currently
            // linked.
            interServerChannels.QueryOfDefaultDataLoader = new QueryLinkObject
            {
                SourceType = DomainModel.Coordinator,
                TargetType = DomainModel.Coordinator,
                SourceId = DtoProxy.Id,
                IsLinked = true
            };

            // Не берем внутренние сети.
            interServerChannels.QueryOfDefaultDataLoader.Filters["Network"] = ViewModel.service.GetOwnNetwork().Id;
            // The NotEquals filter on Id keeps this coordinator out of its own channel list.
            interServerChannels.QueryOfDefaultDataLoader.Filters.SetProperty("Id", DtoProxy.Id, FilterOperator.NotEquals);
            interServerChannels.Refresh();

            // Связи с узлами.
            var linkedNodesDto = new QueryObject { TargetType = DomainModel.NetworkNodesLink };
            // Both ends of a link are tested against this coordinator's id inside one sub-filter,
            // which is then added to the query's sub-filter list; how the two conditions combine
            // is set by the Filter constructor arguments.
            var networkNodesLinkFilters = new Filter(true, false);
            networkNodesLinkFilters.SetProperty("FirstNetworkNode", DtoProxy.Id, FilterOperator.Equals);
            networkNodesLinkFilters.SetProperty("SecondNetworkNode", DtoProxy.Id, FilterOperator.Equals);
            linkedNodesDto.Filters.SubFiltersList.Add(networkNodesLinkFilters);
            linkedNodes.QueryOfDefaultDataLoader = linkedNodesDto;
            // RefreshNetworksFilter runs before the query is read back, so the loader below
            // receives the query as it stands after that call.
            linkedNodes.RefreshNetworksFilter();
            var sourceQuery = linkedNodes.QueryOfDefaultDataLoader;
            // Removing all loaders first keeps repeated refreshes from stacking loaders;
            // afterwards only the node-links loader built from this id and query remains.
            linkedNodes.RemoveAllDataLoaders();
            linkedNodes.AddDataLoader(new NetworkNodeLinksWithNetworkSelectionDataLoader(DtoProxy.Id, sourceQuery));

            // Хостовые узлы, конечные за текущим КШ.
            endpointNodes.QueryOfDefaultDataLoader = new QueryObject
            {
                TargetType = DomainModel.Endpoint
            };
            // Endpoints whose Coordinator filter equals this id, shown on the endpoint nodes tab.
            endpointNodes.QueryOfDefaultDataLoader.Filters["Coordinator"] = DtoProxy.Id;
            endpointNodes.Refresh();

            // Роли узла.
            appliedTasks.QueryOfDefaultDataLoader = new QueryObject
            {
                TargetType = DomainModel.AppliedTask
            };
            // Roles are matched by the NetworkNode filter set to this coordinator's id.
            appliedTasks.QueryOfDefaultDataLoader.Filters["NetworkNode"] = DtoProxy.Id;
            appliedTasks.Refresh();

            // Связи с группами узлов.
            linkedNetworkGroups.QueryOfDefaultDataLoader =
                QueryObjectFactory.GetQueryLinkObjectForLinkedNetworkGroups(DtoProxy.Id, DtoProxy.NetworkId);
            linkedNetworkGroups.Refresh();

            // Межсетевые каналы на шлюзе
            trustedNetworks.RemoveAllDataLoaders();
            trustedNetworks.DomainModelToSelectViewModel = DomainModel.Network;
            var commonDataLoaderBasedOnDelegate = new CommonDataLoaderBasedOnDelegate<NetworkDto>
            {
                InnerDelegate = () => ViewModel.service.GetNetworkByOwnGatewayCoordinator(Context.Value.Id)
            };
            trustedNetworks.AddDataLoader(commonDataLoaderBasedOnDelegate);
        }

        /// <summary>
        /// Создает настройки для вкладки с ролями узла.
        /// </summary>
        private void InitAppliedTasks()
        {
            // The roles tab belongs to the properties group and gets a help topic only for an own
            // coordinator.
            this.appliedTasks.Description = Wnc.CoordinatorRoles;
            this.appliedTasks.Name = Wnc.NodeRoles;
            this.appliedTasks.GroupName = PropertiesGroupName;
            this.appliedTasks.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Host_Roles.htm" : null;

            this.AddChildView(this.appliedTasks);
        }

        /// <summary>
        /// Создает настройки для вкладки с каналами координатора.
        /// </summary>
        private void InitChannels()
        {
            // Configures the inter-server channels tab with add and remove commands; the tab is
            // disabled when the view is read-only.
            this.interServerChannels.Name = Wnc.InterServerChannels;
            this.interServerChannels.Description = Wnc.InterServerChannelsCoordinators;
            this.interServerChannels.GroupName = PropertiesGroupName;
            // Repeats the null set in InitCollections, so this list contributes nothing to dirty
            // tracking.
            this.interServerChannels.CheckIsDirty = null;
            this.interServerChannels.EnabledInReadOnlyState = false;
            this.interServerChannels.Commands = new List<ICommand>
            {
                new CreateInterserverChannelCommand
                {
                    Name = Wnc.add
                },
                new DeleteInterServerChannelCommand
                {
                    Name = Wnc.Remove
                },
            };

            // Column rules: ObjectName is shown with the node name template and cannot be hidden;
            // NetworkAddress is shown but can be hidden; ObjectDescription and InnerNetworkId
            // start hidden but can be shown from the context menu; any other column is hidden and
            // left out of the menu.
            this.interServerChannels.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.TemplateName = "NodeNameTemplate";
                    }
                    else if (column.Name.Equals("NetworkAddress"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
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
            };

            // Only an own coordinator gets the channels help topic; otherwise it is null.
            this.interServerChannels.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Coordinator_Cross-Server_Channels.htm" : null;

            this.AddChildView(this.interServerChannels);
        }

        /// <summary>
        /// Создает все коллекции.
        /// </summary>
        private void InitCollections()
        {
            // Each list is created with CheckIsDirty null, so none of them marks the view dirty.
            // The registered users, linked nodes, channels, node group and trusted network lists
            // are built with a null second constructor argument.
            this.workstations = new NetworkNodesCollectionViewModel(Context) { CheckIsDirty = null };
            this.registeredUsers =
                new QueryCollectionViewModel<UserDto, QueryLinkObject>(Context, null) { CheckIsDirty = null };
            this.linkedNodes = new CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject>(Context, null) { CheckIsDirty = null };
            this.interServerChannels =
                new QueryCollectionViewModel<CoordinatorDto, QueryLinkObject>(Context, null) { CheckIsDirty = null };
            this.appliedTasks = new AppliedTaskListForNetworkNodeViewModel(Context) { CheckIsDirty = null };
            this.networkGroups =
                new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(Context, null) { CheckIsDirty = null };
            this.linkedNetworkGroups =
                new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(Context, null) { CheckIsDirty = null };
            this.trustedNetworks = new QueryCollectionViewModel<NetworkDto, QueryObject>(Context, null) { CheckIsDirty = null };
            this.endpointNodes = new NetworkNodesCollectionViewModel(Context) { CheckIsDirty = null };
            // Binding queries here, right after creation, gives every list a query before the Init
            // methods configure it and before tab views read from it.
            this.RefreshChildQueries();
        }

        /// <summary>
        /// Создает настройки для вкладки с конечными узлами координатора.
        /// </summary>
        private void InitEndpointNodes()
        {
            // Configures the endpoints tab: a create command that presets this coordinator, a
            // delete command, and column rules; the tab is disabled when the view is read-only.
            this.endpointNodes.Name = Wnc.Endpoints;
            this.endpointNodes.Description = Wnc.EndpointsBehindCoordinator;
            this.endpointNodes.GroupName = PropertiesGroupName;
            this.endpointNodes.CheckIsDirty = null;
            this.endpointNodes.EnabledInReadOnlyState = false;
            // The create command builds an EndpointDto without running setup after creation; the
            // delegate adjusts the new view model before it is shown.
            this.endpointNodes.Commands = new List<ICommand>
            {
                new CreateObjectCommand<EndpointDto>
                {
                    Name = Wnc.create2,
                    IsSetupAfterCreation = false,
                    SetViewBehaviorDelegate = viewModel =>
                    {
                         // Only an EndpointViewModel gets the preset; any other view model passes
                         // through untouched.
                         var edit = viewModel as EndpointViewModel;
                         if (edit != null)
                         {
                            var temp = edit;
                            // temp refers to the same object as edit, so this sets the endpoint's
                            // coordinator to this one.
                            temp.SelectedCoordinatorId = this.DtoProxy.Id;

                            // Для конечных узлов не показываем сформированы ли роли для конечного узла.
                            edit.HideApplicableTemplatesList = true;
                         }
                    }
                },
                new DeleteWorkstationCommand
                {
                    Name = Wnc.delete
                }
            };

            // Same rules as the channels grid; ipColums holds one name, NetworkAddress, so that
            // column is shown but can be hidden.
            this.endpointNodes.SetColumnsDelegate = columns =>
            {
                string[] ipColums = { "NetworkAddress" };
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.TemplateName = "NodeNameTemplate";
                    }
                    else if (ipColums.Any(c => c.Equals(column.Name)))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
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
            };

            this.AddChildView(this.endpointNodes);
        }

        /// <summary>
        /// Создает настройки для вкладки с сетевым экраном координатора.
        /// </summary>
        private void InitializeCoordinatorFirewallSettings()
        {
            // The initializer gives a dirty check based on the parent's changed property name, but
            // the assignment further down replaces it, so only the later delegate is in effect.
            coordinatorFirewallSettingsViewModel = new CoordinatorFirewallSettingsViewModel(Context)
            {
                Name = Wnc.Firewall,
                Description = Wnc.FirewallSetting,
                GroupName = SettingsGroupName,
                CheckIsDirty = () =>
                    this.ChangedProperties.Any(
                        s => new List<string> { "CoordinatorChildPropertyChanged" }.Contains(s)),
                ViewModelTemplate = "CoordinatorFirewallSettingsTemplate",
                GetSettingsModel = () => this.DtoProxy.CoordinatorFirewallSettings
            };
            // Fills the firewall type list for the coordinator node type before the tab is added.
            coordinatorFirewallSettingsViewModel.InitializeFirewallTypeListByNode(NodeType.Coordinator);
            coordinatorFirewallSettingsViewModel.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Coordinator_Firewall_Options.htm" : null;
            // The dirty check also sets HasError as a side effect, so each time it runs it
            // refreshes the error flag on the tab.
            coordinatorFirewallSettingsViewModel.CheckIsDirty = () =>
            {
                // HasError is true only when the firewall is used, its type is Coordinator and
                // CoordinatorName is empty or whitespace; an error makes the tab report not dirty.
                var current = coordinatorFirewallSettingsViewModel.CurrentCoordinator;
                var settings = current.CoordinatorFirewallSettings.Settings;

                // для екрана
                coordinatorFirewallSettingsViewModel.HasError = settings.UseFirewall && settings.FirewallType == FirewallType.Coordinator
                    && string.IsNullOrWhiteSpace(coordinatorFirewallSettingsViewModel.CoordinatorName);
                // Example: UseFirewall true, type Coordinator, name "  " gives HasError true and
                // returns false; with a name set and one changed property it returns true.
                return !coordinatorFirewallSettingsViewModel.HasError && coordinatorFirewallSettingsViewModel.ChangedProperties.Any();
            };

            this.AddChildView(coordinatorFirewallSettingsViewModel);
        }

        /// <summary>
        /// Создает настройки для вкладки с сетевым экраном клиента за координатором.
        /// </summary>
        private void InitializeWorkstationFirewallSettings()
        {
            // Same setup as the coordinator firewall tab but bound to WorkstationFirewallSettings
            // and disabled when the view is read-only; the initializer's dirty check is again
            // replaced below.
            workstationBehindIpServerFirewallSettingViewModel = new WorkstationBehindIpServerFirewallSettingViewModel(Context)
            {
                Name = Wnc.WorkstationFirewall,
                Description = Wnc.WorkstationSetting,
                GroupName = SettingsGroupName,
                CheckIsDirty = () =>
                    this.ChangedProperties.Any(
                        s => new List<string> { "WorkstationChildPropertyChanged" }.Contains(s)),
                ViewModelTemplate = "WorkstationBehindIPServerFirewallSettingsTemplate",
                GetSettingsModel = () => this.DtoProxy.WorkstationFirewallSettings,
                EnabledInReadOnlyState = false
            };
            // Fills the firewall type list for the workstation node type.
            workstationBehindIpServerFirewallSettingViewModel.InitializeFirewallTypeListByNode(NodeType.Workstation);
            workstationBehindIpServerFirewallSettingViewModel.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Coordinator_Firewall_Options_Client.htm" : null;
            // The error rule matches the coordinator tab: the firewall is used, its type is
            // FirewallType.Coordinator and CoordinatorName is blank, here read from the
            // workstation settings.
            workstationBehindIpServerFirewallSettingViewModel.CheckIsDirty = () =>
            {
                var current = workstationBehindIpServerFirewallSettingViewModel.CurrentCoordinator;
                var settings = current.WorkstationFirewallSettings.Settings;

                // для екрана
                workstationBehindIpServerFirewallSettingViewModel.HasError = settings.UseFirewall && settings.FirewallType == FirewallType.Coordinator
                    && string.IsNullOrWhiteSpace(workstationBehindIpServerFirewallSettingViewModel.CoordinatorName);
                // Dirty only when there is no error and at least one property of this tab changed;
                // otherwise false.
                return !workstationBehindIpServerFirewallSettingViewModel.HasError && workstationBehindIpServerFirewallSettingViewModel.ChangedProperties.Any();
            };

            this.AddChildView(workstationBehindIpServerFirewallSettingViewModel);
        }

        /// <summary>
        /// Создает настройки для вкладки со связями с группами узлов.
        /// </summary>
        private void InitLinkedNetworkGroups()
        {
            // Configures the tab with links to node groups; it sets no EnabledInReadOnlyState, and
            // its read-only behaviour comes from OnReadOnlyChanged.
            this.linkedNetworkGroups.GroupName = PropertiesGroupName;
            this.linkedNetworkGroups.Description = Wnc.LinkedNetworkGroups2;
            this.linkedNetworkGroups.Name = Wnc.LinksWithNetworkGroups;

            // Создание доступно только для своего координатора.
            var ownNetwork = ViewModel.service.GetOwnNetwork();
            // Same test as isOwnCoordinator but made through DtoProxy and a second service call;
            // for a foreign coordinator Commands is not assigned here.
            if (ownNetwork.Id == DtoProxy.NetworkId)
            {
                this.linkedNetworkGroups.Commands = new List<ICommand>
                {
                    new CreateLinkNetworkNodeWithNetworkGroupCommand
                    {
                        // The dialog title is the resource text directly followed by the
                        // coordinator name.
                        Name = Wnc.add2,
                        DialogTitle = Wnc.NetworkGroupsNotLinkedWithClient + DtoProxy.Name,
                        WarningDescription = Wnc.AllNetworkGroupsAlreadyLinked
                    },
                    new DeleteLinkNetworkNodeWithNetworkGroupCommand
                    {
                        Name = Wnc.Remove
                    }
                };
            }

            // Only two columns are touched: NetworkName is made invisible and ObjectDescription
            // visible; every other column keeps its default state, unlike the other grids here,
            // which hide unmatched columns.
            this.linkedNetworkGroups.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name == "NetworkName")
                    {
                        column.SetInvisibleState();
                    }

                    if (column.Name == "ObjectDescription")
                    {
                        column.SetVisibleState();
                    }
                }
            };

            this.linkedNetworkGroups.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Links_with_Host_Groups.htm" : null;

            this.AddChildView(this.linkedNetworkGroups);
        }

        /// <summary>
        /// Создает настройки для вкладки с межсетевыми каналами на шлюзе.
        /// </summary>
        private void InitTrustedNetworks()
        {
            // Configures the inter-network channels tab as a view-only list with no commands,
            // selection or checking, and no help topic.
            this.trustedNetworks.Name = Wnc.InternetworkChannels;
            this.trustedNetworks.Description = Wnc.TrustedNetworksForGateway;
            this.trustedNetworks.GroupName = PropertiesGroupName;
            this.trustedNetworks.CheckIsDirty = null;
            this.trustedNetworks.EnabledInReadOnlyState = false;
            // OnReadOnlyChanged never touches this list, so checking and selection stay off in
            // both modes.
            this.trustedNetworks.UseCheckingBehavior = false;
            this.trustedNetworks.IsSelectionEnabled = false;
            // Columns are placed by DisplayIndex 1 to 6: NetworkType, NetworkName, Number,
            // TrustedGateCoordinatorName, SoftwareType, NetworkDescription; the last two start
            // hidden, and unlisted columns are hidden and kept out of the context menu.
            this.trustedNetworks.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("NetworkType"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        // Only NetworkType is locked against hiding; the other listed columns keep
                        // their default CanChangeVisibility.
                        column.DisplayIndex = 1;
                    }
                    else if (column.Name.Equals("NetworkName"))
                    {
                        column.IsVisible = true;
                        column.DisplayIndex = 2;
                    }
                    else if (column.Name.Equals("Number"))
                    {
                        column.IsVisible = true;
                        column.DisplayIndex = 3;
                    }
                    else if (column.Name.Equals("TrustedGateCoordinatorName"))
                    {
                        column.IsVisible = true;
                        // An empty template name replaces any template the column brings, so the
                        // gateway coordinator name shows as plain text.
                        column.TemplateName = string.Empty;
                        column.DisplayIndex = 4;
                    }
                    else if (column.Name.Equals("SoftwareType"))
                    {
                        column.IsVisible = false;
                        column.DisplayIndex = 5;
                    }
                    else if (column.Name.Equals("NetworkDescription"))
                    {
                        column.IsVisible = false;
                        column.TemplateName = string.Empty;
                        column.DisplayIndex = 6;
                    }
                    else
                    {
                        column.IsVisible = false;
                        column.ShowInContextMenu = false;
                    }
                }
            };

            this.AddChildView(this.trustedNetworks);
        }

        /// <summary>
        /// Создает настройки для вкладки с клиентами за координатором.
        /// </summary>
        private void InitWorkstations()
        {
            // Configures the clients tab the same way as the endpoints tab, with WorkstationDto
            // creation and a client help topic for an own coordinator.
            this.workstations.Name = Wnc.Clients2;
            this.workstations.Description = Wnc.ClientsAfterCoordinator;
            this.workstations.GroupName = PropertiesGroupName;
            this.workstations.CheckIsDirty = null;
            this.workstations.EnabledInReadOnlyState = false;
            this.workstations.Commands = new List<ICommand>
            {
                new CreateObjectCommand<WorkstationDto>
                {
                    Name = Wnc.create2,
                    IsSetupAfterCreation = false,
                    SetViewBehaviorDelegate = viewModel =>
                    {
                         // Only a WorkstationViewModel gets this coordinator preset and the
                         // template list hidden; any other view model is left as created.
                         var edit = viewModel as WorkstationViewModel;
                         if (edit != null)
                         {
                            var temp = edit;
                            temp.SelectedCoordinatorId = this.DtoProxy.Id;

                            // Для клиентов не показываем сформированы ли роли для КШ.
                            edit.HideApplicableTemplatesList = true;
                         }
                    }
                },
                new DeleteWorkstationCommand
                {
                    Name = Wnc.delete
                }
            };

            // Same column rules as the endpoints grid: name fixed, address optional, description
            // and inner network id hidden but selectable.
            this.workstations.SetColumnsDelegate = columns =>
            {
                string[] ipColums = { "NetworkAddress" };
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.TemplateName = "NodeNameTemplate";
                    }
                    else if (ipColums.Any(c => c.Equals(column.Name)))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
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
            };

            this.workstations.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Coordinator_Clients.htm" : null;

            this.AddChildView(this.workstations);
        }

        /// <summary>
        /// Создает настройки для вкладки со связями с узлами.
        /// </summary>
        private void InitLinkedNodes()
        {
            // Configures the node links tab: a row filter, commands for an own coordinator only,
            // ordered columns, and a rule for which links can be deleted.
            this.linkedNodes.Name = Wnc.NodeLinks;
            this.linkedNodes.Description = Wnc.NetworkNodesWithCreatedLinks;
            this.linkedNodes.GroupName = PropertiesGroupName;
            this.linkedNodes.CheckIsDirty = null;
            // Rows whose LinkStatus is NotSet are hidden; any other status is shown.
            this.linkedNodes.Filter = dtoModel =>
            {
                if (dtoModel.LinkStatus == LinkStatus.NotSet)
                {
                    return false;
                }

                return true;
            };

            // Создание доступно только для своего координатора.
            var ownNetwork = ViewModel.service.GetOwnNetwork();
            // Commands are assigned only when the coordinator's network is the own one; both stay
            // enabled in read-only state.
            if (ownNetwork.Id == DtoProxy.NetworkId)
            {
                this.linkedNodes.Commands = new List<ICommand>
                {
                    new CreateLinkCommandWithDisableNetworkSelector<NetworkNodeDto, NetworkNodeDto>
                    {
                        // The dialog title is formatted with the coordinator name to list nodes a
                        // link can be made with.
                        Name = Wnc.add5,
                        EnabledInReadOnlyState = true,
                        DialogTitle = string.Format(Wnc.NetworkNodesWithWhichItsNeedEstablishConnection, DtoProxy.Name)
                    },
                    new DeleteNetworkNodeLinkCommand
                    {
                        Name = Wnc.Remove,
                        EnabledInReadOnlyState = true
                    }
                };
            }

            // Columns are placed by DisplayIndex 0 to 7: NodeType, NodeName, InnerNetworkId,
            // NetworkName, LinkStatus, NetworkNumber, ObjectDescription, UpdateDateTime; unlisted
            // columns are hidden and kept out of the menu.
            this.linkedNodes.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("NodeType"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 0;
                        column.TemplateName = "NccNodeTypeTemplate";
                    }
                    else if (column.Name.Equals("NodeName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.CanFilter = true;
                        // NodeName can be filtered, and the filter is mapped onto the Name field.
                        column.MappedColumnName = "Name";
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 1;

                        // при TemplateName = "NodeNameTemplate" перестает сохранятся ширина колонки
                        column.TemplateName = null;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.DisplayIndex = 2;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("NetworkName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 3;
                    }
                    else if (column.Name.Equals("LinkStatus"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 4;
                    }
                    else if (column.Name.Equals("NetworkNumber"))
                    {
                        // NetworkNumber gets the hidden state while still keeping its place at
                        // index 5.
                        column.SetHiddenState();
                        column.DisplayIndex = 5;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 6;
                    }
                    else if (column.Name.Equals("UpdateDateTime"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 7;
                    }
                    else
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
                    }
                }
            };
            // A link can be deleted only when TechnicalLinkReasons is None; a link held by any
            // technical reason cannot be removed from this tab.
            this.linkedNodes.CanDelete = dtoModel => dtoModel.TechnicalLinkReasons == TechnicalLinkReasons.None;

            this.linkedNodes.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Links_with_Hosts.htm" : null;

            this.AddChildView(this.linkedNodes);
        }

        /// <summary>
        /// Создает настройки для вкладки с группами хостовых узлов.
        /// </summary>
        private void InitNetworkGroups()
        {
            // Configures the node groups tab; its add and remove commands are assigned whether or
            // not the coordinator is own, unlike the linked nodes and linked groups tabs.
            this.networkGroups.Name = Wnc.NodeGroups;
            this.networkGroups.Description = Wnc.NodeGroupsWithCoordinator;
            this.networkGroups.GroupName = PropertiesGroupName;
            this.networkGroups.CheckIsDirty = null;
            this.networkGroups.EnabledInReadOnlyState = false;
            this.networkGroups.Commands = new List<ICommand>
            {

                new RegisterNetworkGroupsInNodeCommand
                {
                    // The dialog title is formatted with the coordinator name to list groups not
                    // yet linked with it.
                    Name = Wnc.add6,
                    DialogTitle =
                        string.Format(
                            Wnc
                                .NetworkGroupsWhichAreNotLinkedWithCoordinator,
                            DtoProxy.Name)
                },
                new DeleteNetworkGroupsRegistrationFromNodeCommand
                {
                    Name = Wnc.Remove
                }
            };

            // Same visibility rules as the channels grid, without the network address column.
            this.networkGroups.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.TemplateName = "NodeNameTemplate";
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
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
            };

            this.networkGroups.HelpTopicIdentifier = this.isOwnCoordinator ? "Working_with_Host_Groups.htm" : null;

            this.AddChildView(this.networkGroups);
        }

        /// <summary>
        /// Создает настройки для вкладки с пользователями.
        /// </summary>
        private void InitRegisteredUsers()
        {
            // Configures the users tab; it stays enabled when the view is read-only, while
            // OnReadOnlyChanged switches its selection and checking.
            this.registeredUsers.Name = Wnc.Users2;
            this.registeredUsers.Description = Wnc.CoordinatorUsers;
            this.registeredUsers.GroupName = PropertiesGroupName;
            this.registeredUsers.CheckIsDirty = null;
            this.registeredUsers.EnabledInReadOnlyState = true;
            // Adds a register command and a link delete command that warns before removing the
            // selected users.
            this.registeredUsers.Commands = new List<ICommand>
            {
                new RegisterUsersOnNodeCommand
                {
                    Name = Wnc.add
                },
                new DeleteLinkCommand
                {
                    Name = Wnc.Remove,
                    WarningDescription =
                        Wnc.deleteSelectedUsers
                }
            };

            // ObjectName is fixed and shown with the node name template; description and inner
            // network id start hidden but selectable; all other columns are hidden and left out of
            // the menu.
            this.registeredUsers.SetColumnsDelegate = columns =>
            {
                foreach (GridColumnModel column in columns)
                {
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.TemplateName = "NodeNameTemplate";
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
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
            };

            // The users help topic is attached only for an own coordinator.
            this.registeredUsers.HelpTopicIdentifier = this.isOwnCoordinator ? "Properties_Host_Users.htm" : null;

            this.AddChildView(this.registeredUsers);
        }
    }
}
