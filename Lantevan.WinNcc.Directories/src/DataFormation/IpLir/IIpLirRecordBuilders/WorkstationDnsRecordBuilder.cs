/*
 * Emits DNS records for workstations, one per firewall setting the node reports, each carrying
 * that setting's ConfigurationType. The record text comes from GetDnsString, given the name and an
 * optional port.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders
{
    /// <summary>
    /// Запись DNS для всех рабочих станций с МЭ
    /// </summary>
    [IpLirBuilder(NodeType = DomainModel.Workstation)]
    public class WorkstationDnsRecordBuilder : DnsRecordBuilder
    {
        /// <summary>
        /// Создает запись для DNS
        /// </summary>
        /// <param name="name">Имя в DNS</param>
        /// <param name="node">Транслируемый узел</param>
        /// <returns>Запись для DNS</returns>
        protected override IEnumerable<IplirAdrRecord> CreateDnsRecords(string name, NetworkNodeData node)
        {
            var firewallConfigs = node.GetFirewallSettings();

            // The settings are read now and the records are built on enumeration; a node with no
            // settings gives an empty sequence.
            return firewallConfigs.Select(settings => CreateDnsRecord(name, node, settings));
        }

        private IplirAdrRecord CreateDnsRecord(string name, NetworkNodeData node, BaseFirewallSettings settings)
        {
            var staticNatSettings = settings as StaticNATSettings;

            // A port is passed only for an enabled StaticNATSettings. Port 5000 with UseFirewall
            // true gives GetDnsString(name, 5000); any other setting gives null.
            var port = staticNatSettings == null || !settings.UseFirewall
                           ? (int?)null
                           : (int)staticNatSettings.Port;

            return new IplirAdrRecord(
                node.NetworkAddress,
                GetDnsString(name, port),
                settings.ConfigurationType);
        }
    }
}
