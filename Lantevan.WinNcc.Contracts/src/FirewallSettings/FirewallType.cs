/*
 * Declares the firewall types carried in data contracts; each member is serialized by its name,
 * not its number.
 */
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.FirewallSettings
{
    /// <summary>
    /// Тип межсетевого экрана.
    /// </summary>
    [DataContract]
    public enum FirewallType
    {
        [EnumMember]
        StaticNAT = 0,

        [EnumMember]
        DynamicNAT = 1,

        [EnumMember]
        Coordinator = 2,

        /// <summary>
        /// The numbering skips 3, so code storing or comparing the raw integer must not assume
        /// consecutive values.
        /// </summary>
        [EnumMember]
        RequestOnIPServer = 4
    }
}
