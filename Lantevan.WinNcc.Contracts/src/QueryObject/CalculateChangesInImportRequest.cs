/*
 * Holds a trusted network number and a network DTO as a serializable request. The constructor sets
 * only the number.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Requests;

namespace Lantevan.WinNcc.Contracts.QueryObject {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class CalculateChangesInImportRequest : BaseRequest {
        public CalculateChangesInImportRequest(int trustedNetworkNumber) {
            TrustedNetworkNumber = trustedNetworkNumber;
            // NetworkDto starts null here, so callers assign it after construction if the request
            // needs one.
            NetworkDto = null;
        }
        [DataMember]
        public NetworkDto NetworkDto { get; set; }

        [DataMember]
        public int TrustedNetworkNumber { get; set; }
    }
}
