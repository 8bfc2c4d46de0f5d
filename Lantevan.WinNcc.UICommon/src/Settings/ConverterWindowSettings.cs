namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Настройки окна конвертера базы ЦУС: по заголовку клиент находит запущенное окно конвертера.
    /// </summary>
    public static class ConverterWindowSettings
    {
        /// <summary>
        /// Заголовок окна конвертера.
        /// </summary>
        public static string Title
        {
            get { return Properties.Resources.ConvertionNccDatabase; }
        }
    }
}
