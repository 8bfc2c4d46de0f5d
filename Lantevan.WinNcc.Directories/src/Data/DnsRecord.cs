/*
 * Represents one DNS directory entry that is written as an ID line pointing at a network-qualified
 * identifier, optionally followed by IP address text; DnsSegmentId, OrderNumber and NodeId are
 * carried along but never written.
 */
namespace Lantevan.WinNcc.Directories.Data
{
    public class DnsRecord : AbstractRecord
    {
        public DnsRecord(int appliedTaskNumber, int recordId, int innerNetworkId,
                         int networkNumber, string ipAddresses)
        {
            RecordId = recordId;
            IPAddresses = ipAddresses;
            AppliedTaskCode = appliedTaskNumber;
            InnerNetworkIdentifier = innerNetworkId;
            NetworkNumber = networkNumber;
        }

        public DnsRecord()
        {
        }

        /// <summary>
        /// Техническое свойство - код задачи, 
        /// заполняется на этапе загрузки данных из БД
        /// </summary>
        public int AppliedTaskCode { get; set; }

        public string InnerIdentifier
        {
            // Each number is printed as at least four uppercase hex digits, so NetworkNumber 4660
            // and InnerNetworkIdentifier 10 give "1234000A"; a value above 0xFFFF widens its part
            // beyond four characters.
            get { return string.Format("{0:X4}{1:X4}", NetworkNumber, 
                                                       InnerNetworkIdentifier); }
        }

        public int NetworkNumber { get; set; }

        public int InnerNetworkIdentifier { get; set; }

        public int RecordId { get; set; }

        public string IPAddresses { get; set; }

        /// <summary>
        /// Порядковый номер в записи
        /// </summary>
        public int? DnsSegmentId { get; set; }

        /// <summary>
        /// Порядковый номер записи
        /// </summary>
        public int OrderNumber { get; set; }

        public int NodeId { get; set; }

        public override string GetStringValue()
        {
            // The "00" format pads to at least two digits, so 7 becomes "07" while 123 stays
            // "123".
            string recordIdAsString = RecordId.ToString("00");
            
            // Null, empty or whitespace-only IPAddresses leave out the hyphen and the address
            // part, e.g. "ID07=1234000A".
            if (string.IsNullOrWhiteSpace(IPAddresses))
            {
                return string.Format(@"ID{0}={1}", recordIdAsString, InnerIdentifier);
            }
            else
            {
                return string.Format(@"ID{0}={1}-{2}", recordIdAsString,
                                     InnerIdentifier,
                                     IPAddresses);
            }
        }
    }
}
