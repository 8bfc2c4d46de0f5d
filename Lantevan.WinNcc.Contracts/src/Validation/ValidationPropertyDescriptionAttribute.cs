using System;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Validation
{
    /// <summary>
    /// Представляет атрибут-описание свойства для валидации.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class ValidationPropertyDescriptionAttribute : ResourceAttribute
    {
        private readonly string descriptionKey;

        /// <summary>Инициализирует новый экземпляр класса <see cref="ValidationPropertyDescriptionAttribute"/>.</summary>
        /// <param name="descriptionResourceKey">Ключ для получения информации о сообщении-описании.</param>
        public ValidationPropertyDescriptionAttribute(string descriptionResourceKey)
        {
            this.descriptionKey = descriptionResourceKey;
        }

        /// <summary>
        /// Получает или задает контекст, для которого действует описание.
        /// </summary>
        public string Context { get; set; }

        /// <summary>
        /// Получает описание свойства для валидации.
        /// </summary>
        public string Description
        {
            // The text is looked up on every read, so it follows the current resource culture.
            get { return base.GetResourceString(this.descriptionKey); }
        }
    }
}
