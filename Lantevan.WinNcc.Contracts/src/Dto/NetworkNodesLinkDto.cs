namespace Lantevan.WinNcc.Contracts.Dto
{
    using System;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Передаваемый объект, хранящий информацию о связи между узлами сети.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.NetworkNodesLink)]
    [DtoValidationOptions(DomainModel.NetworkNodesLink)]
    public class NetworkNodesLinkDto : NetworkObjectDto
    {
        /// <summary>
        /// Gets or sets Идентификатор узла, с которым установлена связь.
        /// </summary>
        [DataMember]
        public int? LinkedInnerNetworkIdentifier { get; set; }

        /// <summary>
        /// Gets or sets Идентификатор-ссылка на объект <see cref="NetworkDto"/>, к которой относится связанный узел.
        /// </summary>
        [DataMember]
        public int LinkedNetworkId { get; set; }

        /// <summary>
        /// Gets or sets Описание узла, с которым установлена связь.
        /// </summary>
        [DataMember]
        public string LinkedNetworkNodeDescription { get; set; }

        /// <summary>
        /// Gets or sets Идентификатор-ссылка на объект <see cref="NetworkNodeDto"/>, с которым связан текущий узел.
        /// </summary>
        [DataMember]
        public int LinkedNetworkNodeId { get; set; }

        /// <summary>
        /// Gets or sets Имя узла, с которым установлена связь.
        /// </summary>
        [DataMember]
        public string LinkedNetworkNodeName { get; set; }

        /// <summary>
        /// Gets or sets тип сетевого узла, с которым связан текущий узел.
        /// </summary>
        [DataMember]
        public NetworkNodeType LinkedNodeType { get; set; }

        /// <summary>
        /// Gets or sets состояние связи.
        /// </summary>
        [DataMember]
        public LinkStatus LinkStatus { get; set; }

        /// <summary>
        /// Gets or sets Идентификатор-ссылка на объект <see cref="NetworkNodeDto"/>.
        /// </summary>
        [DataMember]
        public int NetworkNodeId { get; set; }

        /// <summary>
        /// Gets or sets значение причин технической связи.
        /// </summary>
        [DataMember]
        public TechnicalLinkReasons TechnicalLinkReasons { get; set; }

        /// <summary>
        /// Gets or sets дата и время последнего обновления информации о связанном узле.
        /// </summary>
        [DataMember]
        public DateTime UpdateDateTime { get; set; }
    }
}
