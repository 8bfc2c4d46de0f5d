namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Linq.Expressions;

    using Lantevan.WinNcc.Contracts.Settings;
    using Lantevan.WinNcc.UICommon.Settings;

    using Unity;

    /// <summary>
    /// Представляет модель представления настроек
    /// </summary>
    public class SettingsViewModel : ViewModel
    {
        /// <summary>
        /// Поле менеджера настроек
        /// </summary>
        private readonly SettingsManager manager = Factories.ModelsFactory.Container.Resolve<SettingsManager>("Settings");

        /// <summary>
        /// Задает экземпляр класса представления модели настроек
        /// </summary>
        /// <param name="settingsType">Тип настройки</param>
        public SettingsViewModel(SettingsType settingsType)
        {
            this.SettingsType = settingsType;
        }

        /// <summary>
        /// Задает индекс представления
        /// </summary>
        public int DisplayIndex { get; set; }

        /// <summary>
        /// Возвращает исходные настройки
        /// </summary>
        public SettingsSection InitialSettings
        {
            get
            {
                // Not cached: every read asks the manager for the section matching the current
                // SettingsType.
                return manager.GetInitialSection(this.SettingsType);
            }
        }

        /// <summary>
        /// Возвращает настройки
        /// </summary>
        public SettingsSection Settings
        {
            get
            {
                return manager.GetSection(this.SettingsType);
            }
        }

        /// <summary>
        /// Задает тип настройки
        /// </summary>
        public SettingsType SettingsType { get; set; }

        /// <summary>
        /// Обновляет
        /// </summary>
        public void Refresh()
        {
            // Only the Settings binding is notified; bindings to InitialSettings are not
            // refreshed.
            this.Notify(() => this.Settings);
        }
    }
}
