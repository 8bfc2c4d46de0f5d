/*
 * Message box model that, when created, makes the SettingsManager resolved under the name Settings
 * load its settings, so derived boxes can read them through the protected manager field.
 */
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Settings;
using Lantevan.WinNcc.UICommon.ViewModels.Settings;
using Unity;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Модель для окна <see cref="SettingsMessageBox"/>.
    /// </summary>
    public class SettingsMessageBoxViewModel : MessageBoxViewModel
    {
        /// <summary>
        /// Менеджер настроек.
        /// </summary>
        protected SettingsManager manager = ModelsFactory.Container.Resolve<SettingsManager>("Settings");

        public SettingsMessageBoxViewModel() : base()
        {
            // Loaded once, at construction.
            manager.LoadSettings();
        }
    }
}
