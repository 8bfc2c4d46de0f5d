using System.Windows.Input;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Интерфейс представления для задания фильтра доверенных сетей.
    /// </summary>
    public interface INetworkFilterViewModel
    {
        /// <summary>
        /// Команда выбора доверенных сетей.
        /// </summary>
        ICommand SelectTrustedNetworksCommand { get; }

        /// <summary>
        /// Строка выбранных доверенных сетей для отображения.
        /// </summary>
        string DisplaySelectedNetworksCount { get; }

        /// <summary>
        /// Признак сквозной маршрутизации.
        /// </summary>
        bool UseOwnNetworkFilter { get; set; }

        /// <summary>
        /// Признак сквозной маршрутизации по доверенным подсетям
        /// </summary>
        bool UseTrustedNetworksFilter { get; set; }
    }
}
