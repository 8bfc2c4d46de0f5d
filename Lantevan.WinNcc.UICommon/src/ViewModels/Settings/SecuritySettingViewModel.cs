namespace Lantevan.WinNcc.UICommon.ViewModels.Settings
{
    using Lantevan.WinNcc.Contracts.Settings;

    /// <summary>
    /// Представляет модель настроек безопасности
    /// </summary>
    [SettingsProperties("Settings", "SecuritySettingsSectionName", "SecuritySettingsSectionTitle", DisplayIndex = 2, TemplateName = "SecuritySettingsSectionTemplate", SettingsType = SettingsType.Security)]
    public class SecuritySettingViewModel : SettingsViewModel
    {
        /// <summary>
        /// Задает экземпляр класса модели настроек безопасности
        /// </summary>
        /// <param name="settingsType">Тип настройки</param>
        public SecuritySettingViewModel(SettingsType settingsType)
            : base(settingsType)
        {
            // The help topic file opened for the security settings page.
            this.HelpTopicIdentifier = @"Hosts_Security_Settings.htm";
        }
    }
}
