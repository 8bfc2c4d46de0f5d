/*
 * Turns matched IPLIR records of a dynamic-NAT workstation into DynamicNATWithIPListSettings, one
 * settings object per DYN record. The three record patterns capture an address:port line, a DYN
 * line with an optional SRV flag, and a TIMEOUT line. SetSettings groups the matches by the
 * configuration type GetConfigurationType derives from each one. It then pairs every DYN match
 * with the TIMEOUT and address matches of that same type and saves the result on the workstation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    [IpLirRecord("^(?<Kgroup>K[0-1]:)*(?<Ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}):(?<Port>([0-9]{1,5}|OUT|out))(?<FIX>:FIX)?$")]
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$")]
    [IpLirRecord("(?<Kgroup>K[0-1]:)?(?<Type>TIMEOUT):(?<Timeout>[0-9].+)")]
    public class IplirDynWorkstation : IplirWorkstationBase
    {
        public IplirDynWorkstation(IEnumerable<string> patterns) : base(patterns)
        {
        }

        protected override void SetSettings(List<Match> matchResults, Workstation workstation, IEntityRepository repository)
        {
            // Matches from the address pattern have no Type group, so their Type value is empty
            // and only DYN and TIMEOUT records land in these two filters.
            IEnumerable<Match> dynResults = matchResults.Where(item => item.Groups["Type"].Value.Equals("DYN", StringComparison.OrdinalIgnoreCase));
            IEnumerable<Match> timeoutTypeResults = matchResults.Where(item => item.Groups["Type"].Value.Equals("TIMEOUT", StringComparison.OrdinalIgnoreCase));

            foreach (Match dyn in dynResults)
            {
                ConfigurationType dynConfiguration = GetConfigurationType(dyn);
                // Only the first TIMEOUT of the same configuration type is used. It is null when
                // there is none, which leaves the poll period as the factory created it.
                Match timeout = timeoutTypeResults.FirstOrDefault(item => GetConfigurationType(item) == dynConfiguration);
                IEnumerable<Match> ipAddresses = matchResults.Where(item => !string.IsNullOrEmpty(item.Groups["Ip"].Value) && GetConfigurationType(item) == dynConfiguration);

                SetSettingsForCurrentConfiguration(dyn, timeout, ipAddresses, workstation, repository, dynConfiguration);
            }
        }
        private void SetSettingsForCurrentConfiguration(Match dyn, Match timeout, IEnumerable<Match> ipAddresses,
            Workstation workstation, IEntityRepository repository, ConfigurationType configurationType)
        {
            DynamicNATWithIPListSettings settings = (DynamicNATWithIPListSettings)FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation, FirewallType.DynamicNAT, true);

            if (dyn.Groups["SRV"].Success)
            {
                settings.RedirectTrafficThroughIPServer = true;
            }

            if (timeout != null && !timeout.Groups["Timeout"].Value.Equals("N", StringComparison.OrdinalIgnoreCase))
            {
                // Convert.ToInt32 throws a FormatException if the captured text is not an integer,
                // which stops the conversion of this workstation.
                settings.ServerPollPeriod = Convert.ToInt32(timeout.Groups["Timeout"].Value);
            }

            foreach (var ipAddress in ipAddresses)
            {
                settings.IPAddresses.Add(ipAddress.Groups["Ip"].Value);
            }

            settings.ConfigurationType = configurationType;
            workstation.SetFirewallSettings(settings, repository, true);
        }
    }
}
