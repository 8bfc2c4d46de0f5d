/*
 * Builds the list of protected networks shown in one part of the main window, either the station's
 * own networks or the trusted ones, depending on the constructor flag. Children are rebuilt from a
 * service query on Network entities, sorted by number and wrapped in own or trusted network view
 * models. The event handler decides from each batch of events whether to rebuild that list or only
 * to refresh the flattened Items sequence. Typing in Filter re-applies a case-insensitive name
 * filter to the default WPF collection view over Children. Child property changes are forwarded so
 * that the help topic and the attention flag follow the children.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Collections.Generic;
    using System.Windows.Data;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.EventHandling.Common.EventData;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.Properties;

    /// <summary>
    /// ViewModel списка защищенных сетей
    /// </summary>
    public class NetworksListViewModel : MainWindowElementViewModel
    {
        /// <summary>
        /// Принадлежит ли виду моделей свои защищенные сети
        /// </summary>
        private readonly bool isOwnNetworksList;

        /// <summary>
        /// Фильтр
        /// </summary>
        private string filter;

        /// <summary>
        /// Запрос сущностей
        /// </summary>
        private readonly QueryObject networksQuery;
        
        /// <summary>
        /// Creates new network list view model instance
        /// </summary>
        /// <param name="isOwnNetworksList">Indicates whether network list view models contains ownNetworks</param>
        public NetworksListViewModel(bool isOwnNetworksList)
            : base(null)
        {
            // The flag is kept because it selects the query filter and also changes which events
            // trigger a rebuild and whether a summary entry is added.
            this.isOwnNetworksList = isOwnNetworksList;
            // The query is built once and reused by every rebuild, so later changes to its filters
            // affect all future loads.
            networksQuery = new QueryObject(DomainModel.Network, false, false);
            networksQuery.Filters["IsOwnNetwork"] = isOwnNetworksList;
            networksQuery.IsDeepLoad = false;
            // Children are filled at construction, so the list is populated before any event
            // arrives.
            UpdateChildViews();
        }
        
        /// <summary>
        /// Фильтр
        /// </summary>
        public string Filter
        {
            get
            {
                return filter;
            }
            set
            {
                // The value is stored before the view is refreshed, because OnFilter reads the
                // field rather than an argument.
                filter = value;
                FilterObjects();
            }
        }

        /// <summary>
        /// Сетевые интерфейсы
        /// </summary>
        public IEnumerable<IViewModel> Items
        {
            get
            {
                // Only two levels are flattened: each child is followed by its own children, and
                // deeper descendants are not yielded.
                foreach (var item in Children)
                {
                    yield return item;

                    foreach (var child in item.Children)
                    {
                        yield return child;
                    }
                }
            }
        }

        #region проверки на необходимость обратить внимание пользователя
        /// <summary>
        /// Обработка изменения Children
        /// </summary>
        /// <returns>Требуется ли обратить внимание пользователя</returns>
        protected override bool CheckShouldGetUserAttention()
        {
            // Only direct children are checked, so a grandchild needing attention counts only if
            // its parent reports it.
            var checkShouldGetUserAttention = Children.Any(item => item.NeedsUserAttention);
            return checkShouldGetUserAttention;
        }
        #endregion

        #region Обработка событий

        /// <summary>
        /// Обработка изменения свойств дочерних ViewModel
        /// </summary>
        /// <param name="sender"> Отправитель </param>
        /// <param name="propertyChangedEventArgs"> Аргументы события изменения свойства дочерней ViewModel </param>
        protected override void OnChildPropertyChanged(
            object sender,
            PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var childViewModel = sender as ICollectionViewModel;

            // The help topic is copied only when a child reports IsSelected changing to false.
            if (childViewModel != null
                && propertyChangedEventArgs.PropertyName == "IsSelected"
                && !childViewModel.IsSelected)
            {
                HelpTopicIdentifier = childViewModel.HelpTopicIdentifier;
            }

            if (propertyChangedEventArgs.PropertyName == "NeedsUserAttention")
            {
                // The child's attention change is re-raised as this model's own NeedsUserAttention
                // change, so bindings re-read the aggregated value from
                // CheckShouldGetUserAttention.
                Notify(() => NeedsUserAttention);
            }
        }

        /// <summary>
        /// Обработка полученных событий
        /// </summary>
        /// <param name="sender"> Отправитель </param>
        /// <param name="args"> Аргументы события </param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // A rebuild is wanted after a completed restore, after a modified Network composite
            // object, or after a DNS or WINS server was added from a trusted network.
            var shouldUpdate = RestoreCompleted(args)
                || args.EventsData.OfType<CompositeObjectEventData>()
                    .Any(arg => arg.EntityType == DomainModel.Network
                            && arg.EventType == DomainEventType.Modified)
                || args.EventsData.OfType<DnsOrWinsWasServerAddedFromTrustedNetwork>().Any();

            // These triggers rebuild only the trusted list; the own-networks list ignores them.
            if (shouldUpdate && !isOwnNetworksList)
            {
                UpdateChildViews();
            }

            // Completed DNS segment, domain creation or domain removal operations rebuild either
            // kind of list. A single batch can satisfy several checks and cause more than one
            // rebuild.
            var networkListChanged =
                args.EventsData.OfType<ProgressChangedEventData>().Any(arg =>
                    arg.WorkState == WorkState.WorkCompleted &&
                    (arg.OperationType == LongRunningOperationType.DnsSegmentApplying
                    || arg.OperationType == LongRunningOperationType.CreateDomain
                    || arg.OperationType == LongRunningOperationType.RemoveDomain));

            if (networkListChanged)
            {
                UpdateChildViews();
                Notify(() => Items);
            }

            if (isOwnNetworksList)
            {
                // The own-networks list also rebuilds after network creation or trusted network
                // removal has completed.
                var domainListChanged =
                    args.EventsData.OfType<ProgressChangedEventData>().Any(arg =>
                        arg.WorkState == WorkState.WorkCompleted &&
                        (arg.OperationType == LongRunningOperationType.CreateNetwork
                         || arg.OperationType == LongRunningOperationType.RemoveTrustedNetwork));
                
                if (domainListChanged)
                {
                    UpdateChildViews();
                    Notify(() => Items);
                }
            }

            // Changes to own IP addresses do not rebuild children; they only tell bindings to
            // re-read Items.
            if (args.EventsData.OfType<BaseCompositeEvent>()
                .Any(compositeEvent => compositeEvent.EntityType == DomainModel.OwnIPAddress))
            {
                Notify(() => Items);
            }
        }

        /// <summary>
        /// Проверка на то, что изменение это изменение на восстановление
        /// </summary>
        /// <param name="args"> Аргументы события </param>
        /// <returns>
        /// Является ли это изменение изменением на восстановление
        /// </returns>
        private static bool RestoreCompleted(VipNetEventArgs args)
        {
            // True when any block-operation event in the batch reports RestoringCompleted; other
            // block operations are ignored.
            return args.EventsData.OfType<BlockOperationEventData>()
                .Any(blockOperationData =>
                    blockOperationData.BlockOperationType == BlockOperationType.RestoringCompleted);
        }

        #endregion

        /// <summary>
        /// Обновление фильтра
        /// </summary>
        private void FilterObjects()
        {
            // The default view is the one WPF controls bound to Children use, so filtering it
            // affects the displayed list without changing Children itself.
            var view = CollectionViewSource.GetDefaultView(Children);

            // Nothing is filtered when no view is returned.
            if (view != null)
            {
                // Clearing and then reassigning the predicate makes the view run OnFilter again
                // over every item with the new filter text.
                view.Filter = null;
                view.Filter = OnFilter;
            }
        }

        /// <summary>
        /// Получение защищенных сетей из сервиса
        /// </summary>
        /// <returns>Защищенные сети, полученные из сервиса</returns>
        private IEnumerable<NetworkDto> GetNetworks()
        {
            // The result is narrowed to NetworkDto, so other entity types returned by the query
            // are dropped.
            var entities = service.GetEntityObjectsByQuery(networksQuery);
            var networks = entities.OfType<NetworkDto>();
            return networks;
        }

        /// <summary>
        /// Проверка фильтра
        /// </summary>
        /// <param name="viewModel">Вью модель, которую надо проверить</param>
        /// <returns>Если вью модель отвечает фильтру возвращаем true, иначе false</returns>
        private bool OnFilter(object viewModel)
        {
            var networkViewModel = viewModel as NetworkViewModel;
            
            // Items that are not network view models always stay visible.
            if (networkViewModel == null)
            {
                return true;
            }
            
            // A null or empty filter shows every network.
            if (String.IsNullOrEmpty(filter))
            {
                return true;
            }

            // The match is a case-insensitive substring: filter "net" keeps a network named
            // "Trusted Network 5".
            if (networkViewModel.Name.ToLower().Contains(filter.ToLower()))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Обновление списка дочерних ViewModel
        /// </summary>
        private void UpdateChildViews()
        {
            // The list is cleared and rebuilt from scratch, so earlier child view models are
            // discarded along with their selection.
            Children.Clear();
            var networks = GetNetworks();

            // Networks are ordered by ascending Number, so a network numbered 3 appears before one
            // numbered 12.
            var sortedNetworks = networks.OrderBy(network => network.Number);

            foreach (NetworkDto network in sortedNetworks)
            {
                if (network.IsOwnNetwork)
                {
                    // An own network is shown under a fixed resource caption instead of its own
                    // name.
                    AddChildView(new OwnNetworkViewModel(network) { Name = Resources.NetworkInfo });
                    Notify(() => Items);
                }
                else
                {
                    // A trusted network keeps its own name and gets the trusted-network template
                    // and icon.
                    var networkViewModel = new TrustedNetworkViewModel(network)
                                               {
                                                   Name = network.Name,
                                                   ViewModelTemplate = "TrustedNetworkRightTemplate",
                                                   Icon = ResourceHelper.GetResource<ImageSource>("imgTrustedNetwork")
                                               };

                    AddChildView(networkViewModel);
                }
            }

            if (!isOwnNetworksList)
            {
                // The trusted list gets an extra entry at index 0 with this model as its parent.
                // It is selected so that it is what the user sees first after each rebuild.
                var trustedNetworksListViewModel = new TrustedNetworksListViewModel(null) { Parent = this };
                Children.Insert(0, trustedNetworksListViewModel);
                Children.First().IsSelected = true;
            }
        }
        
    }
}
