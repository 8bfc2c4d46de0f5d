/*
 * Describes how a coordinator handles the workstations behind it, read from a single XML firewall
 * setting stored on the node. Non-coordinators, a missing XML value and XML the factory cannot
 * turn into settings all yield no records. Otherwise one record is produced: "NOPROXY_AP" for a
 * disabled firewall, "DYN_AP" for dynamic NAT, or "DYN_AP:SRV" when traffic is redirected through
 * the IP server, and "STAT_AP" for static NAT. Each record takes the parsed setting's
 * ConfigurationType.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Directories
{
    [IpLirBuilder(NodeType = DomainModel.Coordinator)]
    public class WorkstationBehindCoordinatorRecordBuilder : WorkstationFirewallRecordBuilderBase
    {
        protected override IEnumerable<IplirAdrRecord> GetOwnRecordsForNode(NetworkNodeData node)
        {
            if (node.IsCoordinator)
            {
                if(node.WorkstationFirewallSettings == null)
                {
                    return Enumerable.Empty<IplirAdrRecord>();
                }

                var settings = FirewallSettingsFactory.CreateFromXml(node.WorkstationFirewallSettings);

                if (settings == null)
                {
                    return Enumerable.Empty<IplirAdrRecord>();
                }

                if (!settings.UseFirewall)
                {
                    return new IplirAdrRecord[]
                    {
                        new IplirAdrRecord(node.NetworkAddress, "NOPROXY_AP", settings.ConfigurationType)
                    };
                }
                
                string ipLirRow;

                switch (settings.FirewallType)
                {
                    case FirewallType.DynamicNAT:
                        ipLirRow = "DYN_AP";
                        // The cast requires the factory to return a DynamicNATSettings whenever
                        // FirewallType is DynamicNAT; otherwise it throws InvalidCastException.
                        if (((DynamicNATSettings)settings).RedirectTrafficThroughIPServer)
                        {
                            ipLirRow = "DYN_AP:SRV";
                        }
                        return new IplirAdrRecord[]
                        {
                            new IplirAdrRecord(node.NetworkAddress, ipLirRow, settings.ConfigurationType)
                        };
                    case FirewallType.StaticNAT:
                        return new IplirAdrRecord[]
                        {
                            new IplirAdrRecord(node.NetworkAddress,
                            "STAT_AP",settings.ConfigurationType)
                        };
                }
            }

            // This is also reached when an enabled firewall has a type the switch does not list,
            // which gives no record.
            return Enumerable.Empty<IplirAdrRecord>();
        }
    }
}
