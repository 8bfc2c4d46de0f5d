namespace Lantevan.WinNcc.Contracts.Dto
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Передаваемый объект, хранящий информацию об участнике.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ParticipantDto
    {
        /// <summary>
        /// Gets or sets тип доменного объекта участника.
        /// </summary>
        [DataMember]
        public DomainModel DomainModel { get; set; }

        /// <summary>
        /// Gets or sets идентификатор участника.
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets внутренний идентификатор участника в сети.
        /// </summary>
        [DataMember]
        public string InnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Gets or sets имя участника.
        /// </summary>
        [DataMember]
        public string Name { get; set; }
    }
}
