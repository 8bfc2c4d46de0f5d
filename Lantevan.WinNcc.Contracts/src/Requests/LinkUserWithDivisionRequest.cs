/*
 * Links users and divisions. The constructor turns both sequences into new lists with ToList, so a
 * null argument throws ArgumentNullException, and later changes to the source sequences do not
 * reach the request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class LinkUserWithDivisionRequest : BaseRequest
    {
        public LinkUserWithDivisionRequest(IEnumerable<UserDto> users,
                                           IEnumerable<DivisionDto> divisions, bool direction)
        {
            Users = users.ToList();
            Divisions = divisions.ToList();
            // The parameter named direction is stored as LinkUserToDivisions.
            LinkUserToDivisions = direction;
        }

        #region Свойства
        [DataMember]
        public List<DivisionDto> Divisions { get; set; }

        [DataMember]
        public bool LinkUserToDivisions { get; set; }

        [DataMember]
        public List<UserDto> Users { get; set; } 
        #endregion
    }
}
