using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Загрузчик данных о поддерживаемых мобильных операторах
    /// </summary>
    public class TerminalUsbModemMobileProvidersDataLoader : Collections.DataLoader<TerminalMobileProviderSettings>
    {
        /// <summary>
        /// Делегат для получения настроек модема
        /// </summary>
        private readonly Func<TerminalUsbModemSettings> getSettingsDelegate;

        /// <summary>
        /// Создание экземпляра
        /// </summary>
        /// <param name="getSettingsDelegate">Делегат для получения настроек модема</param>
        public TerminalUsbModemMobileProvidersDataLoader(Func<TerminalUsbModemSettings> getSettingsDelegate)
        {
            this.getSettingsDelegate = getSettingsDelegate;
        }

        /// <summary>
        /// Получает объекты.
        /// </summary>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Объекты.</returns>
        public override IEnumerable<TerminalMobileProviderSettings> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            // All providers are sent back as one page, so any page after the first is null, not an
            // empty list.
            if (pageNumber > 0)
            {
                return null;
            }

            // The delegate is called on each load, so the list comes from whatever modem settings
            // are current at that moment.
            return getSettingsDelegate().Providers;
        }
    }
}
