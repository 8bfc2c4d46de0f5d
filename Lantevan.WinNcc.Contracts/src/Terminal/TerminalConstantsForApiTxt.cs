namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Строковые значения для файла api.txt
    /// </summary>
    public static class TerminalConstantsForApiTxt
    {
        /// <summary>
        /// Работа с принтерами
        /// </summary>
        public const string PrinterRedirect = "PrinterRedirect";

        /// <summary>
        /// Работа со смарткартами
        /// </summary>
        public const string SmartCardRedirect = "SmartCardRedirect";

        /// <summary>
        /// Работа со звуком
        /// </summary>
        public const string SoundRedirect = "SoundRedirect";

        /// <summary>
        /// Работа с USB
        /// </summary>
        public const string USBRedirect = "USBRedirect";

        /// <summary>
        /// Работа клиента с веб API сервера
        /// </summary>
        public const string WebAccessAdmin = "WebAccessAdmin";
    }
}
