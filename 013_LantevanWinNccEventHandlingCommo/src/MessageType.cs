namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип сообщения
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public enum MessageType
    {
        /// <summary>
        /// Неизвестен
        /// </summary>
        [EnumMember]
        Unknown = 0,

        /// <summary>
        /// Информация
        /// </summary>
        [EnumMember]
        Information = 1,

        /// <summary>
        /// Ошибка
        /// </summary>
        [EnumMember]
        Error = 2,

        /// <summary>
        /// Сообщение об ошибке валидации
        /// </summary>
        [EnumMember]
        ValidationMessage = 3,
        
        /// <summary>
        /// Ошибка проверки загрузки лицензии
        /// </summary>
        [EnumMember]
        License = 4,
        
        /// <summary>
        /// Ошибка целостности аудита
        /// </summary>
        [EnumMember]
        AuditIntegrityError = 5,
        
        /// <summary>
        /// Ошибка блокировки
        /// </summary>
        [EnumMember]
        BlockError = 6,

        /// <summary>
        /// Создан новый узел сети
        /// </summary>
        [EnumMember]
        NewNetworkNodeCreated = 7,

        /// <summary>
        /// Применение шаблонов завершилось с ошибками
        /// </summary>
        [EnumMember]
        ApplyTemplateWithErrors = 8,

        /// <summary>
        /// Ошибка формирования отчета о структуре Сети
        /// </summary>
        [EnumMember]
        NetworkReportStructureError = 9
    }
}
