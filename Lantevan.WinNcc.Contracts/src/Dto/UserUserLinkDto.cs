namespace Lantevan.WinNcc.Contracts.Dto
{
    using System;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Передаваемый объект, хранящий информацию о связи между пользователями.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.UsersLink)]
    public class UserUserLinkDto : BaseDto
    {
        /// <summary>
        /// Gets or sets Идентификатор первого пользователя в связи.
        /// </summary>
        [DataMember]
        public int FirstLinkedUser { get; set; }

        /// <summary>
        /// Gets or sets состояние связи.
        /// </summary>
        [DataMember]
        public LinkStatus LinkStatus { get; set; }

        /// <summary>
        /// Gets or sets Идентификатор второго пользователя в связи.
        /// </summary>
        [DataMember]
        public int SecondLinkedUser { get; set; }

        /// <summary>
        /// Gets or sets дата и время последнего обновления информации о связи.
        /// </summary>
        [DataMember]
        public DateTime UpdateDateTime { get; set; }
    }
}
