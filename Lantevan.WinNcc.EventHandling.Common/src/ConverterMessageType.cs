namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Тип сообщения.
    /// </summary>
    public enum ConverterMessageType : byte
    {
        /// <summary>
        /// Критическая ошибка.
        /// </summary>
        CriticalError = 0,

        /// <summary>
        /// Ошибка.
        /// </summary>
        Error = 1,
        
        /// <summary>
        /// Успешное завершение.
        /// </summary>
        Successful = 2,
        
        /// <summary>
        /// Предупреждение.
        /// </summary>
        Warning = 3,
        
        /// <summary>
        /// Информация.
        /// </summary>
        Information = 4,
    }
}
