/*
 * Writes DNS.TXT as bracketed sections filled from DnsBuilder: DNS and WINS server records grouped
 * by role, a host and a proxy header, then optional zone and option sections. Generate fixes the
 * section order. The four leading headers are always written, while the helpers leave out the
 * later sections when they have no data.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Directories.Data;
using Lantevan.WinNcc.Directories.DataFormation;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Directories.Files
{
    public class DnsTxtFile : AafRecord
    {
        private readonly DnsBuilder builder;

        public DnsTxtFile(DnsBuilder builder)
        {
            this.builder = builder;
            FileName = "DNS.TXT";
        }

        public override DictionaryType DictionaryType
        {
            get { return DictionaryType.Dns; }
        }

        public override void Generate(NetworkNode node)
        {
            var records = builder.GetDnsWinsRecords(node.Id);
            WriteCategoryName("DNSLIST");
            WriteRecordsForCategory(records, AppliedTaskNumber.ServerDNS);
            WriteCategoryName("WINSLIST");
            WriteRecordsForCategory(records, AppliedTaskNumber.ServerWINS);
            // HOSTLIST and PROXYLIST get headers but no entries.
            WriteCategoryName("HOSTLIST");
            WriteCategoryName("PROXYLIST");
            WriteMatchList(node.Id);
            WriteOptionsList(node);
        }

        private void WriteCategoryName(string category)
        {
            Write("[" + category + "]");
        }

        private void WriteMatchList(int nodeId)
        {
            var zones = builder.GetZonesRecords(nodeId);
            // With no zones the DNSMATCHLIST header is left out too, rather than written empty.
            if (!zones.Any())
                return;

            WriteCategoryName("DNSMATCHLIST");
            // All zones share one line: zone values "a" and "b" give "DOMAIN01=a;b;", and the
            // trailing semicolon comes from the format string.
            var res = string.Join(";", zones.Select(x => x.GetStringValue()));

            Write(string.Format("DOMAIN01={0};", res));
        }

        private void WriteOptionsList(NetworkNode node)
        {
            var records = builder.GetOptionsRecords(node);
            if(!records.Any())
                return;

            WriteCategoryName("DNSOPTIONS");
            records.ForEach(Write);
        }

        private void WriteRecordsForCategory(Dictionary<AppliedTaskNumber, IList<DnsRecord>> records, AppliedTaskNumber role)
        {
            // A role missing from the dictionary leaves its header with nothing under it; a
            // present role's records are written in ascending RecordId order.
            if (!records.ContainsKey(role))
                return;

            foreach (var dnsRecord in records[role].OrderBy(i => i.RecordId))
            {
                Write(dnsRecord);
            }
        }
    }
}
