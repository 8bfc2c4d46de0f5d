/*
 * Wraps a BaseFirewallSettings object as a data contract alongside the members inherited from
 * BaseDto.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.FirewallSettings;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class FirewallSettingsDto : BaseDto
    {
        [DataMember]
        public BaseFirewallSettings Settings { get; set; }
    }
}
