/*
 * Pairs a DNS segment number with a zone name; the text form is only Name, so DnsSegmentId never
 * appears in the output.
 */
namespace Lantevan.WinNcc.Directories.Data
{
    public class DnsZoneRecord : AbstractRecord
    {
        public DnsZoneRecord(int dnsSegmentId, string name)
        {
            this.DnsSegmentId = dnsSegmentId;
            this.Name = name;
        }

        public DnsZoneRecord()
        {
        }
        
        public int DnsSegmentId { get; set; }

        public string Name { get; set; }

        public override string GetStringValue()
        {
            return Name;
        }
    }
}
