using System.Collections.Generic;
using FirewallSettings = Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Класс для получения записей для ipLIR.ini для DNS-адресов координаторов.
    /// </summary>
    [IpLirBuilder( NodeType = Contracts.DomainModel.Coordinator )]
    [IpLirBuilder( NodeType = Contracts.DomainModel.Endpoint )]
    public class CoordinatorDnsRecordBuilder : DnsRecordBuilder {
        
        /// <summary>
        /// Создать записи для ipLir.ini для DNS-адреса.
        /// </summary>
        /// <param name="name">Содержит DNS-адрес.</param>
        /// <param name="node">Содержит информацию об узле.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> CreateDnsRecords( string name, NetworkNodeData node ) {
            // Получить настройки брандмауэра для DNS-адреса
            var settings = node.CoordinatorFirewallSettings != null
                               ? FirewallSettings.FirewallSettingsFactory.CreateFromXml( node.CoordinatorFirewallSettings ) as FirewallSettings.StaticNATSettings
                               : null;

            // The port is appended only when the settings parse as static NAT with UseFirewall on;
            // other settings types cast to null and give a bare DNS string.
            yield return new IplirAdrRecord(
                node.NetworkAddress,
                GetDnsString( name, settings != null && settings.UseFirewall ? (int?)settings.Port : null ),
                FirewallSettings.ConfigurationType.Any );
        }
    }
}
