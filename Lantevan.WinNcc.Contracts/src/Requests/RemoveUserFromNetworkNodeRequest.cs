/*
 * Serializable request that pairs users with network nodes, plus an IsSourceUser flag saying which
 * side the removal starts from. The constructor stores the given lists by reference, with no copy
 * and no null check.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class RemoveUserFromNetworkNodeRequest : BaseRequest {
        public RemoveUserFromNetworkNodeRequest(List<UserDto> users, List<NetworkNodeDto> nodes, bool isSourceUser) {
            Users = users;
            NetworkNodes = nodes;
            IsSourceUser = isSourceUser;
        }

        [DataMember]
        public bool IsSourceUser { get; set; }

        [DataMember]
        public List<NetworkNodeDto> NetworkNodes { get; set; }

        [DataMember]
        public List<UserDto> Users { get; set; }
    }
}
