/*
 * Produces a node's own records only when the node is registered in the terminal role. Each field
 * that TerminalSettingsHelper returns becomes a record with ConfigurationType.Any. A null node, or
 * one outside that role, yields an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;

namespace Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders
{
    [IpLirBuilder(NodeType = DomainModel.Coordinator | DomainModel.Workstation | DomainModel.Endpoint)]
    public class TerminalSettingsRecordBuilder : IpLirRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            if (node != null && node.IsRegisteredInVipNetTerminalRole)
            {
                return GetTerminalIpLirRecords(node);
            }

            return Enumerable.Empty<IplirAdrRecord>();
        }        
        
        private IEnumerable<IplirAdrRecord> GetTerminalIpLirRecords(NetworkNodeData node)
        {
            var ownIpLirRecords = TerminalSettingsHelper.GetIpLirRecordFieldsForTerminal(node);
            // The helper runs when this method is called, while the records are created lazily as
            // the result is enumerated.
            return ownIpLirRecords.Select(setting => 
                new IplirAdrRecord(
                    node.NetworkAddress,
                    setting,
                    Contracts.FirewallSettings.ConfigurationType.Any));
        }
    }
}
