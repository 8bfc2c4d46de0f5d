namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Runtime.Serialization;
    using Attributes;

    /// <summary>
    /// Типизация доменных объектов
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    [Flags]
    public enum DomainModel : long
    {
        /// <summary>
        /// Тип доменного объекта не идентифицирован
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Сеть
        /// </summary>
        [EnumMember]
        Network = 1,

        /// <summary>
        /// Координатор
        /// </summary>
        [EnumMember]
        [ResourceDescription("Coordinator")]
        Coordinator = 1 << 1,

        /// <summary>
        /// Рабочая станция (АРМ)
        /// </summary>
        [EnumMember]
        [ResourceDescription("Client")]
        Workstation = 1 << 2,

        /// <summary>
        /// Узел сети (координатор, АРМ и Endpoint)
        /// </summary>
        [EnumMember]
        NetworkNode = Coordinator | Workstation | Endpoint,

        /// <summary>
        /// Пользователь
        /// </summary>
        [EnumMember]
        [ResourceDescription("User")]
        User = 1 << 3,

        /// <summary>
        /// Подразделение
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserGroup")]
        Division = 1 << 4,

        /// <summary>
        /// Привязываемый к сети объект
        /// </summary>
        [EnumMember]
        LinkableNetworkObject = NetworkNode | User | Division,

        /// <summary>
        /// Группа узлов сети
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkGroup")]
        NetworkGroup = 1 << 5,

        /// <summary>
        /// Сетевой объект (узел сети и объединение)
        /// </summary>
        [EnumMember]
        NetworkObject = NetworkNode | NetworkGroup,

        /// <summary>
        /// Приложенная задача
        /// </summary>
        [EnumMember]
        AppliedTask = 1 << 6,

        /// <summary>
        /// Коллектив
        /// </summary>
        [EnumMember]
        Collective = LinkableNetworkObject | 1 << 7,

        /// <summary>
        /// Подразделение регистрации
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserDivisionRegistration")]
        UserDivisionRegistration = 1 << 8,

        /// <summary>
        /// Регистрация приложенной задачи
        /// </summary>
        [EnumMember]
        AppliedTaskRegistration = 1 << 9,

        /// <summary>
        /// Диапазон туннельных IP-адресов
        /// </summary>
        [EnumMember]
        TunnelIPRange = 1 << 10,

        /// <summary>
        /// Псевдоним пользователя
        /// </summary>
        [EnumMember]
        UserAlias = 1 << 11,

        /// <summary>
        /// Собственный IP-адрес узла сети
        /// </summary>
        [EnumMember]
        OwnIPAddress = 1 << 12,

        /// <summary>
        /// DNS-имя узла сети
        /// </summary>
        [EnumMember]
        DnsName = 1 << 13,

        /// <summary>
        /// Шаблон конфигурации
        /// </summary>
        [EnumMember]
        AppliedTaskTemplate = 1 << 14,

        /// <summary>
        /// Элемент шаблона конфигурации
        /// </summary>
        [EnumMember]
        AppliedTaskTemplateItem = AppliedTask | AppliedTaskTemplate | 1 << 15,

        /// <summary>
        /// Kca-сообщение Ncc
        /// </summary>
        [EnumMember]
        KcaToNcc = 1 << 16,

        /// <summary>
        /// Импортируемое содержимое
        /// </summary>
        [EnumMember]
        ImportContent = 1 << 17,

        /// <summary>
        /// Экспортируемое содержимое
        /// </summary>
        [EnumMember]
        Export = 1 << 18,

        /// <summary>
        /// Изменения связей пользователя с другими объектами
        /// </summary>
        [EnumMember]
        UsersLink = 1 << 19,

        /// <summary>
        /// Изменения связей подразделения с другими объектами
        /// </summary>
        [EnumMember]
        UserDivisionLink = 1 << 20,

        /// <summary>
        /// Изменения связей узла сети с другими объектами
        /// </summary>
        [EnumMember]
        NetworkNodesLink = 1 << 21,

        /// <summary>
        /// Пакет обновления для клиента
        /// </summary>
        [EnumMember]
        SoftwareUpdate = 1 << 22,

        /// <summary>
        /// Импортируемый пакет
        /// </summary>
        [EnumMember]
        Import = 1 << 23,

        /// <summary>
        /// Запрос/ответ на порождеине/перегенерацию ключей
        /// </summary>
        [EnumMember]
        RcRequest = 1 << 24,

        /// <summary>
        /// Ответ на порождеине/перегенерацию ключей
        /// </summary>
        [EnumMember]
        RcResponse = 1 << 25,

        /// <summary>
        /// Настройки сервера
        /// </summary>
        [EnumMember]
        ServerSettings = 1 << 26,

        /// <summary>
        /// Сообщение протокола НУЦ
        /// </summary>
        [EnumMember]
        Envelope = 1 << 27,

        /// <summary>
        /// Процедуры, используемые для СКА и НУЦ
        /// </summary>
        [EnumMember]
        RplForKca = 1 << 28,

        /// <summary>
        /// Файл лицензии
        /// </summary>
        [EnumMember]
        License = 1 << 29,

        /// <summary>
        /// Файл сертификата
        /// </summary>
        [EnumMember]
        [ResourceDescription("CertificateFile")]
        CertificateFile = 1 << 30,

        /// <summary>
        /// Создания запроса на порождений ключей для узлов сети
        /// </summary>
        [EnumMember]
        NetworkNodeKeyInfo = 1L << 31,

        /// <summary>
        /// Файл сертификата для КСА
        /// </summary>
        [EnumMember]
        KcaCertificateFile = 1L << 32,

        /// <summary>
        /// Файл для перезагрузки сервера
        /// </summary>
        [EnumMember]
        ImportFile = 1L << 33,

        /// <summary>
        /// Обезличенный системный пользователь
        /// </summary>
        [EnumMember]
        SystemUser = 1L << 34,

        /// <summary>
        /// Тип записи журнала уведомлений
        /// </summary>
        [EnumMember]
        EnvelopeRecordType = 1L << 35,

        /// <summary>
        /// Запись журнала уведомлений
        /// </summary>
        [EnumMember]
        EnvelopeRecord = 1L << 36,

        /// <summary>
        /// Запись журнала регистрации узла
        /// </summary>
        [EnumMember]
        NetworkNodeRecord = 1L << 37,

        /// <summary>
        /// Журнал уведомлений
        /// </summary>
        [EnumMember]
        EnvelopeJournal = 1L << 38,

        /// <summary>
        /// Содержимое записи журнала уведомлений
        /// </summary>
        [EnumMember]
        EnvelopeRecordContent = 1L << 39,
        
        /// <summary>
        /// Конфликт при изменянии разделяемых объектов - ключ конфликта
        /// </summary>
        [EnumMember]
        Conflict = 1L << 40,

        /// <summary>
        /// Журнал аудита
        /// </summary>
        [EnumMember]
        AuditJournal = 1L << 41,

        /// <summary>
        /// Настройка межсетевого экрана
        /// </summary>
        [EnumMember]
        FirewallSettings = 1L << 42,

        /// <summary>
        /// Участник события журнала аудита
        /// </summary>
        [EnumMember]
        AuditEventParticipant = 1L << 43,

        /// <summary>
        /// Настройки конфигурации
        /// </summary>
        [EnumMember]
        ConfigSettings = 1L << 44,

        /// <summary>
        /// Шаблон конфигурации
        /// </summary>
        [EnumMember]
        TemplateContainer = 1L << 45,
        
        /// <summary>
        /// Связь группы(База сети) с другими группами(дерево сетей)
        /// </summary>
        [EnumMember]
        NetworkGroupsLink = 1L << 46,
        
        /// <summary>
        /// Связи между узлами сети и группами узлов сети
        /// </summary>
        [EnumMember]
        NetworkGroupNodeLink = 1L << 47,

        /// <summary>
        /// Узел сети с типом DnsWinsServer
        /// </summary>
        [EnumMember]
        DnsWinsServer = DnsServer | WinsServer,

        /// <summary>
        /// Дополнительный узел (Endpoint)
        /// </summary>
        [EnumMember]
        [ResourceDescription("Endpoint")]
        Endpoint = 1L << 48,

        /// <summary>
        /// Узел сети с типом DnsServer
        /// </summary>
        [EnumMember]
        DnsServer = 1L << 49,

        /// <summary>
        /// Узел сети с типом WinsServer
        /// </summary>
        [EnumMember]
        WinsServer = 1L << 50,

        /// <summary>
        /// Сегмент DNS
        /// </summary>
        [EnumMember]
        DnsSegment = 1L << 53,

        /// <summary>
        /// Зона DNS
        /// </summary>
        [EnumMember]
        DnsZone = 1L << 54,

        /// <summary>
        /// Свободный идентификатор узла сети
        /// </summary>
        [EnumMember]
        FreeNodeIdentifier = 1L << 55,

        /// <summary>
        /// Свободный идентификатор пользователя
        /// </summary>
        [EnumMember]
        FreeUserIdentifier = 1L << 56,

        /// <summary>
        /// Канал связи
        /// </summary>
        [EnumMember]
        Channel = 1L << 57,

        /// <summary>
        /// Рабочие станции (виртуальное свойство запросов)
        /// </summary>
        [EnumMember]
        Workstations = 1L << 58,

        /// <summary>
        /// Конфликт пользователя
        /// </summary>
        [EnumMember]
        UserConflict = 1L << 59,

        /// <summary>
        /// Конфликт координатора
        /// </summary>
        [EnumMember]
        CoordinatorConflict = 1L << 60,

        /// <summary>
        /// Объекты управления сетью, события которых не журналируются
        /// </summary>
        [EnumMember]
        NetMgmt = 1L << 61
    }
}
