namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Конфигурационные константы
    /// </summary>
    public static class EventHandlingTerms
    {
        /// <summary>
        /// Пространство имен
        /// </summary>
        public const string Namespace = "http://eventhandling.example";
    }
}
