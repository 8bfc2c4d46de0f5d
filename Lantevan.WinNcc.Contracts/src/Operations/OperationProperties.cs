namespace Lantevan.WinNcc.Contracts.Operations
{
    using System;

    /// <summary>
    /// Описывает возможные свойства для служебных операций.
    /// </summary>
    /// <remarks>
    /// Класс актуален как для свойств выполняемых операций, так и для тех, которые должны быть сгенерированы
    /// в результате выполненных задач в рамках АРМа и NccServer.
    /// </remarks>
    [Serializable]
    public class OperationProperties
    {
        /// <summary>
        /// Описывает свойство IP-адресов.
        /// </summary>
        public const string IpAddresses = "IpAddresses";

        /// <summary>
        /// Свойство AppliedTask отвечает за состояние применения задачи - применена или нет.
        /// </summary>
        public const string AppliedTask = "AppliedTask";

        /// <summary>
        /// Свойство AssociationType отвечает за тип связи между узлами: доверенные, инф. обмен доверенный или инф. 
        /// обмен смежно-недоверенный.
        /// </summary>
        public const string AssociationType = "AssociationType";

        /// <summary>
        /// Свойство AutoAcceptLink отвечает за автоматическое добавление в доверенную связь всех связей.
        /// </summary>
        public const string AutoAcceptLink = "AutoAcceptLink";

        /// <summary>
        /// Свойство Code представляет код.
        /// </summary>
        public const string Code = "Code";

        /// <summary>
        /// Свойство CrlFiles представляет файлы СОС.
        /// </summary>
        public const string CrlFiles = "CrlFiles";

        /// <summary>
        /// Свойство Coordinator отвечает за номер семейства координаторов на узле.
        /// </summary>
        public const string Coordinator = "Coordinator";

        /// <summary>
        /// Свойство CoordinatorNumber представляет номер координатора.
        /// </summary>
        public const string CoordinatorNumber = "CoordinatorNumber";

        /// <summary>
        /// Свойство CollectiveTypeIdentifier представляет значение, по которому происходит серверная фильтрация сетей.
        /// </summary>
        public const string CollectiveTypeIdentifier = "CollectiveTypeIdentifier";

        /// <summary>
        /// Свойство Description представляет описание объекта.
        /// </summary>
        public const string Description = "Description";

        /// <summary>
        /// Свойство Division представляет соединение.
        /// </summary>
        public const string Division = "Division";

        /// <summary>
        /// Свойство DnsNames описывает доменные имена сетевых узлов.
        /// </summary>
        public const string DnsNames = "DnsNames";

        /// <summary>
        /// Свойство Network отвечает за сеть.
        /// </summary>
        public const string Network = "Network";

        /// <summary>
        /// Свойство NetworkNode отвечает за наименование сетевого узла.
        /// </summary>
        public const string NetworkNode = "NetworkNode";

        /// <summary>
        /// Свойство FirstCollectiveNumber представляет номер первого объекта в межсетевой связи.
        /// </summary>
        public const string FirstСollectiveNumber = "FirstCollectiveNumber";

        /// <summary>
        /// Свойство FirstNetworkNode отвечает за номер первого сетевого узла.
        /// </summary>
        public const string FirstNetworkNode = "FirstNetworkNode";

        /// <summary>
        /// Свойство FirstObject описывает первый объект в узле или в сети
        /// </summary>
        public const string FirstObject = "FirstObject";

        /// <summary>
        /// Свойство FirstObjectName описывает название первого объекта в меж. сетевой связи.
        /// </summary>
        public const string FirstObjectName = "FirstObjectName";

        /// <summary>
        /// Свойство FirstUser описывает первого пользователя по списку.
        /// </summary>
        public const string FirstUser = "FirstUser";

        /// <summary>
        /// Свойство FirnType описывает тип связи (имеет то же значение, что и AssociationType).
        /// </summary>
        public const string FirnType = "AssociationType";

        /// <summary>
        /// Свойство Id представляет ID объекта.
        /// </summary>
        /// <remarks>
        /// Пустой идентификатор <see cref="Guid.Empty"/> указывает, что идентификатор не используется.
        /// В некоторых случаях его использование прерывает формирование задачи. Это необходимо учитывать при создании операций.
        /// </remarks>
        public const string Id = "Id";

        /// <summary>
        /// Свойство FirewallSettings представляет файл параметров файерволла.
        /// </summary>
        public const string FirewallSettings = "FirewallSettings";

        /// <summary>
        /// Свойство FirewallSettingsContent отвечает за содержимое настроек файерволла.
        /// </summary>
        public const string FirewallSettingsContent = "FirewallSettingsContent";

        /// <summary>
        /// Отвечает за идентификатор внутренней сети, необходимый для связи координаторов с ПК АРМ.
        /// </summary>
        public const string InnerNetworkIdentifier = "InnerNetworkIdentifier";

        /// <summary>
        /// Свойство IpAdressesServer представляет ip-адреса серверов.
        /// </summary>
        public const string IpAdressesServer = "IpAdressesServer";

        /// <summary>
        /// Свойство IsOpen отвечает за признак открытости.
        /// </summary>
        public const string IsOpen = "IsOpen";

        /// <summary>
        /// Свойство IsOwnNetwork отвечает за то, что узел находится в собственном контроле.
        /// </summary>
        public const string IsOwnNetwork = "IsOwnNetwork";

        /// <summary>
        /// Свойство IsTemplate отвечает за является ли операция шаблоном.
        /// </summary>
        public const string IsTemplate = "IsTemplate";

        /// <summary>
        /// Свойство License представляет принадлежность к лицензии версии 2.x.
        /// </summary>
        public const string License = "License";

        /// <summary>
        /// Указывает на то, что созданный туннель является зависимым.
        /// </summary>
        public const string DependentNetwork = "DependentNetwork";

        /// <summary>
        /// Свойство LicenseVersion представляет версию лицензии.
        /// </summary>
        public const string LicenseVersion = "LicenseVersion";

        /// <summary>
        /// Отвечает за статус связи - доверенная, нет связи, подача заявки.
        /// </summary>
        public const string LinkStatus = "LinkStatus";

        /// <summary>
        /// Свойство LinkUsersOnMainCollectives описывает связь пользователей на межсетевой связи.
        /// </summary>
        public const string LinkUsersOnMainCollectives = "LinkUsersOnMainCollectives";

        /// <summary>
        /// Свойство LinkableNetworkObject описывает тип объекта в сетевой связи: сеть или узел.
        /// </summary>
        public const string LinkableNetworkObject = "LinkableNetworkObject";

        /// <summary>
        /// Свойство IPLIR представляет признак IPLIR.
        /// </summary>
        public const string IPLIR = "IPLIR";

        /// <summary>
        /// Максимальная версия <see cref="TaskVersion"/> задачи.
        /// </summary>
        public const string MaximumVersion = "MaxVer";

        /// <summary>
        /// Свойство MergingFlag отвечает за флаг слияния секретных ключей на узле.
        /// </summary>
        public const string MergingFlag = "MergingFlag";

        /// <summary>
        /// Свойство MftpAddress представляет адрес сервера MFTP.
        /// </summary>
        public const string MftpAddress = "MftpAddress";

        /// <summary>
        /// Свойство Name представляет имя объекта.
        /// </summary>
        public const string Name = "Name";

        /// <summary>
        /// Свойство NumberInsideNetwork представляет номер объекта внутри сети.
        /// </summary>
        public const string NumberInsideNetwork = "NumberInsideNetwork";

        /// <summary>
        /// Свойство NumberOnCoordinator представляет номер объекта на координаторе.
        /// </summary>
        public const string NumberOnCoordinator = "NumberOnCoordinator";

        /// <summary>
        /// Свойство Number представляет номер объекта.
        /// </summary>
        public const string Number = "Number";

        /// <summary>
        /// Свойство OpenInternetServerSign отвечает за признак сервера открытого Интернета.
        /// </summary>
        public const string OpenInternetServerSign = "OpenInternetServerSign";

        /// <summary>
        /// Свойство OwnGateCoordinator отвечает за признак G-координатора внутри своей межсетевой связи.
        /// </summary>
        public const string OwnGateCoordinator = "OwnGateCoordinator";

        /// <summary>
        /// Свойство P7SFiles описывает принадлежность к лицензии версии 4 и выше.
        /// </summary>
        public const string P7SFiles = "P7SFiles";

        /// <summary>
        /// Свойство PermissionLevel отвечает за уровень доступа.
        /// </summary>
        public const string PermissionLevel = "PermissionLevel";

        /// <summary>
        /// Свойство PolicyManagerNodeIds отвечает за идентификаторы узлов центра управления политиками.
        /// </summary>
        public const string PolicyManagerNodeIds = "PolicyManagerNodeIds";

        /// <summary>
        /// Свойство SecondCollectiveNumber представляет номер второго объекта в межсетевой связи.
        /// </summary>
        public const string SecondCollectiveNumber = "SecondCollectiveNumber";

        /// <summary>
        /// Свойство SecondNetworkNode отвечает за номер второго сетевого узла.
        /// </summary>
        public const string SecondNetworkNode = "SecondNetworkNode";

        /// <summary>
        /// Свойство SecondObject описывает второй объект в узле или в сети
        /// </summary>
        public const string SecondObject = "SecondObject";

        /// <summary>
        /// Свойство SecondObjectName описывает название второго объекта в меж. сетевой связи.
        /// </summary>
        public const string SecondObjectName = "SecondObjectName";

        /// <summary>
        /// Свойство SecondUser описывает второго пользователя по списку.
        /// </summary>
        public const string SecondUser = "SecondUser";

        /// <summary>
        /// Свойство SmtpAddress представляет адрес сервера SMTP.
        /// </summary>
        public const string SmtpAddress = "SmtpAddress";

        /// <summary>
        /// Свойство SoftwareType отвечает за тип ПО - АРМ или NccServer.
        /// </summary>
        public const string SoftwareType = "SoftwareType";

        /// <summary>
        /// Свойство SpecialSymbol представляет имя для специального символа.
        /// </summary>
        public const string SpecialSymbol = "SpecialSymbol";

        /// <summary>
        /// Свойство TrlFiles представляет файлы TSL.
        /// </summary>
        public const string TrlFiles = "TrlFiles";

        /// <summary>
        /// Свойство TrustedGateCoordinator отвечает за признак G-координатора между сетями.
        /// </summary>
        public const string TrustedGateCoordinator = "TrustedGateCoordinator";

        /// <summary>
        /// Свойство User представляет имя пользователя.
        /// </summary>
        public const string User = "User";

        /// <summary>
        /// Свойство UserAliases представляет псевдонимы пользователя.
        /// </summary>
        public const string UserAliases = "UserAliases";

        /// <summary>
        /// Свойство TunnelsCount отвечает за количество туннелей. 
        /// </summary>
        public const string TunnelsCount = "TunnelsCount";

        /// <summary>
        /// Свойство Variant представляет собой вариант режима доступа для привелегии.
        /// </summary>
        public const string Variant = "Variant";

        /// <summary>
        /// Свойство VipNetTerminalSettings отвечает за настройки ПВД.
        /// </summary>
        public const string VipNetTerminalSettings = "VipNetTerminalSettings";

        /// <summary>
        /// Свойство DelaySave можно использовать, когда нет возможности использовать транзакции для задачи.
        /// </summary>
        public const string DelaySave = "DelaySave";

        /// <summary>
        /// Свойство RegisterDefaultRoles отвечает за назначения роли по умолчанию на вновь созданном абонентском пункте.
        /// </summary>
        public const string RegisterInDefaultRoles = "RegisterInDefaultRoles";

        /// <summary>
        /// Описывает свойство операции 'Признак удаления настроек для межсетевого взаимодействия'.
        /// </summary>
        public static string DeleteFirewallSettings = "DeleteFirewallSettings";

        /// <summary>
        /// Описывает свойство для описания удаляемого DNS-сервера.
        /// </summary>
        public static string DnsServerDeleted = "DnsServerDeleted";
        /// <summary>
        /// This key's text is "DnsServer", singular, while the member is plural. The stored name is
        /// what gets matched, so the text must not change even if the member is renamed. The
        /// neighbouring DnsServerDeleted, DeleteFirewallSettings, Tunnels and DnsResolving are
        /// static fields, not constants. Their values are read at run time, so unlike this constant
        /// they cannot be used in switch case labels, attribute arguments or other constant
        /// expressions. DnsResolving's text is "DnsResloving" with the letters as written; any
        /// lookup must use that exact text rather than the member name. Also keep in mind that
        /// FirnType and AssociationType share the text "AssociationType", so they address the same
        /// entry in any dictionary keyed by these values.
        /// </summary>
        public const string DnsServers = "DnsServer";

        /// <summary>
        /// Описывает свойство для описания удаляемого WINS-сервера.
        /// </summary>
        public static string WinsServerDeleted = "WinsServerDeleted";
        /// <summary>
        /// Like DnsServers, this key's text is singular ("WinsServer") while the member name is
        /// plural, and the stored text is what other parts of the program match on.
        /// WinsServerDeleted next to it is a static field, so it is not a compile-time constant and
        /// cannot appear where a constant expression is required.
        /// </summary>
        public const string WinsServers = "WinsServer";

        /// <summary>
        /// Описывает свойство для описания IP, с которых нужно удалить данные формуляра в конфиг-файлы.
        /// </summary>
        public const string RemoveOldData = "RemoveOldData";

        /// <summary>
        /// Описывает свойство туннелей.
        /// </summary>
        public static string Tunnels = "Tunnels";

        /// <summary>
        /// Описывает свойство для операции разрешения доменных имен.
        /// </summary>
        public static string DnsResolving = "DnsResloving";
    }
}
