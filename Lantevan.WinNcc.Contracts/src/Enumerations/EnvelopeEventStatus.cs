/*
 * Delivery and processing statuses of an envelope, exchanged over the data contract, where
 * DataContractSerializer writes enum members by name, so renaming a member changes the wire form.
 * ResourceDescription gives each status a resource key for its display text.
 * EnvelopeStatusDescription lists the EnvelopeType values a status belongs to:
 * DirectoriesKeysInformation, SoftwareUpdate and Crl share values 3 to 6; Import alone takes 8 to
 * 11; Rpl and Certificate share 12 to 14. Accepted is the only status listed for Rpl, Certificate
 * and Import together. None and NotDelivered list no envelope type, and EnvelopeType.Receipt
 * appears in no list.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// статус доставки/обработки конверта
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum EnvelopeEventStatus : int
    {
        /// The none
        [EnumMember] [ResourceDescription("Unknown")]
        None = 0,
        /// отправлен
        [EnumMember] [ResourceDescription("NotDelivered")]
        NotDelivered = 1,
        /// доставлен
        [EnumMember] [ResourceDescription("Delivered")] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Export, EnvelopeType.Crl })]
        Delivered = 2,
        /// обновление завершено
        [EnumMember] [ResourceDescription("UpdateFinished")] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Crl })]
        ReceivedUpdate = 3,
        /// <summary>
        /// The failure counterpart of ReceivedUpdate: it lists the same three envelope types,
        /// DirectoriesKeysInformation, SoftwareUpdate and Crl, and uses the resource key
        /// "UpdateFailed". Unlike its neighbours it has no doc comment, and its attributes are in a
        /// different order. Attribute order has no effect on the member or its value, which stays
        /// 4. That keeps the numbering contiguous from None at 0 to IncompatibleSoftwareUpdate at
        /// 20. The two statuses after it are narrower: IncompatibleRole applies only to
        /// DirectoriesKeysInformation, and IncompatibleSoftwareUpdate only to SoftwareUpdate.
        /// </summary>
        [EnumMember]
        [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Crl })]
        [ResourceDescription("UpdateFailed")]
        NotReceivedUpdate = 4,
        /// ошибка целостности
        [EnumMember] [ResourceDescription("Distortion")] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Crl })]
        Distortion = 5,
        /// ключ не принят
        [EnumMember] [ResourceDescription("NotAccepted")] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Crl })]
        NoKey = 6,
        /// Отправлен
        [EnumMember] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Export, EnvelopeType.DirectoriesKeysInformation, EnvelopeType.SoftwareUpdate, EnvelopeType.Crl })] [ResourceDescription("Sent")]
        Sent = 7,
        /// обработан
        [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Import })] [EnumMember] [ResourceDescription("Processed")]
        Processed = 8,
        /// не обработан
        [ResourceDescription("NotProcessed")] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Import })] [EnumMember]
        NotProcessed = 9,
        /// не принят (отказано в обработке)
        [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Import })] [EnumMember] [ResourceDescription("Rejected")]
        Rejected = 10,
        /// ошибка данных
        [EnumMember] [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Import })] [ResourceDescription("IncorrectData")]
        ErrorData = 11,
        /// удален
        [ResourceDescription("DeletedInNcc")][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl, EnvelopeType.Certificate })][EnumMember]
        DeletedInNCC = 12,
        /// ожидание
        [ResourceDescription("ProcessedWaitingAnswerFromKCA")][EnumMember][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl, EnvelopeType.Certificate })]
        WaitingKCA = 13,
        /// отклонен
        [ResourceDescription("RejectedInKca")][EnumMember][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl, EnvelopeType.Certificate })]
        RejectedInKCA = 14,
        /// запись сертификатов
        [EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Certificate })][EnumMember][ResourceDescription("CertificateSent")]
        Published = 15,
        /// ответ по запросу
        [EnumMember][ResourceDescription("AnswerSent")][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl })]
        SendAnswer = 16,
        /// принят
        [ResourceDescription("Accepted")][EnumMember][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl, EnvelopeType.Certificate, EnvelopeType.Import})]
        Accepted = 17,
        /// запрос не может быть обработан
        [EnumMember][ResourceDescription("RequestCannotBeProcessed")][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.Rpl })]
        RequestCannotBeProcessed = 18,
		/// конверт обновления не совместим с узлом
		[EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.DirectoriesKeysInformation })]
		[EnumMember][ResourceDescription("IncompatibleRole")]
		IncompatibleRole = 19,
        /// конверт обновления не совместим с узлом
        [ResourceDescription("IncompatibleSoftwareUpdate")][EnumMember][EnvelopeStatusDescription(EnvelopeTypes = new[] { EnvelopeType.SoftwareUpdate })]
        IncompatibleSoftwareUpdate = 20
	}
}
