namespace Lantevan.WinNcc.Contracts.Dto
{
    using System;
    using System.Runtime.Serialization;

    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Interfaces;

    /// <summary>
    /// Предоставляет доступ к свойствам объекта <see cref="ISystemUser"/>.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [DtoDomainType(DomainType = DomainModel.SystemUser)]
    public class SystemUserDto : NamedDto
    {
        /// <summary>
        /// Gets or sets описание пользователя.
        /// </summary>
        [DataMember]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets дата последнего изменения пароля.
        /// </summary>
        [DataMember]
        public DateTime LastChangePasswordDate { get; set; }

        /// <summary>
        /// Gets or sets признак необходимости в начале смены пароля.
        /// </summary>
        [DataMember]
        public bool ShouldChangePasswordAfterAuthorisation { get; set; }
    }
}
