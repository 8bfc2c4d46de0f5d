/*
 * Serializable request listing users, with a DeleteNetworkNodeOnUser flag. It has no constructor,
 * so the list starts null and the flag starts false.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class RemoveUserRequest : BaseRequest {
        [DataMember]
        public bool DeleteNetworkNodeOnUser { get; set; }

        [DataMember]
        public List<UserDto> Users { get; set; }
    }
}
