/*
 * Plain node record for dictionaries, holding a domain model, an Id, a name and an optional inner
 * network identifier.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class DictionaryNodeDto
    {
        [DataMember]
        public DomainModel DomainModel { get; set; }

        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Nullable; null is sent when no identifier is given.
        /// </summary>
        [DataMember]
        public int? InnerNetworkIdentifier { get; set; }

        [DataMember]
        public string Name { get; set; }
    }
}
