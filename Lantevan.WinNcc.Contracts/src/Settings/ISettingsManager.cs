namespace Lantevan.WinNcc.Contracts.Settings
{
    /// <summary>
    /// Интерфейс для класса менеджера настроек.
    /// </summary>
    public interface ISettingsManager
    {
        /// <summary>
        /// Загружает настройки указанного типа.
        /// </summary>
        SettingsSection LoadSettings(SettingsType settingsType);

        /// <summary>
        /// Сохраняет настройки указанного типа.
        /// </summary>
        void SaveSettings(SettingsSection section);
    }
}
