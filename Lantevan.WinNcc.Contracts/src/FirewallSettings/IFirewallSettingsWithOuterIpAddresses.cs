using System.Collections.ObjectModel;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Реализованный класс содержит настройки межсетевого экрана,
    /// предоставляемые сетевому узлу типа <see cref="NodeType.Endpoint"/>.
    /// </summary>
    public interface IFirewallSettingsWithOuterIpAddresses
    {
        /// <summary>
        /// An observable collection lets bound views follow additions and removals; the setter can
        /// also swap in a whole new list.
        /// </summary>
        ObservableCollection<string> IPAddresses { get; set; }
    }
}
