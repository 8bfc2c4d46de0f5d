/*
 * Builds update operations for network nodes from the IP import file by comparing each address's
 * value lines in the current and previous file versions. Analyze maps every address to the cached
 * operation of the node found by that address. It then emits updates for addresses whose lines
 * were added or deleted, and also for unchanged current addresses whose node is being created.
 * GetUpdateOperations groups both file versions by address and puts the full current value list
 * under "IPLIR". SetDNS, SetIpAdresses and SetAnotherSettings each add their own key only when
 * their class of records differs, and the four regex constants decide each record's class.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализатор объекта импорта концепта "Узел сети"
    /// </summary>
    public class IplirAnalyzer : ImportEntityAnalyzerBase
    {
        private const string IpAddressesRegex = "^((([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9])[.]){3}(([2]([0-4][0-9]|[5][0-5])|[0-1]?[0-9]?[0-9]));*)+$";
        private const string HostNameRegex = "(?<Kgroup>K[0-1]:)*(?<Type>DNS)://(?<DNS>[^:]+):?(?<Port>([0-9]{1,5}|OUT|out))?";
        /// <summary>
        /// REQUEST and REQUEST_AP records, with an optional K0:/K1: prefix, belong to no class of
        /// their own; they reach the operation only through the "IPLIR" list.
        /// </summary>
        private const string RequestRegex = "^(?<Kgroup>K[0-1]:)?(REQUEST)$";
        private const string RequestApRegex = "^(K[0-1]:)?(REQUEST_AP)$";

        /// <summary>
        /// Базовый конструктор
        /// </summary>
        /// <param name="deltaContainer">Контейнер данных импорта</param>
        /// <param name="operationCache">Кэш операций импорта</param>
        /// <param name="currentErrorData">Текущая информация об ошибках</param>
        /// <param name="previousErrorData">Предыдущая информация об ошибках</param>
        public IplirAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData) { }

        /// <summary>
        /// Осуществляет анализ данных импорта и создает набор операций для обновления данных конечной модели.
        /// </summary>
        public override IOperationContainer Analyze()
        {
            var operationContainer = new OperationContainerBase();

            var collectiveParmsLines = GetAllLinesForCurrentFile(ImportFileType.IP);
            var oldCollectiveParmsLines = GetAllLinesForPreviousFile(ImportFileType.IP);
            // Addresses from both versions are taken, so a node whose lines were all deleted still
            // gets an entry and can be updated with empty lists.
            var allAddresIds = collectiveParmsLines.Select(i => i["Address"]).Union(oldCollectiveParmsLines.Select(i => i["Address"])).Distinct();

            var allNodeOperations = GetAllNodesOperation(allAddresIds);

            // The dictionary also keeps addresses with no node (null values), so it is empty only
            // when neither file version has any address line.
            if (!allNodeOperations.Any())
            {
                return operationContainer;
            }

            var addressListFromAddedLines = GetFilteredAddedLines(ImportFileType.IP).Select(item => item["Address"]);
            var addressListFromDeletedLines = GetFilteredDeletedLines(ImportFileType.IP).Select(item => item["Address"]);

            // An address counts as changed if any of its lines was added or removed.
            var changedObjects = addressListFromAddedLines.Union(addressListFromDeletedLines).Distinct().ToList();

            // Addresses whose entry is null, because no node was found, are skipped inside
            // GetUpdateOperations.
            operationContainer.AddRange(GetUpdateOperations(changedObjects, allNodeOperations));

            // Current-file addresses not already handled above.
            var notDefiadedObjects = collectiveParmsLines.Where(line => !changedObjects.Any(i => i == line["Address"]))
                .Select(i => i["Address"]);
            
            // Only nodes whose cached operation is a Create get an update here, so a new node
            // receives its IP settings even when its lines did not change. Unchanged existing
            // nodes get no operation.
            operationContainer.AddRange(
                GetUpdateOperations(
                    notDefiadedObjects,
                    allNodeOperations
                        .Where(i => i.Value != null && i.Value.OperationMode == OperationMode.Create)
                        .ToDictionary(i => i.Key, i => i.Value)));

            return operationContainer;
        }

        /// <summary>
        /// Получение операций для всех объектов
        /// </summary>
        /// <param name="allAddresIds">Список идентификаторов всех объектов</param>
        /// <returns>Словарь с операций</returns>
        private IDictionary<string, IOperation> GetAllNodesOperation(IEnumerable<string> allAddresIds)
        {
            var result = new Dictionary<string, IOperation>();
            foreach (var address in allAddresIds)
            {
                var id = OperationCache.GetNetworkNodeByNetworkAddress(address);

                // Guid.Empty means no node is known for the address. Null is stored so the key
                // still exists, and the distinct input keeps Dictionary.Add from meeting a
                // duplicate key.
                if (id == System.Guid.Empty)
                {
                    result.Add(address, null);
                }
                else
                {
                    var operationCache = OperationCache.GetOperationById(id);
                    result.Add(address, operationCache);
                }
            }

            return result;
        }

        /// <summary>
        /// Получить операции редактирования
        /// </summary>
        /// <param name="allAddressIds">Идентификаторы объектов</param>
        /// <param name="nodeOperations">Словарь с операциями для объектов</param>
        /// <returns>Контейнер операций</returns>
        private IOperationContainer GetUpdateOperations(IEnumerable<string> allAddressIds, IDictionary<string, IOperation> nodeOperations)
        {
            var operationContainer = new OperationContainerBase();

            if (!nodeOperations.Any())
            {
                return operationContainer;
            }

            // Both file versions are reread and grouped by address on every call, so one group
            // holds all value lines of one address.
            var newCollectiveParmsLines = GetAllLinesForCurrentFile(ImportFileType.IP).Select(str => new { Address = str["Address"], Value = str["Value"] }).GroupBy(str => str.Address).ToList();
            var oldCollectiveParmsLines = GetAllLinesForPreviousFile(ImportFileType.IP).Select(str => new { Address = str["Address"], Value = str["Value"] }).GroupBy(str => str.Address).ToList();

            foreach (var address in allAddressIds)
            {
                // For an address missing from the dictionary, FirstOrDefault returns a default
                // pair whose Value is null, so that address is skipped like one with no node.
                var operation = nodeOperations.FirstOrDefault(i => i.Key == address).Value;
                if (operation != null)
                {
                    var updateOperation = new OperationBase(operation.ObjectType, OperationMode.Update, null);
                    updateOperation.OperationData.Add("Id", operation.Id);

                    var newLines = newCollectiveParmsLines.FirstOrDefault(line => string.Equals(line.Key, address));
                    var oldLines = oldCollectiveParmsLines.FirstOrDefault(line => string.Equals(line.Key, address));

                    List<string> newNetworkNodeIpLirRecords = new List<string>();
                    List<string> oldNetworkNodeIpLirRecords = new List<string>();

                    if (newLines != null)
                    {
                        newNetworkNodeIpLirRecords = newLines.Select(record => record.Value).ToList();
                    }

                    // For a node being created, the old records stay empty. Any non-empty class of
                    // current records then differs from the empty list and is written out, even if
                    // the previous file had the same lines.
                    if (oldLines != null && operation.OperationMode != OperationMode.Create)
                    {
                        oldNetworkNodeIpLirRecords = oldLines.Select(record => record.Value).ToList();
                    }

                    // Always added, holding the complete current value list, which is empty when
                    // the address no longer appears in the current file.
                    updateOperation.OperationData.Add("IPLIR", newNetworkNodeIpLirRecords);

                    SetDNS(updateOperation, newNetworkNodeIpLirRecords, oldNetworkNodeIpLirRecords);
                    SetIpAdresses(updateOperation, newNetworkNodeIpLirRecords, oldNetworkNodeIpLirRecords);

                    SetAnotherSettings(updateOperation, newNetworkNodeIpLirRecords, oldNetworkNodeIpLirRecords);

                    operationContainer.Add(updateOperation);
                }
            }

            return operationContainer;
        }

        /// <summary>
        /// Reports a difference when the counts differ, or when the distinct case-insensitive
        /// overlap is smaller than the old count. Old ["A","b"] against new ["a","B"] is equal. Old
        /// ["x","x"] against new ["x","y"] differs, because the overlap {x} has 1 item, not 2.
        /// </summary>
        private bool HasDifferences(IList<string> newLines, IList<string> oldLines)
        {
            return newLines.Count != oldLines.Count || oldLines.Intersect(newLines, System.StringComparer.OrdinalIgnoreCase).Count() != oldLines.Count;
        }

        /// <summary>
        /// Получить операции изменения дополнительных настроек
        /// </summary>
        /// <param name="updateOperation">Операция редактирования объекта</param>
        /// <param name="newNetworkNodeIpLirRecords">Новые записи IPLIR</param>
        /// <param name="oldNetworkNodeIpLirRecords">Старые записи IPLIR</param>
        private void SetAnotherSettings(IOperation updateOperation, IEnumerable<string> newNetworkNodeIpLirRecords, IEnumerable<string> oldNetworkNodeIpLirRecords)
        {
            // Records that match none of the four patterns count as firewall settings.
            var newFirewallSettings = newNetworkNodeIpLirRecords.Where(record =>
                                               !Regex.IsMatch(record, IpAddressesRegex, RegexOptions.IgnoreCase) &&
                                               !Regex.IsMatch(record, HostNameRegex, RegexOptions.IgnoreCase) &&
                                               !Regex.IsMatch(record, RequestRegex, RegexOptions.IgnoreCase) &&
                                               !Regex.IsMatch(record, RequestApRegex, RegexOptions.IgnoreCase)).ToList();

            var oldFirewallSettings = oldNetworkNodeIpLirRecords
                                                .Where(record =>
                                                    !Regex.IsMatch(record, IpAddressesRegex, RegexOptions.IgnoreCase) &&
                                                    !Regex.IsMatch(record, HostNameRegex, RegexOptions.IgnoreCase) &&
                                                    !Regex.IsMatch(record, RequestRegex, RegexOptions.IgnoreCase) &&
                                                    !Regex.IsMatch(record, RequestApRegex, RegexOptions.IgnoreCase)).ToList();

            // The key is added only on a difference. An empty new list is then written too, which
            // records that all settings were removed.
            if (!HasDifferences(newFirewallSettings, oldFirewallSettings))
            {
                return;
            }

            updateOperation.OperationData.Add("FirewallSettings", newFirewallSettings);
        }

        /// <summary>
        /// Получить операций изменения доменных имен
        /// </summary>
        /// <param name="updateOperation">Операция редактирования</param>
        /// <param name="newNetworkNodeIpLirRecords">Новые записи IPLIR</param>
        /// <param name="oldNetworkNodeIpLirRecords">Старые записи IPLIR</param>
        private void SetDNS(IOperation updateOperation, IEnumerable<string> newNetworkNodeIpLirRecords, IEnumerable<string> oldNetworkNodeIpLirRecords)
        {
            // Whole DNS records are compared first; names are extracted only when the sets differ.
            var newDnsNames = newNetworkNodeIpLirRecords.Where(record => Regex.IsMatch(record, HostNameRegex, RegexOptions.IgnoreCase)).ToList();
            var oldDnsNames = oldNetworkNodeIpLirRecords.Where(record => Regex.IsMatch(record, HostNameRegex, RegexOptions.IgnoreCase)).ToList();

            if (!HasDifferences(newDnsNames, oldDnsNames))
            {
                return;
            }

            List<string> dnsNames = new List<string>();

            if (newDnsNames.Any())
            {
                // Keeps only the DNS group of each record, so a port or K prefix change still
                // triggers an update while the stored names stay the same.
                dnsNames = newDnsNames
                    .Select(line => Regex.Match(line, HostNameRegex, RegexOptions.IgnoreCase).Groups["DNS"].Value)
                    .ToList();
            }

            // When every DNS record was removed, an empty list is written so the names are
            // cleared.
            updateOperation.OperationData.Add("DnsNames", dnsNames);
        }

        /// <summary>
        /// Получить операции изменения IP адресов
        /// </summary>
        /// <param name="updateOperation">Операция редактирования</param>
        /// <param name="newNetworkNodeIpLirRecords">Новые записи IPLIR</param>
        /// <param name="oldNetworkNodeIpLirRecords">Старые записи IPLIR</param>
        private void SetIpAdresses(IOperation updateOperation, IEnumerable<string> newNetworkNodeIpLirRecords, IEnumerable<string> oldNetworkNodeIpLirRecords)
        {
            var newIpAddressesRecords = newNetworkNodeIpLirRecords.Where(record => Regex.IsMatch(record, IpAddressesRegex, RegexOptions.IgnoreCase)).ToList();
            var oldIpAddressesRecords = oldNetworkNodeIpLirRecords.Where(record => Regex.IsMatch(record, IpAddressesRegex, RegexOptions.IgnoreCase)).ToList();

            // The comparison works on whole records, so moving an address between records counts
            // as a difference.
            if (!HasDifferences(newIpAddressesRecords, oldIpAddressesRecords))
            {
                return;
            }

            List<string> ipAdresses = new List<string>();

            if (newIpAddressesRecords.Any())
            {
                ipAdresses = newIpAddressesRecords
                    .SelectMany(line =>
                    {
                        var tmp = line.Split(';');
                        return tmp.Where(item => !string.IsNullOrWhiteSpace(item));
                    }).ToList();
            }

            // An empty list is written when all address records were removed.
            updateOperation.OperationData.Add("IpAddresses", ipAdresses);
        }
    }
}
