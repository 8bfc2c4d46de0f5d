/*
 * Adds network choice to a query-backed collection: besides objects from the own network, the user
 * can include objects from other networks picked from a list. The ids of the other networks are
 * loaded lazily from the service and cached until ReadOnly changes. The picked ids are held in a
 * list that is handed to the select command. Changes to the own and other flags, to the picked
 * list, and callbacks from the command all call RefreshNetworksFilter. It rewrites the network
 * condition on the default query, updates the filter-used flag through SetQueryFilter and marks
 * the list for refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представляет создание и поддержку параметров выбора отображаемой сети.
    /// </summary>
    /// <typeparam name="TModel"> Тип Dto-объекта, загружаемого в коллекцию.</typeparam>
    /// <typeparam name="TQuery">Тип объекта, используемого для загрузки</typeparam>
    public class CollectionViewModelWithNetworkSelection<TModel, TQuery> : QueryCollectionViewModel<TModel, TQuery>
        where TModel : BaseDto
        where TQuery : QueryObject
    {
        #region Private Fields

        private bool isNetworkSelectionEnabled;
        /// <summary>
        /// Cache of the ids of every network except the own one; null means not loaded yet, or
        /// reset by OnReadOnlyChanged.
        /// </summary>
        private List<int> networks;
        private List<int> selectedNetworks;
        private bool useTrustedNetworksFilter;
        /// <summary>
        /// Starts true, so while selection is enabled the own network is in the filter until the
        /// user turns this off.
        /// </summary>
        private bool useOwnNetworkFilter = true;

        #endregion

        #region .Ctors
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CollectionViewModelWithNetworkSelection{TModel,TQuery}"/>.
        /// </summary>
        /// <param name="model">Объект, связанный с вьюмоделью.</param>
        /// <param name="collectionInListViewModelType">Тип вьюмодели объектов находящихся в коллекции (если отличается от дефолтного).</param>
        public CollectionViewModelWithNetworkSelection(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            IsNetworkSelectionEnabled = true;
            ViewModelTemplate = "CollectionTemplateWithNetworkSelect";
            CanUserSortColumns = true;
            // SetColumns is virtual and runs here, before any derived constructor body, so a
            // SetColumnsDelegate assigned in a derived constructor is not applied by this call.
            SetColumns(Columns);
            var ownNetworkId = ViewModel.service.GetOwnNetwork().Id;
            // Networks already excludes the own network, so this starts with every other network
            // picked; for example own id 3 and networks 5 and 7 give [5, 7].
            selectedNetworks = Networks.Where(item => item != ownNetworkId).ToList();

            // With no other networks there is nothing to choose from, so selection is turned off
            // and RefreshNetworksFilter will pin the filter to the own network.
            if (selectedNetworks.Count == 0)
            {
                IsNetworkSelectionEnabled = false;
            }

            // The command gets this exact list and the change callback; when SelectedNetworks is
            // replaced, the command is rebuilt so it works on the new list.
            SelectTrustedNetworksCommand = new SelectTrustedNetworksCommand(selectedNetworks, SelectedTrustedNetworkChangedHandler);
        }
        #endregion
        #region Properties

        /// <summary>
        /// Возвращает или задаёт признак, может ли пользователь сортировать колонки.
        /// </summary>
        public bool CanUserSortColumns { get; set; }

        /// <summary>
        /// Количество выбранных сетей.
        /// </summary>
        public string DisplaySelectedNetworksCount
        {
            get
            {
                // Fills the resource format with the picked count and the total of other networks,
                // for example 2 and 5.
                return string.Format(Resources.NumberOfNumber, SelectedNetworksCount, Networks.Count());
            }
        }

        /// <summary>
        /// Возвращает или задаёт признак, доступен ли переключатель для выбора типа отображаемой сети. 
        /// </summary>
        public bool IsNetworkSelectionEnabled
        {
            get
            {
                // A ReadOnly view always reports selection as off, which sends
                // RefreshNetworksFilter and SetQueryFilter down their disabled paths.
                return isNetworkSelectionEnabled && !ReadOnly;
            }
            set
            {
                // Setting the flag does not rewrite the query filter; that happens only in
                // RefreshNetworksFilter.
                isNetworkSelectionEnabled = value;
                Notify("IsNetworkSelectionEnabled");
            }
        }

        /// <summary>
        /// Список сетей.
        /// </summary>
        public IEnumerable<int> Networks
        {
            get
            {
                // Loaded on first read and kept until OnReadOnlyChanged clears it.
                if (networks == null)
                {
                    InitNetworks();
                }
                return networks;
            }
        }
        /// <summary>
        /// Возвращает или задаёт текст, используемый в качестве оверлея для списка "Показать объекты только со следующих сетей"
        /// </summary>
        public virtual string OverlayText { get; set; }

        /// <summary>
        /// Возвращает или задаёт выбранные сети.
        /// </summary>
        public List<int> SelectedNetworks
        {
            get { return selectedNetworks; }
            set
            {
                selectedNetworks = value;
                // Rebuilt before the filter refresh so that both the command and the query use the
                // new list.
                SelectTrustedNetworksCommand = new SelectTrustedNetworksCommand(selectedNetworks, SelectedTrustedNetworkChangedHandler);
                RefreshNetworksFilter();
                Notify("SelectedNetworks");
                Notify("SelectTrustedNetworksCommand");
                this.Notify(() => DisplaySelectedNetworksCount);
            }
        }

        /// <summary>
        /// Количество выбранных сетей.
        /// </summary>
        public int SelectedNetworksCount
        {
            get
            {
                // A null list, possible after setting SelectedNetworks to null, counts as zero,
                // which also keeps RefreshNetworksFilter from adding it.
                if (selectedNetworks == null)
                    return 0;
                return selectedNetworks.Count();
            }
        }
        public ICommandBase SelectTrustedNetworksCommand { get; private set; }

        /// <summary>
        /// Возвращает или задает признак, используется ли фильтр для отображения объекта созданных в "моей сети".
        /// </summary>
        public bool UseOwnNetworkFilter
        {
            get
            {
                return useOwnNetworkFilter;
            }
            set
            {
                useOwnNetworkFilter = value;
                Notify("UseOwnNetworkFilter");
                RefreshNetworksFilter();
            }
        }
        /// <summary>
        /// Возвращает или задает признак, используется ли фильтр для отображения объекта отсортированные по "Доверенным сетям".
        /// </summary>
        public bool UseTrustedNetworksFilter
        {
            get
            {
                return useTrustedNetworksFilter;
            }
            set
            {
                useTrustedNetworksFilter = value;
                Notify("UseTrustedNetworksFilter");
                RefreshNetworksFilter();
            }
        }

        #endregion
        #region Public Methods
        /// <summary>
        /// Rewrites the network condition on the default query from the current flags and picked
        /// list, then updates the filter-used flag and marks the list stale.
        /// </summary>
        public virtual void RefreshNetworksFilter()
        {
            var ownNetworkId = ViewModel.service.GetOwnNetwork().Id;
            var filterPropertyName = GetFilterPropertyName();

            if (!IsNetworkSelectionEnabled)
            {
                // With selection off, the condition is a single id, the own network's, whatever
                // the flags say.
                QueryOfDefaultDataLoader.Filters[filterPropertyName] = ownNetworkId;
            }
            else
            {
                // For example, with own id 3, both flags on and picked [5, 7], the list is [3, 5,
                // 7]; with both flags off it stays empty.
                var trustedNetworkIds = new List<int>();
                if (UseOwnNetworkFilter)
                {
                    trustedNetworkIds.Add(ownNetworkId);
                }
                if (UseTrustedNetworksFilter && SelectedNetworksCount > 0)
                {
                    trustedNetworkIds.AddRange(selectedNetworks);
                }
                // The old condition is removed first so the new list replaces it; when the new
                // list is empty, no network condition remains on the query.
                if (QueryOfDefaultDataLoader.Filters.Contains(filterPropertyName))
                {
                    QueryOfDefaultDataLoader.Filters.RemoveProperty(filterPropertyName);
                }
                if (trustedNetworkIds.Any())
                {
                    QueryOfDefaultDataLoader.Filters.AddProperty(filterPropertyName, trustedNetworkIds);
                }

            }
            // SetQueryFilter reads the same flags to set IsFilterUsed, and NeedsRefresh marks the
            // list for reload with the new condition.
            SetQueryFilter();
            NeedsRefresh = true;
        }

        /// <summary>
        /// Override to filter on a different property of the loaded objects; the value stored under
        /// it is an id or a list of ids.
        /// </summary>
        protected virtual string GetFilterPropertyName()
        {
            return "Network";
        }
        #endregion
        #region Protected Methods

        protected override void OnReadOnlyChanged()
        {
            // Dropping the cache makes the next read of Networks query the service again.
            networks = null;
            NeedsRefresh = true;
            this.Notify(() => Networks);
        }

        /// <summary>
        /// Устанавливает значения отображаемости и сортировки колонок.
        /// </summary>
        /// <param name="columnCollection"> Коллекция колонок.</param>
        protected override void SetColumns(ColumnModelCollection columnCollection)
        {
            foreach (var col in columnCollection)
            {
                // Description is hidden and every other column shown; the delegate, if set, then
                // gets the last word on the same collection.
                if (col.Name == "Description")
                {
                    col.IsVisible = false;
                }
                else
                {
                    col.IsVisible = true;
                }
            }
            if (SetColumnsDelegate != null)
            {
                SetColumnsDelegate(columnCollection);
            }
        }

        /// <summary>
        /// Устанавливает query-объекту фильтры.
        /// </summary>
        protected override void SetQueryFilter()
        {
            base.SetQueryFilter();

            // With selection off, or when the flag is already true, it is left as it is; so this
            // method can only raise the flag, and only while either network flag is on.
            if (!IsNetworkSelectionEnabled || IsFilterUsed)
            {
                return;
            }

            if (!UseOwnNetworkFilter && !UseTrustedNetworksFilter)
            {
                SetFilterUsed(false);
            }
            else
            {
                SetFilterUsed(true);
            }
        }
        #endregion

        /// <summary>
        /// Инициализирует список сетей.
        /// </summary>
        private void InitNetworks()
        {
            var ownNetwork = ViewModel.service.GetOwnNetwork();
            // Asks for network objects without deep loading, with a NotEquals condition on Id so
            // the own network is not among the results.
            var query = new QueryObject(DomainModel.Network, false)
                        {
                            IsDeepLoad = false
                        };
            query.Filters.AddProperty("Id", ownNetwork.Id, FilterOperator.NotEquals);
            // Only the ids are kept, as a list.
            networks = ViewModel.service.GetEntityObjectsByQuery(query).Select(item => item.Id).ToList();
        }
        /// <summary>
        /// Callback handed to the select command: after the picked networks change, it refreshes
        /// the count text and rewrites the filter.
        /// </summary>
        private void SelectedTrustedNetworkChangedHandler()
        {
            this.Notify(() => DisplaySelectedNetworksCount);
            RefreshNetworksFilter();
        }
    }
}
