/*
 * Produces static-NAT records for workstations. For the node itself, each enabled
 * StaticNATSettings that uses a fixed IP yields a "fixed:port:FIX" record, followed by
 * "address:port" for every other listed address. Without a fixed IP it yields a single "STAT:port"
 * record. For a linked node, every StaticNATSettings publishes "address:port" for each listed
 * address, whatever its UseFirewall or UseFixedIP values. Records keep the setting's
 * ConfigurationType, and a node without settings gives none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(FirewallType.StaticNAT, NodeType = DomainModel.Workstation)]
    public class WorkstationStaticFirewallRecordBuilder : WorkstationFirewallRecordBuilderBase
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
                var isUseFirewall = UseFirewall(node, setting);

                if (isUseFirewall)
                {
                    if (setting is StaticNATSettings)
                    {
                        var staticSettings = (StaticNATSettings)setting;
                        var recordsBefore = resultIpLirRows.Count;
                        // With FixedIPAddress F, Port 5000 and IPAddresses [F, G], this adds
                        // "F:5000:FIX", and the loop below adds "G:5000".
                        if (staticSettings.UseFixedIP)
                        {
                            resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                String.Format("{0}:{1}{2}", staticSettings.FixedIPAddress, staticSettings.Port, ":FIX"),
                                staticSettings.ConfigurationType));
                        }

                        foreach (var ip in staticSettings.IPAddresses)
                        {
                            // The comparison is ordinal and case-sensitive. With UseFixedIP false
                            // nothing is added here, so the fallback below always fires in that
                            // case. With UseFixedIP true, the fixed record already prevents the
                            // fallback.
                            if (staticSettings.UseFixedIP && !String.Equals(ip, staticSettings.FixedIPAddress))
                            {
                                resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                    String.Format("{0}:{1}", ip, staticSettings.Port),
                                    staticSettings.ConfigurationType));
                            }
                        }

                        // The "STAT:port" fallback is added when this setting has produced no
                        // record, whatever earlier settings produced.
                        if (resultIpLirRows.Count == recordsBefore)
                        {
                            resultIpLirRows.Add(new IplirAdrRecord(node.NetworkAddress,
                                String.Format("{0}:{1}", "STAT", staticSettings.Port),
                                staticSettings.ConfigurationType));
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
                // Enabled and disabled static settings are published alike. A fixed address listed
                // in IPAddresses appears as a plain "F:5000" record, without ":FIX".
                if (setting is StaticNATSettings)
                {
                    var staticSettings = (StaticNATSettings)setting;

                    // A setting with no addresses gives no public record; the "STAT" fallback
                    // exists only for own records.
                    foreach (var ip in staticSettings.IPAddresses)
                    {
                        resultIpLirRows.Add(new IplirAdrRecord(
                            linkedNode.NetworkAddress,
                            String.Format("{0}:{1}", ip, staticSettings.Port),
                            staticSettings.ConfigurationType));
                    }
                }
            }

            return resultIpLirRows;
        }
        
    }
}
