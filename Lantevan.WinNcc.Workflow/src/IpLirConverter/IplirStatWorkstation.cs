/*
 * Converts static-NAT workstation records (address:port lines, STAT with an optional port, and
 * DYN) into StaticNATSettings. SetSettings walks every ConfigurationType value and skips each type
 * that has a DYN record. For each remaining type, it builds settings from that type's STAT record
 * and address records. One settings object is saved per type that has at least one of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Edm;


namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    [IpLirRecord("^(?<Kgroup>K[0-1]:)*(?<Ip>[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}.[0-9]{1,3}):(?<Port>([0-9]{1,5}|OUT|out))(?<FIX>:FIX)?$")]
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(?<Type>STAT(?=:|$)):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(?<Type>DYN(?=:|$)):?(?<SRV>SRV)?$")]
    public class IplirStatWorkstation : IplirWorkstationBase
    {
        public IplirStatWorkstation(IEnumerable<string> patterns)  : base(patterns)
        {
        }

        protected override void SetSettings(List<Match> matchResults, Workstation workstation, IEntityRepository repository)
        {
            // Для статических клиентских рабочих мест типа DYN фильтруем настройки блоков трансляции
            // (трансляцию адресов клиентских рабочих мест).
            IEnumerable<ConfigurationType> dynamicConfigurations = matchResults.Where(item => item.Groups["Type"].Value.Equals("DYN", StringComparison.OrdinalIgnoreCase)).Select(GetConfigurationType).Distinct();
            
            foreach (ConfigurationType configurationType in Enum.GetValues(typeof(ConfigurationType)))
            {
                // А это настройка блока трансляции, созданного по IPLIR (хоста или дополнительной сети).
                if (!dynamicConfigurations.Contains(configurationType))
                {

                    // Address records are told apart by a non-empty Ip group, since the other
                    // patterns do not define that group.
                    var ipAddresses = matchResults.Where(item => !string.IsNullOrEmpty(item.Groups["Ip"].Value) && GetConfigurationType(item) == configurationType);

                    var stat = matchResults.FirstOrDefault(item => item.Groups["Type"].Value.Equals("STAT", StringComparison.OrdinalIgnoreCase) && GetConfigurationType(item) == configurationType);

                    if (ipAddresses.Any() || (stat != null))
                        SetSettingsForCurrentConfiguration(stat, ipAddresses, workstation, repository, configurationType);
                }
            }
        }

        private void SetSettingsForCurrentConfiguration(Match stat, IEnumerable<Match> ipAddresses, 
            Workstation workstation, IEntityRepository repository, ConfigurationType configurationType)
        {
            var settings = (StaticNATSettings)FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation, FirewallType.StaticNAT, true);

            // OUT leaves the port unset. A numeric port is parsed with Convert.ToUInt32, and the
            // pattern caps it at five digits.
            if ((stat != null) && !string.IsNullOrEmpty(stat.Groups["Port"].Value) && !string.Equals(stat.Groups["Port"].Value, "OUT", StringComparison.OrdinalIgnoreCase))
                settings.Port = Convert.ToUInt32(stat.Groups["Port"].Value);

            foreach (var ipAddress in ipAddresses)
            {
                // IP адреса
                var address = ipAddress.Groups["Ip"].Value;

                // Порт
                var port = ipAddress.Groups["Port"].Value;

                if (!string.IsNullOrEmpty(port) && !string.Equals(port, "OUT", StringComparison.OrdinalIgnoreCase))
                    settings.Port = Convert.ToUInt32(port);
                
                // An address that appears in several records is kept only once in the list.
                if (!settings.IPAddresses.Contains(address))
                    settings.IPAddresses.Add(address);

                // Если имеется фиксированный ip-адрес
                if (!string.IsNullOrEmpty(ipAddress.Groups["FIX"].Value))
                {
                    // With several FIX records, the last one determines FixedIPAddress.
                    settings.UseFixedIP = true;
                    settings.FixedIPAddress = address;
                }
            }
            
            settings.ConfigurationType = configurationType;
            workstation.SetFirewallSettings(settings, repository, true);
        }
    }
}
