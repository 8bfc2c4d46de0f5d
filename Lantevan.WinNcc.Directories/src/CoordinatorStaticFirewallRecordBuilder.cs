/*
 * Builds ipLIR address records for coordinator and endpoint nodes using StaticNAT settings. Each
 * record method first resolves the outer address through GetAdapterOuterIp: the fixed address,
 * else the first listed address, else 0.0.0.0. The adapter record overrides the base version and
 * carries the local and outer addresses, the port and an optional FIX marker. The own records add
 * the fixed address only when it differs from the outer one. The public records leave out the
 * outer address for the IPAddress adapter type.
 */
using System.Collections.Generic;
using System.Linq;
using FirewallSettings = Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Класс для построения записей ipLIR.ini СХД.
    /// </summary>
    [IpLirBuilder( FirewallSettings.FirewallType.StaticNAT, NodeType = Contracts.DomainModel.Endpoint )]
    [IpLirBuilder( FirewallSettings.FirewallType.StaticNAT, NodeType = Contracts.DomainModel.Coordinator )]
    public class CoordinatorStaticFirewallRecordBuilder : FirewallRecordBuilderForCoordinator<FirewallSettings.StaticNATSettings> {

        /// <summary>
        /// Создать запись для записи с адресом адаптера сетевого адаптера.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Запись с адресом адаптера.</returns>
        protected override IplirAdrRecord GetAdapterIpRecord( NetworkNodeData node, FirewallSettings.StaticNATSettings settings ) {
            // A null or empty adapter address is written as 0.0.0.0.
            var localIp = string.IsNullOrEmpty( settings.FirewallAdapterIPAddress )
                              ? "0.0.0.0"
                              : settings.FirewallAdapterIPAddress;

            var outerIp = GetAdapterOuterIp( node.UseDns, settings );

            // When fixed IP is enabled, the outer address is the fixed address itself, so the FIX
            // marker appears exactly when UseFixedIP is set.
            var isFix = outerIp == settings.FixedIPAddress && settings.UseFixedIP;

            // Example: local address L, outer address O, port 55777 and fixed IP on give
            // E:L-O:OUT:FIX. Port 1000 with fixed IP off gives E:L-O:1000.
            return new IplirAdrRecord( node.NetworkAddress,
                                       string.Format( "E:{0}-{1}:{2}{3}",
                                                      localIp,
                                                      outerIp,
                                                      settings.Port == 55777u ? "OUT"
                                                      : settings.Port.ToString(),
                                                      isFix ? ":FIX" : string.Empty ),
                                       FirewallSettings.ConfigurationType.Any );
        }

        /// <summary>
        /// Получить собственные записи для координаторакоординатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForCoordinator( NetworkNodeData node, FirewallSettings.StaticNATSettings settings ) {
            
            // Получить адрес внешнего адаптера для компьютера
            var outerIp = GetAdapterOuterIp( node.UseDns, settings );

            if( settings.AdapterIPAddressType == FirewallSettings.AdapterIPAddressType.IPAddress &&
                settings.FixedIPAddress != outerIp && !string.IsNullOrEmpty(settings.FixedIPAddress)) {
                yield return new IplirAdrRecord( node.NetworkAddress,
                                                 string.Format( "{0}:{1}:FIX", 
                                                    settings.FixedIPAddress, GetPortString((int)settings.Port)),
                                                 FirewallSettings.ConfigurationType.Any );
            }
        }

        /// <summary>
        /// Получить публичные записи для координатора
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForCoordinator( NetworkNodeData node, FirewallSettings.StaticNATSettings settings ) {
            
            // Получить адрес внешнего адаптера для компьютера
            var outerIp = GetAdapterOuterIp( node.UseDns, settings );

            // A null list yields an empty array. Otherwise blank entries are dropped. For the
            // IPAddress adapter type, any entry equal to the outer address is dropped too. Each
            // remaining address A becomes A followed by a colon and the port text.
            return settings.IPAddresses == null
                       ? new IplirAdrRecord[0]
                       : from ip in settings.IPAddresses
                         where !string.IsNullOrEmpty( ip )
                         where ip != outerIp || settings.AdapterIPAddressType != FirewallSettings.AdapterIPAddressType.IPAddress
                         select new IplirAdrRecord( node.NetworkAddress, 
                                                    string.Format( "{0}:{1}", ip, GetPortString((int)settings.Port) ),
                                                    FirewallSettings.ConfigurationType.Any );
        }

        /// <summary>
        /// Получить адрес внешнего адаптера.
        /// </summary>
        /// <param name="useDns">Использует ли узел DNS-адрес.</param>
        /// <param name="settings">Настройки СХД.</param>
        /// <returns>Найденный адрес.</returns>
        private static string GetAdapterOuterIp( bool useDns, FirewallSettings.StaticNATSettings settings ) {
            string outerIp;

            if (settings.UseFixedIP)
            {
                outerIp = settings.FixedIPAddress;
            }
            else if( settings.IPAddresses != null && settings.IPAddresses.Count > 0 )
            {
                outerIp = settings.IPAddresses[ 0 ];
            }
            else
            {
                outerIp = "0.0.0.0";
            }

            return outerIp;
        }
    }
}
