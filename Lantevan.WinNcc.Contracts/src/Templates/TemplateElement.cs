using System.Collections.Generic;
using System.Linq;

namespace Lantevan.WinNcc.Contracts.Templates
{
    /// <summary>
    /// Представляет базовый класс для всех элементов шаблонов.
    /// </summary>
    public class TemplateElement
    {
        private readonly Dictionary<string, string> properties = new Dictionary<string, string>();

        /// <summary>
        /// Gives a read-only view of the properties, so callers cannot cast it back to the
        /// dictionary and change it.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> AllProperties
        {
            get { return properties.Select(x => x); }
        }

        /// <summary>
        ///   Возвращает значение свойства с указанным именем.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        public string GetProperty(string name)
        {
            // A missing property reads as an empty string, so it cannot be told apart from one set
            // to empty; use TryGetProperty for that.
            if (!properties.ContainsKey(name))
            {
                return string.Empty;
            }

            return properties[name];
        }

        /// <summary>
        ///   Устанавливает значение для свойства с указанным именем.
        /// </summary>
        /// <param name="name">Имя свойства.</param>
        /// <param name="value">Устанавливамое значение.</param>
        public void SetProperty(string name, string value)
        {
            // Overwrites any existing value, and a null value is stored as given.
            properties[name] = value;
        }

        public bool TryGetProperty(string name, out string value)
        {
            return properties.TryGetValue(name, out value);
        }
    }
}
