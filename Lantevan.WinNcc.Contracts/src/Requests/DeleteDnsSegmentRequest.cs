using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос на удаление сегментов DNS.
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public class DeleteDnsSegmentRequest : BaseRequest
    {
        /// <summary>
        /// The ids are copied as given, so duplicates and order are kept. A null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public DeleteDnsSegmentRequest(IEnumerable<int> dnsSegmentsIds)
        {
            DnsSegmentsIds = dnsSegmentsIds.ToList();
        }

        [DataMember]
        public List<int> DnsSegmentsIds { get; set; }
    }
}
