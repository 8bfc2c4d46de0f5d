/*
 * Data-contract enum of envelope content kinds, numbered from 1, so a default zero value matches
 * no member.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Each member is sent by name over the contract.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
	public enum EnvelopeContentType : int
	{
		[EnumMember] Directories = 1,
		[EnumMember] SoftwareUpdate = 2,
		[EnumMember] Export = 3,
        [EnumMember] Clr = 4,
        [EnumMember] NodeKeys = 5,
        [EnumMember] UserKeys = 6,
		[EnumMember] Rpl = 7,
		[EnumMember] Certificate = 8
	}
}
