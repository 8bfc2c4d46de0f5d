using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.WeakEvents;
using Lantevan.WinNcc.ModelContracts;

using Unity;

#region Resharper disable

// ReSharper disable ExplicitCallerInfoArgument
// ReSharper disable RedundantArgumentName

#endregion

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary> Базовый класс для коллекции </summary>
    /// <typeparam name="TModel"> Тип модели </typeparam>
    /// <typeparam name="TViewModel"> Тип вьюмодели </typeparam>
    public abstract class CollectionViewModelBase<TModel, TViewModel> : BaseViewModel<BaseDto>, ICollectionViewModel
        where TModel : class
        where TViewModel : IViewModel
    {
        #region Public Events

        /// <summary>
        /// Событие изменения коллекции.
        /// </summary>
        public event EventHandler<CollectionUpdatedEventArgs> CollectionUpdated;

        /// <summary>
        /// Событие загрузки данных.
        /// </summary> 
        public event EventHandler<DataLoadedEventArgs> DataLoaded;

        /// <summary>
        /// Событие изменения фильтра.
        /// </summary>
        public event EventHandler<ColumnFilterEventArgs> FilterChanged;

        #endregion

        #region Private Fields

        /// <summary>
        /// Коллекция свойств фильтра.
        /// </summary>
        protected PropertyInfoCollection filterProps;

        /// <summary>
        /// Коллекция свойств фильтра делегата представления.
        /// </summary>
        private PropertyInfoCollection filterViewModelProperties;

        /// <summary>
        /// Хэш ViewModel-и.
        /// </summary>
        protected string hash;

        /// <summary>
        /// Действия для установки настроек коллекции.
        /// </summary>
        protected Action<ColumnModelCollection> setColumnsDelegate;

        /// <summary>
        /// Колонки коллекции.
        /// </summary>
        protected ColumnModelCollection columns = new ColumnModelCollection();

        private readonly DataLoaderContainer<TModel> dataLoaderContainer;

        /// <summary>
        /// Блокировка.
        /// </summary>
        protected object lockObject = new object();

        private readonly TaskScheduler updateListTaskSсheduler;
        private bool isBusy;
        private bool isFilterExpanded;
        private bool isSearchPanelEnabled = true;
        private bool isSelectionEnabled = true;
        private bool needResort;
        private bool needsRefresh;
        private DataGridSelectionMode selectionMode = DataGridSelectionMode.Extended;
        private SelectionTypeEnum selectionType;
        private bool showColumnsContextMenu = true;
        private bool showItemsContextMenu;
        private bool showToolTip;
        private bool useCheckingBehavior;
		#endregion
		#region Protected Methods

		/// <summary>
		/// Создаёт экземпляр вью модели на основе модели для объекта коллекции и выполняет инициализацию
		/// </summary>
		protected abstract TViewModel CreateViewModelForObject(TModel model);

		/// <summary>
		/// Формирует аргументы события изменения объектов в  Update
		/// </summary>
		/// <returns></returns>
		protected abstract CollectionUpdatedEventArgs PrepareUpdateEvent();
		#endregion

		/// <summary> Конструктор вью модели. </summary>
		/// <param name="model"> Модель представления. </param>
		/// <param name="collectionInListViewModelType"> Тип ViewModel коллекции. </param>
		protected CollectionViewModelBase(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
			: base(model)
		{
			CollectionInListViewModelType = collectionInListViewModelType;

			// Инициализация загрузчика данных
			dataLoaderContainer = new DataLoaderContainer<TModel>();
			InitColumns();
			FilteredObjects = new RangeObservableCollection<TViewModel>();
			// FilteredObjects is filled from the background update routine. WPF reads it under
			// lockObject, so every change to it must be made while holding that lock.
			BindingOperations.EnableCollectionSynchronization(FilteredObjects, lockObject);
			updateListTaskSсheduler = new TaskScheduler(CanExecuteUpdateCollection, SetNeedsRefreshFieldToTrue);

			UseHasError = true;//до изменения в гриде
		}

		#region Public Properties & Indexers

		/// <summary> Условие для удаления объекта </summary>
		public Func<TModel, bool> CanDelete { get; set; }

		/// <summary> Возможно ли сохранение колонок. </summary>
		public virtual bool CanSaveSettings { get { return true; } }

		/// <summary> Тип ViewModel-и коллекции. </summary>
		public Type CollectionInListViewModelType { get; set; }

		/// <summary> Колонки. </summary>
		public ColumnModelCollection Columns { get { return columns; } set { columns = value; } }

		/// <summary> Колонка, по которой будет осуществлена сортировка. </summary>
		public GridColumnModel ColumnToSort
		{
			get { return Columns.FirstOrDefault(column => column.SortDirection.HasValue); }
		}

		/// <summary> Количество объектов в коллекции. </summary>
		public int Count
		{
			get { return FilteredObjects.Count(); }
		}

		/// <summary> Контейнер с загрузчиками с данными. </summary>
		public DataLoaderContainer<TModel> DataLoaderContainer
		{
			get { return dataLoaderContainer; }
		}

		/// <summary> Фильтр коллекции. </summary>
		public Func<TModel, bool> Filter { get; set; }

		/// <summary>
		/// Признак того, что необходимо отображать программную фильтрацию
		/// </summary>
		public bool FilterByViewModel { get; set; }

		/// <summary> Отфильтрованные объекты. </summary>
		public RangeObservableCollection<TViewModel> FilteredObjects { get; private set; }

		/// <summary> Обновляются ли данные в коллекции? </summary>
		public bool IsBusy
		{
			get { return isBusy; }
			set
			{
				isBusy = value;
				Notify("IsBusy");
			}
		}

		/// <summary> Показывается ли панель фильтра. </summary>
		public bool IsFilterExpanded
		{
			get { return isFilterExpanded; }
			set
			{
				isFilterExpanded = value;
				Notify("IsFilterExpanded");
			}
		}

		/// <summary> Используется ли фильтр </summary>
		public virtual bool IsFilterUsed { get { return false; } }

		/// <summary> Видна ли строка поиска. </summary>
		public bool IsSearchPanelEnabled
		{
			get { return isSearchPanelEnabled; }
			set
			{
				isSearchPanelEnabled = value;
				Notify("IsSearchPanelEnabled");
			}
		}

		/// <summary> Сортировать ли выделенные элементы в начале списка </summary>
		public bool IsSelectedShowsFirst { get { return UseCheckingBehavior && IsSearchPanelEnabled; } }

		/// <summary> Включёно ли выделение объектов. </summary>
		public bool IsSelectionEnabled
		{
			get
			{
				return isSelectionEnabled;
			}
			set
			{
				isSelectionEnabled = value;
			}
		}

		/// <summary> Необходим ли пересчет порядка объектов в коллекции </summary>
		public bool NeedResort
		{
			get { return needResort; }
			set
			{
				needResort = value;
				Notify("NeedResort");
			}
		}

		/// <summary> Необходимо ли обновить данные в коллекции. </summary>
		public bool NeedsRefresh
		{
			get { return needsRefresh; }
			set
			{
				needsRefresh = value;
				// While the view is hidden, the flag is only stored. The reload happens when the
				// view becomes visible again.
				if (value && IsVisible)
				{
					Update();
				}
			}
		}

		/// <summary> Восстанавливать ли выделенные элементы после обновления. </summary>
		public bool RestoreSelectionAfterUpdate { get; set; }

		/// <summary>
		/// Действия для сохранения настроек в коллекции.
		/// </summary>
		public Action<string> SaveDataDelegate { get; set; }
		/// <summary> Выбранный объект. </summary>
		public IViewModel SelectedItem
		{
			get { return SelectedItemContexts.FirstOrDefault(); }
		}

		/// <summary>
		/// Выбранный объект.
		/// </summary>
		public IEnumerable<IViewModel> SelectedItemContexts
		{
			get
			{
				lock (lockObject)
				{
					return FilteredObjects
						.OfType<IViewModel>()
						.Where(item => (item.CanBeDeleted || SelectionType == SelectionTypeEnum.Single) && item.IsSelected)
						.ToArray();
				}
			}
		}

		/// <summary> Выбранный объект. </summary>
		public IEnumerable SelectedItems
		{
			get { return SelectedItemContexts.Select(item => item.GetContext<BaseDto>().Value).ToArray(); }
		}

		/// <summary> Количество элементов, выбранных в коллекции. Только выбранные возможно удалить. </summary>
		public int SelectedItemsCount
		{
			get { return SelectedItemContexts.Count(); }
		}

		/// <summary> Какие элементы возможно выбрать. </summary>
		public DataGridSelectionMode SelectionMode
		{
			get { return selectionMode; }
			set
			{
				selectionMode = value;
				Notify("SelectionMode");
				Notify(() => UseCheckingBehavior);
			}
		}

		/// <summary> Какие элементы можно удалить. </summary>
		public SelectionTypeEnum SelectionType
		{
			get { return selectionType; }
			set
			{
				selectionType = value;
			}
		}

		/// <summary>
		/// Свойство для отображения контекстного меню элементов коллекции при отображении ключа "IsSelected" в контекстном меню
		/// </summary>
		public bool ShowItemsContextMenu
		{
			get { return showItemsContextMenu; }
			set
			{
				showItemsContextMenu = value;
				Notify("ShowItemsContextMenu");
			}
		}

		/// <summary> Показывать контекстное меню выбора видимых колонок. </summary>
		public bool ShowColumnsContextMenu
		{
			get { return showColumnsContextMenu; }
			set
			{
				showColumnsContextMenu = value;
				Notify("ShowColumnsContextMenu");
			}
		}

		/// <summary>
		/// Свойство для отображения позиции правой кнопки мышы для открытия контекстного меню
		/// </summary>
		public bool ShowToolTip
		{
			get { return showToolTip; }
			set
			{
				showToolTip = value;
				Notify("ShowToolTip");
			}
		}


		/// <summary> Колонки, отсортированные по порядку отображения.</summary>
		public IEnumerable SortedColumns
		{
			get { return columns.Where(item => item.ShowInContextMenu).OrderBy(col => col.DisplayIndex); }
		}

		/// <summary> Следует ли показывать чекбоксы </summary>
		public bool UseCheckingBehavior
		{
			// Checkboxes are shown only in Extended selection mode, which is why changing
			// SelectionMode also notifies UseCheckingBehavior.
			get { return useCheckingBehavior && SelectionMode == DataGridSelectionMode.Extended; }
			set
			{
				useCheckingBehavior = value;
				Notify("UseCheckingBehavior");
			}
		}

		/// <summary>
		/// Признак того, что необходимо отображать контроль ошибок на ф-ме
		/// </summary>
		public bool UseHasError { get; set; }

		/// <summary>
		/// Сервис для взаимодействия с сервером.
		/// </summary>
		[Dependency]
		public IClientService Service
		{
			get { return service; }
			set { service = value; }
		}

		/// <summary> Установить колонки для отображения. </summary>
		public Action<ColumnModelCollection> SetColumnsDelegate
		{
			get { return setColumnsDelegate; }
			set
			{
				setColumnsDelegate = value;
				// Supplying a column setter hides the column chooser menu.
				if (value != null)
				{
					ShowColumnsContextMenu = false;
				}
			}
		}

		/// <summary>
		/// Действие для установки свойства связанное с представлением элемента ViewModel
		/// </summary>
		public Action<TViewModel> SetViewModelPropertiesDelegate { get; set; }

		#endregion

		#region Public Methods and Operators

		/// <summary> Добавить загрузчик данных в коллекцию. </summary>
		/// <param name="dataLoader"> Загрузчик данных. </param>
		public void AddDataLoader(DataLoader<TModel> dataLoader)
		{
			dataLoaderContainer.Add(dataLoader);
		}

		/// <summary>
		/// Сбрасывает выделение элементов ViewModel как выбранных
		/// </summary>
		public void ClearCheckedItems()
		{
			TViewModel[] checkedItems;
			lock (lockObject)
			{
				checkedItems = FilteredObjects.Where(item => item.IsSelected).ToArray();
			}
			foreach (var i in checkedItems)
			{
				i.IsSelected = false;
			}
		}

		/// <summary>
		/// Сбрасывает выделение элементов ViewModel как выбранных и обновляет коллекцию
		/// </summary>
		public void ClearCheckedItemsWithRefresh()
		{
			ClearCheckedItems();
			NeedsRefresh = true;
		}

		/// <summary> Обновить коллекцию. </summary>
		public void ForceUpdate()
		{
			Update();
		}

		/// <summary> Получить отфильтрованную коллекцию. </summary>
		public IEnumerable GetFilteredObjects()
		{
			return FilteredObjects;
		}

		/// <summary> Получить объект блокировки списка. </summary>
		/// <returns> Объект блокировки списка. </returns>
		public object GetLockObject()
		{
			return lockObject;
		}

		/// <summary> Загрузить настройки </summary>
		public void LoadDataSettings(bool fireUpdateEvent)
		{
			string settingsHash = GetHash();
			// Without a hash there is nothing to load, and the columns stay as they are.
			if (string.IsNullOrEmpty(settingsHash))
			{
				return;
			}
			SetColumns(Columns);

			var loadedColumns = GetCurrentSettings();
			Columns = MergeColumnsCollections(loadedColumns, Columns);
			LoadModelCollectionFoMaxVersion();
			try
			{
				// Listeners are removed before they are added back, so repeated loads do not
				// register a column twice.
				ColumnCollectionEventManager.RemoveListener(Columns, this);
				foreach (GridColumnModel column in Columns)
				{
					GridColumnModelEventManager.RemoveListener(column, this);
				}

				// Запуск NotifyOnTargetUpdated для обновления системного фильтра коллекции
				string val = Columns.FilterOverlayText;
				Columns.FilterOverlayText = val;
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Presentation");
			}

			ColumnCollectionEventManager.AddListener(Columns, this);
			foreach (GridColumnModel column in Columns)
			{
				GridColumnModelEventManager.AddListener(column, this);
			}

			// The search text is not carried over from saved settings; it always starts empty
			// after loading.
			Columns.Filter = null;

			if (DataLoaded != null)
			{
				// DataLoaded is raised only when requested. The load done during construction
				// passes false.
				if (fireUpdateEvent)
				{
					DataLoaded(this, new DataLoadedEventArgs());
				}
			}
			Notify(() => Columns);
		}

		/// <summary> Загрузить настройки по хэшу. </summary>
		public void LoadDataSettings()
		{
			LoadDataSettings(true);
		}

		/// <summary>
		/// Обработка события изменения настроек колонки
		/// </summary>
		/// <param name="managerType">Тип менеджера, который занимается обработкой событий</param>
		/// <param name="sender">Обект, который сгенерировал событие</param>
		/// <param name="e">Параметры события</param>
		/// <returns>True, если событие обработано</returns>
		public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
		{
			if (managerType == typeof(ColumnCollectionEventManager) && sender is ColumnModelCollection && e is ColumnFilterEventArgs)
			{
				// A change to the search text is passed to the loaders before the refresh, so the
				// reload queries with the new filter. A change on a single column only triggers
				// the refresh.
				SetQueryFilter();
				NeedsRefresh = true;
				if (FilterChanged != null)
				{
					FilterChanged(this, e as ColumnFilterEventArgs);
				}
			}
			if (managerType == typeof(GridColumnModelEventManager) && sender is GridColumnModel && e is ColumnFilterEventArgs)
			{
                if (FilterChanged != null)
                {
                    FilterChanged(this, e as ColumnFilterEventArgs);
                }
			    NeedsRefresh = true;
			}

		    // The base handler is always called, also for events handled above.
		    return base.ReceiveWeakEvent(managerType, sender, e);
		}

		/// <summary> Обновить содержимое коллекции </summary>
		public void Refresh()
		{
			NeedsRefresh = true;
		}

		/// <summary> Удалить все загрузчики данных из коллекции. </summary>
		public void RemoveAllDataLoaders()
		{
			dataLoaderContainer.RemoveAll();
		}

		/// <summary> Удалить загрузчик данных из коллекции. </summary>
		/// <param name="dataLoader"> Загрузчик данных. </param>     
		public void RemoveDataLoader(DataLoader<TModel> dataLoader)
		{
			dataLoaderContainer.Remove(dataLoader);
		}

		/// <summary> Сохранить настройки </summary>
		public void SaveDataSettings()
		{
			string settingsHash = GetHash();
			// Nothing is written when saving is disabled or there is no hash.
			if (!CanSaveSettings || string.IsNullOrEmpty(settingsHash))
			{
				return;
			}
			string currentFileName = GetSettingsFileName(settingsHash);
			ApplicationSettingsHelper.SaveXamlSettings(Columns, currentFileName);
		}

		#endregion

		#region Methods

		#region Static Methods: FileName

		/// <summary>
		/// Записать в лог информацию о том, что обновление коллекции было отменено.
		/// </summary>
		protected static void WriteToLogAboutTaskCancelation()
		{
			WinNccLogger.WriteTrace(
				string.Format("Updating canceled. ThreadId={0}", Thread.CurrentThread.ManagedThreadId), "Presentation");
		}

		#endregion

		#region Private Methods

		/// <summary> Действие, выполняемое после обновления коллекции. </summary>
		protected virtual void AfterUpdate(List<TModel> fullResult) { }

		/// <summary> Действие, выполняемое перед обновлением коллекции. </summary>
		protected virtual void BeforeUpdate()
		{
			FilteredObjects.Clear();
		}

		/// <summary> Кэширует свойства типа для фильтра. </summary>
		/// <param name="type"> Тип. </param>
		protected void CacheFilterProperties(Type type)
		{
			filterProps = new PropertyInfoCollection();
			Type requiredType = type;
			// Only visible, filterable columns without MappedColumnName take part in the text
			// search, and only when the type has a public instance property with the column's
			// name.
			foreach (GridColumnModel col in columns.Where(col => col.IsVisible && col.CanFilter && string.IsNullOrEmpty(col.MappedColumnName)))
			{
				PropertyInfo prop = requiredType.GetProperty(col.Name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				if (prop != null)
				{
					filterProps.Add(prop);
				}
			}
		}

		/// <summary>
		/// Создаёт экземпляр вью модели на основе модели для объекта коллекции и выполняет инициализацию
		/// </summary>
		/// <param name="item">Модель, для которой создаётся вью модель</param>
		/// <returns>Вью модель для модели item</returns>
		protected TViewModel CreateViewModel(TModel item)
		{
			TViewModel viewModel = CreateViewModelForObject(item);
			// Passing Delegate
			SetViewModel(viewModel);
			return viewModel;
		}

		/// <summary>
		/// Определяет тип для загрузки сохранённых настроек
		/// </summary>
		/// <returns></returns>
		protected virtual Type GetTypeForColumnLoading()
		{
			return typeof(TViewModel);
		}

		/// <summary>
		/// Действия при изменении видимости <see cref="CollectionViewModelBase{TModel,TViewModel}"/>.
		/// </summary>
		protected override void IsVisibleChangedProtected(bool isVisible)
		{
			if (isVisible)
			{
				LoadDataSettings();
				// The field is set directly rather than through NeedsRefresh. While visible, the
				// property setter would itself call Update, which would give two update requests
				// here instead of one.
				SetNeedsRefreshFieldToTrue();
				Update();
			}
			else
			{
				// The search text is cleared and pushed to the loaders before the scheduler is
				// stopped and the columns are saved.
				ResetFilter();
				updateListTaskSсheduler.Stop();
				SaveDataSettings();
			}
		}

		/// <summary> Проверяет модель на соответствие фильтру. </summary>
		/// <param name="model"> Модель. </param>
		/// <returns> Соответствует ли объект условиям фильтра? </returns>
		protected bool MeetsFilterCriteria(TModel model)
		{
			bool result = false;
			if (Filter != null && !Filter(model))
			{
				return false;
			}
			// The property list is built from the type of the first model checked and then reused
			// while filterProps stays non-null.
			if (filterProps == null)
			{
				CacheFilterProperties(model.GetType());
			}
			// With no filterable properties every model passes. The Filter delegate above has
			// already rejected models that fail it.
			if (filterProps.Count == 0)
			{
				result = true;
			}
			object value;
			string buf;

			foreach (PropertyInfo prop in filterProps)
			{
				value = prop.GetValue(model, null);
				if (value != null)
				{
					buf = value.ToString().ToLower();
					// A blank search text matches any non-null property value, but a model whose
					// filter properties are all null fails. The comparison is a case-insensitive
					// substring test, so "Ab" matches "xaby".
					if ((string.IsNullOrWhiteSpace(columns.Filter) || buf.Contains(columns.Filter.ToLower())))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Валидация объекта ViewModel на соответствие предопределенному фильтру.
		/// <para>
		/// Применение данного фильтра позволяет замостить невозможность выборки данных на сервере, 
		/// в следствии сложности/отсутствия маппинга.
		/// </para>
		/// </summary>
		/// <param name="viewModel">Объект ViewModel для валидации</param>
		/// <returns>True, если объект подходит под фильтр, иначе - False</returns>
		protected bool MeetsViewModelFilterCriteria(IViewModel viewModel)
		{
			if (!FilterByViewModel)
			{
				return true;
			}

			bool result = false;

			if (filterViewModelProperties == null)
			{
				CacheViewModelFilterProperties(viewModel.GetType());
			}

			if (filterViewModelProperties.Count == 0)
			{
				result = true;
			}

			object value;
			string buf;

			foreach (PropertyInfo prop in filterViewModelProperties)
			{
				value = prop.GetValue(viewModel, null);
				if (value != null)
				{
					buf = value.ToString().ToLower();
					if ((string.IsNullOrWhiteSpace(columns.Filter) || buf.Contains(columns.Filter.ToLower())))
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}

		/// <summary> Установить колонки. </summary>
		/// <param name="columnCollection"> Колонки. </param>
		protected virtual void SetColumns(ColumnModelCollection columnCollection)
		{
			if (SetColumnsDelegate != null)
			{
				SetColumnsDelegate(columnCollection);
			}
		}

		/// <summary> Устанавливает фильтр для данных на сервере. </summary>
		protected virtual void SetQueryFilter()
		{
			if (dataLoaderContainer != null)
			{
				// The loaders' filter is assigned only when it differs from the column search
				// text.
				if (Columns.Filter != dataLoaderContainer.Filter)
				{
					dataLoaderContainer.Filter = Columns.Filter;
				}
			}
		}

		/// <summary>
		/// Обновление списка данных
		/// </summary>
		/// <param name="models">Список моделей для отображения</param>
		/// <param name="token">Токен прерывания операции</param>
		/// <returns>Список моделей, оставшийся после применения заданных фильтров</returns>
		protected virtual List<TModel> UpdateModels(IEnumerable<TModel> models, CancellationToken token)
		{
			var resultModels = new List<TModel>();
			var tempResultModels = new List<TViewModel>();
			foreach (TModel model in models)
			{
				if (token.IsCancellationRequested)
				{
					WriteToLogAboutTaskCancelation();
					break;
				}
				TViewModel viewModel = CreateViewModel(model);
				if (MeetsViewModelFilterCriteria(viewModel))
				{
					tempResultModels.Add(viewModel);
					resultModels.Add(model);
				}
			}
			// The rows of one page are added in a single AddRange call rather than one by one.
			// Only models whose view model passed the view-model filter are returned.
			FilteredObjects.AddRange(tempResultModels);
			return resultModels;
		}
		private static string GetSettingsFileName(string viewModelHash)
		{
			// For example, the hash "abc" gives "abc_AP.xml".
			return string.Format("{0}_{1}.xml", viewModelHash, "AP");
		}
		#endregion

		/// <summary>
		/// Кеширует свойства элемента коллекции для фильтрации по критериям ViewModel
		/// </summary>
		/// <param name="type">Тип ViewModel</param>
		private void CacheViewModelFilterProperties(Type type)
		{
			filterViewModelProperties = new PropertyInfoCollection();
			Type requiredType = type;
			var colums = columns.Where(col => col.IsVisible);
			foreach (GridColumnModel col in colums)
			{
				PropertyInfo prop = requiredType.GetProperty(col.Name,
					BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy);
				if (prop != null)
				{
					filterViewModelProperties.Add(prop);
				}
			}
		}

		private bool CanExecuteUpdateCollection()
		{
			// Updates run only while a refresh is pending.
			return needsRefresh && dataLoaderContainer != null;
		}

		private ColumnModelCollection GetCurrentSettings()
		{
			string settingsHash = GetHash();
			string currentFileName = GetSettingsFileName(settingsHash);

			ColumnModelCollection saveColumns = LoadModelCollectionFoMaxVersion();
			// A file named exactly after the hash takes priority over any versioned file. The
			// versioned layout is only the fallback when that file does not exist.
			if (ApplicationSettingsHelper.IsFileExist(currentFileName))
			{
				saveColumns = ApplicationSettingsHelper.LoadXamlSettings<ColumnModelCollection>(currentFileName);
			}
			return saveColumns;
		}

		private void InitColumns()
		{
			Type columnFindingType = GetTypeForColumnLoading();

			// Saved settings are loaded first. Columns found for the type then only update
			// TemplateName on a saved column with the same name, and are appended when there is
			// none. This keeps the saved widths and order.
			LoadDataSettings(false);
			foreach (GridColumnModel column in ObjectCollectionPropertiesCache.GetColumnsForType(columnFindingType))
			{
				GridColumnModelEventManager.AddListener(column, this);
				if (Columns.Contains(column.Name))
				{
					Columns[column.Name].TemplateName = column.TemplateName;
				}
				else
				{
					Columns.Add(column);
				}
			}
			Notify(() => Columns);
		}

		private bool IsInvisibleColumn(GridColumnModel oldSetting)
		{
			// A column is treated as forced hidden when it is hidden and its visibility cannot be
			// changed.
			return !(oldSetting.CanChangeVisibility) && !(oldSetting.IsVisible);
		}

		/// <summary>
		/// Загружает сохранённые настройки таблицы с максимальной версией
		/// </summary>
		/// <returns>Настройки таблицы или null, если они не найдены</returns>
		private ColumnModelCollection LoadModelCollectionFoMaxVersion()
		{
			string settingsHash =GetHash();
			try
			{
				const string pattern = @".*_(?<version>\d+\.\d+\.\d+\.\d+)_.*";
				var regex = new Regex(pattern);
				var versions = new Dictionary<string, Version>();
				var lcid = Thread.CurrentThread.CurrentUICulture.LCID;
				foreach (var file in
					Directory.EnumerateFiles( 
						ApplicationSettingsHelper.ApplicationSettingsCatalog,
						"*" + settingsHash + "*_" + lcid + "*",
						SearchOption.TopDirectoryOnly))
				{
					var match = regex.Match(file);
					if(match.Success)
						versions[file] = Version.Parse(match.Groups["version"].Value);
				}
				if (versions.Any())
				{
					var maxVersion = versions.Max(i => i.Value);
					// When two files carry the same maximum version, the first one found by the
					// dictionary enumeration is used.
					string fullPath = versions.First(i => i.Value == maxVersion).Key;
					return ApplicationSettingsHelper.LoadXamlSettingsByFullPath<ColumnModelCollection>(fullPath);
				}
			}
			catch { }
			return null;
		}

		private ColumnModelCollection MergeColumnsCollections(ColumnModelCollection oldSettings,
			ColumnModelCollection newSettings)
		{
			var result = new ColumnModelCollection();

			if (oldSettings != null)
			{
				// Saved columns that still exist keep their saved order and their saved layout
				// state. Their definition properties are overwritten from the current columns, so
				// changes to templates, names or filter rules always take effect. Saved columns
				// that no longer exist are dropped.
				foreach (GridColumnModel oldSetting in oldSettings.Where(i => newSettings.Any(x => x.Name == i.Name)))
				{
					GridColumnModel itNew = newSettings.First(i => i.Name == oldSetting.Name);
					// A column that was saved as hidden and locked against showing is made visible
					// again when the current definition makes it visible. Otherwise it would stay
					// hidden with no way to show it.
					if (IsInvisibleColumn(oldSetting) && itNew.IsVisible)
					{
						oldSetting.IsVisible = itNew.IsVisible;
					}
					oldSetting.CanChangeVisibility = itNew.CanChangeVisibility;
					oldSetting.CanFilter = itNew.CanFilter;
					oldSetting.DateTimeFormatRequired = itNew.DateTimeFormatRequired;
					oldSetting.DisplayName = itNew.DisplayName;
					oldSetting.EditorTemplate = itNew.EditorTemplate;
					oldSetting.Filter = itNew.Filter;
					oldSetting.FilterTemplate = itNew.FilterTemplate;
					oldSetting.HeaderTemplate = itNew.HeaderTemplate;
					oldSetting.TemplateName = itNew.TemplateName;
					oldSetting.IsEditable = itNew.IsEditable;
					oldSetting.ShowInContextMenu = itNew.ShowInContextMenu;
					oldSetting.MappedColumnName = itNew.MappedColumnName;
					oldSetting.IsFrozen = itNew.IsFrozen;
					oldSetting.IsFilterEnabled = itNew.IsFilterEnabled;
					oldSetting.SortValuePropertyName = itNew.SortValuePropertyName;
					result.Add(oldSetting);
				}
			}
			// Columns that have no saved counterpart are appended after the saved ones. When
			// nothing was saved, all current columns are taken in their current order.
			foreach (GridColumnModel column in newSettings.Where(i => oldSettings == null || oldSettings.All(x => x.Name != i.Name)))
			{
				result.Add(column);
			}

			return result;
		}

		private void OnCollectionUpdated()
		{
			try
			{
				// The event arguments are built on the calling thread. Handlers run later at
				// Background priority on the UI dispatcher.
				CollectionUpdatedEventArgs eventArgs = PrepareUpdateEvent();

				Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, (Action)(() =>
				{
					if (CollectionUpdated != null)
					{
						// Доп. оповещение перед возможными изменениями,
						// т.к. возможны асинхронные обновления в коллекции
						FilteredObjects.ForceCollectionUpdate();
						CollectionUpdated(this, eventArgs);
					}
				}));
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteWarning(ex.ToString(), "Presentation");
			}
		}

		private void ResetFilter()
		{
			Columns.Filter = null;
			SetQueryFilter();
		}

		private void SetNeedsRefreshFieldToTrue()
		{
			needsRefresh = true;
		}

		private void SetViewModel(TViewModel viewModel)
		{
			Action<TViewModel> instance = SetViewModelPropertiesDelegate;
			if (instance != null) instance(viewModel);
		}
		private void Update()
		{
			updateListTaskSсheduler.DoWork(UpdateRoutine);
		}

		private void UpdateRoutine(CancellationToken token)
		{

			try
			{
				if (token.IsCancellationRequested)
				{
					WriteToLogAboutTaskCancelation();
					return;
				}

				lock (lockObject)
				{
					// The list is cleared before loading starts. Rows are then added page by page,
					// so the grid shows partial results while loading goes on, and a cancelled run
					// leaves the rows added so far.
					BeforeUpdate();
				}

				IsBusy = true;
				Notify(() => Columns);

				var fullResult = new List<TModel>();
				dataLoaderContainer.BeforeLoad();
				foreach (DataLoader<TModel> dataLoader in dataLoaderContainer)
				{
					if (token.IsCancellationRequested)
					{
						WriteToLogAboutTaskCancelation();
						return;
					}
					var i = 0;
					IEnumerable<TModel> part;
					do
					{
						// Pages are requested by index, not by offset, with a fixed size of 2000.
						// The loop stops after a null page or a page shorter than 2000. For
						// example, 4500 records give pages 0, 1 and 2 with 2000, 2000 and 500
						// items, and the loop stops after the third. With exactly 4000 records, a
						// third call returns nothing and ends the loop.
						part = dataLoader.GetObjects(i, 2000);
						if (part != null && part.Any())
						{
							if (token.IsCancellationRequested)
							{
								WriteToLogAboutTaskCancelation();
								return;
							}

							// Применение программного фильтра
							IEnumerable<TModel> objects = part.Where(x => x != null && MeetsFilterCriteria(x));
							List<TModel> resultModels;
							lock (lockObject)
							{
								// The view-model filter cache is cleared for every page. It is
								// therefore rebuilt from the columns that are visible at that
								// moment, using the type of the first view model of the page.
								filterViewModelProperties = null;
								resultModels = UpdateModels(objects, token);
							}
							fullResult.AddRange(resultModels);
						}
						i++;
					}
					while (part != null && part.Count() >= 2000);
				}
				if (token.IsCancellationRequested)
				{
					WriteToLogAboutTaskCancelation();
					return;
				}

				lock (lockObject)
				{
					AfterUpdate(fullResult);
				}
				if (token.IsCancellationRequested)
				{
					WriteToLogAboutTaskCancelation();
					return;
				}
				OnCollectionUpdated();
			}
			catch (Exception ex)
			{
				WinNccLogger.WriteError(ex, "Data");
			}
			finally
			{
				// IsBusy is reset on the dispatcher on every exit path, including cancellation and
				// errors.
				Dispatcher.InvokeAsync(() => IsBusy = false);
			}
		}
		#endregion
	}
}
