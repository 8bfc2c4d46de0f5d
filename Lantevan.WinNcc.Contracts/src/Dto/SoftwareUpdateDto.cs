namespace Lantevan.WinNcc.Contracts.Dto
{
    using System;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Attributes;

    /// <summary>
    /// Предоставляет доступ к свойствам объекта SoftwareUpdate.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.SoftwareUpdate)]
    [DtoValidationOptions(DomainModel.SoftwareUpdate)]
    public class SoftwareUpdateDto : BaseDto
    {
        /// <summary>
        /// Gets or sets дата, когда был записан в базу файл обновления ПО.
        /// </summary>
        [DataMember]
        public DateTime? DateUpdated { get; set; }

        /// <summary>
        /// Gets or sets имя файла обновления ПО.
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets значение типа обновленного ПО.
        /// </summary>
        [DataMember]
        public SoftwareUpdateType SoftwareUpdateType { get; set; }

        /// <summary>
        /// Gets or sets версия типа ПО в текстовом представлении.
        /// </summary>
        [DataMember]
        public string Version { get; set; }
    }
}
