namespace Lantevan.WinNcc.Contracts.Templates
{
    /// <summary>
    /// Sections of a template; values are implicit, so inserting a member shifts every later
    /// number.
    /// </summary>
    public enum TemplateSectionType
    {
        /// <summary>
        /// Раздел имени
        /// </summary>
        Name,

        /// <summary>
        /// Раздел координатора
        /// </summary>
        Coordinator,

        /// <summary>
        /// Раздел доступных IP
        /// </summary>
        TunnelIPRange,

        /// <summary>
        /// Раздел ролей
        /// </summary>
        Roles,

        /// <summary>
        /// Раздел ip адреса сервера
        /// </summary>
        IPServer,

        /// <summary>
        /// Раздел настройки межсетевого экрана
        /// </summary>
        FirewallSettings,

        /// <summary>
        /// Раздел настройки межсетевого экрана для рабочей станции
        /// </summary>
        EndpointFirewallSettings,

        /// <summary>
        /// Раздел сервера DNS
        /// </summary>
        DnsServers,

        /// <summary>
        /// Раздел сервера WINS
        /// </summary>
        WinsServers,
        /// <summary>
        /// Раздел настроек туннеля КЦ
        /// </summary>
        KcaTunnelConfig,
        /// <summary>
        /// Раздел времени обновления ключей
        /// </summary>
        KeyUpdateTime
    }
}
