using System;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Validation;

namespace Lantevan.WinNcc.Models.Validation
{
    /// <summary>
    /// Класс выполняет проверку введенных настроек задания
    /// </summary>
    public class AppliedTaskRegistrationPropertiesValidator : AppliedTaskRegistrationValidatorBase<AppliedTaskRegistrationProperties>
    {
        /// <summary>
        /// Проверяет, существует ли свойство с именем <paramref name="propertyName"/> в объекте <paramref name="value"/>
        /// </summary>
        /// <param name="value">Объект для проверки</param>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Существует ли свойство с именем <paramref name="propertyName"/> в объекте <paramref name="value"/></returns>
        protected override bool ContainsProperty(AppliedTaskRegistrationProperties value, string propertyName)
        {
            // Existence is checked against the string keys of DynamicProperties, not against the
            // enumeration.
            return value.DynamicProperties.ContainsKey(propertyName);
        }

        /// <summary>
        /// Возвращает информацию о свойстве релатива мастера регистрации с именем <paramref name="propertyName"/>
        /// </summary>
        /// <param name="value">Объект для проверки</param>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Информация о свойстве</returns>
        protected override Attribute[] GetPropertyMetadata(AppliedTaskRegistrationProperties value, string propertyName)
        {
            return value.GetPropertyMetadata(propertyName);
        }

        /// <summary>
        /// Возвращает тип свойства реалтива мастера регистрации с именем <paramref name="propertyName"/>
        /// </summary>
        /// <param name="value">Объект для проверки</param>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Тип свойства</returns>
        protected override Type GetPropertyType(AppliedTaskRegistrationProperties value, string propertyName)
        {
            // Names that are not dynamic properties are reported as string, so the base validator
            // treats them as text.
            return value.DynamicProperties.ContainsKey(propertyName)
                ? value.DynamicProperties[propertyName]
                : typeof(string);
        }

        /// <summary>
        /// Возвращает значение свойства реалтива мастера регистрации с именем <paramref name="propertyName"/>
        /// </summary>
        /// <param name="value">Объект для проверки</param>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="result"> Значение свойства реалтива</param>
        /// <returns>Свойство существует или нет</returns>
        protected override bool GetPropertyValue(AppliedTaskRegistrationProperties value, string propertyName, out object result)
        {
            // Returns false when the property has no value, and the base validator relies on this
            // to tell "not set" apart from "set".
            return value.GetDynamicProperty(propertyName, out result);
        }

        /// <summary>
        /// Возвращает контекст для проверки
        /// </summary>
        /// <param name="value">Настройки мастера регистрации задания</param>
        /// <returns>Контекст выполнения задания</returns>
        protected override Contracts.Validation.AppliedTaskRegistrationValidationContext GetValidationContext(AppliedTaskRegistrationProperties value)
        {
            // Can be null when the context builder found no node or no client service.
            return value.ValidationContext;
        }

        /// <summary>
        /// Возвращает подходящее имя свойства
        /// </summary>
        /// <param name="value">Объект для проверки</param>
        /// <param name="propertyName">Имя свойства, которое будет соотноситься с подходящим именем</param>
        /// <param name="propertyKey">Подходящее имя свойстка</param>
        /// <returns>Найдено свойство или нет</returns>
        protected override bool MapPropertyName(AppliedTaskRegistrationProperties value, string propertyName, out AppliedTaskRegistrationPropertyName propertyKey)
        {
            // Converts the string name into the enumeration key. Returns false when no member
            // matches.
            return value.MapKey(propertyName, out propertyKey);
        }
    }
}
