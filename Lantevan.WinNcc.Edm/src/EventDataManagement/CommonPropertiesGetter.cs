using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.EF;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.EventHandling.Common.Contracts;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    /// <summary>
    /// Реализация интерфейса получения дополнительных свойств доменных объектов.
    /// Формирует список изменившихся свойств.
    /// </summary>
    public class CommonPropertiesGetter : IPropertiesGetter
    {
        /// <summary>
        /// Определение списка свойств изменяемого объекта.
        /// </summary>
        /// <param name="entity">Объект.</param>
        /// <returns>Список свойств изменяемого объекта.</returns>        
        public IEnumerable<AdditionalEventProperties> EnumerateProperties(INccEntity2 entity)
        {
            // A null entity yields an empty sequence rather than an exception. Because of yield,
            // the body runs only when the result is enumerated.
            if (entity != null)
            {
                // Values come from the entity's state entry at enumeration time, so later changes
                // to the entity show up if the sequence is enumerated later.
                var propertyWrappersList = entity.EntityStateEntry.Properties.ConvertAll(MapToPropertyWrapper);

                // Id and number are added with an empty original value, so consumers see them as
                // current values only.
                propertyWrappersList.Add(new PropertyWrapper("Id", entity.Id.ToString(), string.Empty));
                var networkObject = entity as NetworkObject;
                // The network number is added only when the Network navigation is set, even though
                // the number itself is read from the object.
                if (networkObject != null && networkObject.Network != null)
                {
                    propertyWrappersList.Add(new PropertyWrapper("number", networkObject.NetworkNumber.ToString(), string.Empty));
                }

                DomainModel domainModel = DomainModelMapper2.GetDomainModel(entity.GetRealType());
                AdditionalEventProperties additionalEventProperties = new AdditionalEventProperties(entity.Id, domainModel, propertyWrappersList);
                yield return additionalEventProperties;
            }
        }

        /// <summary>
        /// Приведение значения свойства к контейнеру <see cref="PropertyWrapper"/>.
        /// </summary>
        /// <param name="propertyState">Значения свойства.</param>
        /// <returns>Свойство объекта в контейнере <see cref="PropertyWrapper"/>.</returns>
        private static PropertyWrapper MapToPropertyWrapper(EntityStateEntry.PropertyState propertyState)
        {
            // Nulls become empty strings, so a change from null to "" cannot be told apart from no
            // change.
            string originalValue = ToNotNullString(propertyState.OriginalValue);            
            string currentValue = ToNotNullString(propertyState.CurrentValue);

            return new PropertyWrapper(propertyState.Name, currentValue, originalValue);
        }
        
        /// <summary>
        /// Получение не пустого значения для свойства.
        /// </summary>
        /// <param name="value">Значения свойства.</param>
        /// <returns>Значение свойства.</returns>
        private static string ToNotNullString(object value)
        {
            return value == null ? string.Empty : value.ToString();
        }
    }
}
