/*
 * A flag set whose only bit is IsUserAliasesNotChanged; None, which is 0, means no flag is set.
 */
using System;
using System.Runtime.Serialization;
namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [Flags]
    public enum ActionParameterForUserDto
    {
        [EnumMember]
        None = 0x00,

        [EnumMember]
        IsUserAliasesNotChanged = 0x01
    }
}
