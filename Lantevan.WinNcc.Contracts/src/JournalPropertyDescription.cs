using System.Runtime.Serialization;

using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Описывает свойства элементов журналов аудита, таких как журнал событий, журнал файлов,
    /// журнал электронных почтовых конвертов.
    /// </summary>
    [DataContract]
    public class JournalPropertyDescription
    {
        /// <summary>
        /// Конструктор для журналов.
        /// </summary>
        /// <param name="propertyType">Название свойнства.</param>
        /// <param name="isUsedInFilter">Признак, используется ли значение в фильтрации.</param>
        /// <param name="order">Порядок отображения.</param>
        /// <param name="fixedPropertyValue">Зафиксированное значение, которое не может меняться.</param>
        public JournalPropertyDescription(
            string propertyType,
            int order, 
            bool isUsedInFilter = true,
            BaseMetadata fixedPropertyValue = null)
        {
            // FixedPropertyValue, when given, holds a value the filter may not change. Null means
            // the property is freely editable.
            IsUsedInFilter = isUsedInFilter;
            // The property keeps its existing spelling PropetyType because it is the serialized
            // member name.
            PropetyType = propertyType;
            FixedPropertyValue = fixedPropertyValue;
            Order = order;
        }

        /// <summary>
        /// Фиксированное значение.
        /// </summary>
        [DataMember]
        public BaseMetadata FixedPropertyValue { get; set; }

        /// <summary>
        /// Используется ли значение в фильтрации.
        /// </summary>
        [DataMember]
        public bool IsUsedInFilter { get; set; }

        /// <summary>
        /// Порядок отображения в интерфейсе фильтров.
        /// </summary>
        [DataMember]
        public int Order { get; set; }

        /// <summary>
        /// Название свойнства.
        /// </summary>
        [DataMember]
        public string PropetyType { get; set; }
    }
}
