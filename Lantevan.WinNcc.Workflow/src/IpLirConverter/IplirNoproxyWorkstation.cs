/*
 * Converts NOPROXY records into coordinator firewall settings that point a workstation at its IP
 * address server, writing one settings object per matched record with that record's configuration
 * type.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(?<Type>NOPROXY)$")]
    public class IplirNoproxyWorkstation: IplirWorkstationBase
    {
        public IplirNoproxyWorkstation(IEnumerable<string> patterns) : base(patterns)
        {
        }

        /// <summary>
        /// A workstation in the own network must already have an IP address server; otherwise the
        /// whole record set is rejected with an exception before any settings are written.
        /// </summary>
        protected override void SetSettings(List<Match> matchResults, Workstation workstation, IEntityRepository repository)
        {
            //проверим, что у данного клиента задан IP-адрес сервера
            if (workstation.IPAddressServer == null && workstation.Network.IsOwnNetwork)
            {
                throw new InvalidOperationException(
                    String.Format(Resources.NotConfiguredServerIPAddressesForClient, workstation.Name, workstation.InnerNetworkIdentifier));
            }

            foreach (var match in matchResults)
            {
                //получим конфигурацию
                ConfigurationType configurationType = GetConfigurationType(match);

                // Each record gets a fresh settings object, so records of different configuration
                // types produce separate settings on the workstation.
                var firewallSettings =
                    FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation, FirewallType.Coordinator, false) as CoordinatorFirewallSettings;

                firewallSettings.ConfigurationType = configurationType;

                if (workstation.IPAddressServer != null)
                {
                    firewallSettings.FirewallCoordinatorId = workstation.IPAddressServer.Id;
                }
                else
                {
                    // Reached only for a workstation outside the own network that has no server,
                    // because the check above throws in the own-network case.
                    firewallSettings.FirewallCoordinatorId = 0;
                }

                workstation.SetFirewallSettings(firewallSettings, repository, true);
            }
        }
    }
}
