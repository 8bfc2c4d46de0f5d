using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Запись о состоянии сущности
    /// </summary>
    public class EntityStateEntry
    {
        /// <summary>
        /// Свойства записи
        /// </summary>
        private readonly Dictionary<string, PropertyState> properties =
            new Dictionary<string, PropertyState>(System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Конструктор записи о состоянии сущности
        /// </summary>
        public EntityStateEntry()
        {
            // A new entry starts Unchanged, so the first recorded property moves it to Modified
            // through MarkAsModified(false).
            this.EventType = DomainEventType.None;
            this.Associations = new List<AssociationInfo>();
        }

        /// <summary>
        /// Связи обекта
        /// </summary>
        public IList<AssociationInfo> Associations { get; private set; }

        /// <summary>
        /// Тип события
        /// </summary>
        public DomainEventType EventType { get; set; }

        /// <summary>
        /// Свойства записи
        /// </summary>
        public List<PropertyState> Properties
        {
            // Returns a new list each call; adding to it does not change the entry.
            get { return this.properties.Values.ToList(); }
        }

        /// <summary>
        /// Добавляем пару для связи с другими объектами
        /// </summary>
        /// <param name="left">Левая часть пары</param>
        /// <param name="right">Правая часть пары</param>
        /// <param name="associationType">Тип связи</param>
        /// <param name="relationType">Тип отношений</param>
        /// <param name="eventType">Тип события</param>
        public void Add(INccEntity2 left, INccEntity2 right, AssociationType associationType, RelationType relationType = RelationType.ManyToOne, DomainEventType eventType = DomainEventType.Added)
        {
            this.Associations.Add(new AssociationInfo(left, right, associationType, relationType, eventType));
        }

        /// <summary>
        /// Добавляем свойства записи
        /// </summary>
        /// <param name="key">Имя свойства</param>
        /// <param name="previousValue">Предыдущее значение свойства</param>
        /// <param name="currentValue">Текущее значение свойства</param>
        public void Add(string key, object previousValue, object currentValue)
        {
            // Only the first recorded change of a property is kept, so OriginalValue stays the
            // value before the earliest change. A later Add for the same name, in any letter case,
            // is ignored.
            if (this.properties.ContainsKey(key))
            {
                return;
            }

            // Without overwrite, an Added or other non-Unchanged event is kept; only Unchanged
            // becomes Modified.
            this.MarkAsModified(false);
            this.properties[key] = new EntityStateEntry.PropertyState(key, currentValue, previousValue);
        }

        /// <summary>
        /// Очищаем состояние записи
        /// </summary>
        public void ClearState()
        {
            this.properties.Clear();
            this.Associations.Clear();
            // Resets the entry so the next round of tracking starts empty and Unchanged.
            this.EventType = DomainEventType.None;
        }

        /// <summary>
        /// Получить состояние свойства объекта по его имени
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Состояние свойства объекта</returns>
        public EntityStateEntry.PropertyState GetPropertyState(string propertyName)
        {
            if (this.properties.ContainsKey(propertyName))
            {
                return this.properties[propertyName];
            }

            return null;
        }

        /// <summary>
        /// Добавлен ли объект
        /// </summary>
        /// <returns>Добавлен или нет</returns>
        public bool IsAdded()
        {
            return EventType == DomainEventType.Added;
        }

        /// <summary>
        /// Грязный ли объкт
        /// </summary>
        /// <param name="propertyNames">Список имен свойств объекта</param>
        /// <returns>Изменено ли значение хотя бы одного из свойств</returns>
        public bool IsDirty(params string[] propertyNames)
        {
            // The cast picks the IEnumerable overload rather than calling this method again.
            return this.IsDirty((IEnumerable<string>)propertyNames);
        }

        /// <summary>
        /// Грязный ли объкт
        /// </summary>
        /// <param name="propertyNames">Список имен свойств объекта</param>
        /// <returns>Изменено ли значение хотя бы одного из свойств</returns>
        public bool IsDirty(IEnumerable<string> propertyNames)
        {
            // Intersect here uses the default comparer, so names must match exactly in case,
            // unlike IsTouched. No names, or no matches, gives false.
            return this.properties.Keys
                .Intersect(propertyNames)
                .Any(x => this.properties[x].IsDirty());
        }

        /// <summary>
        /// Тронут ли объект
        /// </summary>
        /// <param name="propertyNames">Список имен свойств объекта</param>
        /// <returns>Тронут или нет</returns>
        public bool IsTouched(params string[] propertyNames)
        {
            // Touched means the property was recorded at all, even if the new value equals the old
            // one; compare IsDirty.
            return this.properties.Keys.Intersect(propertyNames, System.StringComparer.OrdinalIgnoreCase).Any();
        }

        /// <summary>
        /// Получить состояние значений свойств из более общей коллекции
        /// </summary>
        /// <param name="propertyNames">Список имен свойств объекта</param>
        /// <returns>Состояние значений свойств </returns>
        public IEnumerable<EntityStateEntry.PropertyState> GetDirtyPropertiesFromCollection(IEnumerable<string> propertyNames)
        {
            // The Contains check uses the collection's own comparison, not the case-insensitive
            // key rule.
            return this.properties
                    .Values
                    .Where(x => x.IsDirty() && propertyNames.Contains(x.Name));
        }

        /// <summary>
        /// Объект отмечен как модифицированный
        /// </summary>
        /// <param name="overwrite">перезаписать даже, если уже есть действия произошедшие с ним</param>
        public void MarkAsModified(bool overwrite = false)
        {
            // overwrite true forces Modified over any current event type, for example Added.
            if (EventType == DomainEventType.None || overwrite)
            {
                EventType = DomainEventType.Modified;
            }
        }

        /// <summary>
        /// Состояние свойства объекта
        /// </summary>
        public sealed class PropertyState
        {
            /// <summary>
            /// конструктор состояния свойства
            /// </summary>
            /// <param name="name">Имя свойства</param>
            /// <param name="currentValue">Текущее значение свойства</param>
            /// <param name="originalValue">Предыдущее значение свойства</param>
            public PropertyState(string name, object currentValue, object originalValue)
            {
                this.Name = name;
                this.CurrentValue = currentValue;
                this.OriginalValue = originalValue;
            }

            /// <summary>
            /// Текущее значение свойства
            /// </summary>
            public object CurrentValue { get; private set; }

            /// <summary>
            /// Имя свойства
            /// </summary>
            public string Name { get; private set; }

            /// <summary>
            /// Предыдущее значение свойства
            /// </summary>
            public object OriginalValue { get; private set; }

            /// <summary>
            /// Загрязнено ли значение свойства
            /// </summary>
            /// <returns>Загрязнено или нет</returns>
            public bool IsDirty()
            {
                // Null replacing a value counts as dirty; both null is caught by the
                // ReferenceEquals check below.
                if (this.CurrentValue == null && this.OriginalValue != null)
                {
                    return true;
                }

                if (ReferenceEquals(this.OriginalValue, this.CurrentValue))
                {
                    return false;
                }

                // Value equality through Equals: for example a boxed 5 against another boxed 5 is
                // not dirty, though the references differ.
                return !this.CurrentValue.Equals(this.OriginalValue);
            }
        }
    }
}
