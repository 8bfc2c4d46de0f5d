/*
 * Serializable request that pairs a list of users with a list of divisions, plus a flag saying
 * which side the removal starts from. The constructor stores both lists by reference without
 * copying them, and does not check either for null.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class RemoveLinkBetweenUserAndDivisionRequest : BaseRequest {
        /// <summary>
        /// The parameter is named sourceIsUser, but it fills IsSourceUser; both names refer to the
        /// same flag.
        /// </summary>
        public RemoveLinkBetweenUserAndDivisionRequest(List<UserDto> users, List<DivisionDto> divisions, bool sourceIsUser) {
            Users = users;
            Divisions = divisions;
            IsSourceUser = sourceIsUser;
        }

        [DataMember]
        public List<DivisionDto> Divisions { get; set; }

        [DataMember]
        public bool IsSourceUser { get; set; }

        [DataMember]
        public List<UserDto> Users { get; set; }
    }
}
