/*
 * Converts PROXY and PRID records into coordinator firewall settings for a client workstation.
 * SetSettings splits the matches by the configuration type GetConfigurationType assigns them (K0,
 * K1, Any). For each type that has matches, it builds one settings object whose coordinator id
 * comes either from the workstation's IP address server or from a network looked up by the
 * eight-digit PRID value. When the lookup misses, the id falls back to the server, and for
 * own-network workstations the miss is reported through WriteMessage.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;


namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// Конвертер записей для клиентских рабочих мест с типом "PROXY" и "PROXY с идентификаторами".
    /// </summary>
    [IpLirRecord("^(?<Kgroup>K[0-1]:)?(?<Type>PROXY)$")]
    [IpLirRecord("(?<Kgroup>K[0-1]:)?PRID=(?<ParentId>[0-9A-Fa-f]{8})")]
    public class IplirParentIdWorkstation : IplirWorkstationBase
    {
        public IplirParentIdWorkstation(IEnumerable<string> patterns) : base(patterns)
        {
        }

        protected override void SetSettings(List<Match> matchResults, Workstation workstation, IEntityRepository repository)
        {
            // The three filters are independent, so a workstation can receive up to three settings
            // objects, one per configuration type that has at least one record.
            var proxyResults = matchResults.Where(item => GetConfigurationType(item) == ConfigurationType.K0);
            var proxyIdResults = matchResults.Where(item => GetConfigurationType(item) == ConfigurationType.K1);
            var emergencyProxyResults = matchResults.Where(item => GetConfigurationType(item) == ConfigurationType.Any);

            if (proxyResults.Any())
            {
                SetSettingsForCurrentConfigurationType(proxyResults, repository, workstation, ConfigurationType.K0);
            }

            if (proxyIdResults.Any())
            {
                SetSettingsForCurrentConfigurationType(proxyIdResults, repository, workstation, ConfigurationType.K1);
            }

            if (emergencyProxyResults.Any())
            {
                SetSettingsForCurrentConfigurationType(emergencyProxyResults, repository, workstation, ConfigurationType.Any);
            }
        }

        private void SetSettingsForCurrentConfigurationType(IEnumerable<Match> matchResults, IEntityRepository repository, Workstation workstation, ConfigurationType configurationType)
        {
            var firewallSettings = FirewallSettingsFactory.CreateWithoutTcpTunnel(NodeType.Workstation,
                FirewallType.Coordinator, true) as CoordinatorFirewallSettings;

            // Matches are applied in list order and each one may overwrite FirewallCoordinatorId,
            // so a later PRID record replaces an id taken from an earlier PROXY record, and the
            // reverse.
            foreach (var match in matchResults)
            {
                var parentId = match.Groups["ParentId"].Value;
                //если с ПРОКСИ, а не с ПРИД присутствует ip-адрес (ipSentry), то запишем его

                if (match.Groups["Type"].Value.Equals("PROXY", StringComparison.OrdinalIgnoreCase)
                    && workstation.IPAddressServer != null)
                {
                    firewallSettings.FirewallCoordinatorId = workstation.IPAddressServer.Id;
                }

                if (!string.IsNullOrEmpty(parentId))
                {
                    // The PRID value splits into two four-digit hex halves: for 0A1B0003 the
                    // network number is 0x0A1B = 2587 and the inner network identifier is 0x0003 =
                    // 3.
                    int networkNumber = int.Parse(parentId.Substring(0, 4), NumberStyles.HexNumber);
                    int innerNetworkIdentifier = int.Parse(parentId.Substring(4, 4), NumberStyles.HexNumber);

                    var query = new QueryObject(DomainModel.Network);

                    query.Filters["NetworkNumber"] = networkNumber;
                    query.Filters["InnerNetworkIdentifier"] = innerNetworkIdentifier;

                    // выбираем первый нашедшийся координатор
                    int networkId = repository.GetObjectIdsByQuery(query).FirstOrDefault();

                    // FirstOrDefault yields 0 when the query finds nothing, so 0 means not found.
                    // If the workstation also has no server, 0 is what gets stored as the
                    // coordinator id.
                    if (networkId == default(int))
                    {
                        if (workstation.IPAddressServer != null)
                        {
                            //если блок сети не нашли
                            networkId = workstation.IPAddressServer.Id;
                        }

                        // сообщение не показываем для клиента
                        if (workstation.Network.IsOwnNetwork)
                        {
                            // The warning names the workstation and the unresolved PRID value, so
                            // the missing coordinator can be traced.
                            var workstationProxy = new ObjectEventProxy(workstation.Name, workstation.NetworkAddress, DomainModel.Coordinator);
                            WriteMessage(MessageBuilder.ErrorMessage(
                                    ConverterOperationType.Find,
                                    ConverterMessageType.Warning,
                                    ConverterObjectType.Workstation,
                                    null,
                                    ConverterObjectType.Coordinator,
                                    parentId,
                                    null,
                                    workstationProxy,
                                    null));
                        }
                    }

                    firewallSettings.FirewallCoordinatorId = networkId;
                }
            }

            // Settings are saved even when no match supplied an id; FirewallCoordinatorId then
            // keeps the value the factory gave it.
            firewallSettings.ConfigurationType = configurationType;
            workstation.SetFirewallSettings(firewallSettings, repository, true);
        }
    }
}
