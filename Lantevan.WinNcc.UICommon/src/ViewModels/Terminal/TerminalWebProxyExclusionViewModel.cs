using System;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;

namespace Lantevan.WinNcc.UICommon.ViewModels.Terminal
{
    /// <summary>
    /// Представляет модель представления для исключения для прокси-сервера. 
    /// </summary>
    public class TerminalWebProxyExclusionViewModel : ViewModel
    {
        private string address;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalWebProxyExclusionViewModel"/>. 
        /// </summary>
        public TerminalWebProxyExclusionViewModel()
		{
		    // Starts from an empty string rather than null, so the dialog built from this opens in
		    // IP mode.
		    Address = string.Empty;
		}

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TerminalWebProxyExclusionViewModel"/>
        /// на основе модели с данными.
        /// </summary>
        /// <param name="terminalWebProxyExclusion">Модель с данными.</param>
        public TerminalWebProxyExclusionViewModel(TerminalWebProxyExclusion terminalWebProxyExclusion)
        {
            if (terminalWebProxyExclusion == null)
            {
                // The data model is required; a null model is rejected instead of producing an
                // exclusion with no address.
                throw new ArgumentNullException("terminalWebProxyExclusion");
            }

            Address = terminalWebProxyExclusion.Address;
        }

        /// <summary>
        /// Получает или задает адрес. 
        /// </summary>
        public string Address
        {
            get { return address; }
            set
            {
                // The value is stored as given, without trimming or validation; the dialog does
                // those.
                address = value;
                Notify(() => Address);
            }
        }

        /// <summary>
        /// Преобразует модель представления в модель с данными.
        /// </summary>
        public TerminalWebProxyExclusion ToModel()
        {
            // A new data object is created on each call, holding only the address.
            return new TerminalWebProxyExclusion { Address = Address };
        }
    }
}
