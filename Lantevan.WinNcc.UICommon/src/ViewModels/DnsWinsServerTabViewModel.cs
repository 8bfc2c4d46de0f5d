/*
 * Backs a tab that edits the ordered list of DNS or WINS servers set on a network node, with the
 * isDns flag choosing between the two behaviours. Four commands (choose, delete, move up, move
 * down) act on the FilteredObjects of DnsWinsCollectionViewModel. In that list, a coordinator with
 * a tunnel address is shown as an address row beneath a synthetic grouping-coordinator row. Every
 * edit calls MarkAsDirty so the "DnsWinsServers" property is reported as changed. Choosing and
 * deleting also raise UserHasChangedCollection; moving does not.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Comparers;
using Unity;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Базовый класс для вкладки DNS и WINS серверов.
    /// </summary>
    public abstract class DnsWinsServerTabViewModel : DtoObjectViewModel
    {
        /// <summary>
        /// Selects the DNS behaviour: DNS segment checks, sorting against the current list, and
        /// replacing the list on choose. When false, WINS behaviour applies: appending, and the
        /// segment column is hidden.
        /// </summary>
        private readonly bool isDns;

        protected DnsWinsServerTabViewModel(IModelContext<BaseDto> context, bool isDns)
            : base(context)
        {
            DeleteCommand = new DelegateCommand { ExecuteDelegate = ExecuteDeleteCommand, CanExecuteDelegate = CanExecuteDeleteCommand };
            ChooseCommand = new DelegateCommand { ExecuteDelegate = ExecuteChooseCommand };
            MoveUpCommand = new DelegateCommand { ExecuteDelegate = ExecuteMoveUpCommand, CanExecuteDelegate = CanExecuteMoveUpCommand };
            MoveDownCommand = new DelegateCommand { ExecuteDelegate = ExecuteMoveDownCommand, CanExecuteDelegate = CanExecuteMoveDownCommand };

            // NeedsRefresh is set so the collection view model reloads its servers from the shared
            // context.
            DnsWinsCollectionViewModel = new DnsWinsCollectionViewModel(context, null) { NeedsRefresh = true };
            this.isDns = isDns;

            if (!this.isDns)
            {
                // WINS servers have no DNS segment, so the column is dropped from the tab's grid.
                RemoveDnsSegmentColumn(DnsWinsCollectionViewModel.Columns);
            }
        }

        /// <summary>
        /// Событите появляется, когда пользователь, прямо и ли косвенно, изменил коллекцию установленных серверов.
        /// </summary>
        public event Action UserHasChangedCollection;

        /// <summary>
        /// Text shown as the operation description in the chooser dialog; subclasses supply
        /// separate DNS and WINS wording.
        /// </summary>
        protected abstract string ChooseDialogDescription { get; }

        /// <summary>
        /// Команда выбора и установки серверов.
        /// </summary>
        public DelegateCommand ChooseCommand { get; private set; }

        /// <summary>
        /// Команда удаления сервера.
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Holds the installed servers in display order, and that order is what the move commands
        /// change.
        /// </summary>
        public DnsWinsCollectionViewModel DnsWinsCollectionViewModel { get; private set; }

        /// <summary>
        /// Команда перемещения сервера вниз.
        /// </summary>
        public DelegateCommand MoveDownCommand { get; private set; }

        /// <summary>
        /// Команда перемещения сервера вверх.
        /// </summary>
        public DelegateCommand MoveUpCommand { get; private set; }

        public NetworkNodeDto NetworkNode
        {
            // Null when the context value is not a NetworkNodeDto; members that read NetworkId
            // would then throw.
            get { return Context.Value as NetworkNodeDto; }
        }

        private GetDnsWinsServersDataLoader DataLoaderForChoose
        {
            get
            {
                // A new loader is built on each access, limited to the current node's network and
                // to DNS or WINS by isDns.
                return new GetDnsWinsServersDataLoader(new[] { NetworkNode.NetworkId }, isDns);
            }
        }

        /// <summary>
        /// Удаляет серверы, принадлежащие указанному сетевому узлу. Группирующие координаторы
        /// напрямую не удаляются.
        /// </summary>
        /// <param name="ownerNodeId">Идентификатор сетевого узла, которому принадлежат серверы.</param>
        public void DeleteDnsAndWinsServers(int ownerNodeId)
        {
            // ToList takes a snapshot first, because DeleteDnsServer removes rows from the
            // collection being filtered. Grouping rows are skipped, but one still disappears once
            // its last address is deleted.
            var removedItems = DnsWinsCollectionViewModel.DnsWinsServers.Where(x => x.NetworkNodeId == ownerNodeId && !x.IsGroupingCoordinator).ToList();
            foreach (DnsWinsServerViewModel item in removedItems)
            {
                DeleteDnsServer(item);
            }
        }

        /// <summary>
        /// Asks the user whether to go on when the choose command flags servers from other
        /// networks. False cancels, while true or null lets the change proceed.
        /// </summary>
        protected abstract Boolean? ShowWarning(String caption);

        protected static bool IsCoordinatorWithTunnel(DnsWinsServerDto dnsWinsServerDto)
        {
            // A coordinator counts as tunnelled only when its Address is non-blank; such servers
            // are placed under a grouping row.
            return (dnsWinsServerDto.Type == DomainModel.Coordinator)
                   && !String.IsNullOrWhiteSpace(dnsWinsServerDto.Address);
        }

        /// <summary>
        /// Создает копию DTO с меткой IsGroupingCoordinator и установленным в true.
        /// </summary>
        /// <param name="dnsServerDto">Dto сервера-координатора с туннелем.</param>
        /// <param name="fakeId">Новый идентификатор.</param>
        protected DnsWinsServerDto CreateGroupingDto(DnsWinsServerDto dnsServerDto, Int32 fakeId)
        {
            // Only identity, network and segment fields are copied; Address is not, so the
            // grouping row itself never matches IsCoordinatorWithTunnel.
            var groupingDto = new DnsWinsServerDto();
            // The id passed in comes from FillDnsWinsCollection and is always negative, which
            // keeps it apart from the ids of real servers already in the list.
            groupingDto.Id = fakeId;
            groupingDto.ChangeStamp = dnsServerDto.ChangeStamp;
            groupingDto.Name = dnsServerDto.Name;
            groupingDto.NetworkName = dnsServerDto.NetworkName;
            groupingDto.NetworkNodeInnerId = dnsServerDto.NetworkNodeInnerId;
            groupingDto.NetworkNodeId = dnsServerDto.NetworkNodeId;
            groupingDto.Type = dnsServerDto.Type;
            groupingDto.NetworkNumber = dnsServerDto.NetworkNumber;
            groupingDto.IsGroupingCoordinator = true;
            groupingDto.DnsSegmentName = dnsServerDto.DnsSegmentName;
            groupingDto.DnsSegmentId = dnsServerDto.DnsSegmentId;

            return groupingDto;
        }

        private static DialogPageViewModel CreateDialogPageViewModel(ChooseDnsWinsServersViewModel vieModel)
        {
            var page = new DialogPageViewModel
            {
                StatusView = vieModel.StatusView
            };
            // For Dns and Wins servers
            page.OkCommand.CanExecuteDelegate = (arg) => (vieModel.SelectedItems != null)
                                                         && (vieModel.SelectedItemsCount > 0);
            page.ContextView = vieModel;
            page.DialogTitle = Resources.ChooseNetworkObjects;
            // Fixed minimum size of 800 by 600 for the chooser window.
            page.MinWidth = 800;
            page.MinHeight = 600;
            return page;
        }

        private static List<DnsWinsServerDto> GetSelectedDnsWinsServerDtos(ChooseDnsWinsServersViewModel vieModel)
        {
            // Only DnsWinsServerViewModelForChoose rows are kept; any other selected context is
            // silently ignored.
            var viewModels = vieModel.SelectedItemContexts.OfType<DnsWinsServerViewModelForChoose>();
            var dnsWinsServerDtos = viewModels.Select(x => (DnsWinsServerDto)x.Context.Value).ToList();
            return dnsWinsServerDtos;
        }

        private bool AnyServerFromTrustedNetwork(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // If every chosen server is in the node's own network, no check is needed. This also
            // covers an empty list, where All returns true.
            var isAllServerInCurrentNetwork = dnsWinsServerDtos.All(x => x.NetworkId == NetworkNode.NetworkId);
            if (isAllServerInCurrentNetwork) return false;

            // Distinct avoids asking the service twice about a node that contributes more than one
            // server.
            var trustedNodeIds = dnsWinsServerDtos
                .Where(x => x.NetworkId != NetworkNode.NetworkId)
                .Select(x => x.NetworkNodeId)
                .Distinct();
            // The result is true when the service reports that the node has no user links with any
            // of those foreign nodes, and that is what makes the caller show a warning.
            var hasNoUserLinksWithTrustedNodes = ViewModel.service
                .HasNoUserLinksWithAnyOfTrustedNodes(NetworkNode.Id, trustedNodeIds);
            return hasNoUserLinksWithTrustedNodes;
        }

        private Boolean CanExecuteDeleteCommand(Object o)
        {
            return DnsWinsCollectionViewModel.SelectedItem != null;
        }

        private Boolean CanExecuteMoveDownCommand(Object arg)
        {
            // Moving is only offered for a selected DnsWinsServerViewModel that has a next row.
            var selectedItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (selectedItem == null) return false;

            var collection = DnsWinsCollectionViewModel.FilteredObjects;
            var index = collection.IndexOf(selectedItem);
            var next = DnsWinsCollectionViewModel.GetItemByIndex(index + 1);
            if (next == null) return false;

            // The move is refused when the collection view model reports a group boundary at the
            // next row, or when the selection is the last grouping element. This keeps address
            // rows and groups from being split apart.
            if (DnsWinsCollectionViewModel.IsSelectedItemBoundaryAddressElementInGroup(next)) return false;
            if (DnsWinsCollectionViewModel.IsSelectedItemLastGroupingElement()) return false;

            return true;
        }

        private Boolean CanExecuteMoveUpCommand(Object arg)
        {
            var selectedItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (selectedItem == null) return false;

            var collection = DnsWinsCollectionViewModel.FilteredObjects;
            var index = collection.IndexOf(selectedItem);
            // Index minus one is -1 at the top of the list; the command is then disabled, as long
            // as GetItemByIndex returns null for that index.
            var prev = DnsWinsCollectionViewModel.GetItemByIndex(index - 1);
            if (prev == null) return false;

            if (DnsWinsCollectionViewModel.IsSelectedItemBoundaryAddressElementInGroup(prev)) return false;

            return true;
        }

        private ChooseDnsWinsServersViewModel CreateChooseDnsWinsServersViewModel()
        {
            var viewModel = new ChooseDnsWinsServersViewModel(ContextFactory.GetCopyContext(null), DataLoaderForChoose, NetworkNode.NetworkId)
            {
                OperationDescription = ChooseDialogDescription,
                IsNetworkSelectionEnabled = true,
                IsSearchPanelEnabled = true,
                DomainModelToSelectViewModel = DomainModel.DnsWinsServer,
                HelpTopicIdentifier = "DNS_WINS_servers_settings.htm",
                UseTrustedNetworksFilter = true
            };
            if (!isDns)
            {
                RemoveDnsSegmentColumn(viewModel.Columns);
            }
            // Ids of the servers already installed, including the negative ids of grouping rows.
            var dnsWinsAddressIds = DnsWinsCollectionViewModel.DnsWinsServers.Select(x => x.DnsWinsServerDto.Id).ToList();
            if (isDns)
            {
                // For DNS the ids go to the chooser view model itself, while for WINS they go to
                // its data loader, so each path uses the current list its own way.
                viewModel.SelectedDnsWinsServerIds = dnsWinsAddressIds;
            }
            else
            {
                viewModel.DataLoader.DnsWinsAddressIds = dnsWinsAddressIds;
            }
            return viewModel;
        }

        private void DeleteDnsServer(DnsWinsServerViewModel serverToDelete)
        {
            var itemsToRemove = new List<DnsWinsServerViewModel>();
            if (serverToDelete.IsGroupingCoordinator)
            {
                // Deleting a grouping row also deletes every address row under it.
                itemsToRemove.AddRange(DnsWinsCollectionViewModel.GetServersOfGroupingCoordinator(serverToDelete));
            }
            if (serverToDelete.IsAddress)
            {
                var parentGroupingCoordinator = DnsWinsCollectionViewModel.GetGroupingCoordinator(serverToDelete);
                var addressCount = DnsWinsCollectionViewModel.GetAddressCountOfGroupingCoordinator(parentGroupingCoordinator);
                // When the deleted row is the only address left, its grouping row is removed too,
                // so no empty group remains.
                var isLastAddress = addressCount <= 1;
                if (isLastAddress) itemsToRemove.Add(parentGroupingCoordinator);
            }
            // Dependent rows are removed before the row itself.
            itemsToRemove.ForEach(x => DnsWinsCollectionViewModel.FilteredObjects.Remove(x));
            DnsWinsCollectionViewModel.FilteredObjects.Remove(serverToDelete);
            MarkAsDirty();
        }

        private void ExecuteChooseCommand(Object obj)
        {
            var model = CreateChooseDnsWinsServersViewModel();
            var page = CreateDialogPageViewModel(model);
            var isResultTrue = ShowDialog(page);
            // A null dialog result (closed without a choice) is treated like Cancel.
            if (isResultTrue ?? false)
            {
                var dnsWinsServerDtos = GetSelectedDnsWinsServerDtos(model);
                // Only DNS needs one shared segment; the whole selection is rejected and the list
                // is left as it was.
                var haveDifferentDnsSegments = isDns && HaveDifferentDnsSegments(dnsWinsServerDtos);
                if (haveDifferentDnsSegments)
                {
                    CustomMessageBox.Show(Resources.DnsServersShouldBeInSameDnsSegment);
                    return;
                }

                var anyServerFromTrustedNetwork = AnyServerFromTrustedNetwork(dnsWinsServerDtos);
                if (anyServerFromTrustedNetwork)
                {
                    var result = ShowWarning(page.DialogTitle);
                    // Only an explicit false from the warning aborts; null continues.
                    if (!(result ?? true))
                    {
                        return;
                    }
                }
                if (isDns)
                {
                    // For DNS the selection is sorted against the current list, then the current
                    // list is cleared and rebuilt. Servers that were not chosen again are
                    // therefore dropped.
                    SortDnsWinsServerDtos(dnsWinsServerDtos);
                    DnsWinsCollectionViewModel.FilteredObjects.Clear();
                }
                else
                {
                    // For WINS the selection is sorted ascending and appended after the existing
                    // rows.
                    dnsWinsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending));
                }
                FillDnsWinsCollection(dnsWinsServerDtos);
                MarkAsDirty();
                OnUserHasChangedCollection();
            }
        }

        private void ExecuteDeleteCommand(Object o)
        {
            // The cast succeeds only for a DnsWinsServerViewModel; CanExecuteDeleteCommand checks
            // only that a selection exists.
            var viewModel = (DnsWinsServerViewModel)DnsWinsCollectionViewModel.SelectedItem;
            DeleteDnsServer(viewModel);
            OnUserHasChangedCollection();
        }

        private void ExecuteMoveDownCommand(Object obj)
        {
            var selectedItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (selectedItem == null) return;

            var collection = DnsWinsCollectionViewModel.FilteredObjects;
            var rootItemIndex = collection.IndexOf(selectedItem);
            // An address row inside a group moves by one, swapping with its neighbour. A root row
            // moves past its own child addresses and past the next root and that root's children.
            var offset = 1;

            DnsWinsServerViewModel nextRootItem = null;
            if (!selectedItem.IsAddressElement())
            {
                // Worked example: S at 2 has children at 3 and 4, and the next root N at 5 has one
                // child. The offset becomes 1+2=3, N is found at 5, and the offset becomes 4. S
                // goes 2→6 and each child goes 2→6 in turn, giving N, n, S, c, c.
                offset += GetOffsetForGroupingElement(selectedItem);
                nextRootItem = DnsWinsCollectionViewModel.GetItemByIndex(rootItemIndex + offset);

                offset += GetOffsetForGroupingElement(nextRootItem);
            }

            // ToList takes the children before any Move, because the moves change their indices.
            var childs = DnsWinsCollectionViewModel.GetChildAddresses(rootItemIndex).ToList();

            // After the root moves, each child again sits where the root used to be, so moving it
            // by the same offset places the children straight after the root in order.
            collection.Move(rootItemIndex, rootItemIndex + offset);
            foreach (var child in childs)
            {
                var index = collection.IndexOf(child);
                collection.Move(index, index + offset);
            }
            MarkAsDirty();
        }

        private void ExecuteMoveUpCommand(Object obj)
        {
            var selectedItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (selectedItem == null) return;

            var collection = DnsWinsCollectionViewModel.FilteredObjects;
            var rootItemIndex = collection.IndexOf(selectedItem);
            var offset = 1;

            var childs = DnsWinsCollectionViewModel.GetChildAddresses(rootItemIndex);

            DnsWinsServerViewModel prevRootItem = null;
            if (!selectedItem.IsAddressElement())
            {
                // The loop walks back over address rows to reach the previous root. For P at 0
                // with addresses at 1 and 2, and S at 3, it ends with an offset of 3, so S moves
                // to 0 and its children follow it.
                prevRootItem = DnsWinsCollectionViewModel.GetItemByIndex(rootItemIndex - offset);
                while (prevRootItem != null && prevRootItem.IsAddressElement())
                {
                    offset++;
                    prevRootItem = DnsWinsCollectionViewModel.GetItemByIndex(rootItemIndex - offset);
                }
            }

            collection.Move(rootItemIndex, rootItemIndex - offset);
            foreach (var child in childs)
            {
                var index = collection.IndexOf(child);
                collection.Move(index, index - offset);
            }
            MarkAsDirty();
        }

        private void FillDnsWinsCollection(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            foreach (var dnsWinsServerDto in dnsWinsServerDtos)
            {
                // By default a new row is appended at the end.
                var index = DnsWinsCollectionViewModel.Count;
                if (IsCoordinatorWithTunnel(dnsWinsServerDto))
                {
                    var groupingCoordinator = DnsWinsCollectionViewModel.GetGroupingCoordinator(dnsWinsServerDto);
                    if (groupingCoordinator != null)
                    {
                        var groupingIndex = DnsWinsCollectionViewModel.FilteredObjects.IndexOf(groupingCoordinator);
                        var addressCount = DnsWinsCollectionViewModel.GetAddressCountOfGroupingCoordinator(groupingCoordinator);
                        // A tunnelled coordinator joins an existing group after that group's last
                        // address. For a grouping row at 3 with two addresses, the new row is
                        // inserted at 6.
                        index = groupingIndex + addressCount + 1;
                    }
                    else
                    {
                        // The grouping id is one below the smallest current id, with 0 included in
                        // the set. Ids {5, -1, 3} give -2, and an empty list gives -1, so fake ids
                        // stay negative and unique.
                        var fakeId = DnsWinsCollectionViewModel.DnsWinsServers.Select(x => x.DnsWinsServerDto.Id).Union(new[] { 0 }).Min() - 1;
                        groupingCoordinator = new DnsWinsServerViewModel(CreateGroupingDto(dnsWinsServerDto, fakeId));    
                        DnsWinsCollectionViewModel.FilteredObjects.Add(groupingCoordinator);
                        // The grouping row has just been appended, so the address row is inserted
                        // right after it.
                        index++;
                    }
                }
                var item = new DnsWinsServerViewModel(ContextFactory.GetContextForDto(dnsWinsServerDto));
                DnsWinsCollectionViewModel.FilteredObjects.Insert(index, item);
            }
        }

        private int GetOffsetForGroupingElement(DnsWinsServerViewModel item)
        {
            if (item == null) return 0;
            var collection = DnsWinsCollectionViewModel.FilteredObjects;
            var index = collection.IndexOf(item);
            var childAddresses = DnsWinsCollectionViewModel.GetChildAddresses(index);

            // Gives the number of child address rows after the given row, or 0 for null, for
            // example when there is no next root item.
            return childAddresses.Count();
        }

        private bool HaveDifferentDnsSegments(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // Segment names are compared as given; an empty selection gives 0 and is treated as a
            // single segment.
            int count = dnsWinsServerDtos.Select(x => x.DnsSegmentName).Distinct().Count();
            return count > 1;
        }

        private void MarkAsDirty()
        {
            // The property name is added only once, however many edits are made.
            if (!ChangedProperties.Contains("DnsWinsServers"))
            {
                ChangedProperties.Add("DnsWinsServers");
            }
        }

        private void OnUserHasChangedCollection()
        {
            // The handler is copied into a local first, so it cannot become null between the check
            // and the call.
            Action handler = UserHasChangedCollection;
            if (handler != null)
            {
                handler();
            }
        }

        private void RemoveDnsSegmentColumn(ColumnModelCollection columnModelCollection)
        {
            // Single throws unless exactly one column has the DNS segment name.
            var column = columnModelCollection.Single(x => x.Name == DnsWinsServerViewModel.DnsSegmentColumnName);
            columnModelCollection.Remove(column);
        }

        private Boolean? ShowDialog(DialogPageViewModel page)
        {
            // The command's dialog service is used for the dialog; a null result means the dialog
            // was dismissed.
            return ChooseCommand.DialogService.ShowDialog(page);
        }

        private void SortDnsWinsServerDtos(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            var dtos = DnsWinsCollectionViewModel.DnsWinsServers.Select(x => x.DnsWinsServerDto).ToList();
            // The comparer also receives the currently installed DTOs, which it uses when ordering
            // the new DNS selection.
            dnsWinsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending, dtos));
        }
    }
}
