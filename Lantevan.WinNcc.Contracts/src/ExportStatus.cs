namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;
    using Attributes;

    /// <summary>
    /// Статус экспорта
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public enum ExportStatus
    {
        /// <summary>
        /// Экспорт объекта не выполнялся
        /// </summary>
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(RequireSending)]
        [ResourceDescription("NotExists")]
        [EnumMember]
        NoExport = 0,

        /// <summary>
        /// Объект готов к отправке
        /// </summary>
        [ExportStatusChange(Sent)]
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(SavedInFile)]
        [ExportStatusChange(RequireSending)]
        [ResourceDescription("NeedToSend")]
        [EnumMember]
        RequireSending = 1,

        /// <summary>
        /// Экспорт объекта, который был отправлен, но не был доставлен,
        /// согласно журналу отправки почтового сервера
        /// </summary>
        [ExportStatusChange(SavedInFile)]
        [ExportStatusChange(Delivered)]
        [ExportStatusChange(Processed)]
        [ExportStatusChange(Sent)]
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(RequireSending)]
        [ResourceDescription("ExportSent")]
        [EnumMember]
        Sent = 2,

        /// <summary>
        /// Объект сохранен на диск
        /// </summary>
        [ExportStatusChange(RequireSending)]
        [ExportStatusChange(Sent)]
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(Delivered)]
        [ResourceDescription("SavedToFile")]
        [ExportStatusChange(SavedInFile)]
        [EnumMember]
        SavedInFile = 3,

        /// <summary>
        /// Экспорт объекта, доставленного получателю
        /// </summary>
        [ExportStatusChange(RequireSending)]
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(Processed)]
        [ExportStatusChange(SavedInFile)]
        [ExportStatusChange(Sent)]
        [ResourceDescription("ExportDelivered")]
        [EnumMember]
        Delivered = 4,

        /// <summary>
        /// Экспорт объекта, принятого на стороне сервера
        /// </summary>
        [ExportStatusChange(SavedInFile)]
        [ExportStatusChange(Sent)]
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(RequireSending)]
        [ResourceDescription("ExportProcessed")]
        [EnumMember]
        Processed = 5,

        /// <summary>
        /// Данные требуют пересоздания пакета для следующей отправки(Error)
        /// </summary>
        [ExportStatusChange(RequireCreating)]
        [ExportStatusChange(RequireSending)]
        [EnumMember]
        [ResourceDescription("RequiredToCreate")]
        RequireCreating = 6,
        /// <summary>
        /// Ошибка создания пакета экспорта
        /// </summary>
        [EnumMember]
        Error = 7,

        /// <summary>
        /// Ошибка транспорта при отправке экспорта
        /// </summary>
        [EnumMember]
        TransportError = 8,
    }
}
