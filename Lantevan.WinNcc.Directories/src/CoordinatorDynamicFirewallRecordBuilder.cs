/*
 * Builds ipLIR address records for coordinator and endpoint nodes configured with DynamicNAT
 * settings. Through the shared base class, each DynamicNATCoordinatorSettings of the node
 * contributes a DYN record, an optional PRID record and an optional TIMEOUT record. These follow
 * the adapter record when the adapter type calls for one. Nodes linked to this one receive one OUT
 * record per listed address. Every record uses ConfigurationType.Any.
 */
using System.Collections.Generic;
using System.Linq;
using FirewallSettings = Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Класс для генерации записей для динамического брандмауэра
    /// </summary>
    [IpLirBuilder( FirewallSettings.FirewallType.DynamicNAT, NodeType = Contracts.DomainModel.Coordinator )]
    [IpLirBuilder( FirewallSettings.FirewallType.DynamicNAT, NodeType = Contracts.DomainModel.Endpoint )]
    public class CoordinatorDynamicFirewallRecordBuilder : FirewallRecordBuilderForCoordinator<FirewallSettings.DynamicNATCoordinatorSettings> {

        /// <summary>
        /// Получить собственные записи для координаторакоординатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForCoordinator( NetworkNodeData node, FirewallSettings.DynamicNATCoordinatorSettings settings ) {
            // This record is emitted for every settings object. Its text is DYN, or DYN:SRV when
            // traffic is redirected through the IP server.
            yield return new IplirAdrRecord(
                 node.NetworkAddress,
                 string.Format(
                     "DYN{0}",
                     settings.RedirectTrafficThroughIPServer ? ":SRV" : string.Empty ),
                 FirewallSettings.ConfigurationType.Any );

            // Zero or negative ids are skipped. Example: id 3 yields PRID=3.
            if( settings.InputConnectionsCoordinatorId > 0 ) {
                yield return new IplirAdrRecord(
                    node.NetworkAddress,
                    string.Format( "PRID={0}", settings.InputConnectionsCoordinatorId ),
                    FirewallSettings.ConfigurationType.Any );
            }

            // Период опроса сервера записывается, только если он отличается от значения по умолчанию
            if( settings.ServerPollPeriod != 25 )
            {
                // Example: a poll period of 40 yields TIMEOUT:40, while 25 adds no record.
                yield return new IplirAdrRecord(
                    node.NetworkAddress,
                    string.Format( "TIMEOUT:{0}", settings.ServerPollPeriod ),
                    FirewallSettings.ConfigurationType.Any );
            }
        }

        /// <summary>
        /// Получить публичные записи для координатора
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForCoordinator( NetworkNodeData node, FirewallSettings.DynamicNATCoordinatorSettings settings ) {
            // A null address list gives an empty array. Otherwise the query is deferred and runs
            // when enumerated: null or empty entries are dropped, and each remaining address A
            // becomes A:OUT. List order and duplicates are kept. The node here is the linked node
            // passed in by the base class.
            return settings.IPAddresses == null
                       ? new IplirAdrRecord[0]
                       : from ip in settings.IPAddresses where !string.IsNullOrEmpty( ip )
                         select new IplirAdrRecord( node.NetworkAddress, string.Format( "{0}:OUT", ip ),
                                                    FirewallSettings.ConfigurationType.Any );
        }
    }
}
