using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// DNS-имя.
    /// </summary>
    [DtoDomainType(DomainType = DomainModel.DnsName)]
    [DataContract(Namespace = Namespaces.WinNccServiceModel)]
    public class DnsNameDto : BaseDto
    {
        /// <summary>
        /// Значение DNS-имени.
        /// </summary>
        [DataMember]
        public string Value { get; set; }
    }

}
