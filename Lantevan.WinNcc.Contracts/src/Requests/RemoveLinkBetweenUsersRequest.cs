/*
 * Carries one user and a list of users for link removal. The constructor assigns both references
 * directly, without copying them or checking for null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class RemoveLinkBetweenUsersRequest : BaseRequest
    {
        public RemoveLinkBetweenUsersRequest(UserDto user, List<UserDto> users)
        {
            User = user;
            Users = users;
        }

        #region Свойства
        [DataMember]
        public UserDto User { get; set; }
        [DataMember]
        public List<UserDto> Users { get; set; } 
        #endregion
    }
}
