/*
 * Builds the view model for one network and the six child collections shown beneath it:
 * coordinators, workstations, users, divisions, network node groups and DNS segments. The
 * constructor first creates the collections and points their queries at this network's id, then
 * configures each one with a name, icon, template, selection mode, commands, actions, help topic
 * and column rules, and adds it as a child view. Column rules run as delegates that read ReadOnly
 * each time they run. Network statistics are fetched lazily from the service and cached until an
 * incoming event or UpdateNetworkStatistics clears the cache and raises a change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Helpers;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представление Сети
    /// </summary>
    /// <seealso cref="Lantevan.WinNcc.UICommon.ViewModels.NetworkViewModelBase" />
    public class NetworkViewModel : NetworkViewModelBase
    {
        /// <summary>
        /// Признак того, что это сеть текущего устройства
        /// </summary>
        private readonly bool isOwnNetwork;

        /// <summary>
        /// Координаторы
        /// </summary>
        private CountedCoordinatorCollectionViewModel<QueryObject> coordinators;

        /// <summary>
        /// Подразделения
        /// </summary>
        private CountedCollectionViewModel<DivisionDto, QueryObject> divisions;

        /// <summary>
        /// Сегменты DNS
        /// </summary>
        private CountedCollectionViewModel<DnsSegmentDto, QueryObject> dnsSegments;

        /// <summary>
        /// Группы узлов сети
        /// </summary>
        private CountedCollectionViewModel<NetworkGroupDto, QueryObject> networkGroups;

        /// <summary>
        /// Статистика сети
        /// </summary>
        private NetworkStatisticsDto networkStatistics;

        /// <summary>
        /// Пользователи
        /// </summary>
        private CountedCollectionViewModel<UserDto, QueryObject> users;

        /// <summary>
        /// Клиентские рабочие места
        /// </summary>
        private CountedCollectionViewModel<WorkstationDto, QueryObject> workstations;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст модели</param>
        public NetworkViewModel(IModelContext<BaseDto> context) : base(context)
        {
            // The runtime type is already the derived type while this base constructor runs, so
            // the check is true only for an OwnNetworkViewModel that is not also a
            // TrustedNetworkViewModel. It must be set before the Init methods below, which read it
            // to pick help topics.
            this.isOwnNetwork = this is OwnNetworkViewModel && !(this is TrustedNetworkViewModel);

            // DtoProxy is read once here and used only for its IsOwnNetwork flag, which decides
            // the template and selection mode below.
            var network = DtoProxy;

            // Must come before the Init calls: they go through the collection properties, which
            // return these fields and would be null until InitCollections fills them.
            InitCollections();
            Icon = ResourceHelper.GetResource<ImageSource>("imgNetworkInformation");

            // For an own network the children get "CommandCollectionTemplate" with Extended
            // (multi-row) selection; for any other network they get
            // "NetworkElementCollectionTemplate" with Single selection.
            string templateName = network.IsOwnNetwork ? "CommandCollectionTemplate" : "NetworkElementCollectionTemplate";
            DataGridSelectionMode selectionMode = network.IsOwnNetwork ? DataGridSelectionMode.Extended : DataGridSelectionMode.Single;

            // The order of these calls is the order in which AddChildView registers the child
            // collections.
            InitCoordinators(templateName, selectionMode);
            InitWorkstations(templateName, selectionMode);
            InitUsers(templateName, selectionMode);
            InitDivisions(templateName, selectionMode);
            InitNetworkGroups(templateName, selectionMode);
            InitDnsSegments(templateName, selectionMode);
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkViewModel"/>.
        /// </summary>
        /// <param name="model">Сеть</param>
        public NetworkViewModel(NetworkDto model) : this(ContextFactory.GetContextForDto(model))
        {
        }

        /// <summary>
        /// Координаторы
        /// </summary>
        /// <value>Координаторы</value>
        public CountedCollectionViewModel<NetworkNodeDto, QueryObject> Coordinators
        {
            get { return coordinators; }
        }

        /// <summary>
        /// Подразделения
        /// </summary>
        /// <value>Подразделения</value>
        public CountedCollectionViewModel<DivisionDto, QueryObject> Divisions
        {
            get { return divisions; }
        }

        /// <summary>
        /// Сегменты DNS
        /// </summary>
        /// <value>Сегменты DNS</value>
        public CountedCollectionViewModel<DnsSegmentDto, QueryObject> DnsSegments
        {
            get { return dnsSegments; }
        }

        /// <summary>
        /// Группы узлов сети
        /// </summary>
        /// <value>Группы узлов сети</value>
        public CountedCollectionViewModel<NetworkGroupDto, QueryObject> NetworkGroups
        {
            get { return networkGroups; }
        }

        /// <summary>
        /// Статистика сети
        /// </summary>
        /// <value>Статистика сети</value>
        public NetworkStatisticsDto NetworkStatistics
        {
            get
            {
                // A null field means "not loaded or invalidated"; a null result from the service
                // is therefore not cached and the service is asked again on the next read.
                if (networkStatistics == null)
                {
                    // The query uses the id of the context's current value, so the statistics
                    // always belong to the network this view model was built for.
                    networkStatistics = ViewModel.service.GetNetworkStatistics(Context.Value.Id);
                }

                return networkStatistics;
            }
        }

        /// <summary>
        /// Пользователи
        /// </summary>
        /// <value>Пользователи</value>
        public CountedCollectionViewModel<UserDto, QueryObject> Users
        {
            get { return users; }
        }

        /// <summary>
        /// Клиентские рабочие места
        /// </summary>
        /// <value>Клиентские рабочие места</value>
        public CountedCollectionViewModel<WorkstationDto, QueryObject> Workstations
        {
            get { return workstations; }
        }

        /// <summary>
        /// Возвращает строку, представляющую объект типа <see cref="T:Object" />.
        /// </summary>
        /// <returns>
        /// Строка, представляющая объект типа <see cref="T:System.Object" />.
        /// </returns>
        public override string ToString()
        {
            // Produces the type name and network number joined by an underscore, for example
            // "NetworkViewModel_5" for network number 5.
            return string.Format("{0}_{1}", GetType().Name, Network.Number);
        }

        /// <summary>
        /// Возвращает дочернее представление выбранной модели представления
        /// </summary>
        /// <returns>Дочернее представление выбранной модели представления</returns>
        protected override IViewModel GetSelectedChild()
        {
            // When the network row itself is selected it is its own selected child; otherwise the
            // base class searches the child views.
            if (IsSelected)
            {
                return this;
            }

            return base.GetSelectedChild();
        }

        /// <summary>
        /// Evento that occured on event. 
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="VipNetEventArgs"/> instance containing the event data.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // OfType is deferred, so this sequence is only enumerated by the Any call in the
            // condition below.
            var compositeEvents = args.EventsData.OfType<CompositeObjectEventData>();

            // Statistics are invalidated when any composite object event arrives, or when a base
            // composite event concerns the network entity; both enum values are cast to long so
            // they are compared by their numeric values.
            if (compositeEvents.Any() ||
                args.EventsData.OfType<BaseCompositeEvent>()
                    .Any(compositeEvent => (long)compositeEvent.EntityType == (long) DomainModel.Network))
            {
                // Clearing the cache and then notifying makes bindings read NetworkStatistics
                // again, which triggers a fresh service call in the getter.
                networkStatistics = null;
                Notify(() => NetworkStatistics);
            }
        }

        /// <summary>
        /// Обновление статистики сети
        /// </summary>
        protected void UpdateNetworkStatistics()
        {
            // Same invalidation as the event handler, made available to derived classes that need
            // the statistics reloaded after their own changes.
            networkStatistics = null;
            Notify(() => NetworkStatistics);
        }

        /// <summary>
        /// Валидация свойства
        /// </summary>
        /// <param name="columnName">Имя свойства, которое нужно проверить</param>
        /// <returns>Строка с ошибкой валидации, либо null, если ошибка не обнаружена</returns>
        protected override string ValidateProperty(string columnName)
        {
            // Only the network name is validated; any other column name returns null, meaning no
            // error.
            if (columnName == "NetworkName")
            {
                // Checking for null or whitespace first also keeps the Length check below from
                // running on a null name.
                if (string.IsNullOrWhiteSpace(NetworkName))
                {
                    return Resources.NetworkNameCantBeEmpty;
                }

                // The limit is inclusive: a 254-character name passes and a 255-character name
                // returns the length error.
                if (NetworkName.Length > 254)
                {
                    return Resources.NetworkNameLengthCantExceed254Symbols;
                }    
            }

            return null;
        }

        /// <summary>
        /// Инициализация дочерних коллекций
        /// </summary>
        private void InitCollections()
        {
            // Each collection shares this view model's context; coordinators, divisions and
            // network groups use specialised collection types, the rest use the generic counted
            // collection.
            users = new CountedCollectionViewModel<UserDto, QueryObject>(Context);
            coordinators = new CountedCoordinatorCollectionViewModel<QueryObject>(Context);

            divisions = new CountedDivisionCollectionViewModel<QueryObject>(Context);
            workstations = new CountedCollectionViewModel<WorkstationDto, QueryObject>(Context);
            networkGroups = new CountedNetworkGroupCollectionViewModel<QueryObject>(Context);
            dnsSegments = new CountedCollectionViewModel<DnsSegmentDto, QueryObject>(Context);

            // Gives each collection a query filtered by this network's id and loads it; DNS
            // segments are not covered there and are loaded in InitDnsSegments.
            RefreshChildQueries();
        }

        /// <summary>
        /// Инициализация коллекции координаторов
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitCoordinators(string templateName, DataGridSelectionMode selectionMode)
        {
            // Setup goes through the Coordinators property, which exposes the coordinator
            // collection as a counted collection of NetworkNodeDto; the column delegate below is
            // assigned through the field itself.
            Coordinators.Name = Resources.Coordinators2;

            Coordinators.SelectionMode = selectionMode;
            Coordinators.ViewModelTemplate = templateName;
            Coordinators.Icon = ResourceHelper.GetResource<ImageSource>("imgCoordinator");

            // Runs per column set and reads ReadOnly at call time, so switching read-only mode
            // changes the result the next time columns are set up.
            coordinators.SetColumnsDelegate = columns =>
            {
                var visibleColumns = new[] { "NetworkName" };
                var hiddenColumnsInReadOnly = new[] { "ReadableLastStateChange", "ReadableSummaryKeyInfoState", "SoftwareUpdateType", "SoftwareUpdateVersion", "SoftwareUpdateStatus", "SoftwareUpdateStatusDate" };

                var alwaysHiddenColumns = new[] { "InnerNetworkId" };
                var visibleInReadOnlyColumns = new[] { "ObjectDescription", "TunnelsCount" };
                var visibleCoordinatorColumns = new[] { "NodeType" };

                foreach (var column in columns)
                {
                    // NetworkName is always made invisible, and in read-only mode the
                    // state-change, key-info and software-update columns are too; this branch wins
                    // over all the others.
                    if (visibleColumns.Any(s => s.Equals(column.Name)) || (ReadOnly && hiddenColumnsInReadOnly.Any(s => s.Equals(column.Name))))
                    {
                        column.SetInvisibleState();
                    }
                    else if (alwaysHiddenColumns.Any(s => s.Equals(column.Name)))
                    {
                        // InnerNetworkId gets the hidden state in every mode.
                        column.SetHiddenState();
                    }
                    else
                    {
                        // ObjectDescription and TunnelsCount are made visible only in read-only
                        // mode, while NodeType is made visible in both modes; any column matched
                        // by no rule keeps whatever state it already had. For example, with
                        // ReadOnly false, TunnelsCount gets no state change here but still
                        // receives its template below.
                        if (ReadOnly && visibleInReadOnlyColumns.Any(s => s.Equals(column.Name)))
                        {
                            column.SetVisibleState();
                        }
                        else if (visibleCoordinatorColumns.Any(x => x == column.Name))
                        {
                            column.SetVisibleState();
                        }
                    }

                    // Template and sort settings are applied regardless of which visibility branch
                    // ran above.
                    if (column.Name.Equals("TunnelsCount"))
                    {
                        column.TemplateName = "TunnelsCountTemplate"; 
                    }
                    if (column.Name.Equals("NodeType"))
                    {
                        // NodeType is sorted by a separate sort-value property instead of its
                        // displayed text.
                        column.SortValuePropertyName = "NodeTypeSortValue";
                    }
                    
                }
            };

            // A new list is built from the shared command set, so later changes to this
            // collection's list do not touch UICommandManager.CoordinatorCommands.
            Coordinators.Commands = new List<ICommand>(UICommandManager.CoordinatorCommands);
            Coordinators.Actions = CoordinatorActions.Create(Coordinators);
            Coordinators.ShowItemsContextMenu = true;
            // Every collection update raises a change notification for "CoordinatorsCount" so
            // bound counters are read again.
            Coordinators.CollectionUpdated += (sender, e) => Notify("CoordinatorsCount");
            // Own networks link to the coordinator configuration help page; other networks,
            // including trusted ones, use the partner networks page.
            Coordinators.HelpTopicIdentifier = isOwnNetwork ? "Configuring_Coordinator.htm" : "Partner_Networks_View.htm";

            AddChildView(Coordinators);
        }

        /// <summary>
        /// Инициализация коллекции подразделений
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitDivisions(string templateName, DataGridSelectionMode selectionMode)
        {
            // Divisions are configured like the other collections, and their column rules apply in
            // every mode because they do not read ReadOnly.
            Divisions.Name = Resources.Divisions2;
            Divisions.SelectionMode = selectionMode;
            Divisions.ViewModelTemplate = templateName;
            Divisions.Icon = ResourceHelper.GetResource<ImageSource>("imgNetworkUsersGroup");
            Divisions.Actions = DivisionActions.Create(Divisions);
            Divisions.Commands = new List<ICommand>(UICommandManager.DivisionCommands);
            Divisions.ShowItemsContextMenu = true;

            // Three tiers: ObjectName and RegisteredUsersCount visible, ObjectDescription and
            // InnerNetworkId hidden, every other column invisible.
            Divisions.SetColumnsDelegate = (columns) =>
            {
                var visibleColumns = new[] { "ObjectName", "RegisteredUsersCount" };
                var visibleInContextMenuColumns = new[] { "ObjectDescription", "InnerNetworkId" };

                foreach (var column in columns)
                {
                    if (visibleColumns.Any(c => c.Equals(column.Name)))
                    {
                        column.SetVisibleState();
                    }
                    else if (visibleInContextMenuColumns.Any(c => c.Equals(column.Name)))
                    {
                        column.SetHiddenState();
                    }
                    else
                    {
                        column.SetInvisibleState();
                    }

                    // The name column cannot be toggled off and is drawn with the shared node name
                    // template.
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.CanChangeVisibility = false;
                        column.TemplateName = "NodeNameTemplate";
                    }
                }
            };

            // Own networks link to the user groups page, other networks to the partner networks
            // page.
            Divisions.HelpTopicIdentifier = isOwnNetwork ? "Working_with_User_Groups.htm" : "Partner_Networks_View.htm";

            AddChildView(Divisions);
        }

        /// <summary>
        /// Инициализация коллекции сегментов DNS
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitDnsSegments(string templateName, DataGridSelectionMode selectionMode)
        {
            // The total comes from a service call that takes no network id, unlike the coordinator
            // counter, which is bound to this network.
            DnsSegments.TotalCounter = () => ViewModel.service.GetDnsSegmentsCount();

            DnsSegments.Name = Resources.DnsSegments;
            DnsSegments.SelectionMode = selectionMode;
            DnsSegments.ViewModelTemplate = templateName;
            DnsSegments.Icon = ResourceHelper.GetResource<ImageSource>("imgDnsSegment");
            DnsSegments.Actions = DnsSegmentsActions.Create(DnsSegments);
            DnsSegments.Commands = new List<ICommand>(UICommandManager.DnsSegmentCommands.AsEnumerable());
            DnsSegments.ShowItemsContextMenu = true;
            // With EnabledInReadOnlyState set to false this collection is marked as disabled while
            // the view is read-only; network groups use the same setting.
            DnsSegments.EnabledInReadOnlyState = false;
            // The load query has no Network.Id filter, unlike the other collections' queries built
            // in RefreshChildQueries.
            DnsSegments.QueryOfDefaultDataLoader = new QueryObject()
                                                   {
                                                       TargetType = DomainModel.DnsSegment,
                                                       IsDeepLoad = false
                                                   };
            // Only own networks get a help topic; for any other network it is null. The page is
            // the same one network groups use.
            DnsSegments.HelpTopicIdentifier = isOwnNetwork ? "Working_with_Host_Groups.htm" : null;

            AddChildView(DnsSegments);

            // Loaded here because RefreshChildQueries, which loads the other collections, does not
            // set up DNS segments.
            DnsSegments.Refresh();
        }

        /// <summary>
        /// Инициализация коллекции групп узлов сети
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitNetworkGroups(string templateName, DataGridSelectionMode selectionMode)
        {
            NetworkGroups.Name = Resources.NodeGroups;
            NetworkGroups.SelectionMode = selectionMode;
            NetworkGroups.ViewModelTemplate = templateName;
            NetworkGroups.Icon = ResourceHelper.GetResource<ImageSource>("imgNetworkGroup");
            NetworkGroups.Actions = NetworkGroupActions.Create(NetworkGroups);
            NetworkGroups.Commands = new List<ICommand>(UICommandManager.NetworkGroupCommands.AsEnumerable());
            NetworkGroups.ShowItemsContextMenu = true;
            NetworkGroups.EnabledInReadOnlyState = false;
            
            // Same three tiers as divisions, with NetworkNodesCount as the second always-visible
            // column.
            NetworkGroups.SetColumnsDelegate = (columns) =>
            {
                var visibleColumns = new[] { "ObjectName", "NetworkNodesCount" };
                var visibleInContextMenuColumns = new[] { "ObjectDescription", "InnerNetworkId" };

                foreach (var column in columns)
                {
                    if (visibleColumns.Any(c => c.Equals(column.Name)))
                    {
                        column.SetVisibleState();
                    }
                    else if (visibleInContextMenuColumns.Any(c => c.Equals(column.Name)))
                    {
                        column.SetHiddenState();
                    }
                    else
                    {
                        column.SetInvisibleState();
                    }

                    if (column.Name.Equals("ObjectName"))
                    {
                        column.CanChangeVisibility = false;
                        column.TemplateName = "NodeNameTemplate";
                    }
                }
            };

            // Null for networks other than the own network, so those networks get no help topic
            // here.
            NetworkGroups.HelpTopicIdentifier = isOwnNetwork ? "Working_with_Host_Groups.htm" : null;

            AddChildView(NetworkGroups);
        }

        /// <summary>
        /// Инициализация коллекции пользователей
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitUsers(string templateName, DataGridSelectionMode selectionMode)
        {
            Users.Name = Resources.Users2;

            Users.SelectionMode = selectionMode;
            Users.ViewModelTemplate = templateName;
            Users.Icon = ResourceHelper.GetResource<ImageSource>("imgUser");
            // Own networks link to the user options page, other networks to the partner networks
            // page.
            Users.HelpTopicIdentifier = isOwnNetwork ? "Configuring_User_Options.htm" : "Partner_Networks_View.htm";
            
            // Here the view is added before actions, commands and column rules are set, whereas
            // coordinators, divisions and network groups are added only after they are fully
            // configured.
            AddChildView(Users);

            Users.Actions = UserActions.Create(Users);
            Users.Commands = new List<ICommand>(UICommandManager.UserCommands);
            Users.ShowItemsContextMenu = true;
            // Raises a change notification for "UsersCount" whenever the user list is updated.
            Users.CollectionUpdated += (sender, e) => Notify("UsersCount");

            // Unlike the other collections, the column flags are set directly instead of through
            // the Set...State helpers.
            Users.SetColumnsDelegate = columns =>
            {
                var visibleColumns = new[] { "ObjectName" };

                foreach (var column in columns)
                {
                    if (visibleColumns.Any(c => c.Equals(column.Name)))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;

                        if (column.Name.Equals("ObjectName"))
                        {
                            column.TemplateName = "NodeNameTemplate";
                            // This overrides the CanChangeVisibility set to true just above, so
                            // only the name column is shown and cannot be hidden.
                            column.CanChangeVisibility = false;
                        }
                    }
                    else if (column.Name.Equals("ObjectDescription") || column.Name.Equals("InnerNetworkId"))
                    {
                        // Description and internal id start hidden but can be switched on from the
                        // context menu.
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                    }
                    else
	                {
                        // Every other column is hidden, cannot be toggled and does not appear in
                        // the context menu.
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
	                }
                }
            };
        }

        /// <summary>
        /// Инициализация клиентских рабочих мест
        /// </summary>
        /// <param name="templateName">Название шаблона модели представления</param>
        /// <param name="selectionMode">Режим выделения элементов коллекции</param>
        private void InitWorkstations(string templateName, DataGridSelectionMode selectionMode)
        {
            Workstations.Name = Resources.Clients2;
            Workstations.SelectionMode = selectionMode;
            Workstations.ViewModelTemplate = templateName;
            Workstations.Icon = ResourceHelper.GetResource<ImageSource>("imgWorkstation");
            Workstations.Commands = new List<ICommand>(UICommandManager.WorkstationCommands);
            Workstations.HelpTopicIdentifier = isOwnNetwork ? "Configuring_Client.htm" : "Partner_Networks_View.htm";

            // As with users, the view is added before actions, column rules and the update handler
            // are attached.
            AddChildView(Workstations);

            Workstations.Actions = WorkstationActions.Create(Workstations);
            Workstations.ShowItemsContextMenu = true;
            // Raises a change notification for "WorkstationsCount" whenever the workstation list
            // is updated.
            Workstations.CollectionUpdated += (sender, e) => Notify("WorkstationsCount");
        
            // The first pass sets display order and flags for known columns, and the read-only
            // pass after it can override them; columns named in neither keep their existing
            // settings.
            Workstations.SetColumnsDelegate = columns =>
            {
                // These are the columns that the read-only pass at the end of the loop forces
                // hidden, locked and out of the context menu.
                var hiddenColumnsInReadOnly = new[]
                                                  {
                                                      "ReadableLastStateChange", "ReadableSummaryKeyInfoState",
                                                      "NetworkNodeTypeString", "CoordinatorName", "ValidationResult", "SoftwareUpdateType",
                                                      "SoftwareUpdateVersion", "SoftwareUpdateStatus", "SoftwareUpdateStatusDate"
                                                  };

                foreach (var column in columns)
                {
                    // ObjectName is at display index 1, always visible and cannot be hidden.
                    if (column.Name.Equals("ObjectName"))
                    {
                        column.DisplayIndex = 1;
                        column.TemplateName = "NodeNameTemplate";
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = false;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
                    {
                        column.DisplayIndex = 2;
                        column.IsVisible = false;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("NetworkNodeAddress"))
                    {
                        column.DisplayIndex = 3;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("CoordinatorName"))
                    {
                        column.DisplayIndex = 4;
                        // Only this column gets a new display name, which stays in place even when
                        // read-only mode hides the column.
                        column.DisplayName = Resources.Coordinator;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("ReadableSummaryKeyInfoState"))
                    {
                        column.DisplayIndex = 5;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("ReadableLastStateChange"))
                    {
                        column.DisplayIndex = 5;
                        column.IsVisible = true;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.DisplayIndex = 6;
                        column.IsVisible = false;
                        column.ShowInContextMenu = true;
                        column.CanChangeVisibility = true;
                    }
                    else if (column.Name.Equals("ValidationResult"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                        // This index is far above the 1 to 6 given to the other columns here.
                        column.DisplayIndex = 10005;
                    }
                    else if (column.Name == "NetworkName" || column.Name == "NodeType")
                    {
                        // The network name and node type columns are hidden from the grid and from
                        // the context menu, and cannot be switched on.
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
                    }

                    // Runs after the chain above for every column, so in read-only mode it
                    // overrides it; for example CoordinatorName, set visible at index 4, ends up
                    // hidden with all flags false.
                    if (ReadOnly)
                    {
                        if (hiddenColumnsInReadOnly.Any(s => s.Equals(column.Name)))
                        {
                            column.IsVisible = false;
                            column.ShowInContextMenu = false;
                            column.CanChangeVisibility = false;
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Обновление запросов в дочерних коллекциях
        /// </summary>
        private void RefreshChildQueries()
        {
            // Every filter below uses this single id, taken from the DTO proxy of this network.
            int networkId = DtoProxy.Id;

            // Each default loader gets a fresh shallow query for its entity type (IsDeepLoad
            // false), is filtered by network id and then refreshed.
            Users.QueryOfDefaultDataLoader = new QueryObject()
                                                 {
                                                     TargetType = DomainModel.User,
                                                     IsDeepLoad = false
                                                 };

            Users.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            Users.Refresh();

            // Clears whatever loaders the collection holds before the two network-specific ones
            // are added, so only these two feed it.
            Coordinators.RemoveAllDataLoaders();

            // Coordinators are loaded from two sources, network nodes and coordinators, both
            // filtered by the same network id.
            var networkCoordinatorQuery = new QueryObject()
                 {
                     TargetType = DomainModel.NetworkNode,
                     IsDeepLoad = false
                 };

            networkCoordinatorQuery.Filters["Network.Id"] = networkId;

            var serverCoordinatorQuery = new QueryObject()
            {
                TargetType = DomainModel.Coordinator,
                IsDeepLoad = false
            };

            serverCoordinatorQuery.Filters["Network.Id"] = networkId;

            // Both loaders produce NetworkNodeDto items for the one collection.
            Coordinators.AddDataLoader(new QueryObjectDataLoader<NetworkNodeDto, QueryObject>() { Query = networkCoordinatorQuery });
            Coordinators.AddDataLoader(new QueryObjectDataLoader<NetworkNodeDto, QueryObject>() { Query = serverCoordinatorQuery });
            Coordinators.Refresh();

            Workstations.QueryOfDefaultDataLoader = new QueryObject()
                                                        {
                                                            TargetType = DomainModel.Workstation,
                                                            IsDeepLoad = false
                                                        };

            Workstations.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            Workstations.Refresh();

            Divisions.QueryOfDefaultDataLoader = new QueryObject()
                                                 {
                                                     TargetType = DomainModel.Division,
                                                     IsDeepLoad = false
                                                 };

            Divisions.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            Divisions.Refresh();

            // Network groups take their base query from the factory instead of building one here;
            // only the network filter is added.
            NetworkGroups.QueryOfDefaultDataLoader = QueryObjectFactory.GetQueryObjectForNetworkGroups();
            NetworkGroups.QueryOfDefaultDataLoader.Filters["Network.Id"] = networkId;
            NetworkGroups.Refresh();

            // The lambda captures networkId, so the coordinator total always counts this network
            // through the service, while the other collections are counted through a
            // QueryForCount.
            Coordinators.TotalCounter = () => ViewModel.service.GetCoordinatorAndEnpointCount(networkId);

            // Count queries are separate objects from the load queries: they set only the target
            // type and the network filter, not IsDeepLoad.
            Users.QueryForCount = new QueryObject() { TargetType = DomainModel.User };
            Users.QueryForCount.Filters["Network.Id"] = networkId;
            
            Workstations.QueryForCount = new QueryObject() { TargetType = DomainModel.Workstation };
            Workstations.QueryForCount.Filters["Network.Id"] = networkId;
            
            Divisions.QueryForCount = new QueryObject() { TargetType = DomainModel.Division };
            Divisions.QueryForCount.Filters["Network.Id"] = networkId;

            // The count query for network groups also comes from the factory, as a separate object
            // from the load query, so each carries its own filter.
            NetworkGroups.QueryForCount = QueryObjectFactory.GetQueryObjectForNetworkGroups();
            NetworkGroups.QueryForCount.Filters["Network.Id"] = networkId;
        }
    }
}
