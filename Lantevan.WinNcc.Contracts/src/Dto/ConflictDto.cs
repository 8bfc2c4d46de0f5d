/*
 * Conflict DTO made of a conflict type, a list of participants and a properties string; the
 * constructor fills all three with non-null defaults.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.Conflict)]
    public class ConflictDto : BaseDto
    {
        /// <summary>
        /// The setters are public, so callers can still replace any of these defaults with null
        /// after construction.
        /// </summary>
        public ConflictDto()
        {
            ConflictType = new ConflictTypeDto();
            Participants = new List<ParticipantDto>();
            Properties = string.Empty;
        }

        [DataMember]
        public ConflictTypeDto ConflictType { get; set; }

        [DataMember]
        public IList<ParticipantDto> Participants { get; set; }

        [DataMember]
        public string Properties { get; set; }
    }
}
