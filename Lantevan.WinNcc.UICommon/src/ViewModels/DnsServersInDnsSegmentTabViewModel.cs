using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Comparers;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    ///     Таб вкладки привязки серверов DNS/WINS
    /// </summary>
    public class DnsServersInDnsSegmentTabViewModel : DtoObjectViewModel, ITabViewModel
    {
        /// <summary>
        ///     Список dto серверов, привязанных к сегменту DNS
        /// </summary>
        private readonly List<DnsWinsServerDto> dnsServerDtos;

        /// <summary>
        ///     Выводить ли сетки в сегменте DNS для всех сегментов
        ///     (свойство, отображаемое на экранной форме)
        /// </summary>
        private bool useResolving;

        #region .Ctor

        /// <summary>
        ///     .Ctor
        /// </summary>
        /// <param name="context">контекст</param>
        public DnsServersInDnsSegmentTabViewModel(IModelContext<BaseDto> context) : base(context)
        {
            // A working copy of the segment's servers, sorted ascending; all add and delete edits
            // go to this copy.
            dnsServerDtos = DnsSegment.DnsServers.ToList();
            dnsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending));

            DeleteCommand = new DelegateCommand
            {
                ExecuteDelegate = ExecuteDeleteCommand,
                CanExecuteDelegate = CanExecuteDeleteCommand,
                Name = Resources.delete
            };

            ChooseCommand = new DelegateCommand
            {
                ExecuteDelegate = ExecuteAddCommand,
                Name = Resources.DnsServersInDnsSegmentButtonAdd
            };

            DnsCollectionViewModel = new DnsWinsCollectionWithNetworkFilterViewModel(context)
            {
                NeedsRefresh = true,
                ViewModelTemplate = "CollectionTemplateWithNetworkSelect"
            };

            // Subscribed before the first reload so changes to the network filter always rebuild
            // the rows.
            DnsCollectionViewModel.NetworkFilterChanged += OnNetworkFilterChanged;

            DnsCollectionViewModel.Commands = new List<ICommand>
                    {
                        ChooseCommand,
                        DeleteCommand
                    };

            DnsCollectionViewModel.SetColumnsDelegate = SetColumnsDelegate;

            // The collection must be configured (commands, column delegate) before this first
            // load.
            ReloadDnsCollection();
            useResolving = DnsSegment.UseResolving;

            // A fixed key is returned as the collection's hash string.
            DnsCollectionViewModel.GetHashStringDelegate = () => "05A1D0AA-F3CC-40EE-98FB-2A23950F343B";
        }

        #endregion

        /// <summary>
        ///     Команда добавления серверов DNS/WINS
        /// </summary>
        public DelegateCommand ChooseCommand { get; private set; }

        /// <summary>
        ///     Команда удаления серверов DNS/WINS
        /// </summary>
        public DelegateCommand DeleteCommand { get; private set; }

        /// <summary>
        ///     Модели представления для серверов DNS/WINS
        /// </summary>
        public DnsWinsCollectionWithNetworkFilterViewModel DnsCollectionViewModel { get; private set; }

        /// <summary>
        ///     Есть ли какие-либо серверов DNS/WINS
        /// </summary>
        public bool HasAnyDnsServer => dnsServerDtos.Any();

        /// <summary>
        ///     Dto сегмента DNS
        /// </summary>
        public DnsSegmentDto DnsSegment => Context.Value as DnsSegmentDto;

        /// <summary>
        ///     Выводить ли сетки в сегменте DNS для всех сегментов
        ///     (свойство, отображаемое на экранной форме)
        /// </summary>
        public bool UseResolving
        {
            get { return useResolving; }
            set
            {
                useResolving = value;
                Notify("UseResolving");
                // Any toggle marks the server set as changed, even when the value is set back to
                // what it was.
                MarkAsDirty();
            }
        }

        /// <summary>
        ///     Загрузчик данных для окна выбора
        /// </summary>
        private DnsServersInNoSegmentDataLoader DataLoaderForChoose => new DnsServersInNoSegmentDataLoader(DnsSegment.Id, new[] { DnsCollectionViewModel.GetOwnNetwork()});

        /// <summary>
        /// Edits live in the local list until the tab loses focus or the object is saved; both
        /// paths copy the list and the resolving flag back onto the segment dto.
        /// </summary>
        public void OnLostSelection()
        {
            // The dto receives this same list instance, not a copy, so later edits on this tab
            // change the dto's list directly.
            DnsSegment.DnsServers = dnsServerDtos;
            DnsSegment.UseResolving = UseResolving;
        }

        /// <summary>
        /// Rebuilds the rows on return to the tab so the grid reflects the current list and network
        /// filter.
        /// </summary>
        public void OnSelection()
        {
            ReloadDnsCollection();
        }

        public override void PrepareToSave()
        {
            base.PrepareToSave();

            DnsSegment.DnsServers = dnsServerDtos;
            DnsSegment.UseResolving = UseResolving;
        }

        #region Private methods

        /// <summary>
        ///     Создает модель окна
        /// </summary>
        /// <param name="vieModel">ViewModel окна выбора серверов DNS/WINS</param>
        /// <returns>Модель окна</returns>
        private static DialogPageViewModel CreateDialogPageViewModel(
            ChooseDnsWinsServersViewModel vieModel)
        {
            var dialogPageViewModel = new DialogPageViewModel
            {
                StatusView = vieModel.StatusView
            };

            // OK stays disabled until at least one server is selected, so a confirmed dialog
            // always yields a non-empty selection.
            dialogPageViewModel.OkCommand.CanExecuteDelegate = arg => vieModel.SelectedItems != null && vieModel.SelectedItemsCount > 0;

            dialogPageViewModel.ContextView = vieModel;
            dialogPageViewModel.DialogTitle = Resources.ChooseNetworkObjects;

            dialogPageViewModel.MinWidth = 800;
            dialogPageViewModel.MinHeight = 600;

            return dialogPageViewModel;
        }

        /// <summary>
        /// Возвращает выбранные серверы DNS/WINS
        /// </summary>
        /// <param name="vieModel">ViewModel окна выбора серверов DNS/WINS</param>
        /// <returns>Выбранные серверы DNS/WINS</returns>
        private static List<DnsWinsServerDto> GetSelectedDnsWinsServerDtos(
            ChooseDnsWinsServersViewModel vieModel)
        {
            // Only rows of the choose view-model type are taken; any other selected item is
            // silently skipped.
            var selectedItemContexts = vieModel.SelectedItemContexts.OfType<DnsWinsServerViewModelForChoose>();
            var selectedDnsWinsServers = selectedItemContexts.Select(x => (DnsWinsServerDto)x.Context.Value).ToList();
            return selectedDnsWinsServers;
        }

        /// <summary>
        /// Узел является координатором сети группообразования с туннелем
        /// </summary>
        /// <param name="dnsWinsServerDto">Сервер DNS/WINS</param>
        private static bool IsCoordinatorWithTunnel(DnsWinsServerDto dnsWinsServerDto)
        {
            return ((dnsWinsServerDto.Type == DomainModel.Coordinator) ||
                    (dnsWinsServerDto.Type == DomainModel.Coordinator)) &&
                   ! string.IsNullOrWhiteSpace(dnsWinsServerDto.Address);
        }

        private bool CanExecuteDeleteCommand(object o)
        {
            return DnsCollectionViewModel.SelectedItem != null;
        }

        /// <summary>
        ///     Создает ViewModel окна выбора серверов DNS/WINS
        /// </summary>
        /// <returns>ViewModel окна выбора серверов DNS/WINS</returns>
        private ChooseDnsWinsServersViewModel CreateChooseDnsWinsServersViewModel()
        {
            var chooseDnsWinsServersViewModel =
                new ChooseDnsWinsServersViewModel(ContextFactory.GetCopyContext(), DataLoaderForChoose, DnsCollectionViewModel.GetOwnNetwork())
                {
                    OperationDescription = Resources.ChooseDnsServersDialogDescription,
                    IsNetworkSelectionEnabled = true,
                    IsSearchPanelEnabled = true,
                    DomainModelToSelectViewModel = DomainModel.DnsWinsServer,
                    HelpTopicIdentifier = "DNS_WINS_servers_settings.htm",
                    UseTrustedNetworksFilter = true,
                };

            // Single throws if the dialog's columns have no DNS segment column or more than one,
            // so the dialog's column set must contain exactly one.
            RemoveDnsSegmentColumn(chooseDnsWinsServersViewModel.Columns);
            // Ids already bound to this segment are passed to the loader, which the dialog can use
            // to leave them out of the choice.
            chooseDnsWinsServersViewModel.DataLoader.DnsWinsAddressIds = dnsServerDtos.Select(x => x.Id).ToList();

            return chooseDnsWinsServersViewModel;
        }

        /// <summary>
        /// удалить столбец сегмента DNS
        /// </summary>
        /// <param name="columnModelCollection">Столбцы</param>
        private void RemoveDnsSegmentColumn(ColumnModelCollection columnModelCollection)
        {
            var gridColumnModel =
                columnModelCollection.Single(x => x.Name == DnsWinsServerViewModel.DnsSegmentColumnName);

            columnModelCollection.Remove(gridColumnModel);
        }

        /// <summary>
        /// Создает dto группообразования
        /// </summary>
        /// <param name="dnsServerDto">Dto сервера DNS/WINS</param>
        /// <param name="fakeId">Фейковый id для dto</param>
        /// <returns>DNS/WINS сервер координатора сети группообразования с туннелем</returns>
        private DnsWinsServerDto CreateGroupingDto(DnsWinsServerDto dnsServerDto, int fakeId)
        {
            var dnsWinsServerDto = new DnsWinsServerDto { Id = fakeId };
            dnsWinsServerDto.ChangeStamp = dnsServerDto.ChangeStamp;
            dnsWinsServerDto.Name = dnsServerDto.Name;
            dnsWinsServerDto.NetworkName = dnsServerDto.NetworkName;
            dnsWinsServerDto.NetworkNodeInnerId = dnsServerDto.NetworkNodeInnerId;
            dnsWinsServerDto.NetworkNodeId = dnsServerDto.NetworkNodeId;
            dnsWinsServerDto.Type = dnsServerDto.Type;
            dnsWinsServerDto.NetworkNumber = dnsServerDto.NetworkNumber;
            dnsWinsServerDto.IsGroupingCoordinator = true;
            dnsWinsServerDto.DnsSegmentName = dnsServerDto.DnsSegmentName;
            dnsWinsServerDto.DnsSegmentId = dnsServerDto.DnsSegmentId;
            return dnsWinsServerDto;
        }

        /// <summary>
        /// удаляет DNS/WINS-сервер из сегмента DNS
        /// </summary>
        /// <param name="serverToDelete">Сервер DNS/WINS</param>
        private void DeleteDnsServer(DnsWinsServerViewModel serverToDelete)
        {
            var serversToDelete = new List<DnsWinsServerViewModel>();

            // Deleting a grouping row removes every address under it; the grouping row itself has
            // a negative id, so its own Remove below finds nothing and removes null.
            if (serverToDelete.IsGroupingCoordinator)
            {
                // удаляем всех потомков координатора сети группообразования с туннелем
                serversToDelete.AddRange(DnsCollectionViewModel.GetServersOfGroupingCoordinator(serverToDelete));
            }

            // When the last address under a coordinator is removed, its grouping row is queued
            // too, so no empty group remains after reload.
            if (serverToDelete.IsAddress)
            {
                var coordinator = DnsCollectionViewModel.GetGroupingCoordinator(serverToDelete);
                var addressesCount = DnsCollectionViewModel.GetAddressCountOfGroupingCoordinator(coordinator);
                // Count includes the address being deleted, so a value of 1 means it is the only
                // one left.
                var onlyAddress = addressesCount <= 1;

                if (onlyAddress)
                {
                    // удаляем этот адрес и координатора
                    serversToDelete.Add(coordinator);
                }
            }

            // FirstOrDefault returns null when no dto matches, and List.Remove(null) then just
            // returns false, so rows without a stored dto are harmless.
            serversToDelete.ForEach(x =>
            {
                dnsServerDtos.Remove(
                    dnsServerDtos.FirstOrDefault(
                        y => y.Id == x.DnsWinsServerDto.Id));
            });

            dnsServerDtos.Remove(dnsServerDtos.FirstOrDefault(x => x.Id == serverToDelete.DnsWinsServerDto.Id));

            // Resolving is switched off when the segment loses its last server.
            if (!dnsServerDtos.Any())
            {
                DnsSegment.UseResolving = false;
                UseResolving = false;
                this.Notify(() => HasAnyDnsServer);
            }

            ReloadDnsCollection();
            MarkAsDirty();
        }

        /// <summary>
        /// Обработчик команды добавления DNS/WINS-сервера
        /// </summary>
        /// <param name="obj">Параметр, переданный из элемента управления по свойству Command</param>
        private void ExecuteAddCommand(object obj)
        {
            var vieModel = CreateChooseDnsWinsServersViewModel();

            DialogPageViewModel dialogPageViewModel = CreateDialogPageViewModel(vieModel);

            var showDialog = ShowDialog(dialogPageViewModel);

            // A null result (dialog closed without a choice) is treated the same as Cancel.
            if (! (showDialog.HasValue && showDialog.Value))
            {
                return;
            }

            var selectedDnsWinsServerDtos = GetSelectedDnsWinsServerDtos(vieModel);
            // Resolving is switched on automatically only when the first servers are added to an
            // empty segment; later additions leave the user's choice as is.
            if (!dnsServerDtos.Any() && selectedDnsWinsServerDtos.Any())
            {
                DnsSegment.UseResolving = true;
                UseResolving = true;
            }

            // The list is re-sorted after adding so rows keep the same ascending order as on
            // construction.
            dnsServerDtos.AddRange(selectedDnsWinsServerDtos);
            dnsServerDtos.Sort(new DnsWinsServerDtoComparer(ListSortDirection.Ascending));
            this.Notify(() => HasAnyDnsServer);
            ReloadDnsCollection();
            MarkAsDirty();
        }

        /// <summary>
        /// Обработчик команды удаления DNS/WINS-сервера
        /// </summary>
        /// <param name="o">Параметр, переданный из элемента управления по свойству Command</param>
        private void ExecuteDeleteCommand(object o)
        {
            // Delete is enabled only when a row is selected, so SelectedItem is non-null here; the
            // cast assumes every row is a DnsWinsServerViewModel.
            var serverToDelete = (DnsWinsServerViewModel) DnsCollectionViewModel.SelectedItem;
            DeleteDnsServer(serverToDelete);
        }

        /// <summary>
        /// возвращает DNS серверы
        /// Каждого координатора сети группообразования с туннелем в dto записываем дважды:
        /// 1 - и как адрес тоже (тогда для метода AddAddress не понадобится создавать dto), 
        /// 2 - как координатора (для метода AddCoordinator). 
        /// </summary>
        /// <returns>множество DNS/WINS серверов</returns>
        private List<DnsWinsServerDto> GetDnsServers()
        {
            var anyDnsWinsServerDtos = new List<DnsWinsServerDto>();
            var networks = DnsCollectionViewModel.GetSelectedNetworks();

            // Counter restarts at zero on every reload, so a grouping row's id is only stable
            // within one reload.
            var fakeId = 0;
            // Only servers whose network is among the networks ticked in the filter are shown; an
            // unticked network hides its servers here but they stay in dnsServerDtos and are still
            // written back on save.
            foreach (var dnsServerDto in dnsServerDtos.Where(x => networks.Contains(x.NetworkId)))
            {
                if (IsCoordinatorWithTunnel(dnsServerDto))
                {
                    // A coordinator with several tunnelled addresses gets one grouping row, keyed
                    // by NetworkNodeId, and each address row is added under it; without this check
                    // the same coordinator would appear once per address.
                    if (anyDnsWinsServerDtos.FirstOrDefault(
                            x => x.NetworkNodeId == dnsServerDto.NetworkNodeId && x.IsGroupingCoordinator) == null)
                    {
                        // Grouping rows get negative ids (-1, -2, ...) so they never collide with
                        // stored server ids; they exist only in the displayed list and are never
                        // added to dnsServerDtos.
                        anyDnsWinsServerDtos.Add(CreateGroupingDto(dnsServerDto, --fakeId));
                    }
                }
                anyDnsWinsServerDtos.Add(dnsServerDto);
            }

            return anyDnsWinsServerDtos;
        }

        /// <summary>
        /// Пометить как грязную
        /// </summary>
        private void MarkAsDirty()
        {
            // The changed-property name is added once only, so repeated edits do not duplicate it.
            if (!ChangedProperties.Contains("DnsWinsServers"))
            {
                ChangedProperties.Add("DnsWinsServers");
            }
        }

        /// <summary>
        /// Обработчик смены фильтра по сетям
        /// </summary>
        /// <param name="sender">Объект, который инициировал событие</param>
        /// <param name="args">Данные события</param>
        private void OnNetworkFilterChanged(object sender, System.EventArgs args)
        {
            ReloadDnsCollection();
        }

        /// <summary>
        /// Перезагружает список серверов DNS
        /// </summary>
        private void ReloadDnsCollection()
        {
            List<DnsWinsServerDto> anyDnsWinsServerDtos = GetDnsServers();
            // Old loaders are removed before the new one is added; otherwise rows from earlier
            // reloads would be shown alongside the new ones.
            DnsCollectionViewModel.RemoveAllDataLoaders();

            var commonDataLoader =
                new CommonDataLoaderBasedOnCollection<DnsWinsServerDto>(anyDnsWinsServerDtos)
                {
                    Filter = DnsCollectionViewModel.Columns.Filter
                };

            DnsCollectionViewModel.AddDataLoader(commonDataLoader);
            DnsCollectionViewModel.ForceUpdate();
        }

        /// <summary>
        /// Скрывает столбец с именем сегмента
        /// </summary>
        /// <param name="columns">Столбцы</param>
        private void SetColumnsDelegate(ColumnModelCollection columns)
        {
            foreach (var columnModel in columns)
            {
                // Only the column named DnsSegmentName is hidden; all other columns keep their
                // visibility.
                if (columnModel.Name != "DnsSegmentName")
                {
                    continue;
                }

                columnModel.SetInvisibleState();
            }
        }

        /// <summary>
        /// Показывает вспомогательное диалоговое окно
        /// </summary>
        /// <param name="page">Страница диалога</param>
        /// <returns>Результат диалога</returns>
        /// <remarks>
        /// В данной реализации диалог является модальным
        /// </remarks>
        private bool? ShowDialog(DialogPageViewModel page)
        {
            return ChooseCommand.DialogService.ShowDialog(page);
        }

        #endregion
    }
}
