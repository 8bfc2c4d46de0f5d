/*
 * Emits one "NOPROXY" record for each non-null workstation firewall setting that has the firewall
 * disabled, with that setting's ConfigurationType. The NAT and coordinator builders build their
 * own records only from enabled settings. No firewall type is given in the attribute.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(NodeType = DomainModel.Workstation)]
    public class WorkstationNoproxyFirewallRecordBuilder : WorkstationFirewallRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            var settings = CheckSettings(node);

            if (settings == null)
            {
                return Enumerable.Empty<IplirAdrRecord>();
            }

            var resultIpLirRows = new List<IplirAdrRecord>();

            foreach (var setting in settings)
            {
                if (setting != null && !setting.UseFirewall)
                {
                    resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                        "NOPROXY",
                        setting.ConfigurationType));
                }
            }

            return resultIpLirRows;
        }
    }
}
