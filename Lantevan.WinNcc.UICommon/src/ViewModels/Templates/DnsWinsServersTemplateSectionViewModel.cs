/*
 * Backs an editable template section that holds an ordered list of DNS or WINS servers, with the
 * isDns flag choosing between the two behaviours. Servers are picked in a modal dialog and then
 * inserted into DnsWinsCollectionViewModel.FilteredObjects. A server whose type is DnsServer or
 * WinsServer and that has an address is placed under a grouping row for its NetworkNodeId. The
 * delete and move commands edit that flat list while keeping each grouping row directly followed
 * by its addresses. Every edit then calls the abstract DnsWinsCollectionChanged and sets IsDirty.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels.Templates
{
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;

    using Contracts;
    using Contracts.Dto;

    using WinNcc.Contracts.Templates;
    using WinNcc.UICommon.Collections;
    using WinNcc.UICommon.Commands;
    using WinNcc.UICommon.Comparers;
    using WinNcc.UICommon.Properties;
    using WinNcc.UICommon.ViewModels.Dialogs;

    /// <summary>
    /// Абстрактный класс Dns/Wins секции шаблона.
    /// </summary>
    public abstract class DnsWinsServersTemplateSectionViewModel : TemplateSectionViewModel
    {
        #region Поля

        /// <summary>
        /// Set once in the constructor. It selects DNS behaviour (segment column, same-segment
        /// check, list replaced on choose) or WINS behaviour (no segment column, chosen servers
        /// appended).
        /// </summary>
        private readonly bool isDns;

        #endregion

        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsWinsServersTemplateSectionViewModel"/>.
        /// </summary>
        /// <param name="context">Контекст модели.</param>
        /// <param name="isDns">Признак того, что секция используется для отображения dns.</param>
        protected DnsWinsServersTemplateSectionViewModel(IModelContext<TemplateSection> context, bool isDns)
            : base(context)
        {
            CheckIsDirty = null;
            // Choose has no CanExecute delegate, so it stays enabled. Delete and the move commands
            // enable themselves from the current selection.
            ChooseCommand = new DelegateCommand { ExecuteDelegate = ExecuteChooseCommand };
            DeleteCommand = new DelegateCommand
                {
                    ExecuteDelegate = ExecuteDeleteCommand,
                    CanExecuteDelegate = CanExecuteDeleteCommand
                };
            MoveUpCommand = new DelegateCommand
                {
                    ExecuteDelegate = ExecuteMoveUpCommand,
                    CanExecuteDelegate = CanExecuteMoveUpCommand
                };
            MoveDownCommand = new DelegateCommand
                {
                    ExecuteDelegate = ExecuteMoveDownCommand,
                    CanExecuteDelegate = CanExecuteMoveDownCommand
                };
            DnsWinsCollectionViewModel = new DnsWinsCollectionViewModel(new DtoContext()) { NeedsRefresh = true };
            // Any update raised by the collection view model is forwarded to the abstract hook, so
            // derived sections react to changes they did not start themselves.
            DnsWinsCollectionViewModel.CollectionUpdated += (sender, args) => DnsWinsCollectionChanged();
            this.isDns = isDns;
            if (!isDns)
            {
                // WINS sections show no DNS segment column. Single throws if that column is
                // missing or appears twice.
                RemoveDnsSegmentColumn(DnsWinsCollectionViewModel.Columns);
            }
        }

        #endregion

        #region Свойства

        /// <summary>
        /// Описание диалога выбора.
        /// </summary>
        protected abstract string ChooseDialogDescription { get; }

        /// <summary>
        /// Команда для выбора DNS/WINS серверов.
        /// </summary>
        public DelegateCommand ChooseCommand { get; private set; }

        /// <summary>
        /// Команда для удаления DNS/WINS сервера.
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        /// Модель представления коллекции DNS/WIN серверов.
        /// </summary>
        public DnsWinsCollectionViewModel DnsWinsCollectionViewModel { get; private set; }

        /// <summary>
        /// Комадна для перемещения вниз.
        /// </summary>
        public DelegateCommand MoveDownCommand { get; private set; }

        /// <summary>
        /// Комадна для перемещения вверх.
        /// </summary>
        public DelegateCommand MoveUpCommand { get; private set; }

        /// <summary>
        /// Builds a new loader on every access, bound to the own network id and the DNS/WINS flag,
        /// so each dialog gets a fresh loader.
        /// </summary>
        private GetDnsWinsServersDataLoader DataLoaderForChoose
        {
            get
            {
                return new GetDnsWinsServersDataLoader(new[] { GetNetworkId() }, isDns);
            }
        }

        #endregion

        #region Методы с защищённым доступом

        /// <summary>
        /// Создаёт группирующее DTO.
        /// </summary>
        /// <param name="dnsServerDto">DNS/WINS.</param>
        /// <param name="fakeId">Поддельный идентификатор.</param>
        /// <returns>Группирующее DTO.</returns>
        protected DnsWinsServerDto CreateGroupingDto(DnsWinsServerDto dnsServerDto, int fakeId)
        {
            // Copies the identifying and display fields of a real server into a synthetic row with
            // IsGroupingCoordinator set and the given fake id. No Address is copied onto this row.
            var result = new DnsWinsServerDto
                {
                    Id = fakeId,
                    ChangeStamp = dnsServerDto.ChangeStamp,
                    Name = dnsServerDto.Name,
                    NetworkName = dnsServerDto.NetworkName,
                    NetworkNodeInnerId = dnsServerDto.NetworkNodeInnerId,
                    NetworkNodeId = dnsServerDto.NetworkNodeId,
                    Type = dnsServerDto.Type,
                    NetworkNumber = dnsServerDto.NetworkNumber,
                    IsGroupingCoordinator = true,
                    DnsSegmentName = dnsServerDto.DnsSegmentName,
                    DnsSegmentId = dnsServerDto.DnsSegmentId
                };
            return result;
        }

        /// <summary>
        /// Метод вычисляет фейковые ID идентификаторы для группирующих dns.
        /// </summary>
        /// <param name="dnsWinsServerDtos">DNS/WINS.</param>
        /// <returns>Коллекция группового DNS.</returns>
        protected Dictionary<int, int> GetFakeWinsDnsGroupIds(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // Groups servers by NetworkNodeId and maps each node to the negated smallest Id in its
            // group. For example, node 7 with servers of Id 12 and 5 maps to -5. Every
            // NetworkNodeId in the list becomes a key, so lookups for items of the same list
            // always succeed.
            var fakeIdByNetworkNodeId = dnsWinsServerDtos.GroupBy(x => x.NetworkNodeId)
                                                         .ToDictionary(
                                                             x => x.Key,
                                                             dtos => -(dtos.Min(dto => dto.Id)));
            return fakeIdByNetworkNodeId;
        }

        /// <summary>
        /// Уведомляет об изменении коллекции.
        /// </summary>
        protected abstract void DnsWinsCollectionChanged();

        /// <summary>
        /// Вывести сообщение о том, что выбрали сервер из доверенной сети.
        /// </summary>
        /// <param name="caption">Заголовок.</param>
        /// <returns>Выбранный пункт.</returns>
        protected abstract bool? ShowWarning(string caption);

        #endregion

        #region Методы со статическим доступом

        /// <summary>
        /// Создает окно.
        /// </summary>
        /// <param name="viewModel">Модель.</param>
        /// <returns>Сформированное окно.</returns>
        private static DialogPageViewModel CreateDialogPageViewModel(ChooseDnsWinsServersViewModel viewModel)
        {
            var dialogPageViewModel = new DialogPageViewModel
                {
                    StatusView = viewModel.StatusView
                };
            // OK is enabled only while the dialog has a non-null selection with at least one item.
            dialogPageViewModel.OkCommand.CanExecuteDelegate = arg => viewModel.SelectedItems != null
                                                                      && viewModel.SelectedItemsCount > 0;
            dialogPageViewModel.ContextView = viewModel;
            dialogPageViewModel.DialogTitle = Resources.ChooseNetworkObjects;
            return dialogPageViewModel;
        }

        /// <summary>
        /// Признает кординатором с туннелем или нет.
        /// </summary>
        /// <param name="dnsWinsServerDto">DNS/WINS.</param>
        /// <returns> <c>true</c> является кординатором,<c>false</c> не является.</returns>
        private static bool IsCoordinatorWithTunnel(DnsWinsServerDto dnsWinsServerDto)
        {
            // True only for DnsServer or WinsServer types that carry a non-blank Address. Only
            // these are placed under a grouping row in FillDnsWinsCollection.
            return (dnsWinsServerDto.Type == DomainModel.DnsServer || dnsWinsServerDto.Type == DomainModel.WinsServer)
                   && !string.IsNullOrWhiteSpace(dnsWinsServerDto.Address);
        }

        #endregion

        #region Методы с closed доступом

        /// <summary>
        /// Есть ли среди DNS/WINS серверов представляющие доверенные сети.
        /// </summary>
        /// <param name="dnsWinsServerDtos">DNS/WINS.</param>
        /// <returns>Результат проверки. true - есть, false - нет.</returns>
        private bool AnyServerFromTrustedNetwork(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // Any server whose NetworkId differs from the own network counts as coming from
            // another network and triggers the warning in ExecuteChooseCommand.
            return dnsWinsServerDtos.Any(x => x.NetworkId != GetNetworkId());
        }

        /// <summary>
        /// Проверяет, возможно ли удалить.
        /// </summary>
        /// <param name="o">Параметр.</param>
        /// <returns><c>true</c> - можно удалить, иначе - <c>false</c>.</returns>
        private bool CanExecuteDeleteCommand(object o)
        {
            // ExecuteDeleteCommand casts SelectedItem directly and relies on this check to rule
            // out a null selection.
            return DnsWinsCollectionViewModel.SelectedItem != null;
        }

        /// <summary>
        /// Проверяет, возможно ли выполнить перемещение вниз.
        /// </summary>
        /// <param name="arg">Параметр.</param>
        /// <returns><c>true</c> - можно переместить, иначе - <c>false</c>.</returns>
        private bool CanExecuteMoveDownCommand(object arg)
        {
            var currentItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (currentItem == null)
            {
                return false;
            }

            var filteredObjects = DnsWinsCollectionViewModel.FilteredObjects;
            int currentItemIndex = filteredObjects.IndexOf(currentItem);
            // Looks at the row just below the selection; a null neighbour means the selection is
            // the last row.
            DnsWinsServerViewModel neighborItem = DnsWinsCollectionViewModel.GetItemByIndex(currentItemIndex + 1);

            if (neighborItem == null)
            {
                return false;
            }

            // Both the neighbour check and the last-grouping check are delegated to the collection
            // view model. Either one blocks the move.
            if (DnsWinsCollectionViewModel.IsSelectedItemBoundaryAddressElementInGroup(neighborItem))
            {
                return false;
            }

            if (DnsWinsCollectionViewModel.IsSelectedItemLastGroupingElement())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Проверяет, возможно ли выполнить перемещение вверх.
        /// </summary>
        /// <param name="arg">Параметр.</param>
        /// <returns><c>true</c> - можно переместить, иначе - <c>false</c>.</returns>
        private bool CanExecuteMoveUpCommand(object arg)
        {
            var currentItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (currentItem == null)
            {
                return false;
            }

            var filteredObjects = DnsWinsCollectionViewModel.FilteredObjects;
            int currentItemIndex = filteredObjects.IndexOf(currentItem);
            // Looks at the row just above; a null neighbour means the selection is the first row.
            // Unlike moving down, there is no last-grouping check here.
            DnsWinsServerViewModel neighborItem = DnsWinsCollectionViewModel.GetItemByIndex(currentItemIndex - 1);

            if (neighborItem == null)
            {
                return false;
            }

            if (DnsWinsCollectionViewModel.IsSelectedItemBoundaryAddressElementInGroup(neighborItem))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Создаёт модель DNS/WINS серверов.
        /// </summary>
        /// <returns>Модель DNS/WINS серверов.</returns>
        private ChooseDnsWinsServersViewModel CreateChooseDnsWinsServersViewModel()
        {
            // The dialog works on a copy context. For DNS, the current server ids become the
            // preselection. For WINS, they are handed to the loader's DnsWinsAddressIds.
            var result = new ChooseDnsWinsServersViewModel(ContextFactory.GetCopyContext(), DataLoaderForChoose, GetNetworkId())
                {
                    OperationDescription = ChooseDialogDescription,
                    IsNetworkSelectionEnabled = true,
                    IsSearchPanelEnabled = true,
                    DomainModelToSelectViewModel = DomainModel.DnsWinsServer,
                    UseTrustedNetworksFilter = true,
                };

            if (!isDns)
            {
                RemoveDnsSegmentColumn(result.Columns);
            }

            var dnsWinsAddressIds = DnsWinsCollectionViewModel.DnsWinsServers.Select(x => x.DnsWinsServerDto.Id).ToList();
            if (isDns)
            {
                result.SelectedDnsWinsServerIds = dnsWinsAddressIds;
            }
            else
            {
                result.DataLoader.DnsWinsAddressIds = dnsWinsAddressIds;
            }

            return result;
        }

        /// <summary>
        /// Выполняет выбор элементов DNS/WINS серверов.
        /// </summary>
        /// <param name="obj">Параметр.</param>
        private void ExecuteChooseCommand(object obj)
        {
            ChooseDnsWinsServersViewModel viewModel = CreateChooseDnsWinsServersViewModel();

            var dialogPageViewModel = CreateDialogPageViewModel(viewModel);
            bool? dialogResult = ChooseCommand.DialogService.ShowDialog(dialogPageViewModel);
            // Proceeds only when the dialog returned true. Both false and null leave the list
            // unchanged.
            if (!(dialogResult.GetValueOrDefault() && dialogResult.HasValue))
            {
                return;
            }

            IEnumerable<DnsWinsServerViewModelForChoose> selectedItemContexts = viewModel.SelectedItemContexts.OfType<DnsWinsServerViewModelForChoose>();
            // Takes the DTO behind each selected row; rows of any other type are skipped by
            // OfType.
            List<DnsWinsServerDto> dnsWinsServerDtos = selectedItemContexts.Select(x => (DnsWinsServerDto)x.Context.Value).ToList();

            // All chosen DNS servers must share one DNS segment name. Otherwise a message is shown
            // and nothing is changed.
            if (isDns && HaveDifferentDnsSegments(dnsWinsServerDtos))
            {
                CustomMessageBox.Show(Resources.DnsServersShouldBeInSameDnsSegment);
                return;
            }

            if (AnyServerFromTrustedNetwork(dnsWinsServerDtos))
            {
                bool? result = ShowWarning(dialogPageViewModel.DialogTitle);
                // Only an explicit false from the warning aborts. A true or null answer keeps the
                // chosen servers.
                if (!result.GetValueOrDefault() && result.HasValue)
                {
                    return;
                }
            }

            if (isDns)
            {
                // Sorting happens before Clear, because SortDnsServerDtos reads the current
                // servers from the collection. For DNS the chosen set then replaces the whole
                // list. For WINS it is appended after the existing rows.
                SortDnsServerDtos(dnsWinsServerDtos);
                DnsWinsCollectionViewModel.FilteredObjects.Clear();
            }
            else
            {
                dnsWinsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending));
            }
            
            // The fill is followed by a single notification and dirty mark, not one per server.
            FillDnsWinsCollection(dnsWinsServerDtos);
            DnsWinsCollectionChanged();
            MarkAsDirty();
        }

        /// <summary>
        /// Выполняет удаление элемента.
        /// </summary>
        /// <param name="o">Параметр.</param>
        private void ExecuteDeleteCommand(object o)
        {
            // The cast assumes the selection is a DnsWinsServerViewModel; CanExecuteDeleteCommand
            // has already ruled out null.
            var item = (DnsWinsServerViewModel)DnsWinsCollectionViewModel.SelectedItem;
            var itemsToRemove = new List<DnsWinsServerViewModel>();

            if (item.IsGroupingCoordinator)
            {
                //// Если выбрали кординатор, удаляем его и дочерние адреса.
                itemsToRemove.AddRange(DnsWinsCollectionViewModel.GetServersOfGroupingCoordinator(item));
            }

            // Removing the last address of a group would leave an empty grouping row. When the
            // coordinator has at most one address, it is removed as well.
            if (item.IsAddress)
            {
                //// Если у кординатора один адрес, то нужно удалить и его.
                DnsWinsServerViewModel groupingCoordinator = DnsWinsCollectionViewModel.GetGroupingCoordinator(item);
                int addressCountOfGroupingCoordinator = DnsWinsCollectionViewModel.GetAddressCountOfGroupingCoordinator(
                    groupingCoordinator);
                bool canDeleteGroupingCoordinator = addressCountOfGroupingCoordinator <= 1;
                if (canDeleteGroupingCoordinator)
                {
                    itemsToRemove.Add(groupingCoordinator);
                }
            }

            // The collected related rows are removed first and the selected row last. If the
            // selected row is also among the related rows, the second Remove has nothing left to
            // remove.
            itemsToRemove.ForEach(x => DnsWinsCollectionViewModel.FilteredObjects.Remove(x));
            DnsWinsCollectionViewModel.FilteredObjects.Remove(item);

            DnsWinsCollectionChanged();
            MarkAsDirty();
        }

        /// <summary>
        /// Выполняет перемещение вниз.
        /// </summary>
        /// <param name="obj">Параметр.</param>
        private void ExecuteMoveDownCommand(object obj)
        {
            var currentItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (currentItem == null)
            {
                return;
            }

            var filteredObjects = DnsWinsCollectionViewModel.FilteredObjects;
            int currentItemIndex = filteredObjects.IndexOf(currentItem);
            // The offset is how far the selected row and each of its child addresses must shift.
            // An address row moves one step, swapping with the next row inside its group.
            int rangeOffset = 1;

            DnsWinsServerViewModel neighborItem;

            if (!currentItem.IsAddressElement())
            {
                // For a top-level row, the offset skips past its own addresses, then past the next
                // top-level row and that row's addresses. For [C, a1, a2, N, n1] with C at 0:
                // offset = 1 + 2 = 3, the neighbour at 3 is N, and adding its one address gives 4.
                rangeOffset += GetOffsetForGroupingElement(currentItem);
                neighborItem = DnsWinsCollectionViewModel.GetItemByIndex(currentItemIndex + rangeOffset);
                rangeOffset += GetOffsetForGroupingElement(neighborItem);
            }

            // ToList fixes the child rows before any Move, because the moves shift the indexes
            // that GetChildAddresses reads.
            var currentItemChildAddresses = DnsWinsCollectionViewModel.GetChildAddresses(currentItemIndex).ToList();

            // Move removes and then reinserts, so each moved row lands at the end of the range. In
            // the example, C goes 0→4, then a1 goes 0→4 and a2 goes 0→4, giving [N, n1, C, a1,
            // a2].
            filteredObjects.Move(currentItemIndex, currentItemIndex + rangeOffset);

            foreach (var childAddress in currentItemChildAddresses)
            {
                int childAddressIndex = filteredObjects.IndexOf(childAddress);
                filteredObjects.Move(childAddressIndex, childAddressIndex + rangeOffset);
            }

            DnsWinsCollectionChanged();
            MarkAsDirty();
        }

        /// <summary>
        /// Выполняет перемещение вверх.
        /// </summary>
        /// <param name="obj">Параметр.</param>
        private void ExecuteMoveUpCommand(object obj)
        {
            var currentItem = DnsWinsCollectionViewModel.SelectedItem as DnsWinsServerViewModel;
            if (currentItem == null)
            {
                return;
            }
            
            var filteredObjects = DnsWinsCollectionViewModel.FilteredObjects;
            int currentItemIndex = filteredObjects.IndexOf(currentItem);
            int rangeOffset = 1;
            IEnumerable<DnsWinsServerViewModel> currentItemChildAddresses = DnsWinsCollectionViewModel.GetChildAddresses(currentItemIndex);


            DnsWinsServerViewModel neighborItem;

            if (!currentItem.IsAddressElement())
            {
                // Walks upward past address rows until it reaches the previous top-level row or
                // the start. For [N, n1, n2, C, c1] with C at 3, the offset grows to 3 and stops
                // at N.
                neighborItem = DnsWinsCollectionViewModel.GetItemByIndex(currentItemIndex - rangeOffset);
                while (neighborItem != null && neighborItem.IsAddressElement())
                {
                    rangeOffset++;
                    neighborItem = DnsWinsCollectionViewModel.GetItemByIndex(currentItemIndex - rangeOffset);
                }
            }

            // Continuing that example, C moves 3→0 and c1 moves 4→1, giving [C, c1, N, n1, n2].
            // Each child shifts by the same offset as its parent.
            filteredObjects.Move(currentItemIndex, currentItemIndex - rangeOffset);

            foreach (var childAddress in currentItemChildAddresses)
            {
                int childAddressIndex = filteredObjects.IndexOf(childAddress);
                filteredObjects.Move(childAddressIndex, childAddressIndex - rangeOffset);
            }

            DnsWinsCollectionChanged();
            MarkAsDirty();
        }

        /// <summary>
        /// Добавляет в коллекцию DNS/WINS серверы.
        /// </summary>
        /// <param name="dnsWinsServerDtos">DNS/WINS.</param>
        private void FillDnsWinsCollection(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // Словарь по NetworkNodeId хранит фейковый ID для группирующего DNS/WINS сервера.
            Dictionary<int, int> fakeIdByNetworkNodeId = GetFakeWinsDnsGroupIds(dnsWinsServerDtos);

            foreach (var dnsWinsServerDto in dnsWinsServerDtos)
            {
                // By default each server is appended at the end of the list.
                int insertPosition = DnsWinsCollectionViewModel.FilteredObjects.Count;

                if (IsCoordinatorWithTunnel(dnsWinsServerDto))
                {
                    // Looks for an existing grouping row for the same network node, so that new
                    // addresses join the node's group instead of starting a second one.
                    var groupingDnsWins = DnsWinsCollectionViewModel.DnsWinsServers.FirstOrDefault(
                        x => x.IsGroupingCoordinator && x.NetworkNodeId == dnsWinsServerDto.NetworkNodeId);

                    if (groupingDnsWins != null)
                    {
                        int indexOfCoordinator = DnsWinsCollectionViewModel.FilteredObjects.IndexOf(groupingDnsWins);
                        int addressesCount = DnsWinsCollectionViewModel.GetAddressCountOfGroupingCoordinator(
                            groupingDnsWins);
                        // Inserts right after the group's current last address. For a coordinator
                        // at index 2 with 3 addresses, the new row goes to index 6.
                        insertPosition = indexOfCoordinator + addressesCount + 1;
                    }
                    else
                    {
                        groupingDnsWins = new DnsWinsServerViewModel(
                            CreateGroupingDto(dnsWinsServerDto, fakeIdByNetworkNodeId[dnsWinsServerDto.NetworkNodeId]));
                        // With no group present, the synthetic grouping row is appended. The
                        // position is then bumped by one, so the address lands directly after its
                        // new grouping row.
                        DnsWinsCollectionViewModel.FilteredObjects.Add(groupingDnsWins);
                        insertPosition++;
                    }
                }

                // Each chosen server becomes a row whose context comes from ContextFactory for its
                // DTO. The grouping rows, by contrast, wrap a synthetic DTO directly.
                var dnsWinsServerViewModel = new DnsWinsServerViewModel(ContextFactory.GetContextForDto(dnsWinsServerDto));
                
                DnsWinsCollectionViewModel.FilteredObjects.Insert(insertPosition, dnsWinsServerViewModel);
            }
        }

        private int GetNetworkId()
        {
            // Asks the service for the own network on every call; nothing is cached here.
            return ViewModel.service.GetOwnNetwork().Id;
        }

        /// <summary>
        /// Получает концовку для диапазона перемещения.
        /// </summary>
        /// <param name="item">Элемент.</param>
        /// <returns>Концовка для диапазона.</returns>
        private int GetOffsetForGroupingElement(DnsWinsServerViewModel item)
        {
            if (item == null)
            {
                // Null means the move ran past the end of the list, which adds nothing to the
                // range.
                return 0;
            }

            var filteredObjects = DnsWinsCollectionViewModel.FilteredObjects;
            int itemIndex = filteredObjects.IndexOf(item);
            IEnumerable<DnsWinsServerViewModel> itemChildAddresses = DnsWinsCollectionViewModel.GetChildAddresses(itemIndex);
            // The result is the number of address rows under the item at its current index. A row
            // with no addresses gives 0.
            return itemChildAddresses.Count();
        }

        /// <summary>
        /// Есть ли среди DNS серверов разные DNS сегменты.
        /// </summary>
        /// <param name="dnsWinsServerDtos">dns адреса.</param>
        /// <returns><c>true</c> - разные, иначе - <c>false</c>.</returns>
        private bool HaveDifferentDnsSegments(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            // Compares segment names, not ids. Servers named "A", "A" and null give 2 distinct
            // values and count as different. An empty list gives 0 and passes.
            int uniqueCount = dnsWinsServerDtos.Select(x => x.DnsSegmentName).Distinct().Count();

            return uniqueCount > 1;
        }

        /// <summary>
        /// Отметка о том, что было внесено изменения.
        /// </summary>
        private void MarkAsDirty()
        {
            // IsDirty is set on each edit and is never cleared in this class.
            IsDirty = true;
        }

        /// <summary>
        /// Удаляет колонку DNS сегмента.
        /// </summary>
        /// <param name="columnModelCollection">Коллекция колонок.</param>
        private void RemoveDnsSegmentColumn(ColumnModelCollection columnModelCollection)
        {
            var dnsSegmentColumn = columnModelCollection.Single(x => x.Name == DnsWinsServerViewModel.DnsSegmentColumnName);
            columnModelCollection.Remove(dnsSegmentColumn);
        }

        /// <summary>
        /// Сортирует коллекцию.
        /// </summary>
        /// <param name="dnsWinsServerDtos">DNS/WINS.</param>
        private void SortDnsServerDtos(List<DnsWinsServerDto> dnsWinsServerDtos)
        {
            var currentDnsServers = DnsWinsCollectionViewModel.DnsWinsServers.Select(x => x.DnsWinsServerDto).ToList();

            // The comparer is given the servers already in the list. How it uses them to order the
            // new ones is defined by DnsWinsServerDtoComparer.
            dnsWinsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending, currentDnsServers));
        }

        #endregion
    }
}
