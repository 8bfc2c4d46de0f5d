/*
 * Flat data contract describing imported content by the gateway and network it relates to, its
 * load type and software version, plus a comment and a flag marking the interaction info as old.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.ImportContent)]
    public class ImportContentDto : BaseDto
    {
        [DataMember]
        public string Comment { get; set; }

        [DataMember]
        public int GatewayIdentifier { get; set; }

        [DataMember]
        public string GatewayName { get; set; }

        [DataMember]
        public int GatewayNumber { get; set; }

        [DataMember]
        public bool IsInteractionInfoOld { get; set; }

        [DataMember]
        public LoadType LoadType { get; set; }

        /// <summary>
        /// NetworkId and NetworkNumber are separate values and both are sent, just as
        /// GatewayIdentifier and GatewayNumber are.
        /// </summary>
        [DataMember]
        public int NetworkId { get; set; }

        [DataMember]
        public int NetworkNumber { get; set; }

        [DataMember]
        public string SoftwareVersion { get; set; }
    }
}
