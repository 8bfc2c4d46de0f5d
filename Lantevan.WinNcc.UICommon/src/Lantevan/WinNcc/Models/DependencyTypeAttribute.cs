using System;

namespace Lantevan.WinNcc.Models
{
    /// <summary>
    /// Статический атрибут, определяет тип зависимости
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class DependencyTypeAttribute : Attribute
    {
        /// <summary>
        /// Конструктор атрибута
        /// </summary>
        /// <param name="value">Тип зависимости</param>
        public DependencyTypeAttribute(Type value)
        {
            // A null value is accepted, as there is no check here.
            Value = value;
        }

        /// <summary>
        /// Тип зависимости
        /// </summary>
        public Type Value { get; set; }
    }
}
