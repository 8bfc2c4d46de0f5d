/*
 * Lists user-division registrations to remove, with a DeleteUserDivisionLink flag.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class RemoveUserFromDivisionRequest : BaseRequest
    {
        public RemoveUserFromDivisionRequest(IEnumerable<UserDivisionRegistrationDto> userDivisionRegistrations,
                                             bool deleteUserDivisionLink)
        {
            // ToList takes a snapshot of the registrations, so the request keeps its own list. A
            // null argument throws ArgumentNullException here rather than later during
            // serialization.
            UserDivisionRegistrations = userDivisionRegistrations.ToList();
            DeleteUserDivisionLink = deleteUserDivisionLink;
        }

        #region Свойства
        [DataMember]
        public bool DeleteUserDivisionLink { get; set; }

        [DataMember]
        public List<UserDivisionRegistrationDto> UserDivisionRegistrations { get; set; } 
        #endregion
    }
}
