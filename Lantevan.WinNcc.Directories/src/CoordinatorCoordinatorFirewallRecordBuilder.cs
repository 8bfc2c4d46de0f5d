/*
 * Builds ipLIR address records for coordinator and endpoint nodes whose firewall type is
 * Coordinator, and is registered for both node types through two IpLirBuilder attributes. The base
 * class takes each CoordinatorFirewallSettings of the node. It emits the adapter-address record
 * when the adapter address type is IPAddress, then appends the records yielded here. No public
 * records are produced, because the base versions yield none.
 */
using System.Collections.Generic;
using FirewallSettings = Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories {
    /// <summary>
    /// Класс для построения записей брандмауэра для координаторов межсетевых.
    /// </summary>
    [IpLirBuilder(FirewallSettings.FirewallType.Coordinator, NodeType = Contracts.DomainModel.Endpoint)]
    [IpLirBuilder(FirewallSettings.FirewallType.Coordinator, NodeType = Contracts.DomainModel.Coordinator)]
    public class CoordinatorCoordinatorFirewallRecordBuilder : FirewallRecordBuilderForCoordinator<FirewallSettings.CoordinatorFirewallSettings> {
        
        /// <summary>
        /// Получить собственные записи для координаторакоординатора.
        /// </summary>
        /// <param name="node">Настраиваемый узел.</param>
        /// <param name="settings">Настройки брандмауэра.</param>
        /// <returns>Перечисление записей.</returns>
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForCoordinator( NetworkNodeData node, FirewallSettings.CoordinatorFirewallSettings settings ) {
            // Only a positive coordinator id produces a record, so zero or a negative id leaves
            // the sequence empty. Example: id 7 gives the text PRID=7 bound to the node's network
            // address.
            if( settings.FirewallCoordinatorId > 0 ) {
                yield return new IplirAdrRecord(
                    node.NetworkAddress,
                    string.Format( "PRID={0}", settings.FirewallCoordinatorId ),
                    FirewallSettings.ConfigurationType.Any );
            }
        }
    }
}
