using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Lantevan.WinNcc.Contracts.Interfaces
{
    /// <summary>
    /// Провайдер динамических свойств.
    /// </summary>
    public interface IDynamicPropertyProvider : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Событие списка динамических свойств.
        /// </summary>
        event EventHandler PropertiesInvalidated;

        /// <summary>
        /// Коллекция имен измененных свойств.
        /// </summary>
        ICollection<string> ChangedProperties { get; }

        /// <summary>
        /// Динамические свойства.
        /// </summary>
        IDictionary<string, Type> DynamicProperties { get; }

        /// <summary>
        /// Добавляет указанные свойства в целевой объект.
        /// </summary>
        /// <param name="propertyNames">имена свойств</param>
        void AddPropertiesByName(params string[] propertyNames);

        /// <summary>
        /// Получает значение указанного свойства объекта.
        /// </summary>
        /// <param name="propertyName">имя требуемого динамического свойства</param>
        /// <param name="result">значение требуемого динамического свойства</param>
        /// <returns>Признак успешности операции</returns>
        bool GetDynamicProperty(String propertyName, out Object result);

        /// <summary>
        /// Получает атрибуты указанного свойства объекта.
        /// </summary>
        /// <param name="propertyName">Имя требуемого динамического свойства.</param>
        /// <returns>Атрибуты указанного свойства объекта.</returns>
        Attribute[] GetPropertyMetadata(string propertyName);

        /// <summary>
        /// Генерирует событие, объявляющее о том, что список динамических свойств объекта изменился.
        /// </summary>
        void InvalidateProperties();

        /// <summary>
        /// Удаляет указанные свойства у целевого объекта.
        /// </summary>
        /// <param name="propertyNames">имена свойств</param>
        void RemovePropertiesByName(params string[] propertyNames);

        /// <summary>
        /// Устанавливает значение динамического свойства объекта.
        /// </summary>
        /// <param name="propertyName">имя требуемого динамического свойства</param>
        /// <param name="value">значение требуемого динамического свойства</param>
        /// <returns>признак успешности операции</returns>
        bool SetDynamicProperty(String propertyName, Object value);
    }
}
