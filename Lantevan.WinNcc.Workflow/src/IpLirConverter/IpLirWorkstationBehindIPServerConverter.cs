/*
 * Derives a coordinator's firewall settings from records such as DYN_AP, REQUEST_AP, PROXY,
 * NOPROXY_AP and STAT_AP, each optionally prefixed with K0: or K1:. Records are tried by group in
 * a fixed order: K0 first, then K1, then unprefixed. Only the first group that yields settings is
 * used. Within a group, a second priority picks one record type. The coordinator gets the
 * resulting settings and is saved, and a success message is written.
 */
#region

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

#endregion

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// These are the same patterns GetFirewallSettings matches against, each allowing an optional
    /// K0: or K1: prefix.
    /// </summary>
    [IpLirRecord(@"^(K[0-1]:)?(DYN_AP(:SRV)?)$")]
    [IpLirRecord(@"^(K[0-1]:)?(REQUEST_AP)$")]
    [IpLirRecord(@"^(?<Kgroup>K[0-1]:)?(?<Type>PROXY)$")]
    [IpLirRecord(@"^(K[0-1]:)?(NOPROXY_AP)$")]
    [IpLirRecord(@"^(K[0-1]:)?(STAT_AP)$")]
    public class IPLirWorkstationBehindIPServerConverter : IplirStringConverterBase
    {
        public IPLirWorkstationBehindIPServerConverter(IEnumerable<string> patterns)
            : base(patterns)
        {
        }

        protected override void ParseStringsProtected(
            IEnumerable<string> stringsToParse,
            NetworkNode node,
            IEntityRepository repository,
            bool mergingFlag
        )
        {
            var coordinator = node as Coordinator;
            // Other node types are left untouched, and no message is written for them.
            if (coordinator == null)
            {
                return;
            }

            // Разбиваем строки для каждого контура и попытаемся применить для каждого контура

            // Обрабатываем строки тип видимости К0
            var incomingStrings = stringsToParse.Where(item => GetConfigurationTypeForRecord(item) == ConfigurationType.K0);
            var coordinatorFirewallSettings = GetFirewallSettings(coordinator, incomingStrings);

            // A group yields null when it is empty or none of its records matches a known type,
            // and only then is the next group tried. So if the K0 records produce settings, the K1
            // and unprefixed records are never examined.
            if (coordinatorFirewallSettings == null)
            {
                // Обрабатываем строки тип видимости К1
                incomingStrings = stringsToParse.Where(item => GetConfigurationTypeForRecord(item) == ConfigurationType.K1);
                coordinatorFirewallSettings = GetFirewallSettings(coordinator, incomingStrings);
            }
            if (coordinatorFirewallSettings == null)
            {
                // Обрабатываем строки без префиксов
                incomingStrings = stringsToParse.Where(item => GetConfigurationTypeForRecord(item) == ConfigurationType.Any);
                coordinatorFirewallSettings = GetFirewallSettings(coordinator, incomingStrings);                
            }

            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress, DomainModel.Workstation);
            coordinator.SetFirewallSettings(coordinatorFirewallSettings, repository, true);
            repository.Save(coordinator);
            repository.Save();
            WriteMessage(
                MessageBuilder.SuccessMessage(
                    ConverterOperationType.Set,
                    ConverterObjectType.FirewallSettings,
                    null,
                    ConverterObjectType.Coordinator,
                    MessageBuilder.Quote(coordinator.Name),
                    proxy
                )
            );
        }

        private BaseFirewallSettings GetFirewallSettings(Coordinator coordinator, IEnumerable<string> incomingStrings)
        {
            BaseFirewallSettings settings = null;
            // An empty group returns null so the caller falls through to the next group.
            if (!incomingStrings.Any())
            {
                return null;
            }

            // Checks run in the order NOPROXY_AP, STAT_AP, REQUEST_AP, PROXY, DYN_AP, so a group
            // holding several types uses only the first one found in that order. The patterns are
            // anchored, so "NOPROXY_AP" never satisfies the PROXY check. NOPROXY_AP copies the
            // coordinator's current workstation firewall settings and switches the firewall off,
            // rather than building new settings.
            if (incomingStrings.FirstOrDefault(item => Regex.IsMatch(item, @"^(K[0-1]:)?(NOPROXY_AP)$", RegexOptions.IgnoreCase)) != null)
            {
                // К1 + NOPROXY_AP - это значит открытый интернет
                settings = FirewallSettingsFactory.GetCopy(coordinator.WorkstationFirewallSettings.Settings);
                settings.UseFirewall = false;
            }
            else if (incomingStrings.FirstOrDefault(item => Regex.IsMatch(item, @"^(K[0-1]:)?(STAT_AP)$", RegexOptions.IgnoreCase)) != null)
            {
                settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Coordinator, FirewallType.StaticNAT, useUDPTunnel: true);
            }
            // K0:REQUEST_AP
            else if (incomingStrings.FirstOrDefault(item => Regex.IsMatch(item, @"^(K[0-1]:)?(REQUEST_AP)$", RegexOptions.IgnoreCase)) != null)
            {
                // REQUEST_AP and PROXY both build coordinator-type settings that point at this
                // coordinator itself. PROXY also forces ConfigurationType to K0, whatever its
                // prefix.
                settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Coordinator, FirewallType.Coordinator, useUDPTunnel: true
                );
                ((CoordinatorFirewallSettings)settings).FirewallCoordinatorId = coordinator.Id;
            }
                // К0:PROXY - Тип Сокрытие
            else if (incomingStrings.FirstOrDefault(item => Regex.IsMatch(item, @"^(?<Kgroup>K[0-1]:)?(?<Type>PROXY)$", RegexOptions.IgnoreCase)) !=
                    null)
            {
                settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Coordinator, FirewallType.Coordinator, useUDPTunnel: true
                );
                ((CoordinatorFirewallSettings)settings).FirewallCoordinatorId = coordinator.Id;
                settings.ConfigurationType = ConfigurationType.K0;
            }
                // К0:DYN_AP(:SRV)? - тип Динамический NAT
            else
            {
                var dynapString = incomingStrings.FirstOrDefault(item => Regex.IsMatch(item, @"^(K[0-1]:)?(DYN_AP(:SRV)?)$", RegexOptions.IgnoreCase));
                if (dynapString != null)
                {
                    settings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Coordinator, FirewallType.DynamicNAT, useUDPTunnel: true);
                    // Обработка правила DYN_AP:SRV
                    if (dynapString.IndexOf(":SRV", System.StringComparison.OrdinalIgnoreCase) != -1)
                    {
                        var dynamicNatSettings = settings as DynamicNATSettings;
                        dynamicNatSettings.RedirectTrafficThroughIPServer = true;
                    }
                }
            }
            // Null here means no record in the group matched any of the five types.
            return settings;
        }
    }
}
