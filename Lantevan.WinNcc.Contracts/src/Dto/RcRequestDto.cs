namespace Lantevan.WinNcc.Contracts.Dto
{
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Attributes;

    /// <summary>
    /// Предоставляет доступ к свойствам объекта RcRequest.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.RcRequest)]
    public class RcRequestDto : BaseDto
    {
        /// <summary>
        /// Gets or sets содержимое файла.
        /// </summary>
        [DataMember]
        public byte[] Content { get; set; }

        /// <summary>
        /// Gets or sets имя файла конверта запроса.
        /// </summary>
        [DataMember]
        public string EnvelopeName { get; set; }

        /// <summary>
        /// Gets or sets имя файлов с переданым запросом.
        /// </summary>
        [DataMember]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets идентификатор узла сети, с которого получен запрос.
        /// </summary>
        [DataMember]
        public int NetworkNodeId { get; set; }
    }
}
