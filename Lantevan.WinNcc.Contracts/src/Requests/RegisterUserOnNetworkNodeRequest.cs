/*
 * Pairs user DTOs with network node DTOs for registration, and passes IsSourceUser straight
 * through as a flag. Both lists are stored as the caller's references, so adding to them after
 * construction changes what the request sends.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class RegisterUserOnNetworkNodeRequest : BaseRequest
    {
        public RegisterUserOnNetworkNodeRequest(List<UserDto> users, List<NetworkNodeDto> nodes, bool isSourceUser)
        {
            Users = users;
            NetworkNodes = nodes;
            IsSourceUser = isSourceUser;
        }

        #region Свойства
        [DataMember]
        public bool IsSourceUser { get; set; }

        [DataMember]
        public List<NetworkNodeDto> NetworkNodes { get; set; }

        [DataMember]
        public List<UserDto> Users { get; set; } 
        #endregion
    }
}
