/*
 * Serializable request that describes a system user by id and login, with a description, the last
 * password change date, a flag forcing a password change after authorisation, and old and new
 * passwords as byte arrays. It has no constructor or logic, so unset members travel as null,
 * false, zero or DateTime.MinValue.
 */
using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class SystemUserRequest : BaseRequest {
        [DataMember]
        public string Description { get; set; }

        [DataMember]
        public DateTime LastChangePasswordDate { get; set; }

        [DataMember]
        public string Login { get; set; }

        [DataMember]
        public byte[] NewPassword { get; set; }

        [DataMember]
        public byte[] OldPassword { get; set; }

        [DataMember]
        public bool ShouldChangePasswordAfterAutorisation { get; set; }

        [DataMember]
        public int UserId { get; set; }
    }
}
