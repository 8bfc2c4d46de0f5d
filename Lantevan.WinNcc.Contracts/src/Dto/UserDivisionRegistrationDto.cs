/*
 * Serializable data contract that pairs a user, by id and name, with a division, by id and name,
 * plus an open flag; it holds no logic beyond its properties.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DtoDomainType(DomainType = DomainModel.UserDivisionRegistration)]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoValidationOptions(DomainModel.UserDivisionRegistration)]
    public class UserDivisionRegistrationDto : BaseDto
    {
        [DataMember]
        public int DivisionId { get; set; }

        [DataMember]
        public string DivisionName { get; set; }

        [DataMember]
        public bool IsOpen { get; set; }

        [DataMember]
        public int UserId { get; set; }

        [DataMember]
        public string UserName { get; set; }
    }
}
