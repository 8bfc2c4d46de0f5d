/*
 * Builds the tabbed property editor for a workstation node. The constructor first decides whether
 * the node belongs to the own network. It then creates five query-backed collections, points their
 * queries at the node, and attaches them as child tabs together with the general, address and
 * firewall views. RefreshChildQueries rebuilds every collection query from DtoProxy, so it needs
 * all five collections to exist before it runs. Incoming events refresh only the collections they
 * touch, and a change of the read-only flag switches selection and checkbox behaviour. A context
 * refresh rebinds the firewall settings children to the new workstation data.
 */
using Unity;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.DataLoaders;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.AppliedTaskTemplateViewModels;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель представления "Сетевой узел"
    /// </summary>
    [ObjectOperationModel("ClientProperties2", OperationType.Edit, typeof(WorkstationDto), ImageName = "imgWorkstation")]
    public class WorkstationDetailsViewModel : NetworkNodeDetailsViewModel
    {
        /// <summary>
        /// Group name shared by the property tabs of this view; the address and firewall tabs use
        /// SettingsGroupName instead, so the two sets are grouped apart.
        /// </summary>
        private const string PropertiesGroupName = "PropertiesGroupName";
        /// <summary>
        /// Set only in the constructor, before any child view is built; it decides whether help
        /// topic identifiers are filled in and whether the DNS and WINS tabs are added.
        /// </summary>
        private readonly bool isOwnWorkstation;
        private AppliedTaskListForNetworkNodeViewModel appliedTasks;
        /// <summary>
        /// Holds the network groups linked to this node through QueryObjectFactory's linked-groups
        /// query; its commands exist only for nodes of the own network.
        /// </summary>
        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> linkedNetworkGroups;
        private CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject> linkedNodes;
        /// <summary>
        /// Holds the groups the node is registered in; unlike linkedNetworkGroups, it always gets
        /// add and remove commands.
        /// </summary>
        private QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject> networkGroups;
        private QueryCollectionViewModel<UserDto, QueryLinkObject> registeredUsers;

        /// <summary>
        /// Инициализирует новый экземпляр класса WorkstationDetailsViewModel
        /// </summary>
        /// <param name="model">Контекст модели редактирования</param>
        public WorkstationDetailsViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // Rejects a missing model context before any collection or child view is created from
            // it.
            if (model == null)
            {
                throw new ArgumentNullException(Resources.ModelObjectCantBeNull);
            }

            // Only a WorkstationDto value is compared with the own network; any other value leaves
            // isOwnWorkstation false, so the view gets no help topics and no DNS or WINS tabs.
            if (model.Value is WorkstationDto)
            {
                var workstationDto = (WorkstationDto)model.Value;
                // For example, if the own network Id is 7 and the workstation's NetworkId is 7,
                // the flag is true; a NetworkId of 12 makes it false.
                isOwnWorkstation = ViewModel.service.GetOwnNetwork().Id == workstationDto.NetworkId;
            }

            // InitCollections must run first because InitChildrenViews configures and adds the
            // collection fields it creates; in the reverse order those fields would still be null.
            InitCollections();
            InitChildrenViews();

            // The DNS and WINS server tabs are offered only for a workstation of the own network.
            if (isOwnWorkstation)
            {
                AddDnsServersTab(Resources.DnsServersOnWorkstationDescription);
                AddWinsServersTab(Resources.WinsServersOnWorkstationDescription);
            }
        }

        #region Overrides of ControllableViewModel

        /// <summary>
        /// Обработчик изменения контекста
        /// </summary>
        protected override void OnContextRefreshed()
        {
            // Only WorkstationFirewallsSettingsViewModel children are handled; their DTO children
            // still point at the settings objects of the previous context value, so they are
            // rebound here.
            foreach (
                var firewallSettingsViewModel in Children.OfType<WorkstationFirewallsSettingsViewModel>())
            {
                // Picks the children whose proxy is a FirewallSettingsDto for the workstation node
                // type; other children of the firewall view are left as they are.
                IEnumerable<DtoObjectViewModel> childModels = firewallSettingsViewModel.Children.OfType<DtoObjectViewModel>()
                    .Where(mdl => mdl.DtoProxy is FirewallSettingsDto && ((FirewallSettingsDto)mdl.DtoProxy).Settings.NodeType == NodeType.Workstation);

                foreach (var childModel in childModels)
                {
                    // Matches the refreshed workstation's settings to the child by
                    // ConfigurationType. This requires Context.Value to be a WorkstationDto. If no
                    // entry has that configuration type, FirstOrDefault yields null, and null is
                    // what the child receives.
                    FirewallSettingsDto firewallSettingsDto = ((WorkstationDto)Context.Value).FirewallSettings
                        .Where(fs => fs.Settings.ConfigurationType == ((FirewallSettingsDto)childModel.Context.Value).Settings.ConfigurationType)
                        .FirstOrDefault();

                    childModel.Context.Value = firewallSettingsDto;
                }
            }
        }

        /// <summary> Handles occurred events</summary>
        /// <param name="sender">The client composite event</param>
        /// <param name="args">The event data for composite event</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Without a context there is no node id to match events against, so every event is
            // ignored.
            if (Context == null)
            {
                return;
            }

            // Any composite object event about a network group to node link refreshes the linked
            // groups list and drops its checked items, whichever node the link concerns.
            if (args.EventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == DomainModel.NetworkGroupNodeLink))
            {
                linkedNetworkGroups.ClearCheckedItemsWithRefresh();
            }

            // Keeps only association events that mention this node's id and concern node links.
            // ToArray evaluates the filter once, because the two queries below read the result
            // again.
            var links = args.EventsData.OfType<CompositeAssociationEventData>().Where(arg =>
                arg.ObjectIdentifiers.Contains(this.DtoProxy.Id)
                && arg.EntityType == DomainModel.NetworkNodesLink).ToArray();

            // A collective association involving this node refreshes the registered users list and
            // drops its checked items.
            var updatedLinks = links.Where(x => x.AssociationType == AssociationType.Collective).ToList();
            if (updatedLinks.Any())
            {
                registeredUsers.ClearCheckedItemsWithRefresh();
            }

            //добавить можно только к выбранному узлу, поэтому из полученных связей можно взять только первую (она будет одна)
            var networkGroupAssociation = links.FirstOrDefault(x => x.AssociationType == AssociationType.NetworkNodeWithNetworkGroup);
            // Only the presence of such an association matters; the group list is refreshed once
            // however many are found.
            if (networkGroupAssociation != null)
            {
                networkGroups.ClearCheckedItemsWithRefresh();
            }
        }

        /// <summary>
        /// Обработчик изменения свойства IsReadOnly в родительской модели
        /// </summary>
        protected override void OnReadOnlyChanged()
        {
            // In read-only mode the three editable lists lose their checkboxes and allow only a
            // single selected row; in edit mode they get checkboxes and extended selection.
            // appliedTasks and networkGroups are not touched here.
            linkedNodes.UseCheckingBehavior = !ReadOnly;
            DataGridSelectionMode selectionMode = ReadOnly ? DataGridSelectionMode.Single : DataGridSelectionMode.Extended;
            linkedNodes.SelectionMode = selectionMode;

            registeredUsers.UseCheckingBehavior = !ReadOnly;
            registeredUsers.SelectionMode = selectionMode;

            linkedNetworkGroups.SelectionMode = selectionMode;
            linkedNetworkGroups.UseCheckingBehavior = !ReadOnly;
        }

        /// <summary>
        /// Инициализирует запросы для всех дочерних моделей
        /// </summary>
        protected override void RefreshChildQueries()
        {
            // Asks for users joined to this node by a collective link, with the node id as the
            // link source.
            registeredUsers.QueryOfDefaultDataLoader = new QueryLinkObject()
            {
                AssociationType = CrossType.Collective,
                SourceType = DomainModel.User,
                TargetType = DomainModel.NetworkNode,
                IsLinked = true,
                SourceId = DtoProxy.Id
            };

            // Restricts the users to the node's own network through the "Network" filter key.
            registeredUsers.QueryOfDefaultDataLoader.Filters["Network"] = DtoProxy.NetworkId;
            registeredUsers.Refresh();

            // The node-links query sets this node's id on both the FirstNetworkNode and the
            // SecondNetworkNode property of one sub-filter.
            var netnodeQuery = new QueryObject() { TargetType = DomainModel.NetworkNodesLink };
            var filter = new Filter(false, true);
            filter.SetProperty("FirstNetworkNode", DtoProxy.Id, FilterOperator.Equals);
            filter.SetProperty("SecondNetworkNode", DtoProxy.Id, FilterOperator.Equals);

            netnodeQuery.Filters.SubFiltersList.Add(filter);

            // The query is stored on the collection first so that RefreshNetworksFilter can act on
            // it.
            linkedNodes.QueryOfDefaultDataLoader = netnodeQuery;
            linkedNodes.RefreshNetworksFilter();
            // The query is read back after RefreshNetworksFilter, so the new loader is built from
            // the query as it stands after that call. All existing loaders are removed so that
            // only this node-specific loader feeds the list.
            QueryObject query = linkedNodes.QueryOfDefaultDataLoader;
            linkedNodes.RemoveAllDataLoaders();
            linkedNodes.AddDataLoader(new NetworkNodeLinksWithNetworkSelectionDataLoader(DtoProxy.Id, query));

            // The linked groups query is produced by QueryObjectFactory from the node id and
            // network id, then loaded at once.
            linkedNetworkGroups.QueryOfDefaultDataLoader = QueryObjectFactory
                .GetQueryLinkObjectForLinkedNetworkGroups(DtoProxy.Id, DtoProxy.NetworkId);
            linkedNetworkGroups.Refresh();

            // Applied task registrations are filtered to this node through the "NetworkNode"
            // filter key.
            appliedTasks.QueryOfDefaultDataLoader = new QueryObject
            {
                TargetType = DomainModel.AppliedTaskRegistration
            };
            appliedTasks.QueryOfDefaultDataLoader.Filters["NetworkNode"] = DtoProxy.Id;
            appliedTasks.Refresh();

            // Network groups use a separate factory query for the same node and network, so this
            // list differs from linkedNetworkGroups.
            networkGroups.QueryOfDefaultDataLoader = QueryObjectFactory.GetQueryLinkObjectForNetworkGroups(DtoProxy.Id, DtoProxy.NetworkId);
            networkGroups.Refresh();
        }

        #endregion

        #region Init Children ViewModel

        /// <summary>
        /// Инициализирует модель "Прикладные задачи" для редактирования
        /// </summary>
        private void InitAppliedTasks()
        {
            appliedTasks.Description = Resources.RolesOfClient;
            appliedTasks.Name = Resources.NodeRoles;
            appliedTasks.GroupName = PropertiesGroupName;
            // Help topics are set only for a workstation of the own network; other nodes get null.
            appliedTasks.HelpTopicIdentifier = isOwnWorkstation ? "Properties_Host_Roles.htm" : null;

            AddChildView(appliedTasks);
        }

        /// <summary> Инициализирует дочерние модели представления </summary>
        private void InitChildrenViews()
        {
            // The main properties view is created in edit mode and marked selected, so it is the
            // tab shown when the editor opens.
            AddChildView(new WorkstationViewModel(Context)
            {
                HelpTopicIdentifier = isOwnWorkstation ? "Properties_Client_General.htm" : null,
                Name = Resources.MainProperties,
                Description = Resources.MainPropertiesOfClient,
                GroupName = PropertiesGroupName,
                IsInEditMode = true,

                IsSelected = true
            });

            // The collection tabs are added in this order, after the main view and before the
            // address and firewall views.
            InitLinkedNodes();
            InitLinkedNetworkGroups();
            InitRegisteredUsers();
            InitNetworkGroups();
            InitAppliedTasks();

            // The addresses view stays enabled when the editor is read-only.
            AddChildView(new WorkstationAddressesViewModel(Context)
            {
                HelpTopicIdentifier = isOwnWorkstation ? "Properties_IP-Addresses_Host.htm" : null,
                GroupName = SettingsGroupName,
                EnabledInReadOnlyState = true
            });

            // The firewall tab counts as dirty only when ChangedProperties contains
            // "WorkstationChildPropertyChanged"; a new one-item list is built on each check.
            var firewallSettingsViewModel = new WorkstationFirewallsSettingsViewModel(Context)
            {
                HelpTopicIdentifier = isOwnWorkstation ? "Properties_Client_Firewall_Options.htm" : null,
                Name = Resources.Firewall,
                Description = Resources.FirewallSetting,
                GroupName = SettingsGroupName,
                CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "WorkstationChildPropertyChanged" }.Contains(s)),
            };

            AddChildView(firewallSettingsViewModel);
        }

        /// <summary> Инициализирует коллекции для обновления из запросов </summary>
        private void InitCollections()
        {
            // Every collection gets CheckIsDirty set to null, so edits made through these lists do
            // not go through the tab's dirty check.
            registeredUsers = new QueryCollectionViewModel<UserDto, QueryLinkObject>(Context)
            {
                CheckIsDirty = null
            };

            linkedNodes = new CollectionViewModelWithNetworkSelection<NetworkNodesLinkDto, QueryObject>(Context, null)
            {
                CheckIsDirty = null
            };

            appliedTasks = new AppliedTaskListForNetworkNodeViewModel(Context)
            {
                CheckIsDirty = null
            };

            networkGroups = new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(Context)
            {
                CheckIsDirty = null
            };

            linkedNetworkGroups = new QueryCollectionViewModel<NetworkGroupDto, QueryLinkObject>(Context)
            {
                CheckIsDirty = null
            };

            // RefreshChildQueries is called only once all five collections exist, because it sets
            // and loads the query of each of them.
            RefreshChildQueries();
        }

        /// <summary>
        /// Инициализирует модель "Группы с привязанными сетевыми узлами" для просмотра
        /// </summary>
        private void InitLinkedNetworkGroups()
        {
            linkedNetworkGroups.GroupName = PropertiesGroupName;
            linkedNetworkGroups.Description = Resources.LinkedNetworkGroups2;
            linkedNetworkGroups.Name = Resources.LinksWithNetworkGroups;

            // Add and remove commands are given only when the node belongs to the own network;
            // other nodes get no commands from this method.
            if (ViewModel.service.GetOwnNetwork().Id == DtoProxy.NetworkId)
            {
                linkedNetworkGroups.Commands = new List<ICommand>
                {
                    new CreateLinkNetworkNodeWithNetworkGroupCommand
                    {
                        // The dialog title is a resource text with the node name appended
                        // directly.
                        Name = Resources.add2,
                        DialogTitle = Resources.NetworkGroupsNotLinkedWithClient + DtoProxy.Name,
                        WarningDescription = Resources.AllNetworkGroupsAlreadyLinked
                    },
                    new DeleteLinkNetworkNodeWithNetworkGroupCommand { Name = Resources.Remove }
                };
            }

            // Only two columns are changed: NetworkName is hidden and ObjectDescription is shown.
            // All other columns keep their default state.
            linkedNetworkGroups.SetColumnsDelegate = columns =>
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

            linkedNetworkGroups.HelpTopicIdentifier = isOwnWorkstation ? "Properties_Links_with_Host_Groups.htm" : null;

            AddChildView(linkedNetworkGroups);
        }

        /// <summary> Инициализирует модель "Сетевые узлы с созданными связями" для работы </summary>
        private void InitLinkedNodes()
        {
            linkedNodes.GroupName = PropertiesGroupName;
            linkedNodes.Description = Resources.NetworkNodesWithCreatedLinks;
            linkedNodes.Name = Resources.NodeLinks;

            if (ViewModel.service.GetOwnNetwork().Id == DtoProxy.NetworkId)
            {
                // Both link commands stay enabled in read-only state, and the add dialog title
                // puts the node name into the resource format string.
                linkedNodes.Commands = new List<ICommand>
                {
                    new CreateLinkCommandWithDisableNetworkSelector<NetworkNodeDto, NetworkNodeDto>
                        {
                            Name = Resources.add5,
                            DialogTitle = string.Format(
                                Resources.NetworkNodesWithWhichItsNeedEstablishConnection, DtoProxy.Name),
                            EnabledInReadOnlyState = true
                        },
                    new DeleteNetworkNodeLinkCommand { Name = Resources.Remove, EnabledInReadOnlyState = true }
                };
            }

            // Links whose LinkStatus is NotSet are left out of this list; every other status is
            // shown.
            linkedNodes.Filter = dtoModel =>
            {
                if (dtoModel.LinkStatus == LinkStatus.NotSet) //не отображем в текущем мониторе
                {
                    return false;
                }

                return true;
            };

            // NodeType, NodeName, NetworkName and LinkStatus are always shown and cannot be
            // hidden. InnerNetworkId, UpdateDateTime and ObjectDescription start hidden but can be
            // switched on from the context menu. Any column not named here is hidden and kept out
            // of the menu.
            linkedNodes.SetColumnsDelegate = columns =>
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
                        // NodeName is the one filterable column, and it is mapped to the "Name"
                        // column name.
                        column.MappedColumnName = "Name";
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 1;
                        column.TemplateName = null;
                    }
                    else if (column.Name.Equals("InnerNetworkId"))
                    {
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
                        // NetworkNumber uses SetHiddenState rather than setting the visibility
                        // flags one by one.
                        column.SetHiddenState();
                        column.DisplayIndex = 6;
                    }
                    else if (column.Name.Equals("LinkStatus"))
                    {
                        column.IsVisible = true;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 5;
                    }
                    else if (column.Name.Equals("UpdateDateTime"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 6;
                    }
                    else if (column.Name.Equals("ObjectDescription"))
                    {
                        column.IsVisible = false;
                        column.CanChangeVisibility = true;
                        column.ShowInContextMenu = true;
                        column.DisplayIndex = 7;
                    }
                    else
                    {
                        // This fallback also catches columns added later, which stay invisible
                        // until they are named above.
                        column.IsVisible = false;
                        column.CanChangeVisibility = false;
                        column.ShowInContextMenu = false;
                    }
                }
            };

            // A link can be deleted only when it has no technical link reasons; any reason set
            // makes the delete unavailable for that row.
            linkedNodes.CanDelete = dtoModel =>
            {
                return dtoModel.TechnicalLinkReasons == TechnicalLinkReasons.None;
            };

            // The help topic is set only for a workstation of the own network.
            linkedNodes.HelpTopicIdentifier = isOwnWorkstation ? "Properties_Links_with_Hosts.htm" : null;

            AddChildView(linkedNodes);
        }

        /// <summary> Инициализирует модель "Группы сетевых узлов" для работы </summary>
        private void InitNetworkGroups()
        {
            networkGroups.Name = Resources.NodeGroups;
            // Unlike registeredUsers, this list is disabled while the editor is read-only.
            networkGroups.EnabledInReadOnlyState = false;
            networkGroups.Description = Resources.GroupsOfNodesInWhichClientIs;
            networkGroups.GroupName = PropertiesGroupName;
            networkGroups.CheckIsDirty = null;

            // These commands are added whatever network the node belongs to, with the node name
            // formatted into the dialog title.
            networkGroups.Commands = new List<ICommand>
            {
                new RegisterNetworkGroupsInNodeCommand
                {
                    Name = Resources.@add,

                    DialogTitle = string.Format(Resources.GroupsOfNodesInWhichNetworkNodeAreNotRegistered, DtoProxy.Name)
                },
                new DeleteNetworkGroupsRegistrationFromNodeCommand
                {
                    Name = Resources.Remove,
                }
            };

            // Only ObjectName is fixed visible, and it uses the node name template; InnerNetworkId
            // and ObjectDescription can be switched on; every other column is hidden and kept out
            // of the context menu.
            networkGroups.SetColumnsDelegate = columns =>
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

            networkGroups.HelpTopicIdentifier = isOwnWorkstation ? "Working_with_Host_Groups.htm" : null;

            AddChildView(networkGroups);
        }

        /// <summary>
        /// Инициализирует модель "Зарегистрированные пользователи" для работы
        /// </summary>
        private void InitRegisteredUsers()
        {
            registeredUsers.Name = Resources.Users2;
            registeredUsers.Description = Resources.UsersOfClient;
            registeredUsers.GroupName = PropertiesGroupName;
            // The users tab stays enabled in read-only state; OnReadOnlyChanged only switches its
            // checkboxes and selection mode.
            registeredUsers.EnabledInReadOnlyState = true;

            // The remove command warns that the selected users will be deleted from the node
            // before it acts.
            registeredUsers.Commands = new List<ICommand>
            {
                new RegisterUsersOnNodeCommand { Name = Resources.add },
                new DeleteLinkCommand { Name = Resources.Remove, WarningDescription = Resources.SelectedUsersWillBeDeletedFromNode }
            };

            // The column rules match those of networkGroups: ObjectName is fixed and visible, two
            // optional columns start hidden, and the rest are hidden and kept out of the menu.
            registeredUsers.SetColumnsDelegate = columns =>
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

            // Like the other tabs, the users tab gets a help topic only for a workstation of the
            // own network.
            registeredUsers.HelpTopicIdentifier = isOwnWorkstation ? "Properties_Host_Users.htm" : null;

            AddChildView(registeredUsers);
        }

        #endregion Init Children ViewModel
    }
}
