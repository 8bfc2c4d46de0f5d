using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Helpers
{
    /// <summary>
    /// Чтение атрибутов членов перечислений.
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// Описание члена перечисления из ресурсов (<see cref="ResourceDescriptionAttribute"/>); если описания
        /// нет, возвращается имя члена; для null - null.
        /// </summary>
        public static string GetResourceDescription(this Enum value)
        {
            if (value == null)
                return null;

            var attribute = value.GetAttributeOfType<ResourceDescriptionAttribute>();
            return attribute != null && attribute.Description != null ? attribute.Description : value.ToString();
        }

        /// <summary>
        /// Первый атрибут типа T члена перечисления или null.
        /// </summary>
        public static T GetAttributeOfType<T>(this Enum value) where T : Attribute
        {
            var field = value.GetType().GetField(value.ToString());
            return field == null ? null : field.GetCustomAttributes(typeof(T), false).OfType<T>().FirstOrDefault();
        }
    }
}
