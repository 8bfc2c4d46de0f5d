/*
 * Serializable request that names a software update by its integer id and carries nothing else.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class SendDpiRequest : BaseRequest {
        [DataMember]
        public int SoftwareUpdateId { get; set; }
    }
}
