namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Типы сообщений проверки объекта
    /// </summary>
    public enum ValidationMessageType
    {
        /// <summary>
        /// Ошибка
        /// </summary>
        Error,

        /// <summary>
        /// Предупреждение
        /// </summary>
        Warning
    }
}
