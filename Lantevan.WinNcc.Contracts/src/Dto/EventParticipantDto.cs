using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Объект участник события.
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.AuditEventParticipant)]
    public class EventParticipantDto : NamedDto
    {
        /// <summary>
        /// Идентификатор участника.
        /// </summary>
        [DataMember]
        public string Identifier { get; set; }

        /// <summary>
        /// Уточняет тип участника: пользователь, порт, АРМ.
        /// </summary>
        [DataMember]
        public DomainModel ParticipantDomainModel { get; set; }
    }
}
