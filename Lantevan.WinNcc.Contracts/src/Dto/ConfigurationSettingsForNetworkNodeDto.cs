/*
 * Carries one network node's configuration settings as a string, together with the node id and the
 * settings type.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class ConfigurationSettingsForNetworkNodeDto : BaseDto
    {
        [DataMember]
        public int NetworkNodeId { get; set; }

        [DataMember]
        public string Settings { get; set; }

        [DataMember]
        public ConfigSettingsType SettingsType { get; set; }
    }
}
