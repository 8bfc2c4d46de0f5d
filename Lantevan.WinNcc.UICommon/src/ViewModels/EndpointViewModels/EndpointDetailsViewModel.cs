/*
 * Builds the edit view for an endpoint's properties as a set of child tabs and keeps those tabs in
 * step with change events. The constructor first records whether the endpoint belongs to the own
 * network. It then creates the five collection tabs and loads their queries through
 * RefreshChildQueries, and only after that configures and adds every tab in a fixed order. The
 * tabs are general properties, links, linked groups, users, groups, applied tasks, addresses,
 * firewall and tunnelling, plus DNS and WINS tabs for an own endpoint. OnEventsOccured later
 * clears checked rows or reloads particular tabs, depending on which entity or association
 * changed. Collections must exist before any Init method or RefreshChildQueries touches them.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.EndpointViewModels
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.FirewallSettings;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Attributes;
    using Lantevan.WinNcc.UICommon.Commands;
    using Lantevan.WinNcc.UICommon.DataLoaders;
    using Lantevan.WinNcc.UICommon.Enums;
    using Lantevan.WinNcc.UICommon.Properties;
    using Lantevan.WinNcc.UICommon.ViewModels.AppliedTaskTemplateViewModels;
    using Lantevan.WinNcc.EventHandling.Common;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;

    /// <summary>
    ///     Класс ViewModel конечного узла.
    /// </summary>
    [ObjectOperationModel("EndpointProperties", ImageName = "imgEndpoint", ObjectType = typeof(EndpointDto), OperationType = OperationType.Edit)]
    public class EndpointDetailsViewModel : NetworkNodeDetailsViewModel
    {
        #region Константы

        /// <summary>
        /// Имя группы вкладок с общими настройками конечного узла.
        /// </summary>
        private const string PropertiesGroupName = "PropertiesGroupName";

        #endregion

        #region Поля

        /// <summary>
        ///     Значение, показывающее, является ли ViewModel ViewModel собственного конечного узла.
        /// </summary>
        private readonly bool isOwnEndpoint;

        /// <summary>
        ///     Закладка применённых заданий.
        /// </summary>
        private AppliedTaskListForNetworkNodeViewModel appliedTasks;

        /// <summary>
        ///     ViewModel закладки "Firewall" конечного узла.
        /// </summary>
        private EndpointFirewallSettingsViewModel firewallViewModel;

        /// <summary>
        /// ViewModel закладки "Настройки туннелирования" конечного узла.
        /// </summary>
        private EndpointTunnelSettingsViewModel endpointTunnelSettingsViewModel;

        /// <summary>
        ///     Закладка "Связанные группы узлов".
        /// </summary>
        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> linkedNetworkGroups;

        /// <summary>
        ///     Закладка "Связи" ViewModel конечного узла.
        /// </summary>
        private CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject> linkedNodes;

        /// <summary>
        ///     Закладка "Группы узлов" ViewModel конечного узла.
        /// </summary>
        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> networkGroups;

        /// <summary>
        ///     Закладка "Зарегистрированные пользователи" ViewModel конечного узла.
        /// </summary>
        private QueryCollectionViewModel<UserDto, QueryLinkObject> registeredUsers;

        #endregion

        #region Конструкторы

        /// <summary>
        ///     Инициализирует новый экземпляр класса <see cref="EndpointDetailsViewModel" />.
        /// </summary>
        /// <param name="model">Контекст Dto объекта "конечный узел".</param>
        /// <exception cref="ArgumentNullException">Выбрасывается, если контекст Dto объекта - null.</exception>
        public EndpointDetailsViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // The null check runs only after the base constructor has already been handed the same
            // argument. A null model stops construction here with ArgumentNullException, before
            // any tab is created.
            if (model == null)
            {
                throw new ArgumentNullException(Resources.ModelObjectCantBeNull);
            }

            // The as cast gives null when Value is not an EndpointDto. In that case isOwnEndpoint
            // keeps its default false, so every help topic below stays null and the DNS and WINS
            // tabs are not added.
            EndpointDto endpointDto = model.Value as EndpointDto;
            if (endpointDto != null)
            {
                // Calls the service once and compares the own network Id with the endpoint's
                // NetworkId. The result is stored in a readonly field, so it stays fixed for the
                // life of this view model even if the DTO's network changes later.
                this.isOwnEndpoint = ViewModel.service.GetOwnNetwork().Id == endpointDto.NetworkId;
            }

            // InitCollections must come first: the Init methods called from InitChildrenViews set
            // properties on the collection objects it creates, and would throw
            // NullReferenceException on unassigned fields if the order were swapped.
            this.InitCollections();
            this.InitChildrenViews();
        }

        #endregion

        #region Методы

        /// <summary>
        /// Метод, вызываемый при появлении событий об изменении объектов.
        /// </summary>
        /// <param name="sender"> Объект, чей метод обработки событий вызвал данный метод. </param>
        /// <param name="args"> Аргументы с информацией о событиях. </param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // если Context == null, то ViewModel еще не был проинициализирован и в данном методе нет необходимости
            if (this.Context == null)
            {
                // A null Context means construction has not finished, so the tab fields may still
                // be unset. Returning here keeps the calls below from dereferencing them.
                return;
            }

            // если изменилась сущность "Группа узлов", сбрасываем выделенные строки
            if (args.EventsData.OfType<CompositeObjectEventData>().Any(a => a.EntityType == DomainModel.NetworkGroup))
            {
                // Any composite object event whose entity type is NetworkGroup triggers this,
                // whether or not the group is linked to this node. So an edit to any group clears
                // the checked rows of the linked groups tab and reloads it.
                this.linkedNetworkGroups.ClearCheckedItemsWithRefresh();
            }

            // если изменилась связь текущего узла с другими объектами
            CompositeAssociationEventData[] associations =
                args
                .EventsData
                .OfType<CompositeAssociationEventData>()
                .Where(arg => arg.ObjectIdentifiers.Contains(this.DtoProxy.Id) &&
                    arg.EntityType == DomainModel.Endpoint).ToArray();

            // если изменилась связь "Узел -> Пользователь", сбрасываем выделенные строки в таблице "Зарегистрированные пользователи"
            if (associations.Any(x => x.AssociationType == AssociationType.Collective))
            {
                // The associations array holds only events whose entity type is Endpoint and whose
                // identifiers include this node's Id. It is materialized once with ToArray, so the
                // three checks reuse it instead of re-filtering EventsData. A Collective
                // association means the node-to-user link changed, so the users tab is cleared and
                // reloaded.
                this.registeredUsers.ClearCheckedItemsWithRefresh();
            }

            // если изменилась связь "Узел -> Группа узлов", сбрасываем выделенные строки в таблицах "Группы узлов"
            if (associations.Any(x => x.AssociationType == AssociationType.NetworkNodeWithNetworkGroup))
            {
                // Node-to-group association changes reset the "Node groups" tab only. The "Linked
                // node groups" tab is handled by the entity-type check above, not by this
                // association type.
                this.networkGroups.ClearCheckedItemsWithRefresh();
            }

            // если изменилась связь в туннелировании
            if (associations.Any(x => x.AssociationType == AssociationType.CoordinatorWithTunnelIPRange))
            {
                // Tunnel range association changes do not clear checked rows. Instead they reload
                // the tunnelling tab's own context, which was created in InitTunnels during
                // construction.
                this.endpointTunnelSettingsViewModel.Context.Refresh();
            }
        }

        /// <summary>
        ///     Обновить данные содержащихся в текущем представлении моделей представления.
        /// </summary>
        protected override void RefreshChildQueries()
        {
            // отбираем привязанных к текущему узлу только пользователей
            this.registeredUsers.QueryOfDefaultDataLoader = new QueryLinkObject
                                                    {
                                                        AssociationType = CrossType.Collective,
                                                        SourceType = DomainModel.Endpoint,
                                                        TargetType = DomainModel.User,
                                                        IsLinked = true,
                                                        SourceId = this.DtoProxy.Id
                                                    };
            // A new QueryLinkObject is assigned on every call, so the Network filter is set on a
            // fresh Filters collection and repeated refreshes do not stack old filters. The filter
            // narrows linked users to the node's network by NetworkId.
            this.registeredUsers.QueryOfDefaultDataLoader.Filters["Network"] = this.DtoProxy.NetworkId;
            // Refresh loads the users with the query that was just built. The query carries
            // SourceId and the network filter, both taken from DtoProxy at the time of this call.
            this.registeredUsers.Refresh();

            // отбираем ТОЛЬКО связи с текущим узлом
            QueryObject query = new QueryObject
                                {
                                    TargetType = DomainModel.NetworkNodesLink
                                };

            // The node Id is set on both FirstNetworkNode and SecondNetworkNode, because a link
            // can name this node at either end. How the two conditions combine is decided by the
            // arguments passed to the Filter constructor.
            Filter filter = new Filter(false, true);
            filter.SetProperty("FirstNetworkNode", this.DtoProxy.Id, FilterOperator.Equals);
            filter.SetProperty("SecondNetworkNode", this.DtoProxy.Id, FilterOperator.Equals);
            query.Filters.SubFiltersList.Add(filter);

            // The query is attached before RefreshNetworksFilter, so that call sees the link query
            // built for this node and not one left from an earlier refresh.
            this.linkedNodes.QueryOfDefaultDataLoader = query;

            // обновляем фильтр с выбором конкретной сети и загружаем данные. Также обновляем фильтр выбора
            // всех сетей: 
            this.linkedNodes.RefreshNetworksFilter();

            // The query is read back from linkedNodes after RefreshNetworksFilter rather than
            // reusing the local variable. This way the new loader gets whatever query object the
            // collection holds at that point.
            QueryObject queryObject = this.linkedNodes.QueryOfDefaultDataLoader;
            // Removing all loaders before adding one means repeated calls leave exactly one
            // NetworkNodeLinksWithNetworkSelectionDataLoader. That loader gets both the node Id
            // and the current query.
            this.linkedNodes.RemoveAllDataLoaders();
            this.linkedNodes.AddDataLoader(new NetworkNodeLinksWithNetworkSelectionDataLoader(
                this.DtoProxy.Id, 
                queryObject));

            // The factory builds the linked-groups query from the node Id and its NetworkId.
            // Refresh then loads it immediately with these values.
            this.linkedNetworkGroups.QueryOfDefaultDataLoader =
                QueryObjectFactory.GetQueryLinkObjectForLinkedNetworkGroups(
                    this.DtoProxy.Id,
                    this.DtoProxy.NetworkId);
            this.linkedNetworkGroups.Refresh();

            // формируем
            this.appliedTasks.QueryOfDefaultDataLoader = new QueryObject { TargetType = DomainModel.AppliedTaskTemplate };

            // The applied task query is also rebuilt on each call, and its NetworkNode filter is
            // keyed to this node's Id before loading.
            this.appliedTasks.QueryOfDefaultDataLoader.Filters["NetworkNode"] = this.DtoProxy.Id;

            // загружаем
            this.appliedTasks.Refresh();

            // Node groups use a different factory method than linked groups, though it takes the
            // same two inputs: node Id and NetworkId.
            this.networkGroups.QueryOfDefaultDataLoader = QueryObjectFactory.GetQueryLinkObjectForNetworkGroups(
                this.DtoProxy.Id,
                this.DtoProxy.NetworkId);
            this.networkGroups.Refresh();
        }

        /// <summary>
        ///     Инициализировать закладку применённых заданий.
        /// </summary>
        private void InitAppliedTasks()
        {
            // Only labels and the group name are set here. The query and the load were already
            // done by RefreshChildQueries during InitCollections.
            this.appliedTasks.Description = Resources.RolesOfEndpoint;
            this.appliedTasks.Name = Resources.NodeRoles;
            this.appliedTasks.GroupName = PropertiesGroupName;

            // Added after the groups tab because InitChildrenViews calls InitAppliedTasks after
            // InitNetworkGroups.
            this.AddChildView(this.appliedTasks);
        }

        /// <summary>
        ///     Инициализировать дочерние представления.
        /// </summary>
        private void InitChildrenViews()
        {
            // The general properties tab is the first child added and is the one marked IsSelected
            // and IsInEditMode. Its help topic is set only for an own endpoint and is null
            // otherwise.
            this.AddChildView(
                new EndpointViewModel(this.Context)
                    {
                        HelpTopicIdentifier = this.isOwnEndpoint ? "Properties_Client_General.htm" : null, 
                        Name = Resources.MainProperties, 
                        Description = Resources.MainPropertiesOfEndpoint, 
                        GroupName = PropertiesGroupName, 
                        IsInEditMode = true, 
                        IsSelected = true
                    });

            // These run in this order, so their AddChildView calls follow the sequence links,
            // linked groups, users, groups, applied tasks. Each one needs its collection field
            // already created by InitCollections.
            this.InitLinkedNodes();
            this.InitLinkedNetworkGroups();
            this.InitRegisteredUsers();
            this.InitNetworkGroups();
            this.InitAppliedTasks();
            // The addresses tab goes under SettingsGroupName rather than PropertiesGroupName.
            // EnabledInReadOnlyState is set to true for it.
            this.AddChildView(
                new NetworkNodeAddressesViewModel(this.Context)
                    {
                        HelpTopicIdentifier =
                            this.isOwnEndpoint ? "Properties_IP-Addresses_Host.htm" : null, 
                        GroupName = SettingsGroupName, 
                        Description = Resources.CoordinatorExtranetSettings,
                        EnabledInReadOnlyState = true
                    });

            // Firewall and tunnelling are added after the addresses tab and, like it, go into
            // SettingsGroupName.
            this.InitializeCoordinatorFirewallSettings();
            this.InitTunnels();

            // инициализируем вкладки dns и wins серверов только для своего узла
            if (this.isOwnEndpoint)
            {
                // DNS and WINS server tabs are added only when isOwnEndpoint is true. They are
                // missing for endpoints of other networks and for a model whose value was not an
                // EndpointDto.
                this.AddDnsServersTab(Resources.DnsServersOnEndpointDescription);
                this.AddWinsServersTab(Resources.WinsServersOnEndpointDescription);
            }
        }

        /// <summary>
        ///     Инициализировать все коллекции в ViewModel.
        /// </summary>
        private void InitCollections()
        {
            // Every collection is built on this view model's Context with a null second argument,
            // and CheckIsDirty is set to null on each.
            this.registeredUsers = new QueryCollectionViewModel<UserDto, QueryLinkObject>(this.Context, null) { CheckIsDirty = null };
            this.linkedNodes = new CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject>(this.Context, null) { CheckIsDirty = null };
            this.appliedTasks = new AppliedTaskListForNetworkNodeViewModel(this.Context) { CheckIsDirty = null };
            this.networkGroups = new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(this.Context, null) { CheckIsDirty = null };
            this.linkedNetworkGroups = new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(this.Context, null) { CheckIsDirty = null };

            // RefreshChildQueries runs inside the constructor, before any tab is labelled or
            // added. So the first load uses the DtoProxy Id and NetworkId present at construction.
            this.RefreshChildQueries();
        }

        /// <summary>
        ///     Инициализировать закладку "Firewall".
        /// </summary>
        private void InitializeCoordinatorFirewallSettings()
        {
            // GetSettingsModel is a lambda, so it reads DtoProxy.CoordinatorFirewallSettings each
            // time it is called, not once here. The CheckIsDirty set in this initializer is
            // replaced a few lines below.
            this.firewallViewModel = new EndpointFirewallSettingsViewModel(this.Context)
                {
                    Name = Resources.Firewall,
                    Description = Resources.FirewallSetting,
                    GroupName = SettingsGroupName,
                    CheckIsDirty = () => this.ChangedProperties.Any(s => new List<string> { "EndpointChildPropertyChanged" }.Contains(s)),
                    ViewModelTemplate = "CoordinatorFirewallSettingsTemplate",
                    GetSettingsModel = () => this.DtoProxy.CoordinatorFirewallSettings
                };

            // The firewall type list is filled for NodeType.Coordinator, which matches the
            // CoordinatorFirewallSettings that this tab edits.
            this.firewallViewModel.InitializeFirewallTypeListByNode(NodeType.Coordinator);

            // As with the other tabs, the firewall help topic is set only for an own endpoint.
            this.firewallViewModel.HelpTopicIdentifier = this.isOwnEndpoint ? "Properties_Coordinator_Firewall_Options.htm" : null;

            // This dirty check also sets HasError as a side effect, so each evaluation revalidates
            // the tab. For example, with UseFirewall true, FirewallType StaticNAT and a
            // CoordinatorName of spaces, HasError becomes true and the check returns false even
            // when properties changed. With UseFirewall false, HasError is false and the result
            // depends only on ChangedProperties.
            this.firewallViewModel.CheckIsDirty = () =>
            {
                EndpointDto currentEndpoint = this.firewallViewModel.CurrentEndpoint;
                // The delegate assumes CurrentEndpoint, its CoordinatorFirewallSettings and their
                // Settings are all non-null whenever it is invoked. None of them is checked.
                BaseFirewallSettings firewallSettings = currentEndpoint.CoordinatorFirewallSettings.Settings;
                this.firewallViewModel.HasError =
                    firewallSettings.UseFirewall &&
                    firewallSettings.FirewallType == FirewallType.StaticNAT &&
                    string.IsNullOrWhiteSpace(this.firewallViewModel.CoordinatorName);

                // Returns true only when there is no validation error and at least one property
                // changed.
                return !this.firewallViewModel.HasError && this.firewallViewModel.ChangedProperties.Any();
            };

            this.AddChildView(this.firewallViewModel);
        }

        /// <summary>
        ///     Инициализировать закладку "Связанные группы узлов"
        /// </summary>
        private void InitLinkedNetworkGroups()
        {
            // The service is called again here, and the test uses DtoProxy.NetworkId instead of
            // the isOwnEndpoint field.
            this.linkedNetworkGroups.GroupName = PropertiesGroupName;
            this.linkedNetworkGroups.Description = Resources.LinkedNetworkGroups2;
            this.linkedNetworkGroups.Name = Resources.LinksWithNetworkGroups;

            // в своей сети разрешаем только добавить и удалять данные
            NetworkDto ownNetwork = ViewModel.service.GetOwnNetwork();

            // отображаем кнопки только если узел своей сети
            if (ownNetwork.Id == this.DtoProxy.NetworkId)
            {
                // Add and remove commands are assigned only for nodes of the own network. For
                // other nodes, Commands is left as the collection already had it.
                this.linkedNetworkGroups.Commands = new List<ICommand>
                                                        {
                                                            new CreateLinkNetworkNodeWithNetworkGroupCommand
                                                                {
                                                                    // The dialog title is the resource text joined
                                                                    // directly to the node name, with no format
                                                                    // placeholder.
                                                                    Name = Resources.add2,
                                                                    DialogTitle =
                                                                        Resources.NetworkGroupsNotLinkedWithClient
                                                                        + this.DtoProxy.Name,
                                                                    WarningDescription =
                                                                        Resources.AllNetworkGroupsAlreadyLinked
                                                                }, 
                                                            new DeleteLinkNetworkNodeWithNetworkGroupCommand
                                                                {
                                                                    Name = Resources.Remove
                                                                }
                                                        };
            }

            // Only two columns are touched: NetworkName is hidden and ObjectDescription is shown.
            // Every other column keeps the state the grid gave it.
            this.linkedNetworkGroups.SetColumnsDelegate =
                delegate(ColumnModelCollection columns)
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

            // Added after the links tab, as called from InitChildrenViews.
            this.AddChildView(this.linkedNetworkGroups);
        }

        /// <summary>
        ///     Инициализировать закладку "Связи".
        /// </summary>
        private void InitLinkedNodes()
        {
            // Labels and group name only. The query and loader for this tab are built in
            // RefreshChildQueries.
            this.linkedNodes.GroupName = PropertiesGroupName;
            this.linkedNodes.Description = Resources.NetworkNodesWithCreatedLinks;
            this.linkedNodes.Name = Resources.NodeLinks;

            // в своей сети разрешаем только добавить и удалять данные
            NetworkDto ownNetwork = ViewModel.service.GetOwnNetwork();
            // Same own-network test as for linked groups. Link editing commands appear only for
            // nodes of the own network.
            if (ownNetwork.Id == this.DtoProxy.NetworkId)
            {
                this.linkedNodes.Commands = new List<ICommand>
                                                {
                                                    new CreateLinkCommandWithDisableNetworkSelector<NetworkNodeDto, NetworkNodeDto>
                                                        {
                                                            // The title is formatted with the node name. Both
                                                            // commands have EnabledInReadOnlyState set to true.
                                                            Name = Resources.add5,
                                                            DialogTitle =
                                                                string.Format(
                                                                    Resources.NetworkNodesWithWhichItsNeedEstablishConnection, 
                                                                    this.DtoProxy.Name), 
                                                            EnabledInReadOnlyState = true
                                                        }, 
                                                    new DeleteNetworkNodeLinkCommand
                                                        {
                                                            Name = Resources.Remove,
                                                            EnabledInReadOnlyState = true
                                                        }
                                                };
            }

            // Rows whose LinkStatus is DisabledInOwnNetwork are filtered out, and every other
            // status stays visible.
            this.linkedNodes.Filter = dtoModel => { return dtoModel.LinkStatus != LinkStatus.DisabledInOwnNetwork; };

            // Each column falls into exactly one branch of this chain. A column name with no
            // branch lands in the final else and is hidden.
            this.linkedNodes.SetColumnsDelegate =
                delegate(ColumnModelCollection columns)
                    {
                        foreach (GridColumnModel column in columns)
                        {
                            // NodeType is forced visible at display index 0, cannot be hidden by
                            // the user, and is drawn with the node type template.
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
                                // NodeName is fixed visible at index 1 and can be filtered.
                                // MappedColumnName links it to Name, and any template is cleared.
                                column.IsVisible = true;
                                column.CanChangeVisibility = false;
                                column.CanFilter = true;
                                column.MappedColumnName = "Name";
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 1;
                                column.TemplateName = null;
                            }
                            else if (column.Name.Equals("InnerNetworkId"))
                            {
                                // InnerNetworkId starts hidden at index 2, but the user can turn
                                // it on from the context menu.
                                column.IsVisible = false;
                                column.CanChangeVisibility = true;
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 2;
                            }
                            else if (column.Name.Equals("NetworkName"))
                            {
                                column.IsVisible = true;
                                column.CanChangeVisibility = false;
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 3;
                            }
                            else if (column.Name.Equals("NetworkNumber"))
                            {
                                // NetworkNumber is put into hidden state and given display index
                                // 6.
                                column.SetHiddenState();
                                column.DisplayIndex = 6;
                            }
                            else if (column.Name.Equals("LinkStatus"))
                            {
                                // LinkStatus is fixed visible at index 5, so the user cannot hide
                                // it.
                                column.IsVisible = true;
                                column.CanChangeVisibility = false;
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 5;
                            }
                            else if (column.Name.Equals("UpdateDateTime"))
                            {
                                // UpdateDateTime starts hidden at index 6, and the user can switch
                                // it on.
                                column.IsVisible = false;
                                column.CanChangeVisibility = true;
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 6;
                            }
                            else if (column.Name.Equals("ObjectDescription"))
                            {
                                // ObjectDescription starts hidden at index 7, and the user can
                                // switch it on.
                                column.IsVisible = false;
                                column.CanChangeVisibility = true;
                                column.ShowInContextMenu = true;
                                column.DisplayIndex = 7;
                            }
                            else
                            {
                                // Any column not named above is hidden, cannot be shown by the
                                // user and is left out of the context menu. A new column therefore
                                // stays invisible until it gets its own branch.
                                column.IsVisible = false;
                                column.CanChangeVisibility = false;
                                column.ShowInContextMenu = false;
                            }
                        }
                    };

            // A link can be deleted only when TechnicalLinkReasons is zero. Any non-zero value,
            // meaning at least one technical reason, blocks deletion.
            this.linkedNodes.CanDelete =
                dtoModel => { return dtoModel.TechnicalLinkReasons == 0; };

            // The help topic is set only for an own endpoint.
            this.linkedNodes.HelpTopicIdentifier = this.isOwnEndpoint ? "Properties_Links_with_Hosts.htm" : null;
            this.AddChildView(this.linkedNodes);
        }

        /// <summary>
        ///     Инициализировать закладку "Группы узлов".
        /// </summary>
        private void InitNetworkGroups()
        {
            this.networkGroups.Name = Resources.NodeGroups;
            // Unlike the users and addresses tabs, this tab sets EnabledInReadOnlyState to false.
            this.networkGroups.EnabledInReadOnlyState = false;
            this.networkGroups.Description = Resources.GroupsOfNodesInWhichEndpointIs;
            this.networkGroups.GroupName = PropertiesGroupName;
            this.networkGroups.CheckIsDirty = null;
            // These commands are assigned with no own-network check, unlike the two link tabs.
            this.networkGroups.Commands = new List<ICommand>
                                                  {
                                                      new RegisterNetworkGroupsInNodeCommand
                                                          {
                                                              Name = Resources.@add,
                                                              DialogTitle =
                                                                  string.Format(
                                                                        Resources
                                                                               .GroupsOfNodesInWhichNetworkNodeAreNotRegistered, 
                                                                        this.DtoProxy.Name)
                                                          }, 
                                                      new DeleteNetworkGroupsRegistrationFromNodeCommand
                                                          {
                                                              Name = Resources.Remove
                                                          }
                                                  };

            // ObjectName is fixed visible with the node name template. InnerNetworkId and
            // ObjectDescription start hidden but the user can toggle them, and any other column is
            // hidden and left out of the context menu.
            this.networkGroups.SetColumnsDelegate =
                delegate(ColumnModelCollection columns)
                    {
                        foreach (GridColumnModel column in columns)
                        {
                            if (column.Name.Equals("ObjectName"))
                            {
                                column.CanChangeVisibility = false;
                                column.IsVisible = true;
                                column.ShowInContextMenu = true;
                                column.TemplateName = "NodeNameTemplate";
                            }
                            else if (column.Name.Equals("InnerNetworkId"))
                            {
                                column.CanChangeVisibility = true;
                                column.IsVisible = false;
                                column.ShowInContextMenu = true;
                            }
                            else if (column.Name.Equals("ObjectDescription"))
                            {
                                column.CanChangeVisibility = true;
                                column.IsVisible = false;
                                column.ShowInContextMenu = true;
                            }
                            else
                            {
                                column.CanChangeVisibility = false;
                                column.IsVisible = false;
                                column.ShowInContextMenu = false;
                            }
                        }
                    };

            // Added after the users tab and before applied tasks.
            this.AddChildView(this.networkGroups);
        }

        /// <summary>
        ///     Инициализировать закладку "Зарегистрированные пользователи".
        /// </summary>
        private void InitRegisteredUsers()
        {
            this.registeredUsers.Name = Resources.Users2;
            this.registeredUsers.Description = Resources.UsersOfEndpoint;
            this.registeredUsers.GroupName = PropertiesGroupName;
            // EnabledInReadOnlyState is true for this tab, and its register and delete commands
            // are added with no network check.
            this.registeredUsers.EnabledInReadOnlyState = true;
            this.registeredUsers.Commands = new List<ICommand>
                                                    {
                                                        new RegisterUsersOnNodeCommand
                                                            {
                                                                // Removal goes through DeleteLinkCommand, which
                                                                // carries a warning that the selected users will be
                                                                // removed from the node.
                                                                Name = Resources.add
                                                            }, 
                                                        new DeleteLinkCommand
                                                            {
                                                                Name = Resources.Remove,
                                                                WarningDescription =
                                                                    Resources.SelectedUsersWillBeDeletedFromNode
                                                            }
                                                    };

            // Uses the same column scheme as the groups tab: ObjectName fixed visible, two columns
            // the user can toggle, and every other column hidden.
            this.registeredUsers.SetColumnsDelegate =
                delegate(ColumnModelCollection columns)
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
                            else if (column.Name.Equals("InnerNetworkId"))
                            {
                                column.IsVisible = false;
                                column.CanChangeVisibility = true;
                                column.ShowInContextMenu = true;
                            }
                            else if (column.Name.Equals("ObjectDescription"))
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

            // Added after the linked groups tab and before the groups tab.
            this.AddChildView(this.registeredUsers);
        }

        /// <summary>
        /// метод инициализирует вкладку Туннелирование
        /// </summary>
        private void InitTunnels()
        {
            // The tunnelling tab is kept in a field, not just added, because OnEventsOccured
            // reloads its Context when tunnel range associations change.
            this.endpointTunnelSettingsViewModel = new EndpointTunnelSettingsViewModel(this.Context)
            {
                HelpTopicIdentifier = this.isOwnEndpoint ? "Properties_Coordinator_Tunneling.htm" : null, 
                Name = Resources.Tunnelling, 
                Description = Resources.TunnelledConnectionsSetting, 
                GroupName = SettingsGroupName, 
            };

            // This is the last tab added for every node. DNS and WINS are added after it only for
            // an own endpoint.
            this.AddChildView(this.endpointTunnelSettingsViewModel);
        }

        #endregion
    }
}
