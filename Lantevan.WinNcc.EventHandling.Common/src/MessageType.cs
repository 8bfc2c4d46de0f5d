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
        NetworkReportStructureError = 9,

        /// <summary>
        /// Предупреждение
        /// </summary>
        [EnumMember]
        Warning = 10,

        /// <summary>
        /// Операция отменена
        /// </summary>
        [EnumMember]
        OperationCanceled = 11,

        /// <summary>
        /// Ошибка внешнего приложения
        /// </summary>
        [EnumMember]
        ExternalApplicationError = 12,

        /// <summary>
        /// Ошибка подключения к LDAP
        /// </summary>
        [EnumMember]
        LdapConnectionError = 13,

        /// <summary>
        /// Доступность сервера
        /// </summary>
        [EnumMember]
        ServerAvailability = 14,

        /// <summary>
        /// Импорт не содержит изменений
        /// </summary>
        [EnumMember]
        ImportNoChanges = 15,

        /// <summary>
        /// Разорванное соединение восстановлено
        /// </summary>
        [EnumMember]
        BrokenConnectionRestored = 16,

        /// <summary>
        /// Не удалось получить версию сервера
        /// </summary>
        [EnumMember]
        UnableToGetServerVersion = 17,

        /// <summary>
        /// Операция выполнена успешно
        /// </summary>
        [EnumMember]
        OperationSucceeded = 18,

        /// <summary>
        /// Начало настройки созданного объекта
        /// </summary>
        [EnumMember]
        ConfigurationStart = 19,

        /// <summary>
        /// Координаты объектов совпадают
        /// </summary>
        [EnumMember]
        ObjectCoordinatesAreEqual = 20,

        /// <summary>
        /// Свойства узла переданы с узла распространения
        /// </summary>
        [EnumMember]
        PropertiesOverridedByDistributionNode = 21,

        /// <summary>
        /// Требуется проверить свойства новых узлов во всех открытых сетях
        /// </summary>
        [EnumMember]
        NeedToCheckPropertiesInAllOpenNetworks = 22,
    }
}
