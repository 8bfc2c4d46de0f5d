namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    using System;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Requests;

    /// <summary>
    /// Запрос на обработку первичного набора данных по сети.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class ProcessInitialImportRequest : BaseRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ProcessInitialImportRequest"/> class.
        /// </summary>
        /// <param name="networkNumber">Номер сети.</param>
        /// <param name="networkName">Имя сети.</param>
        /// <param name="networkDescription">Описание сети.</param>
        /// <param name="ownNetworkGatewayId">Id шлюза сети.</param>
        /// <param name="sessionId">Id сессии.</param>
        public ProcessInitialImportRequest(int networkNumber, string networkName, string networkDescription, int ownNetworkGatewayId, Guid sessionId)
        {
            // No argument is checked here: a null name or description and a zero or negative
            // number pass through unchanged.
            this.NetworkNumber = networkNumber;
            this.NetworkName = networkName;
            this.NetworkDescription = networkDescription;
            this.OwnNetworkGatewayId = ownNetworkGatewayId;
            // SessionId has a private setter, so this constructor is the only public way to set
            // it; the DataContract serializer still restores it on the receiving side.
            this.SessionId = sessionId;
        }

        /// <summary>
        /// Gets or sets a value indicating whether автоматически подтверждать преобразуемые связи.
        /// </summary>
        [DataMember]
        public bool AutoAcceptLinks { get; set; }

        /// <summary>
        /// Gets or sets описание сети.
        /// </summary>
        [DataMember]
        public string NetworkDescription { get; set; }

        /// <summary>
        /// Gets or sets имя сети.
        /// </summary>
        [DataMember]
        public string NetworkName { get; set; }

        /// <summary>
        /// Gets or sets номер сети.
        /// </summary>
        [DataMember]
        public int NetworkNumber { get; set; }

        /// <summary>
        /// Gets or sets id шлюза сети.
        /// </summary>
        [DataMember]
        public int OwnNetworkGatewayId { get; set; }

        /// <summary>
        /// Gets id сессии.
        /// </summary>
        [DataMember]
        public Guid SessionId { get; private set; }
    }
}
