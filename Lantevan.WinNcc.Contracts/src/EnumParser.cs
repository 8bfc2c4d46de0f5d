using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Interfaces;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Разбор имен членов перечислений и чтение их атрибутов.
    /// </summary>
    public static class EnumParser
    {
        /// <summary>
        /// Получить член перечисления по имени.
        /// </summary>
        /// <exception cref="ArgumentException">Нет члена с таким именем.</exception>
        public static T Parse<T>(string name)
        {
            T result;
            if (!TryParse(name, out result, false))
                throw new ArgumentException(name, "name");

            return result;
        }

        /// <summary>
        /// Получить член перечисления по имени; числа и неизвестные имена не принимаются.
        /// </summary>
        public static bool TryParse<T>(string name, out T result, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var found = typeof(T).IsEnum ? Enum.GetNames(typeof(T)).FirstOrDefault(n => string.Equals(n, name, comparison)) : null;
            result = found == null ? default(T) : (T)Enum.Parse(typeof(T), found);
            return found != null;
        }

        /// <summary>
        /// Атрибуты члена перечисления.
        /// </summary>
        public static Attribute[] GetEnumMemberMetadata<T>(T value)
        {
            var field = typeof(T).GetField(value.ToString());
            return field == null ? new Attribute[0] : Attribute.GetCustomAttributes(field);
        }

        /// <summary>
        /// Тип значения, заданный члену перечисления атрибутом <see cref="PropertyTypeAttribute"/>, иначе defaultType.
        /// </summary>
        public static Type GetEnumMappedPropertyType<T>(T value, Type defaultType)
        {
            var attribute = GetEnumMemberMetadata(value).OfType<PropertyTypeAttribute>().FirstOrDefault();
            return attribute == null ? defaultType : attribute.PropertyType;
        }
    }
}
