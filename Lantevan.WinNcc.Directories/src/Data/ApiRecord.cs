using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories.Data
{
    /// <summary>
    /// Запись в таблице API
    /// </summary>
    public class ApiRecord : AbstractRecord
    {
        /// <summary>
        /// Конструктор класса ApiRecord
        /// </summary>
        /// <param name="category">категория API-строки</param>
        /// <param name="propertyName">имя свойства</param>
        /// <param name="propertyValue">значение свойства</param>
        public ApiRecord(string category, string propertyName, string propertyValue)
        {
            // Values are stored as given, with no null or format check.
            Category = category;
            PropertyName = propertyName;
            PropertyValue = propertyValue;
        }

        /// <summary>
        /// Категория API
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Имя свойства API
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Значение свойства API
        /// </summary>
        public string PropertyValue { get; set; }

        /// <summary>
        /// Получить запись для записи в текстовый тайл
        /// </summary>
        /// <returns>
        /// Запись в таблице API
        /// </returns>
        public override string GetStringValue()
        {
            // Category is not written. The line holds only "name=value", so records that differ
            // only in category produce the same text.
            return string.Format("{0}={1}", PropertyName, PropertyValue);
        }
    }
}
