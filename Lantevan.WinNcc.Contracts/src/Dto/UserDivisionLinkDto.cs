namespace Lantevan.WinNcc.Contracts.Dto
{
    using System;
    using System.Runtime.Serialization;
    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Передаваемый объект, хранящий информацию о связи между пользователем и подразделением.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.UserDivisionLink)]
    [DtoValidationOptions(DomainModel.UserDivisionLink)]
    public class UserDivisionLinkDto : BaseDto
    {
        /// <summary>
        /// Gets or sets Идентификатор подразделения в связи.
        /// </summary>
        [DataMember]
        public int DivisionId { get; set; }

        /// <summary>
        /// Gets or sets состояние связи.
        /// </summary>
        [DataMember]
        public LinkStatus LinkStatus { get; set; }

        /// <summary>
        /// Gets or sets дата и время последнего обновления информации о подразделении.
        /// </summary>
        [DataMember]
        public DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// Gets or sets Идентификатор пользователя в связи.
        /// </summary>
        [DataMember]
        public int UserId { get; set; }
    }
}
