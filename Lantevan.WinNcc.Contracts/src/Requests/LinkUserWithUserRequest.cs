/*
 * Links one source user to a set of other users, with a LinkNetworkNodes flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class LinkUserWithUserRequest : BaseRequest
    {
        public LinkUserWithUserRequest(UserDto linkFrom, IEnumerable<UserDto> linkTo, bool linkNetworkNodes)
        {
            LinkFrom = linkFrom;
            // ToList copies the targets at construction, so a null linkTo throws
            // ArgumentNullException at this point, while linkFrom is stored without any check.
            LinkTo = linkTo.ToList();
            LinkNetworkNodes = linkNetworkNodes;
        }

        #region Свойства
        [DataMember]
        public UserDto LinkFrom { get; set; }

        [DataMember]
        public bool LinkNetworkNodes { get; set; }

        [DataMember]
        public List<UserDto> LinkTo { get; set; } 
        #endregion
    }
}
