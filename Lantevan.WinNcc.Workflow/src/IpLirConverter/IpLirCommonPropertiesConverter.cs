/*
 * Applies ip.lir records to a network node from the repository. Four kinds of record are handled:
 * DNS names, tunnel ranges starting with "s:", lines of own IPv4 addresses, and an "IPID=" record
 * naming the node's IP-address server. The IpLirRecord attributes repeat the same four patterns
 * that ParseStringsProtected uses. ParseStringsProtected passes the whole record list to each
 * handler in a fixed order. Each handler changes the node through the repository, calls Save on
 * its own, and reports the outcome through WriteMessage. The later steps therefore run after the
 * earlier changes have already been saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Extensions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// Парсер ip.lir'а
    /// </summary>
    [IpLirRecord(@"^[sS]:.+")]
    [IpLirRecord(@"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?")]
    [IpLirRecord(@"^((([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]));*)+$")]
    [IpLirRecord(@"^IPID=")]
    public class IpLirCommonPropertiesConverter : IplirStringConverterBase
    {
        #region Constructors

        /// <summary>
        /// Создаёт разборщик с указанными шаблонами записей.
        /// </summary>
        /// <param name="patterns">Шаблоны записей.</param>
        public IpLirCommonPropertiesConverter(IEnumerable<string> patterns)
            : base(patterns)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Разбирает список записей.
        /// </summary>
        /// <param name="stringsToParse">Разбираемый список записей.</param>
        /// <param name="node">Для кого можно настроить записи.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="mergingFlag">Объединить записи в ситиуации конфликта.</param>
        protected override void ParseStringsProtected(
            IEnumerable<string> stringsToParse, NetworkNode node, IEntityRepository repository, bool mergingFlag)
        {
            // DNS records are found by an unanchored match inside any record, so they are picked
            // out from the full list rather than from a prefiltered subset.
            ProcessDnsStrings(node, stringsToParse, repository);

            // Tunnel records are lines whose first two characters are "s:" in either case.
            // GetNewRanges relies on this when it cuts off exactly two characters.
            var tunnelingRecords = stringsToParse
                .Where(str => Regex.IsMatch(str, @"^[sS]:.+", RegexOptions.IgnoreCase))
                .ToList();

            // This call is made even when no tunnel record matched. For a node that allows
            // tunnels, SetTunnelIPRanges is then still called: with an empty list when not
            // merging, or with the node's existing ranges when merging.
            ProcessTunnelsRecords(node, tunnelingRecords, repository, mergingFlag);

            var ipStrings = stringsToParse
                .Where(str => Regex.IsMatch(str,
                    @"^((([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]));*)+$",
                    RegexOptions.IgnoreCase))
                .ToList();

            // With no address lines, the node's address list is left untouched and no Save or
            // message occurs.
            if (ipStrings.Any())
            {
                ProcessOwnIpAddresses(node, ipStrings, repository);
            }

            foreach (var record in stringsToParse)
            {
                // Each IPID record is handled on its own, so several such lines each trigger a
                // lookup and assignment.
                if (Regex.IsMatch(record, @"^IPID=", RegexOptions.IgnoreCase))
                {
                    ProcessIPIDString(node, record, repository);
                }
            }
        }

        private static List<OwnIPAddress> ParseIpString(string record)
        {
            var stringAddresses = record.Split(new[] {';'}, StringSplitOptions.RemoveEmptyEntries);

            return stringAddresses.Select(item => new OwnIPAddress(item)).ToList();
        }

        private TunnelIPRangeDto CreateRangeDto(string record)
        {
            string leftEdge, rightEdge;
            if (record.Contains("-"))
            {
                // Because the record contains a dash, Split returns at least two parts, so index 1
                // exists.
                var substring = record.Split('-');
                leftEdge = substring[0];
                rightEdge = substring[1];
            }
            else
            {
                leftEdge = rightEdge = record;
            }
            return new TunnelIPRangeDto(leftEdge, rightEdge);
        }

        /// <summary>
        /// Builds the range entities that will replace the node's tunnel ranges. Without merging,
        /// only the ranges from the records are used. With merging, they are combined with the
        /// ranges the node already has.
        /// </summary>
        private List<TunnelIPRange> CreateTunnels(NetworkNode node, IEnumerable<string> records, IEntityRepository repository, bool mergingFlag)
        {
            List<TunnelIPRange> ranges;

            var factory = CreateRepositoryDependentObject<TunnelIPRangeFactory>(repository);

            if (mergingFlag)
            {
                // A stored range with no RightIP is a single address, so LeftIP is used for both
                // edges before merging.
                var oldRangesDtos =
                    node.TunnelIPRanges.Select(x => new TunnelIPRangeDto(x.LeftIP, x.RightIP ?? x.LeftIP));

                var newRangesDtos = GetNewRanges(node, records);

                // Merging is delegated to IPAddressHelper. Its merged DTOs are then turned into
                // entities by the repository-bound factory in the same way as the non-merged ones.
                var mergedRanges = IPAddressHelper.MergeIPRanges(oldRangesDtos, newRangesDtos);

                ranges = mergedRanges.Select(x => factory.Create(node, x)).ToList();
            }
            else
            {
                var rangesDtos = GetNewRanges(node, records);
                ranges = rangesDtos.Select(x => factory.Create(node, x)).ToList();
            }

            return ranges;
        }

        private IEnumerable<TunnelIPRangeDto> GetNewRanges(NetworkNode node, IEnumerable<string> records)
        {
            var substrings = records.Select(record => record.Substring(2))       // Remove "s:"
                                    .SelectMany(record =>
                                    {
                                        // Trailing semicolons are trimmed first so the final Split
                                        // does not produce an empty last entry. Empty entries
                                        // between two semicolons are still kept.
                                        var trimmedRecord = record.TrimEnd(new[]{';'}); // Trim last ';'
                                        var parts = trimmedRecord.Split(new[]{';'});
                                        return parts;
                                    });

            var result = new List<TunnelIPRangeDto>();
            foreach (var substring in substrings)
            {
                // A failure on one entry is reported as a warning for the node and written to the
                // error log. The remaining entries are still converted, so the result can be
                // shorter than the input.
                try
                {
                    var dto = CreateRangeDto(substring);
                    result.Add(dto);
                }
                catch(Exception ex)
                {
                    var message = string.Format(Resources.FailedToParseSubstringForNodeWithId,
                        substring, node.Name, node.NetworkNumber, node.InnerNetworkIdentifier);

                    WriteMessage(node, ConverterOperationType.General, message);
                    WinNccLogger.WriteError(ex, "Converter");
                }
            }
            return result;
        }

        /// <summary>
        /// Настраивает координатор для конечного узла
        /// </summary>
        /// <param name="endpoint">конечный узел</param>
        /// <param name="coordinator">координатор</param>
        /// <param name="repository">репозиторий</param>
        private void HandleEndpoint(Endpoint endpoint, Coordinator coordinator, IEntityRepository repository)
        {
            // The caller passes node as Endpoint, which is null for any other node type. Returning
            // here turns the call into a no-op for those nodes.
            if (endpoint == null)
            {
                return;
            }

            endpoint.SetIpAddressServer(coordinator, repository);
            repository.Save();
            WriteMessage(MessageBuilder.SuccessMessage(
                            ConverterOperationType.Apply,
                            ConverterObjectType.IpServer,
                            MessageBuilder.Quote(coordinator.Name),
                            ConverterObjectType.Endpoint,
                            MessageBuilder.Quote(endpoint.Name)));
        }

        /// <summary>
        /// Настраивает координатор для рабочей станции
        /// </summary>
        /// <param name="workstation">рабочая станция</param>
        /// <param name="coordinator">координатор</param>
        /// <param name="repository">репозиторий</param>
        private void HandleWorkstation(Workstation workstation, Coordinator coordinator, IEntityRepository repository)
        {
            // The caller passes node as Workstation, so a null here means the node is not a
            // workstation and nothing is set.
            if (workstation == null)
            {
                return;
            }

            workstation.SetIPAddressServer(coordinator, repository);
            repository.Save();
            WriteMessage(MessageBuilder.SuccessMessage(
                            ConverterOperationType.Apply,
                            ConverterObjectType.IpServer,
                            MessageBuilder.Quote(coordinator.Name),
                            ConverterObjectType.Workstation,
                            MessageBuilder.Quote(workstation.Name)));
        }

        /// <summary>
        /// Обрабатывает DNS.
        /// </summary>
        /// <param name="node">Для кого настраиваются записи</param>
        /// <param name="stringsToParse">Список записей</param>
        /// <param name="repository">Репозиторий</param>
        private void ProcessDnsStrings(NetworkNode node, IEnumerable<string> stringsToParse, IEntityRepository repository)
        {
            var dnsStrings = stringsToParse
                .Select(str => Regex.Match(str,
                    @"(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?",
                    RegexOptions.IgnoreCase))
                .Where(x => x.Success)
                .Select(x => x.Groups["DNS"].Value);

            // Without DNS records, the node's DNS names and its UseDns flag are left unchanged.
            if (!dnsStrings.Any())
            {
                return;
            }

            const DomainModel domainModel = DomainModel.NetworkNode |
                                            DomainModel.NetworkNode;

            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress, domainModel);

            var factory = new DnsNameFactory();
            // Distinct uses the default string comparison, so names differing only in letter case
            // count as different.
            var uniqueDnsStrings = dnsStrings.Distinct();
            var dnsNames = uniqueDnsStrings.Select(factory.Create);
            node.SetDnsNames(dnsNames, repository);

            // Storing DNS names also switches DNS use on for the node if it was off. It is never
            // switched off here.
            if (!node.UseDns)
            {
                node.SetUseDns(true, repository);
            }

            repository.Save();

            // If two records name the same host, the counts are 2 and 1. The names are then stored
            // once, and a warning reports the merge.
            if (uniqueDnsStrings.Count() != dnsStrings.Count())
            {
                var message = string.Format(Resources.DnsNamesHasBeenMerged,
                    node.Name, node.ViPNetIdentifier);

                WriteMessage(MessageBuilder.CustomMessage(
                    ConverterOperationType.General,
                    ConverterMessageType.Warning,
                    message));
            }

            foreach (var dnsName in dnsNames)
            {
                WriteMessage(MessageBuilder.SuccessMessage(
                                ConverterOperationType.Apply, ConverterObjectType.DnsRecord,
                                MessageBuilder.Quote(dnsName.Value), proxy));
            }
        }

        /// <summary>
        /// Обработать строку IPID
        /// </summary>
        /// <param name="node">Сетевой узел, из записи которого была извлечена строка.</param>
        /// <param name="record">Запись файла ip.lir.</param>
        /// <param name="repository">Репозиторий.</param>
        private void ProcessIPIDString(NetworkNode node, string record, IEntityRepository repository)
        {
            // Cuts off the five characters of the "IPID=" prefix, which the case-insensitive match
            // guarantees in any letter case. The rest is used as the coordinator's network
            // address.
            var idStr = record.Substring(5);

            var coordinatorNode = this.GetNodeByNetworkAddress(idStr, repository);

            var coordinator = coordinatorNode as Coordinator;

            // The address either matched no node or matched a node that is not a coordinator. In
            // both cases nothing is assigned.
            if (coordinator == null)
            {
                // A warning is produced only for nodes of the own network. For other networks, a
                // missing coordinator is skipped silently.
                if (node.Network.IsOwnNetwork)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(
                                    ConverterOperationType.Find,
                                    ConverterMessageType.Warning,
                                    ConverterObjectType.Coordinator,
                                    string.Format(Resources.WithIdentifier, idStr)));
                }
                return;
            }

            // Both handlers are called. Each returns at once unless the node is of its type.
            this.HandleWorkstation(node as Workstation, coordinator, repository);
            this.HandleEndpoint(node as Endpoint, coordinator, repository);
        }

        /// <summary>
        /// Обрабатывает записи с внутрисетевыми и тоннельными IP-адресами.
        /// </summary>
        /// <param name="node">Для кого обрабатываются записи.</param>
        /// <param name="ipStrings">Записи, которые нужно обработать.</param>
        /// <param name="repository">Репозиторий.</param>
        private void ProcessOwnIpAddresses(NetworkNode node, IEnumerable<string> ipStrings, IEntityRepository repository)
        {
            // OR-ing the same flag gives just DomainModel.NetworkNode.
            var domainModel = DomainModel.NetworkNode |
                              DomainModel.NetworkNode;

            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress, domainModel);

            var ipAddresses = ipStrings
                .SelectMany(ParseIpString)
                .ToList();

            node.AddIpAddresses(ipAddresses, repository);
            repository.Save();

            WriteMessage(MessageBuilder.SuccessMessage(
                            ConverterOperationType.Apply,
                            ConverterObjectType.OwnIpAddrList,
                            null,
                            proxy));
        }

        /// <summary>
        /// Обрабатывает записи с указанием туннельных IP-адресов
        /// </summary>
        /// <param name="node">Узел, для которого обрабатываются записи.</param>
        /// <param name="records">Записи, которые нужно обработать.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="mergingFlag">Объединить записи в ситиуации конфликта.</param>
        private void ProcessTunnelsRecords(NetworkNode node, List<string> records,
                                           IEntityRepository repository,
                                           bool mergingFlag)
        {
            // Nodes that do not allow tunnels get only a log warning when they have tunnel
            // records. Their tunnel ranges are left as they are.
            if (!node.AllowTunnels())
            {
                if (records.Any())
                {
                    var messageF = string.Format(Resources.ObjectIsNotFocalPointButHasRecordOfTunneling, node.Name);
                    WinNccLogger.WriteWarning(messageF, "Converter");
                }
                return;
            }

            // Build the ranges first, then store them on the node and save, so the success message
            // is written only after the change has been saved.
            var tunnels = CreateTunnels(node, records, repository, mergingFlag);
            node.SetTunnelIPRanges(tunnels, repository);
            repository.Save();

            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress, DomainModel.NetworkNode);

            WriteMessage(MessageBuilder.SuccessMessage(
                         ConverterOperationType.Apply,
                         ConverterObjectType.Tunneling,
                         null,
                         ConverterObjectType.Tunneling,
                         null,
                         proxy));
        }
        
        /// <summary>
        /// Выводит сообщение, которое будет записано ьв лог сообщений подпросов.
        /// </summary>
        /// <param name="node">Сетевой узел, который обрабатывался при формировании собщения.</param>
        /// <param name="operationType">Тип опрерации, который будет записан в собщение.</param>
        /// <param name="message">Текст сообщения.</param>
        private void WriteMessage(NetworkNode node, ConverterOperationType operationType,
            string message)
        {
            // Unlike the other handlers, the event proxy here uses the node's own domain model.
            // The message is always of warning type.
            var proxy = new ObjectEventProxy(node.Name, node.NetworkAddress,
                            node.GetDomainModel());

            WriteMessage(MessageBuilder.CustomMessage(operationType,
                ConverterMessageType.Warning, message, proxy, null));
        }
        #endregion
    }
}
