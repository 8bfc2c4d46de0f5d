/*
 * Produces dynamic-NAT records for workstations. For the node itself, each enabled dynamic NAT
 * setting adds records in this order: a "DYN" or "DYN:SRV" mode record; a "TIMEOUT:" record when
 * the poll period is not 25; and a "PRID=" record naming the node's coordinator when it has one.
 * For a linked node, only settings with an IP list are published, one "address:OUT" record per
 * listed address. Every record carries the ConfigurationType of the setting it came from.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(FirewallType.DynamicNAT, NodeType = DomainModel.Workstation)]
    public class WorkstationDynamicFirewallRecordBuilder : WorkstationFirewallRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            // A node with no firewall settings yields an empty sequence.
            var settings = CheckSettings(node);

            if (settings == null)
            {
                return Enumerable.Empty<IplirAdrRecord>();
            }

            var resultIpLirRows = new List<IplirAdrRecord>();

            foreach (var setting in settings)
            {
                var isUseFirewall = UseFirewall(node, setting);

                if (isUseFirewall)
                {
                    // Both types go through one cast to DynamicNATSettings, so
                    // DynamicNATWithIPListSettings must derive from it or the cast throws.
                    if (setting is DynamicNATWithIPListSettings || setting is DynamicNATSettings)
                    {
                        var dynamicSettings = (DynamicNATSettings)setting;
                        var rowDynamic = new IplirAdrRecord(node.NetworkAddress,
                            "DYN",
                            dynamicSettings.ConfigurationType);

                        if (dynamicSettings.RedirectTrafficThroughIPServer)
                        {
                            rowDynamic.RecordField = "DYN:SRV";
                        }

                        resultIpLirRows.Add(rowDynamic);

                        // ServerPollPeriod 60 adds "TIMEOUT:60"; a period of exactly 25 adds no
                        // record.
                        if (dynamicSettings.ServerPollPeriod != 25)
                        {
                            resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                    string.Format("TIMEOUT:{0}", dynamicSettings.ServerPollPeriod),
                                    dynamicSettings.ConfigurationType));
                        }

                        // Without an assigned coordinator the PRID record is skipped, while the
                        // DYN record stays.
                        if (node.Coordinator != null)
                        {
                            var nameForPrid = string.Format("PRID={0}", node.Coordinator.Id);
                            resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                     nameForPrid, dynamicSettings.ConfigurationType));
                        }
                    }
                }
            }

            return resultIpLirRows;
        }

        protected override IEnumerable<IplirAdrRecord> GetPublicRecordsForNode(NetworkNodeData ownNode, NetworkNodeData linkedNode)
        {
            var settings = CheckSettings(linkedNode);

            if (settings == null)
            {
                return Enumerable.Empty<IplirAdrRecord>();
            }

            var resultIpLirRows = new List<IplirAdrRecord>();

            foreach (var setting in settings)
            {
                // UseFirewall is not consulted here, so a disabled setting's addresses are still
                // published; a plain DynamicNATSettings contributes nothing.
                if (setting is DynamicNATWithIPListSettings)
                {
                    var dynamicSettings = (DynamicNATWithIPListSettings)setting;

                    foreach (var ip in dynamicSettings.IPAddresses)
                    {
                        resultIpLirRows.Add(
                            new IplirAdrRecord(linkedNode.NetworkAddress,
                                               string.Format("{0}:{1}", ip, "OUT"),
                                               dynamicSettings.ConfigurationType));
                    }
                }
            }

            return resultIpLirRows;
        }
    }
}
