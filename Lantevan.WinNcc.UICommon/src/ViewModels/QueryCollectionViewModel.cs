using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Класс, реализующий поведение, связанное с объектом, который хранит данные для загрузки.
    /// </summary>
    /// <typeparam name="TModel"> Тип Dto-объекта, загружаемого в коллекцию.</typeparam>
    /// <typeparam name="TQuery">Тип объекта, используемого для загрузки</typeparam>
    public class QueryCollectionViewModel<TModel, TQuery> : CollectionViewModel<TModel> where TModel : BaseDto where TQuery : QueryObject
    {
        #region Private Fields

        private bool isFilterUsed;
        #endregion

        #region .Ctors

        /// <summary>
        /// Inits instance of <see cref="QueryCollectionViewModel"/>.
        /// </summary>
        /// <param name="model">Model context</param>
        /// <param name="collectionInListViewModelType">Тип вьюмодели объектов находящихся в коллекции (если отличается от дефолтного).</param>
        public QueryCollectionViewModel(IModelContext<BaseDto> model, Type collectionInListViewModelType = null)
            : base(model, collectionInListViewModelType)
        {
            UseCheckingBehavior = true;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QueryCollectionViewModel"/>.
        /// </summary>
        /// <param name="model">Объект, связанный с вьюмоделью.</param>
        public QueryCollectionViewModel(BaseDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        #endregion

        #region Public Props

        ///<summary>
        /// Shows if it's is possible to save settings
        ///</summary>
        public override bool CanSaveSettings
        {
            get
            {
                return !ForbidSavingSettings;
            }
        }

        /// <summary>
        /// Тип модели для запроса.
        /// </summary>
        public DomainModel? DomainModelToSelectViewModel { get; set;  }

        /// <summary>
        /// Запретить сохранять настройки принудительно
        /// </summary>
        public bool ForbidSavingSettings { get; set; }

        /// <summary>
        /// Возвращает значение, есть ли какие-либо условия отображения объектов.
        /// </summary>
        public override bool IsFilterUsed
        {
            get { return isFilterUsed; }
        }
        /// <summary>
        /// Возвращает или задаёт <see cref="TQuery"/>, использующийся при формировании 
        /// объекта <see cref="DataLoader"/> по умолчанию.
        /// </summary>
        public TQuery QueryOfDefaultDataLoader
        {
            get
            {
                // The first QueryObjectDataLoader of the exact TModel/TQuery pair in the container
                // is treated as the default loader; any later loaders of the same type are ignored
                // here.
                return DataLoaderContainer.OfType<QueryObjectDataLoader<TModel, TQuery>>().Any()
                ? DataLoaderContainer.OfType<QueryObjectDataLoader<TModel, TQuery>>().First().Query
                : null;
            }
            set
            {
                // Subclasses see the new query before it reaches a loader, so they can adjust it
                // first.
                BeforeQuerySet(value);
                // A loader is created only once; later assignments replace the query on the
                // existing loader instead of adding a second loader.
                if (!DataLoaderContainer.OfType<QueryObjectDataLoader<TModel, TQuery>>().Any())
                {
                    DataLoaderContainer.Add(CreateDefaultDataLoader(value));
                }
                else
                {
                    DataLoaderContainer.OfType<QueryObjectDataLoader<TModel, TQuery>>().First().Query = value;
                }
                // Filters are recomputed after the query is attached, because subclasses read
                // QueryOfDefaultDataLoader.Filters inside SetQueryFilter.
                SetQueryFilter();
                NotifyQuerySet();
            }
        }
        /// <summary>
        /// Возвращает хэш коллекции views, основанный на типе контекста, ReadOnly режиме, а также типе TargetType объекта QueryOfDefaultDataLoader.
        /// </summary>
        /// <returns>Хэш views.</returns>
        public override string GetHash()
        {
            // A delegate set by a subclass overrides the computed hash entirely, so such a view
            // keeps one fixed settings key whatever its query is.
            if (GetHashStringDelegate != null)
            {
                return GetHashStringDelegate();
            }
            // With no default loader, the query-based inputs are unavailable, so the base hash is
            // used.
            if (QueryOfDefaultDataLoader == null)
            {
                return base.GetHash();
            }
            // A QueryLinkObject adds source type, link flag and association type to the key, so
            // link views with the same target type still get separate settings.
            if (QueryOfDefaultDataLoader is QueryLinkObject)
            {
                hash = CalculateHashForQueryLinkObject(QueryOfDefaultDataLoader as QueryLinkObject);
            }
            else
            {
                hash = CalculateHashForQueryObject(QueryOfDefaultDataLoader);
            }
            return hash;
        }

        /// <summary>
        /// Возвращает строковое представление объекта.
        /// </summary>
        /// <returns>Возвращает строку, состоящую из имени класса Views, Value.DomainType, TargetType.</returns>
        public override string ToString()
        {
            // Stays empty when there is no context value, giving a string like
            // "ViewName__NetworkNodeDto".
            string valueDomainModelName = string.Empty;
            if ((Context != null) && (Context.Value != null))
            {
                valueDomainModelName = Context.Value.GetType().Name;
            }
            return String.Format("{0}_{1}_{2}", GetType().Name, valueDomainModelName, typeof(TModel).Name);
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Вызывается перед установкой QueryOfDefaultDataLoader.
        /// </summary>
        /// <param name="query"> Объект запроса.</param>
        protected virtual void BeforeQuerySet(TQuery query)
        {
        }

        protected override DomainModel GetTypeForObject(BaseDto model)
        {
            DomainModel? targetType = DomainModelToSelectViewModel;
            // When DomainModelToSelectViewModel is unset, this needs a default query with a
            // TargetType; otherwise dereferencing it throws.
            return (targetType.HasValue ? targetType.GetValueOrDefault() : QueryOfDefaultDataLoader.TargetType.Value);
        }

        /// <summary>
        /// Определяет, присутстует ли среди доменных моделей ресурсов, используемых для загрузки,
        /// указанный тип.
        /// </summary>
        /// <param name="containedType">Тип сущности, наличие которого проверяется.</param>
        /// <returns>True, если указанный тип сущности присутствует среди доменных моделей ресурсов, используемых для загрузки,
        /// в противном случае - False.</returns>
        protected bool IsLoadersContainDomainModelType(DomainModel containedType)
        {
            var loaders = DataLoaderContainer.OfType<QueryObjectDataLoader<TModel, TQuery>>();
            // Loaders whose query has no TargetType are skipped. If none has one, the check falls
            // back to DomainModelToSelectViewModel.
            var types = loaders.Where(x => x.Query.TargetType.HasValue).Select(x => x.Query.TargetType.Value).Distinct().ToList();
            if (types.Any())
                return types.Contains(containedType);
            // An unset DomainModelToSelectViewModel never matches, so with no typed loaders every
            // entity type is ignored.
            return DomainModelToSelectViewModel == containedType && DomainModelToSelectViewModel.HasValue;
        }

        /// <summary>
        /// Вызывается после установки Query.
        /// </summary>
        protected virtual void NotifyQuerySet()
        {
        }

        /// <summary>
        /// Вызывается при наступлении события <see cref="EventsConnection.EventsOccured" />.
        /// </summary>
        /// <param name="sender">Отправитель события.</param>
        /// <param name="args">Аргументы события.</param>

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // A domain change invalidates the whole list, so it is cleared and reloaded rather
            // than patched.
            if (args.EventsData.OfType<BlockOperationEventData>().Any(blockOperationEvent =>
                     blockOperationEvent.BlockOperationType == BlockOperationType.ChangeDomain))
            {
                FilteredObjects.Clear();
                NeedsRefresh = true;
            }

            // Only deletions of entity types this view loads are considered; ids from all matching
            // events are merged into one array.
            var idsToDelete =
                args.EventsData.OfType<CompositeObjectEventData>().Where(
                    c => c.EventType == DomainEventType.Deleted && IsLoadersContainDomainModelType(c.EntityType))
                    .SelectMany(arg => arg.ObjectIdentifiers).ToArray();

            // Only selected items are removed at once; other deleted rows disappear through the
            // refresh below.
            var itemsToDelete = this.SelectedItemContexts.OfType<DtoObjectViewModel>()
                .Where(it => idsToDelete.Contains(it.Context.Value.Id)).ToArray();

            foreach (var item in itemsToDelete)
            {
                this.FilteredObjects.Remove(item);
            }

            var objectEvents = args.EventsData.OfType<CompositeObjectEventData>().Where(arg => IsLoadersContainDomainModelType(arg.EntityType));

            var associationEvents =
                args.EventsData.OfType<CompositeAssociationEventData>().Where(arg => IsLoadersContainDomainModelType(arg.EntityType));

            // Created or deleted objects change membership, so checks are dropped and a full
            // reload is requested. Changes and association events affect only order, so a resort
            // is enough.
            if (objectEvents.Any(
                arg => arg.EventType == DomainEventType.Added || arg.EventType == DomainEventType.Deleted))
            {
                ClearCheckedItems();
                NeedsRefresh = true;
            }
            else if (objectEvents.Any(
                arg => arg.EventType == DomainEventType.Modified) || associationEvents.Any())
            {
                NeedResort = true;
            }
        }
        /// <summary>
        /// Устанавливает, имеется ли примененные условия фильтрации.
        /// </summary>
        /// <param name="value">Значение, используется ли фильтрация или нет</param>
        protected void SetFilterUsed(bool value)
        {
            isFilterUsed = value;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Вычисляет хэш для <see cref="QueryLinkObject"/>.
        /// </summary>
        /// <param name="queryLinkObject">объект, для которого нужно посчитать хэш.</param>
        /// <returns>"хэш для queryLinkObject.</returns>
        private string CalculateHashForQueryLinkObject(QueryLinkObject queryLinkObject)
        {
            // The settings key is the lowercase hex SHA-256 of the concatenated inputs, so it is
            // always 64 characters.
            var msp = new SHA256CryptoServiceProvider();
            StringBuilder sb = new StringBuilder();
            // Enum and bool values are concatenated by ToString with no separator, e.g. "Network"
            // + "NetworkNode" + "True" + ... + "False".
            string hashString = (Context.Value != null ? Context.Value.DomainType.ToString() : string.Empty) +
                                queryLinkObject.SourceType +
                                queryLinkObject.TargetType +
                                queryLinkObject.IsLinked +
                                queryLinkObject.AssociationType +
                                ReadOnly;
            //Создаем массив байтов hash-суммы
            var hashValue = msp.ComputeHash(Encoding.UTF8.GetBytes(hashString));
            foreach (var item in hashValue)
            {
                sb.Append(item.ToString("x2"));
            }
            hash = sb.ToString();
            return hash;
        }

        /// <summary>
        /// Вычисляет хэш для <see cref="QueryObject"/>.
        /// </summary>
        /// <param name="queryObject">Объект, для которого нужно посчитать хэш.</param>
        /// <returns>Хэш для queryObject.</returns>
        private string CalculateHashForQueryObject(QueryObject queryObject)
        {
            var msp = new SHA256CryptoServiceProvider();
            StringBuilder sb = new StringBuilder();
            string hashString = (Context.Value != null ? Context.Value.DomainType.ToString() : string.Empty) +
                                queryObject.TargetType +
                                ReadOnly;
            //Создаем массив байтов hash-суммы
            var hashValue = msp.ComputeHash(Encoding.Unicode.GetBytes(hashString));
            foreach (var item in hashValue)
            {
                sb.Append(item.ToString("x2"));
            }
            hash = sb.ToString();
            return hash;
        }

        /// <summary>
        /// Создает DataLoader по умолчанию.
        /// </summary>
        /// <param name="query">Query для создаваемого DataLoader'а.</param>
        /// <returns>Созданный DataLoader'ра</returns>
        private QueryObjectDataLoader<TModel, TQuery> CreateDefaultDataLoader(TQuery query)
        {
            var loader = new QueryObjectDataLoader<TModel, TQuery>
                         {
                             Query = query
                         };
            return loader;
        }
        #endregion
    }
}
