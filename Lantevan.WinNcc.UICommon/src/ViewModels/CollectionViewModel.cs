/*
 * Builds and maintains a list of item view-models for DTOs of type TModel, keeping it in step with
 * server refreshes and domain events. A static map from domain model to the view-model type marked
 * with DefaultViewForTypeAttribute lets CreateItemViewModel choose a specialised item view-model
 * before falling back to ItemInListViewModel. On refresh, UpdateModels updates existing items or
 * creates new ones and returns the DTOs that pass the filter. AfterUpdate then drops items whose
 * ids are missing from the full result. OnEventsOccured clears selection on items that were just
 * added or re-associated.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    #region Using.

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.UICommon.Attributes;
    using Lantevan.WinNcc.UICommon.Helpers;
    using Lantevan.WinNcc.UICommon.WeakEvents;

    #endregion

    /// <summary>
    /// Вью-модель коллекции.
    /// </summary>
    /// <typeparam name="TModel">Тип коллекции вью-моделей элементов.</typeparam>
    public class CollectionViewModel<TModel> : CollectionViewModelBase<TModel, DtoObjectViewModel>
        where TModel : BaseDto
    {
        #region Static members.
        /// <summary>
        /// Доменные модели.
        /// </summary>
        protected static readonly Dictionary<DomainModel, Type> DefaultModels = new Dictionary<DomainModel, Type>();

        /// <summary>
        /// Статический конструктор.
        /// </summary>
        static CollectionViewModel()
        {
            // This scans the assembly that defines DefaultViewForTypeAttribute, not necessarily
            // this one. Static fields of a generic class exist once per constructed type, so each
            // CollectionViewModel<X> builds its own copy of this map.
            var assembly = System.Reflection.Assembly.GetAssembly(typeof(DefaultViewForTypeAttribute));
            // The filter passes inherit=true, but the read below passes false. A type that only
            // inherits the attribute passes here and then adds no entry.
            var result = assembly.GetTypes().Where(type => type.GetCustomAttributes(typeof(DefaultViewForTypeAttribute), true).Any());
            foreach (var type in result)
            {
                var infos = type.GetCustomAttributes(typeof(DefaultViewForTypeAttribute), false);
                foreach (var info in infos)
                {
                    // Dictionary.Add throws when two types declare the same ModelType. That
                    // exception escapes the static constructor, and every later use of this
                    // constructed type then fails with TypeInitializationException.
                    DefaultModels.Add((info as DefaultViewForTypeAttribute).ModelType, type);
                } 
            }
        }
        #endregion

        /// <summary>
        /// Доменная модель коллекции.
        /// </summary>
        private readonly DomainModel domainModel;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CollectionViewModel{TModel}"/>.
        /// </summary>
        /// <param name="model">DTO-объект.</param>
        /// <param name="collectionInListViewModelType">Тип элемента списка.</param>
        public CollectionViewModel(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            // Автоматическое определение доменной модели.
            var domainTypeAttr = typeof(TModel).GetCustomAttributes(typeof(DtoDomainTypeAttribute), false).OfType<DtoDomainTypeAttribute>().FirstOrDefault();
            // Without a DtoDomainTypeAttribute on TModel the mask is 0. HasFlag on 0 is true only
            // for a 0 argument, so event filtering then matches only entity type 0.
            this.domainModel = domainTypeAttr == null ? 0 : domainTypeAttr.DomainType;

            this.IsSearchPanelEnabled = true;
            this.ViewModelTemplate = "CollectionTemplate";

            // Registers through the weak event manager, so the column collection does not keep
            // this view-model alive.
            ColumnCollectionEventManager.AddListener(this.columns, this);
            // The parameter is ignored and this.Columns is walked instead. Only a column named
            // exactly "Name" gets the node template.
            this.setColumnsDelegate = columns =>
                {
                    foreach (var column in this.Columns)
                    {
                        if (column.Name == "Name")
                        {
                            column.TemplateName = "NodeNameTemplate";
                        }
                    }
                };

            // While true, selected items survive removal in AfterUpdate and keep IsSelected in
            // UpdateModels.
            this.RestoreSelectionAfterUpdate = true;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CollectionViewModel{TModel}"/>.
        /// </summary>
        /// <param name="model">DTO-объект.</param>
        public CollectionViewModel(BaseDto model)
            : this(new ModelContextBase<BaseDto>(model))
        {
        }

        /// <summary>
        /// Получает прокси DTO.
        /// </summary>
        public BaseDto DtoProxy { get { return this.Context.Value; } }

        /// <summary>
        /// Получает или задает делегат на установку ToolTip для элементов коллекции.
        /// </summary>
        public Func<BaseDto, string> GetToolTipDelegate { get; set; }

        /// <summary>
        /// Получает или задает делегат, который вызывается после инициализации view-модели элемента.
        /// </summary>
        public Action<IItemInListViewModel, TModel> ItemViewModelPostInitializer { get; set; }

        /// <summary>
        /// Действия после обновления.
        /// </summary>
        /// <param name="fullResult">Список сущностей, полученных с сервера.</param>
        protected override void AfterUpdate(List<TModel> fullResult)
        {
            // ToDictionary throws if two filtered items share an Id.
            Dictionary<int, DtoObjectViewModel> existingItems = FilteredObjects.ToDictionary(x => x.Context.Value.Id, x => x);
            
            // Производить удаление только тех Models, которые полностью удовлетворяют Contains.
            List<int> toRemove = existingItems.Keys.Except(fullResult.Select(x => x.Id)).ToList();    
            var removeItems = new List<DtoObjectViewModel>();

            // For example, existing ids {1,2,3} and a server result of {2,3,4} give toRemove {1}.
            // Item 1 is still kept if it is selected and RestoreSelectionAfterUpdate is true.
            foreach (var id in toRemove)
            {
                var ovm = existingItems[id];
                if (!ovm.IsSelected || (!this.RestoreSelectionAfterUpdate))
                {
                    removeItems.Add(ovm);
                }
            }

            FilteredObjects.RemoveRange(removeItems);
        }

        /// <summary>
        /// Действия перед обновлением.
        /// </summary>
        /// <remarks>Не требуется.</remarks>
        protected override void BeforeUpdate()
        {
        }

        /// <summary>
        /// Создает DTO-модель объекта.
        /// </summary>
        /// <param name="model">DTO-модель коллекции.</param>
        /// <returns>View-модель элемента DTO.</returns>
        protected override DtoObjectViewModel CreateViewModelForObject(TModel model)
        {
            // The item view-model type is resolved in CreateItemViewModel; the steps below
            // decorate whatever it returns.
            var ovm = this.CreateItemViewModel(model);

            if (this.GetToolTipDelegate != null)
            {
                ovm.ToolTip = this.GetToolTipDelegate(model);
            }

            this.SetModelIcon(ovm);
            ovm.Commands = this.Commands;
            // Only NamedDto models carry a name; for other DTOs ovm.Name is left as the view-model
            // set it.
            if (model is NamedDto)
            {
                ovm.Name = (model as NamedDto).Name;
            }

            this.UpdateAdditionalPropertiesForViewModel(ovm, model);
            // An empty property name subscribes to every property change of the item.
            PropertyChangedEventManager.AddListener(ovm, this, string.Empty);

            // The as-cast yields null when the created view-model is not a DtoObjectViewModel.
            return ovm as DtoObjectViewModel;
        }

        /// <summary>
        /// Получает тип загружаемого объекта.
        /// </summary>
        /// <returns>Тип загружаемого объекта.</returns>
        protected override Type GetTypeForColumnLoading()
        {
            // TModel needs a public parameterless constructor. A throwaway instance is created
            // only to read its DomainType.
            var modelType = Activator.CreateInstance<TModel>().DomainType;
            // Unlike the static constructor, this searches the executing assembly.
            var type = Assembly.GetExecutingAssembly().GetTypes()
                           .FirstOrDefault(x => x.GetCustomAttributes(typeof(DefaultViewForTypeAttribute), false).OfType<DefaultViewForTypeAttribute>().Any(attr => attr.ModelType == modelType));

            // An explicitly supplied CollectionInListViewModelType always wins. With none supplied
            // and no match found, null is returned.
            if (type == null || this.CollectionInListViewModelType != null)
            {
                type = this.CollectionInListViewModelType;
            }

            return type;
        }

        /// <summary>
        /// Возвращает тип для объекта вью-модели.
        /// </summary>
        /// <param name="model">DTO-объект.</param>
        /// <returns>Тип объекта.</returns>
        protected virtual DomainModel GetTypeForObject(BaseDto model)
        {
            // Overrides can return a different domain model, which changes the DefaultModels entry
            // chosen in CreateItemViewModel.
            return model.DomainType;
        }

        /// <summary>
        /// Возникновение события.
        /// </summary>
        /// <param name="sender">Отправитель.</param>
        /// <param name="args">Параметры события.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            if (FilteredObjects == null)
            {
                return;
            }

            // Association events of any event type count, as long as their entity type lies in
            // this collection's domain mask.
            var associationIdentifiers =
                args.EventsData.OfType<CompositeAssociationEventData>()
                    .Where(c => domainModel.HasFlag(c.EntityType))
                    .SelectMany(arg => arg.ObjectIdentifiers)
                    .ToArray();
             // Object events count only when they are Added.
             var creationIdentifiers = args.EventsData.OfType<CompositeObjectEventData>()
                    .Where(
                        c =>
                        c.EventType == DomainEventType.Added
                        && domainModel.HasFlag(c.EntityType))
                    .SelectMany(arg => arg.ObjectIdentifiers)
                    .ToArray();
             var identifiers = creationIdentifiers.Concat(associationIdentifiers).ToArray();
             // ToArray fixes the set of matched items before any IsSelected is changed.
             // identifiers.Contains scans the array once per item.
             foreach (var item in this.FilteredObjects.Where(item => item.IsSelected && identifiers.Contains(item.Context.Value.Id)).ToArray())
             {
                 item.IsSelected = false;
             }
        }

        /// <summary>
        /// Подготавливает событие обновления.
        /// </summary>
        /// <returns>Событие обновления.</returns>
        protected override CollectionUpdatedEventArgs PrepareUpdateEvent()
        {
            var eventArgs = new CollectionUpdatedEventArgs();
            if (this.SelectedItems != null)
            {
                // OfType keeps only SelectedItems entries that are themselves TModel DTOs; other
                // entries are skipped.
                var selectedIds = this.SelectedItems.OfType<TModel>().Select(item => item.Id);
                eventArgs.SelectedIds.AddRange(selectedIds);
            }

            if (this.SelectedItem != null)
            {
                var selectedId = this.SelectedItem.GetContext<BaseDto>().Value.Id;
                // SelectedItem may already be among SelectedItems, so its id is added only once.
                if (!eventArgs.SelectedIds.Contains(selectedId))
                {
                    eventArgs.SelectedIds.Add(selectedId);
                }
            }

            return eventArgs;
        }

        /// <summary>
        /// Обновляет модели.
        /// </summary>
        /// <param name="models">Сущностный домен.</param>
        /// <param name="token">Токен отмены операции.</param>
        /// <returns>Соответствующие требованиям модели.</returns>
        protected override List<TModel> UpdateModels(IEnumerable<TModel> models, CancellationToken token)
        {
            var modelsMeetingFilter = new List<TModel>();
            Dictionary<int, DtoObjectViewModel> existingItems = FilteredObjects.ToDictionary(x => x.Context.Value.Id, x => x);

            foreach (var model in models)
            {
                // Cancelling returns an empty list, but view-models already added to
                // FilteredObjects in this loop remain there.
                if (token.IsCancellationRequested)
                {
                    WriteToLogAboutTaskCancelation();
                    return new List<TModel>();
                }

                if (existingItems.ContainsKey(model.Id))
                {
                    ContextFactory.GetContextForDto(model);

                    if (!RestoreSelectionAfterUpdate)
                    {
                        existingItems[model.Id].IsSelected = false;
                    }

                    // Existing items re-run the post-initializer and CanDelete against the fresh
                    // DTO.
                    UpdateAdditionalPropertiesForViewModel((ItemInListViewModel)existingItems[model.Id], model);
                    // An existing item that now fails the filter stays in FilteredObjects; it is
                    // only left out of the returned list.
                    if (MeetsViewModelFilterCriteria((ItemInListViewModel)existingItems[model.Id]))
                    {
                        modelsMeetingFilter.Add(model);
                    }
                }
                else
                {
                    // A new item is added to FilteredObjects only when it passes the filter.
                    var viewModel = CreateViewModel(model);
                    if (MeetsViewModelFilterCriteria(viewModel))
                    {
                        modelsMeetingFilter.Add(model);
                        FilteredObjects.Add(viewModel);
                    }
                }
            }
            return modelsMeetingFilter;
        }

        private IItemInListViewModel CreateItemViewModel(TModel model)
        {
            IItemInListViewModel viewModel;
            var objectType = this.GetTypeForObject(model);
            if (DefaultModels.ContainsKey(objectType))
            {
                // The mapped type must have a constructor that accepts the context object, or
                // Activator throws MissingMethodException.
                viewModel = (IItemInListViewModel)Activator.CreateInstance(DefaultModels[objectType], ContextFactory.GetContextForDto(model));
            }
            else if (this.CollectionInListViewModelType == null)
            {
                // With no explicit list item type the item gets a copy context. Otherwise, as in
                // the branch below, it gets the context from GetContextForDto.
                viewModel = new ItemInListViewModel(ContextFactory.GetCopyContext(model));
            }
            else
            {
                viewModel = new ItemInListViewModel(ContextFactory.GetContextForDto(model));
            }

            // Each item gets the owning collection's DTO after construction.
            viewModel.PostProcessModel(this.DtoProxy);

            return viewModel;
        }

        /// <summary>
        /// Отфильтровывает сущности.
        /// </summary>
        /// <param name="objects">Сущности коллекции.</param>
        /// <returns>Отфильтрованные сущности.</returns>
        private IEnumerable<BaseDto> FilterObjects(IEnumerable<TModel> objects)
        {
            // A null sequence is treated as empty, and the filter runs lazily as the caller
            // enumerates.
            foreach (TModel dtoObject in objects ?? Enumerable.Empty<TModel>())
            {
                // Filter properties are cached from the first object's runtime type and reused for
                // every later object.
                if (filterProps == null)
                {
                    CacheFilterProperties(dtoObject.GetType());
                }

                bool meetsSearchCriteria = true;
                // An empty filter string or an empty property cache lets every object through.
                if (!string.IsNullOrEmpty(columns.Filter)
                    && filterProps.Count > 0)
                {
                    meetsSearchCriteria = MeetsFilterCriteria(dtoObject);
                }

                if (meetsSearchCriteria)
                {
                    yield return dtoObject;
                }
            }
        }

        /// <summary>
        /// Установка иконки для viewmodel-а объекта.
        /// </summary>
        /// <param name="ovm">View-model вью-модели объекта.</param>
        private void SetModelIcon(IItemInListViewModel ovm)
        {
            // Without a collection DTO in the context no icon is set.
            if (Context.Value == null)
            {
                return;
            }

            // This assumes ovm is a DtoObjectViewModel; any other type throws
            // NullReferenceException here.
            var domainModelType = (DomainModel)((ovm as DtoObjectViewModel).DtoProxy.DomainType);

            // A missing Application is only logged, and icon lookup still proceeds.
            if (System.Windows.Application.Current == null)
            {
                WinNccLogger.WriteDebug("Не найден объект Application.Метод SetModelIcon не выполняется", "Presentation");
            }

            ImageSource smallImageResource = ResourceHelper.GetImageByObjectType(domainModelType);
            // A null image leaves any icon the view-model already has.
            if (smallImageResource != null)
            {
                ovm.Icon = smallImageResource; 
            }
        }

        /// <summary>
        /// Обновление презентации модели коллекции.
        /// </summary>
        /// <param name="viewModel">Viewmodel для обновления.</param>
        /// <param name="model">Модель.</param>
        private void UpdateAdditionalPropertiesForViewModel(IItemInListViewModel viewModel, TModel model)
        {
            // This runs both when an item is created and on every refresh of an existing item, so
            // the initializer must tolerate repeated calls.
            if (this.ItemViewModelPostInitializer != null)
            {
                this.ItemViewModelPostInitializer(viewModel, model);
            }

            // Without a CanDelete predicate, CanBeDeleted keeps its previous value.
            if (this.CanDelete != null)
            {
                viewModel.CanBeDeleted = this.CanDelete(model);
            }
        }
    }
}
