namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип связи
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public enum AssociationType
    {
        /// <summary>
        /// Связь не указана
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Связь между сетью и её объектом
        /// </summary>
        [EnumMember]
        NetworkWithNetworkObject = 1,

        /// <summary>
        /// Связь между узлом сети и другим узлом сети
        /// </summary>
        [EnumMember]
        NetworkNodeWithNetworkNode = 2,

        /// <summary>
        /// Связь между пользователем и подразделением
        /// </summary>
        [EnumMember]
        UserWithDivision = 3,

        /// <summary>
        /// Связь между подразделением и подразделением регистрации
        /// </summary>
        [EnumMember]
        UserDivisionRegistration = 4,

        /// <summary>
        /// Связь между пользователем и пользователем
        /// </summary>
        [EnumMember]
        UserWithUser = 5,

        /// <summary>
        /// Связь между шлюзом и выходом между серверами
        /// </summary>
        [EnumMember]
        InterserverChannel = 6,

        /// <summary>
        /// Связь между координатором и автоматизированным рабочим местом
        /// </summary>
        [EnumMember]
        CoordinatorWithWorkstation = 7,

        /// <summary>
        /// Связь между координатором и диапазоном туннельных адресов
        /// </summary>
        [EnumMember]
        CoordinatorWithTunnelIPRange = 8,

        /// <summary>
        /// Связь между пользователем и псевдонимом пользователя
        /// </summary>
        [EnumMember]
        UserWithUserAlias = 9,

        /// <summary>
        /// Связь между коллективами
        /// </summary>
        [EnumMember]
        Collective = 10,

        /// <summary>
        /// Связь автоматически созданого коллектива со своим шлюзом
        /// </summary>
        [EnumMember]
        MainCollective = 11,

        /// <summary>
        /// Связь задачи с подразделением регистрации
        /// </summary>
        [EnumMember]
        AppliedTaskRegistration = 12,

        /// <summary>
        /// Связь между узлом сети и группой узлов сети
        /// </summary>
        [EnumMember]
        NetworkNodeWithNetworkGroup = 13,

        /// <summary>
        /// Связь между сетью и её экспортируемым объектом
        /// </summary>
        [EnumMember]
        NetworkWithExportedObject = 14,

        /// <summary>
        /// Связь между сетью и внешней сетью
        /// </summary>
        [EnumMember]
        NetworkNetwork = 15,

        /// <summary>
        /// Связь между Координатором и настройкой межсетевого экрана
        /// </summary>
        [EnumMember]
        CoordinatorFirewallSettings = 16,

        /// <summary>
        /// Связь между АРМ и настройкой межсетевого экрана
        /// </summary>
        [EnumMember]
        WorkstationFirewallSettings = 17,

        /// <summary>
        /// Связь между узлом сети и его DNS-именем
        /// </summary>
        [EnumMember]
        DnsNameNetworkNode = 18,

        /// <summary>
        /// Связь между узлом сети и его собственным IP-адресом
        /// </summary>
        [EnumMember]
        OwnIPAddressNetworkNode = 19,

        /// <summary>
        /// Связь между узлом сети и адресом МФТП-сервера
        /// </summary>
        [EnumMember]
        NetworkNodeMftpAddress = 20,

        /// <summary>
        /// Связь между АРМ и его координатором
        /// </summary>
        [EnumMember]
        WorkstationIPCoordinator = 21,

        /// <summary>
        /// Связь между шлюзом и его собственным коллективом
        /// </summary>
        [EnumMember]
        GatewayOwnCoordinator = 22,

        /// <summary>
        /// Связь между сетевым узлом и его списком DNS-серверов
        /// </summary>
        [EnumMember]
        NetworkNodeDnsServer = 23,

        /// <summary>
        /// Связь между сетевым узлом и его списком WINS-серверов
        /// </summary>
        [EnumMember]
        NetworkNodeWinsServer = 24,

        /// <summary>
        /// Связь между шаблоном конфигурации и набором настроек на сетевом узле DNS-серверов
        /// </summary>
        [EnumMember]
        TemplateDnsServer = 25,

        /// <summary>
        /// Связь между шаблоном конфигурации и набором настроек на сетевом узле WINS-серверов
        /// </summary>
        [EnumMember]
        TemplateWinsServer = 26,

        /// <summary>
        /// Связь между узлом сети с типом Endpoint и его настройкой межсетевого экрана
        /// </summary>
        [EnumMember]
        EndpointFirewallSettings = 27,

        /// <summary>
        /// Связь между узлом Endpoint и его координатором
        /// </summary>
        [EnumMember]
        CoordinatorWithEndpoint = 28,
        /// <summary>
        /// Группа пользователей шифрмашины.
        /// </summary>
        [EnumMember]
        CiphermachineUserGroup = 29
    }
}
