using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Базовый класс для строителей элементов буфера
    /// </summary>
    abstract class BaseBufferItemsBuilder : IBufferItemsBuilder
    {
        /// <summary>
        /// Создает коллекцию объектов <see cref="EventBufferItem"/>.
        /// </summary>
        /// <returns>Коллекция элементов буфера.</returns>
        public abstract IEnumerable<EventBufferItem> GetBufferItems();

        /// <summary>
        /// Возвращает коллекцию свойств для сущности.
        /// </summary>
        /// <param name="entity">Сущность для которой необходимо вернуть свойства.</param>
        /// <returns>Коллекция свойств.</returns>
        protected List<AdditionalEventProperties> GetProperties(INccEntity2 entity)
        {
            // The property list is taken once and copied into a new List for each call, so callers
            // can change it without touching anything shared.
            CommonPropertiesGetter propertyGetter = new CommonPropertiesGetter();
            return propertyGetter.EnumerateProperties(entity).ToList();
        }

        /// <summary>
        /// Определяет, нужно ли создавать объект <see cref="BaseEventData"/> для сущности.
        /// </summary>
        /// <param name="entityObject">Сущность.</param>
        /// <returns><c>true</c> - создавать объект события, <c>false</c> - не создавать.</returns>
        protected virtual bool ShouldCreateEventData(INccEntity2 entityObject)
        {
            // Null entities and Collective entities produce no event data; subclasses can override
            // this to widen or narrow the rule.
            return entityObject != null && !(entityObject is Collective);
        }
    }
}
