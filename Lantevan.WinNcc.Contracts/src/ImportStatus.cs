namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;
    using Attributes;

    /// <summary>
    /// Статус импорта
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public enum ImportStatus
    {
        /// <summary>
        /// Объект не был импортирован
        /// </summary>
        [ImportStatusChange(RequireProcessing)]
        [ResourceDescription("NotExists")]
        [ImportStatusChange(ErrorData)]
        [EnumMember]
        [ImportStatusChange(Accepted)]
        NoImport = 0,

        /// <summary>
        /// Объект готов к обработке
        /// </summary>
        [ImportStatusChange(ErrorData)]
        [ResourceDescription("ReadyToProcess")]
        [ImportStatusChange(Rejected)]
        [ImportStatusChange(Accepted)]
        [ImportStatusChange(RequireProcessing)]
        [EnumMember]
        RequireProcessing = 1,

        /// <summary>
        /// Объект содержит некорректные данные
        /// </summary>
        [ImportStatusChange(ErrorData)]
        [ResourceDescription("IncorrectData")]
        [ImportStatusChange(Accepted)]
        [ImportStatusChange(RequireProcessing)]
        [EnumMember]
        ErrorData = 2,

        /// <summary>
        /// Объект был успешно импортирован
        /// </summary>
        [ImportStatusChange(ErrorData)]
        [ResourceDescription("ImportAccepted")]
        [ImportStatusChange(RequireProcessing)]
        [EnumMember]
        [ImportStatusChange(Accepted)]
        Accepted = 3,

        /// <summary>
        /// Объект был отклонен
        /// </summary>
        [ImportStatusChange(ErrorData)]
        [ResourceDescription("ImportRejected")]
        [ImportStatusChange(Accepted)]
        [ImportStatusChange(RequireProcessing)]
        [EnumMember]
        Rejected = 4
    }
}
