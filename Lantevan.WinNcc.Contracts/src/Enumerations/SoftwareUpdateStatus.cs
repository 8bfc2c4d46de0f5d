using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Результат отправки программного обновления.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum SoftwareUpdateStatus
    {
        /// <summary>
        /// Неизвестный.
        /// </summary>
        [EnumMember]
        [ResourceDescription("Unknown")]
        None,

        /// <summary>
        /// Отправлено.
        /// </summary>
        [EnumMember]
        [ResourceDescription("Sent")]
        Sent,

        /// <summary>
        /// Доставлено.
        /// </summary>
        [EnumMember]
        [ResourceDescription("Delivered")]
        Delivered,

        /// <summary>
        /// Принято.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UpdateFinished")]
        ReceivedUpdate,

        /// <summary>
        /// Не принято.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UpdateFailed")]
        NotReceivedUpdate,

        /// <summary>
        /// Искажено.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UpdateDistortion")]
        Distortion,

        /// <summary>
        /// Отсутствует ключ подписи.
        /// </summary>
        [EnumMember]
        [ResourceDescription("NoKey")]
        NoKey,

        /// <summary>
        /// Несовместимо с конфигурацией.
        /// </summary>
        [EnumMember]
        [ResourceDescription("Incompatible")]
        Incompatible,
    }
}
