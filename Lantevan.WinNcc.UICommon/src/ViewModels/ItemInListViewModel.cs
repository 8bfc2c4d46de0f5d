using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.EventHandling.Common;
using System.ServiceModel;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Класс для отображения Dto-модели элемента в <see cref="ListView"/> или <see cref="GridView"/>
    /// </summary>
    public class ItemInListViewModel : DtoObjectViewModel, IItemInListViewModel
    {
        /// <summary>
        /// Коллекция уникальных свойств объектов, которые должны отображаться в различных представлениях (например в таблице)
        /// </summary>
        private static readonly Dictionary<Type, List<string>> propertiesToShow = new Dictionary<Type, List<string>>();

        /// <summary>
        ///    Инициализирует новый экземпляр класса <see cref = "ItemInListViewModel" /> с заданным значением.
        /// </summary>
        /// <param name = "model">Dto-модель для отображения.</param>
        public ItemInListViewModel(BaseDto model)
            : base(model)
        {
        }

        /// <summary>
        ///    Инициализирует новый экземпляр класса <see cref = "ItemInListViewModel" /> с заданным значением.
        /// </summary>
        /// <param name = "context">Контекст Dto-модели для отображения.</param>
        public ItemInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // GetType gives the most derived type, so each subclass gets its own column list even
            // though the dictionary is shared by all types.
            Type t = GetType();
            if (!propertiesToShow.ContainsKey(t))
            {
                // Only public properties marked with ColumnAttribute directly on the property
                // count; inherited attribute declarations are not searched because inherit is
                // false. The list is built once per type and reused by every later instance.
                propertiesToShow[t] = t.GetProperties().Where(prop => prop.IsDefined(typeof(ColumnAttribute), false)).Select(prop => prop.Name).ToList<string>();
            }
        }

        /// <summary>
        ///  Подсказка для всплывающего окна, отображаемого при наведении мыши на элемент в <see cref="TreeView"/>
        /// </summary>
        public string ToolTip { get; set; }

        #region Overrides
        /// <summary>
        /// Возвращает строку, представляющую имя текущего объекта.
        /// </summary>
        /// <returns>
        /// Строка, представляющая имя текущего объекта.
        /// </returns>
        public override string ToString()
        {
            string objectName = string.Empty;
            string typeName = Context.Value.GetType().Name;
            if (Context.Value is NamedDto)
            {
                objectName = ((NamedDto)Context.Value).Name;
            }
            // Example: a subclass named Row showing a NamedDto named Alpha of type UserDto gives
            // "Row_UserDto_Alpha"; an unnamed DTO ends with a bare underscore.
            return string.Format("{0}_{1}_{2}", GetType().Name, typeName, objectName);
        }
        #endregion

        /// <summary>
        /// Метод вызывается в майнере после того как контекст этого ItemInListViewModel прицепился к нужному родителю
        /// Позволяет модели расставить parentContext для своих дочерних элементов и подготовить их к первому показу
        /// </summary>
        /// <param name="parentContext"></param>
        public virtual void PostProcessModel(BaseDto parentContext)
        {
        }

        /// <summary>
        /// Метод проверяет, есть ли в eventsData события типа <paramref name="associationType"/> с ObjectIdentifiers, 
        /// пересекающиеся с <paramref name="objectIds"/>
        /// </summary>
        /// <param name="associationType">Тип связи, по которой смотрятся события</param>
        /// <param name="objectIds">Id объектов, для которых проверяется наличие событий</param>
        /// <param name="eventsData">события для проверки</param>
        /// <returns></returns>
        protected bool HasAssociationEvent(AssociationType associationType, IEnumerable<int> objectIds, IEnumerable<BaseEventData> eventsData)
        {
            // An event counts when at least one of its identifiers is among the given ids; an
            // empty id set never matches.
            return eventsData.OfType<CompositeAssociationEventData>().Any(arg => arg.AssociationType == associationType && arg.ObjectIdentifiers.Intersect(objectIds).Any());
        }

        /// <summary>
        /// Метод проверяет, есть ли в eventsData события типа <paramref name="modelType"/> с ObjectIdentifiers, 
        /// пересекающиеся с <paramref name="objectIds"/>
        /// </summary>
        /// <param name="modelType">Тип модели, по которому смотрятся события</param>
        /// <param name="objectIds">Id объектов, для которых проверяется наличие событий</param>
        /// <param name="eventsData">События для проверки</param>
        /// <returns></returns>
        protected bool HasObjectEvent(DomainModel modelType, IEnumerable<int> objectIds, IEnumerable<BaseEventData> eventsData)
        {
            // Only Changed events are considered, so creation or deletion of the given objects is
            // not reported here.
            return eventsData.OfType<CompositeObjectEventData>().Any(arg => arg.EntityType == modelType && arg.ObjectIdentifiers.Intersect(objectIds).Any() && arg.EventType == DomainEventType.Modified);
        }

        /// <summary>
        /// Вызывает PropertyChanged для всех свойств, отображаемых в списках
        /// </summary>
        protected void NotifyAll()
        {
            // The list is built here if no instance of this type has gone through the context
            // constructor yet.
            Type t = GetType();
            List<string> props;
            if (!propertiesToShow.TryGetValue(t, out props))
            {
                props = t.GetProperties().Where(prop => prop.IsDefined(typeof(ColumnAttribute), false)).Select(prop => prop.Name).ToList<string>();
                propertiesToShow[t] = props;
            }
            foreach (var propName in props)
            {
                Notify(propName);
            }
        }

        /// <summary>Обрабатывает событие <see cref = "ContextRefreshed" /> и вызывает <see cref = "ModelContextAware.OnContextRefreshed"/>.</summary>
        protected override void OnContextRefreshed()
        {
            // Columns are notified before the base handler runs, so bound views show the reloaded
            // data first.
            NotifyAll();
            base.OnContextRefreshed();
        }

        /// <summary>
        /// Обработчик событий возвращаемых майнером
        /// </summary>
        /// <param name="sender">Инициатор события</param>
        /// <param name="args">Аргументы события</param>

        protected sealed override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Контекст по какой то причине был забыт. 
            if (Context.Value == null)
            {
                // Without a value there is nothing to match events against, so the whole batch is
                // ignored, key-state updates included.
                return;
            }

            // The query is deferred, so the dynamic DomainType is read again for each event while
            // Contains enumerates it.
            var ids = args.EventsData.OfType<CompositeObjectEventData>().
                Where(arg => arg.EventType == DomainEventType.Modified && arg.EntityType == DtoProxy.DomainType).
                SelectMany(ev => ev.ObjectIdentifiers);

            // The object's own id is looked up among Changed events of its domain type; when it
            // matches, only the single-object handler runs and the additional handler is skipped
            // for this batch.
            if (ids.Contains((int)DtoProxy.Id))
            {
                ProcessEventsForSingleObject(args.EventsData);
                //Дополнительная обработка для видимых в дереве модели (это группы и их дочерние элементы)
            }
            else if (args.EventsData.OfType<CompositeObjectEventData>().Any() || args.EventsData.OfType<CompositeAssociationEventData>().Any())
            {
                // Reached only when the batch holds object or association events that are not a
                // change to this object, letting subclasses react to related objects.
                ProcessAdditionalActions(args.EventsData);
            }

            // This check is independent of the branch above, so a key-state event for this object
            // refreshes the context even when a change event was already handled in the same
            // batch.
            bool hasKeyInfoStateEvent = args.EventsData.OfType<SummaryKeyInfoStateEventData>().Any(x => x.EntityType == DtoProxy.DomainType &&
                 x.ObjectId == DtoProxy.Id);

            if (hasKeyInfoStateEvent)
            {
                // Refresh leads to OnContextRefreshed, which raises PropertyChanged for every
                // column of this type.
                Context.Refresh();
            }
        }

        /// <summary>
        /// Дополнительная обработка условных сообщений
        /// </summary>
        /// <param name="eventsData">События</param>
        protected virtual void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
        }

        /// <summary>
        /// Метод обработки события относящегося непосредственно к данному объекту
        /// </summary>
        /// <param name="eventsData">События</param>
        protected virtual void ProcessEventsForSingleObject(IEnumerable<BaseEventData> eventsData)
        {
        }
    }
}
