namespace Lantevan.WinNcc.UICommon.Settings
{
    /// <summary>
    /// Настройки главного окна.
    /// </summary>
    public class MainWindowSettings : WindowSettings
    {
        /// <summary>
        /// Число видимых элементов панели навигации.
        /// </summary>
        public int NavigationBarVisibleItemsCount { get; set; }
    }
}
