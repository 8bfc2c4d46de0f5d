using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;

namespace Lantevan.WinNcc.Directories.DataFormation
{
    /// <summary>
    /// Построитель записей DNS.TXT: DNS- и WINS-серверы узлов, зоны их DNS-сегментов и параметры DNS узла.
    /// </summary>
    public class DnsBuilder : DictionaryBuilderBase
    {
        private Dictionary<int, List<DnsRecord>> servers = new Dictionary<int, List<DnsRecord>>();

        private ILookup<int, DnsZoneRecord> zones = new DnsZoneRecord[0].ToLookup(x => x.DnsSegmentId);

        /// <summary>
        /// Загружает одним вызовом процедуры серверы узлов (первый набор) и зоны их сегментов (второй набор).
        /// Каждый узел получает пустой список заранее; строка для узла вне списка приводит к исключению.
        /// </summary>
        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            servers = targetNodes.ToDictionary(i => i, i => new List<DnsRecord>());
            var zoneRecords = new List<DnsZoneRecord>();
            using (var reader = CreateReader("Ncc.usp_FillDnsForNetworkNode", targetNodes, "@NetworkNodeIds"))
            {
                int nodeId = reader.GetOrdinal("NodeId");
                int appliedTaskCode = reader.GetOrdinal("AppliedTaskCode");
                int recordId = reader.GetOrdinal("RecordId");
                int networkNumber = reader.GetOrdinal("NetworkNumber");
                int innerNetworkIdentifier = reader.GetOrdinal("InnerNetworkIdentifier");
                int ipAddresses = reader.GetOrdinal("IPAddresses");
                int dnsSegmentId = reader.GetOrdinal("DnsSegmentId");
                int orderNumber = reader.GetOrdinal("OrderNumber");
                while (reader.Read())
                {
                    var record = new DnsRecord(reader.GetInt32(appliedTaskCode), reader.GetInt32(recordId),
                        reader.GetInt32(innerNetworkIdentifier), reader.GetInt32(networkNumber), reader.GetString(ipAddresses))
                    {
                        NodeId = reader.GetInt32(nodeId),
                        DnsSegmentId = reader.IsDBNull(dnsSegmentId) ? null : reader.GetInt32(dnsSegmentId),
                        OrderNumber = reader.GetInt32(orderNumber)
                    };
                    servers[record.NodeId].Add(record);
                }

                reader.NextResult();
                int segmentId = reader.GetOrdinal("DnsSegmentId");
                int name = reader.GetOrdinal("Name");
                while (reader.Read())
                {
                    zoneRecords.Add(new DnsZoneRecord(reader.GetInt32(segmentId), reader.GetString(name)));
                }
            }
            zones = zoneRecords.ToLookup(x => x.DnsSegmentId);
        }

        /// <summary>
        /// Серверы узла, сгруппированные по роли (DNS или WINS) в порядке следования у узла.
        /// </summary>
        public Dictionary<AppliedTaskNumber, IList<DnsRecord>> GetDnsWinsRecords(int nodeId)
        {
            return servers[nodeId].OrderBy(x => x.OrderNumber).GroupBy(x => (AppliedTaskNumber)x.AppliedTaskCode)
                .ToDictionary(x => x.Key, x => (IList<DnsRecord>)x.ToList());
        }

        /// <summary>
        /// Зоны DNS-сегментов, к которым относятся DNS-серверы узла; каждая зона один раз.
        /// </summary>
        public List<DnsZoneRecord> GetZonesRecords(int nodeId)
        {
            return servers[nodeId].Where(x => x.DnsSegmentId.HasValue).Select(x => x.DnsSegmentId.Value).Distinct()
                .SelectMany(x => zones[x]).ToList();
        }

        /// <summary>
        /// Параметры DNS узла: признак использования разрешения имен, если оно узлу доступно.
        /// </summary>
        public List<string> GetOptionsRecords(NetworkNode node)
        {
            var result = new List<string>();
            if (node.DnsResolving != DnsResolving.Unavailable)
            {
                result.Add(string.Format("USERESOLVING={0}", node.DnsResolving == DnsResolving.Use ? 1 : 0));
            }
            return result;
        }
    }
}
