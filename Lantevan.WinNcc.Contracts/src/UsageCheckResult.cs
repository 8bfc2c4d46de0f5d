/*
 * Usage check outcomes as bit flags that combine with bitwise OR.
 */
using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts
{
    [Flags]
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum UsageCheckResult
    {
        /// <summary>
        /// None means no bit is set.
        /// </summary>
        [EnumMember]
        None = 0x0,

        [EnumMember]
        FirewallSettingsNode = 0x1,

        [EnumMember]
        ServerIpAddress = 0x2,

        [EnumMember]
        GateCoordinator = 0x4,

        /// <summary>
        /// Each member is a distinct bit, so ServerIpAddress | Ncc gives 0xA.
        /// </summary>
        [EnumMember]
        Ncc = 0x8
    }
}
