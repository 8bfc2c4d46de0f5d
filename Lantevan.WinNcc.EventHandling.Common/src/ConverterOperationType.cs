namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Перечисление операций.
    /// </summary>
    public enum ConverterOperationType
    {
        /// <summary>
        /// Создать.
        /// </summary>
        Create,

        /// <summary>
        /// Добавить к набору объектов.
        /// </summary>
        Add,

        /// <summary>
        /// Установить связь объекта с другим объектом.
        /// </summary>
        Link,

        /// <summary>
        /// Зарегистрировать в объекте другой объект.
        /// </summary>
        Register,

        /// <summary>
        /// Разобрать.
        /// </summary>
        Parse,

        /// <summary>
        /// Применить к объекту.
        /// </summary>
        Apply,
        
        /// <summary>
        /// Детализация сообщения @Set.
        /// </summary>
        Set,
        
        /// <summary>
        /// Детализация сообщений поиска.
        /// </summary>
        Find,
        
        /// <summary>
        /// Детализация сообщений сбора информации с DosNcc.
        /// </summary>
        DosNccFetch,

        /// <summary>
        /// Детализация сообщений не связанных с конкретной операцией.
        /// </summary>
        General,
    }
}
