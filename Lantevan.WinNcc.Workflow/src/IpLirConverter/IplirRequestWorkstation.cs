/*
 * Converts REQUEST records into coordinator firewall settings bound to the workstation's own
 * coordinator, one settings object per matched record, each tagged with that record's
 * configuration type.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm;


namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(REQUEST)$")]
    public class IplirRequestWorkstation : IplirWorkstationBase
    {
        public IplirRequestWorkstation(IEnumerable<string> patterns) : base(patterns)
        {
        }

        protected override void SetSettings(List<Match> matchResults, Workstation workstation, IEntityRepository repository)
        {
            foreach (var match in matchResults)
            {
                var firewallSettings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation,
                    FirewallType.Coordinator, true) as CoordinatorFirewallSettings;

                firewallSettings.ConfigurationType = (GetConfigurationType(match));
                // The id comes from workstation.Coordinator, not from the IP address server that
                // the NOPROXY and PROXY converters use.
                firewallSettings.FirewallCoordinatorId = workstation.Coordinator.Id;

                workstation.SetFirewallSettings(firewallSettings, repository, true);
            }
        }
    }
}
