using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Перечисление типов событий аудита.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum AuditEventType
    {
        /// <summary>
        /// Дефолтное значение.
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Добавление координатора.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CoordinatorAdding")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsAddition)]
        CoordinatorAddition = 1,

        /// <summary>
        /// Добавление клиента.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ClientAdding")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsAddition)]
        WorkstationAddition = 2,

        /// <summary>
        /// Добавление пользователя.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserAdding")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsAddition)]
        UserAddition = 3,

        /// <summary>
        /// Добавление отдела.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserGroupAdding")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsAddition)]
        DivisionAddition = 4,

        /// <summary>
        /// Удаление координатора.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CoordinatorDelete")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsDeletion)]
        CoordinatorDeletion = 5,

        /// <summary>
        /// Удаление клиента.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ClientDelete")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsDeletion)]
        WorkstationDeletion = 6,

        /// <summary>
        /// Удаление пользователя.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserDelete")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsDeletion)]
        UserDeletion = 7,

        /// <summary>
        /// Удаление отдела.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserGroupDelete")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkObjectsDeletion)]
        DivisionDeletion = 8,

        /// <summary>
        /// Добавление пользователя на сетевой узел.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddUserOnNetworkNodes")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        UserToNetworkNodeAddition = 9,

        /// <summary>
        /// Переименование пользователя.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RenameUser")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        UserRename = 10,

        /// <summary>
        /// Переименование отдела.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RenameUserGroup")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        DivisionRename = 11,

        /// <summary>
        /// Добавление пользователя в отдел.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddUserToUserGroup")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        [MainAuditEvent(DomainModel.User, AssociationType.UserDivisionRegistration, DomainEventType.Added)]
        UserToDivisionAddition = 12,

        /// <summary>
        /// Удаление пользователя с сетевого узла.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteUserFromNetworkNodes")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        UserFromNetworkNodeDeletion = 13,

        /// <summary>
        /// Удаление пользователя из отдела.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteUserFromUserGroup")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        [MainAuditEvent(DomainModel.User, AssociationType.UserDivisionRegistration, DomainEventType.Deleted)]
        UserFromDivisionDeletion = 14,
        
        /// <summary>
        /// Добавление сущностей на узел сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddUsersOnNetworkNode")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.Collective, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.Collective, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.Collective, DomainEventType.Added)]
        UsersToNetworkNodeAddition = 17,

        /// <summary>
        /// Удаление сущностей из узла сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteUsersFromNetworkNode")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.Collective, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.Collective, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.Collective, DomainEventType.Deleted)]
        UsersFromNetworkNodeDeletion = 18,

        /// <summary>
        /// Изменение псевдонимов пользователя.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserAliasesChange")]
        [AuditEventTypeDescription(AuditEventGroup.UsersAndDivisionsManagement)]
        [MainAuditEvent(DomainModel.User, AssociationType.UserWithUserAlias, DomainEventType.Added)]
        UserAliasesChange = 19,

        /// <summary>
        /// Переименование сетевой группы.
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkGroupRename")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkGroupRename = 20,

        /// <summary>
        /// Добавление сетевых узлов в сетевую группу.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkNodesToNetworkGroup")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkNodesToGroupAddition = 21,

        /// <summary>
        /// Удаление сетевых узлов из сетевой группы.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteNetworkNodesFromNetworkGroup")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkNodesFromGroupDeletion = 22,

        /// <summary>
        /// Добавление сетевого узла в сетевые группы.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkNodeToNetworkGroups")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkNodeToGroupsAddition = 23,

        /// <summary>
        /// Удаление сетевого узла из сетевых групп.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteNetworkNodeFromNetworkGroups")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkNodeFromGroupsDeletion = 24,

        /// <summary>
        /// Удаление сетевой группы.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteNetworkGroup")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkGroupDeletion = 25,

        /// <summary>
        /// Добавление сетевой группы.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkGroup")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkGroupsManagement)]
        NetworkGroupAddition = 26,

        /// <summary>
        /// Добавление связи между координатором, рабочей станцией, узлом безопасности, сетевым узлом.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkNodeLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkNodeLinkAddition = 27,

        /// <summary>
        /// Удаление связи между координатором, рабочей станцией, узлом безопасности, сетевым узлом.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteNetworkNodeLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkNodeLinkDeletion = 28,

        /// <summary>
        /// Добавление связи между пользователем, рабочей станцией, узлом безопасности.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddUserLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        UserLinkAddition = 29,

        /// <summary>
        /// Удаление связи между пользователем, рабочей станцией, узлом безопасности.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteUserLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        UserLinkDeletion = 30,

        /// <summary>
        /// Изменение статуса связи клиента и координатора (для существующих связей).
        /// </summary>
        [EnumMember]
        [ResourceDescription("ModifyNetworkNodeLinkStatus")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        UserLinkStatusChange = 31,

        /// <summary>
        /// Добавление связи между пользователем и группой пользователей.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddLinkWithUserGroup")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        UserLinkToDivisionAddition = 32,

        /// <summary>
        /// Удаление связи между пользователем и группой.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteLinkWithUserGroup")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        UserLinkToDivisionDeletion = 33,

        /// <summary>
        /// Добавление межсерверного канала.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddInterserverChannel")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        InterserverChanelAddition = 34,

        /// <summary>
        /// Удаление межсерверного канала.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteInterserverChannel")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        InterserverChanelDeletion = 35,

        /// <summary>
        /// Изменение имени сетевого узла (координатор, рабочая станция).
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkNodeNameChange")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        NetworkNodeNameChange = 36,

        /// <summary>
        /// Изменение координатора клиента.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ChangeClientCoordinator")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithWorkstation, DomainEventType.Added, DomainModel.Workstation)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithWorkstation, DomainEventType.Deleted, DomainModel.Workstation)]
        WorkstationsCoordinatorChange = 37,

        /// <summary>
        /// Изменение адреса сетевого узла (ViPNet, MFTP-адреса, порты сетевого узла).
        /// </summary>
        [ResourceDescription("ChangeAddressSettingsInOuterNetworks")]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.NetworkNodeMftpAddress, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.NetworkNodeMftpAddress, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.NetworkNodeMftpAddress, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.NetworkNodeMftpAddress, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.OwnIPAddressNetworkNode, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.DnsNameNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.DnsNameNetworkNode, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.DnsNameNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.DnsNameNetworkNode, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.DnsNameNetworkNode, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.DnsNameNetworkNode, DomainEventType.Deleted)]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [EnumMember]
        NetworkNodeAdressParametersChange = 38,

        /// <summary>
        /// Изменение параметров межсетевого экрана в параметрах узла безопасности.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ChangeFirewallSettings")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.EndpointFirewallSettings, DomainEventType.Deleted, DomainModel.Endpoint)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.WorkstationFirewallSettings, DomainEventType.Added, DomainModel.Workstation)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorFirewallSettings, DomainEventType.Added, DomainModel.Coordinator)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.EndpointFirewallSettings, DomainEventType.Added, DomainModel.Endpoint)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.WorkstationFirewallSettings, DomainEventType.Deleted, DomainModel.Workstation)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorFirewallSettings, DomainEventType.Deleted, DomainModel.Coordinator)]
        OwnFirewallSettingsChange = 39,

        /// <summary>
        /// Изменение IP-адреса сервера.
        /// </summary>
        [ResourceDescription("ChangeIPAddressServerForClient")]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.WorkstationIPCoordinator, DomainEventType.Added, DomainModel.Workstation)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.WorkstationIPCoordinator, DomainEventType.Deleted, DomainModel.Workstation)]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [EnumMember]
        WorkstationIPServerChange = 41,

        /// <summary>
        /// Добавление роли на сетевой узел.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddRoleToNetworkNode")]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.AppliedTaskRegistration, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.AppliedTaskRegistration, DomainEventType.Added)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.AppliedTaskRegistration, DomainEventType.Added)]
        [AuditEventTypeDescription(AuditEventGroup.RolesManagement)]
        RoleToNetworkNodeAddition = 42,

        /// <summary>
        /// Удаление роли с сетевого узла.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteRoleFromNetworkNode")]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.AppliedTaskRegistration, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.AppliedTaskRegistration, DomainEventType.Deleted)]
        [MainAuditEvent(DomainModel.Workstation, AssociationType.AppliedTaskRegistration, DomainEventType.Deleted)]
        [AuditEventTypeDescription(AuditEventGroup.RolesManagement)]
        RoleFromNetworkNodeDeletion = 43,

        /// <summary>
        /// Изменение свойств роли на сетевом узле.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ChangeRoleSettingsOnNetworkNode")]
        [AuditEventTypeDescription(AuditEventGroup.RolesManagement)]
        RolePropertiesOnNetworkNodeChange = 46,

        /// <summary>
        /// Создание словаря (отчуждение на КСЗ; отчуждения на рабочей станции).
        /// </summary>
        [EnumMember]
        [ResourceDescription("DictionaryCreation")]
        [AuditEventTypeDescription(AuditEventGroup.KeyInformationManagement)]
        DictionariesAddition = 48,

        /// <summary>
        /// Отправка словаря и ключевой информации сетевому узлу
        /// </summary>
        [EnumMember]
        [ResourceDescription("DictionaryAndKeysSend")]
        [AuditEventTypeDescription(AuditEventGroup.KeyInformationManagement)]
        DictionariesSending = 49,

        /// <summary>
        /// Создание взаимодействия с сетью.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CreateInterationWithNetwork")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        TrustedNetworkAddition = 50,

        /// <summary>
        /// Удаление взаимодействия с сетью.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteInteractionWithNetwork")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        TrustedNetworkDeletion = 51,

        /// <summary>
        /// Изменение имени доверенной сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RenameTrustedNetwork")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        TrustedNetworkChange = 52,

        /// <summary>
        /// Вкл/Выкл шлюз координатора, необходимо ли перешифровывать.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ChangeOwnGateCoordinator")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.GatewayOwnCoordinator, DomainEventType.Added, DomainModel.Network)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.GatewayOwnCoordinator, DomainEventType.Deleted, DomainModel.Network)]
        OwnGatewayCoordinatorChange = 53,

        /// <summary>
        /// Создание экспорта сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CreateNetworkExport")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ImportCreation = 54,

        /// <summary>
        /// Отправка экспорта сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkExportSending")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ImportSend = 55,

        /// <summary>
        /// Сохранение экспорта сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("SaveNetworkExportToFile")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ImportSaveToFile = 56,

        /// <summary>
        /// Принятие импорта сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ReceiveNetworkImport")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ImportAcception = 57,

        /// <summary>
        /// Отклонение импорта сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RejectNetworkImport")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ImportDeclining = 58,

        /// <summary>
        /// Добавление объектов в экспорт.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddObjectsToExport")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        NetworkObjectsToImportAddition = 59,

        /// <summary>
        /// Удаление объектов из экспорта.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteObjectsFromExport")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        NetworkObjectsToImportDeletion = 60,

        /// <summary>
        /// Отправка обновлений клиенту.
        /// </summary>
        [EnumMember]
        [ResourceDescription("SendSoftwareUpdatesToNodes")]
        [AuditEventTypeDescription(AuditEventGroup.SoftwareUpdate)]
        SoftwareUpdateSend = 61,

        /// <summary>
        /// Загрузка обновлений клиента.
        /// </summary>
        [EnumMember]
        [ResourceDescription("LoadSoftwareUpdates")]
        [AuditEventTypeDescription(AuditEventGroup.SoftwareUpdate)]
        SoftwareUpdateDownload = 62,

        /// <summary>
        /// Продление лицензии.
        /// </summary>
        [EnumMember]
        [ResourceDescription("LicenseUpdate")]
        [AuditEventTypeDescription(AuditEventGroup.LicenseManagement)]
        LicenseUpdate = 63,

        /// <summary>
        /// Распределение ограничения лицензии.
        /// </summary>
        [EnumMember]
        [ResourceDescription("LicenseRestrictionDistribution")]
        [AuditEventTypeDescription(AuditEventGroup.LicenseManagement)]
        LicenseDistributionUpdate = 64,

        /// <summary>
        /// A change to the setting that governs creating and deleting network objects. The event is
        /// filed under SettingsManagement together with RolesAdditionSettingChanged,
        /// JournalTimeStorageSettingsChange and SecuritySettingsChanged. Any view that filters by
        /// group will show these four side by side. The event group comes only from
        /// AuditEventTypeDescription. Changing the group here moves every recorded event of this
        /// kind to the new group when filtering, including events already stored, because the group
        /// is not taken from the stored record. The resource key
        /// "ObjectCreationAndDeletionSettings" does not follow the member name. Keep the two apart
        /// when renaming either one. The member name is the serialized form, while the key is what
        /// display text lookup uses. No MainAuditEvent is attached, so the event is raised only
        /// where the setting is saved.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ObjectCreationAndDeletionSettings")]
        [AuditEventTypeDescription(AuditEventGroup.SettingsManagement)]
        CreationAndDeletionOfNetworkObjectsSettingChanged = 65,

        /// <summary>
        /// A change to the setting that governs adding roles. It belongs to the same
        /// SettingsManagement group as 533 and pairs with it. Its resource key "RoleAddingSettings"
        /// differs from the member name in the same way. As with every member here, the value 66 is
        /// fixed explicitly. Inserting new members above it does not shift it, and a new kind
        /// should take an unused number rather than reuse one. Reusing a number would make old
        /// records read as the new kind. The role events that are driven by domain changes,
        /// RoleToNetworkNodeAddition and RoleFromNetworkNodeDeletion, carry MainAuditEvent for
        /// AppliedTaskRegistration. This member carries none, because it records a change of
        /// settings rather than of a node's roles.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RoleAddingSettings")]
        [AuditEventTypeDescription(AuditEventGroup.SettingsManagement)]
        RolesAdditionSettingChanged = 66,

        /// <summary>
        /// Добавление пользователя в системе.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddUserAccount")]
        [AuditEventTypeDescription(AuditEventGroup.SystemUsersManagement)]
        SystemUserAddition = 67,

        /// <summary>
        /// Удаление пользователя в системе.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteUserAccount")]
        [AuditEventTypeDescription(AuditEventGroup.SystemUsersManagement)]
        SystemUserDeletion = 68,

        /// <summary>
        /// Изменение пароля пользователя в системе.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserAccountPasswordChange")]
        [AuditEventTypeDescription(AuditEventGroup.SystemUsersManagement)]
        SystemUserPasswordChange = 69,

        /// <summary>
        /// Произошел вход пользователя в WinNcc.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserSessionBegin")]
        [AuditEventTypeDescription(AuditEventGroup.LoginOrLogout)]
        Login = 70,

        /// <summary>
        /// Произошел выход пользователя из WinNcc.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserSessionEnd")]
        [AuditEventTypeDescription(AuditEventGroup.LoginOrLogout)]
        Logout = 71,

        /// <summary>
        /// Процедура восстановления после аварийного завершения работы была инициирована пользователем.
        /// </summary>
        [EnumMember]
        [ResourceDescription("BackupStarted")]
        [AuditEventTypeDescription(AuditEventGroup.SystemConfigurationRecover)]
        BackupBegin = 72,

        /// <summary>
        /// Процедура восстановления была начата автоматически после запуска программы
        /// или инициирована пользователем.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RestoreStarted")]
        [AuditEventTypeDescription(AuditEventGroup.SystemConfigurationRecover)]
        RectoreBegin = 73,

        /// <summary>
        /// Создание новой сети
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkCreation")]
        [AuditEventTypeDescription(AuditEventGroup.InitialDeployment)]
        InitialNetworkDeployment = 74,

        /// <summary>
        /// Преобразование сети деловой почты 7.x
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkConvertation")]
        [AuditEventTypeDescription(AuditEventGroup.InitialDeployment)]
        DosNccConvertion = 75,

        /// <summary>
        /// Изменение параметра длительности хранения событий в журнале.
        /// </summary>
        [EnumMember]
        [ResourceDescription("JournalStorageKeepingTimeChanged")]
        [AuditEventTypeDescription(AuditEventGroup.SettingsManagement)]
        JournalTimeStorageSettingsChange = 76,

        /// <summary>
        /// Очистка журнала аудита.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AuditJournalClean")]
        [AuditEventTypeDescription(AuditEventGroup.AuditJournalManagement)]
        AuditJournalClean = 77,

        /// <summary>
        /// Проверка целостности сетей.
        /// </summary>
        [EnumMember]
        [ResourceDescription("IntegrityCheck")]
        [AuditEventTypeDescription(AuditEventGroup.AuditJournalManagement)]
        IntegrityMonitor = 78,

        /// <summary>
        /// Восстановление целостности.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RestoreIntegrity")]
        [AuditEventTypeDescription(AuditEventGroup.AuditJournalManagement)]
        IntegrityRestore = 79,

        /// <summary>
        /// Очистка кэша импортов сетей.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CleanImportCache")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkInteraction)]
        ClearLastProcessedImport = 80,

        /// <summary>
        /// Завершение процедуры восстановления без выбора выжившей (в случае восстановления при запуске программы)
        /// или автоматически установленной (в случае выбора процедуры из контекстного меню) сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("EndBackup")]
        [AuditEventTypeDescription(AuditEventGroup.SystemConfigurationRecover)]
        BackupEnd = 81,

        /// <summary>
        /// Завершение процедуры восстановления с выбором выжившей (в случае восстановления при запуске программы)
        /// или автоматически установленной (в случае выбора процедуры из контекстного меню) сети.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RestoreEnd")]
        [AuditEventTypeDescription(AuditEventGroup.SystemConfigurationRecover)]
        RectoreEnd = 82,

        /// <summary>
        /// Изменение параметров клиентского рабочего места.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TerminalSettingsChange")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        ViPNetTerminalParametersChange = 83,

        /// <summary>
        /// Добавление связи между группой пользователей и пользователем.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddLinkWithUser")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        DivisionWithUserLinkAddition = 84,

        /// <summary>
        /// Удаление связи между группой пользователей и пользователем.
        /// </summary>
        [EnumMember]
        [ResourceDescription("RemoveLinkWithUser")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        DivisionWithUserLinkDeletion = 85,

        /// <summary>
        /// Добавление нового шаблона.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TemplateAddition")]
        [AuditEventTypeDescription(AuditEventGroup.TemplateEdition)]
        ViPNetTemplateAddition = 86,

        /// <summary>
        /// Изменение шаблона.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TemplateChange")]
        [AuditEventTypeDescription(AuditEventGroup.TemplateEdition)]
        ViPNetTemplateChange = 87,

        /// <summary>
        /// Удаление шаблона.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TemplateDeletion")]
        [AuditEventTypeDescription(AuditEventGroup.TemplateEdition)]
        ViPNetTemplateDeletion = 88,

        /// <summary>
        /// Применение шаблона.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TemplateApplying")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        ViPNetTemplateApplying = 89,

        /// <summary>
        /// Удаление обновлений клиента.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteSoftwareUpdates")]
        [AuditEventTypeDescription(AuditEventGroup.SoftwareUpdate)]
        SoftwareUpdateDeletion = 90,

        /// <summary>
        /// Изменены параметры безопасности.
        /// </summary>
        [EnumMember]
        [ResourceDescription("SecuritySettingsChanged")]
        [AuditEventTypeDescription(AuditEventGroup.SettingsManagement)]
        SecuritySettingsChanged = 91,

        /// <summary>
        /// Добавление связи между узлом, сформированным по шаблону и сетевым узлом.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkGroupNodeLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkGroupNodeLinkAddition = 92,

        /// <summary>
        /// Adding a link between two network groups. It is the pair of
        /// NetworkGroupNetworkGroupLinkDeletion at 95. The resource key is
        /// "AddNetworkGroupNetworkGroupLink", which follows the verb-first pattern of the key at
        /// 92. The deletion key at 95 is instead the full member name. Any lookup that builds keys
        /// by a naming rule would therefore miss one of the two, so both keys must be listed as
        /// written. The numeric value 93 sits between 92 and 94, but nothing depends on that order.
        /// Each member's value is set explicitly, so moving this declaration keeps 93 unchanged.
        /// The member has no MainAuditEvent attribute, so unlike UserToDivisionAddition or
        /// TunnelIpRangesChanged it is not picked up from a domain event. A caller has to record it
        /// directly. Removing EnumMember would make the value fail to serialize whenever it is sent
        /// through the contract. The data contract serializer rejects enum values that are not
        /// marked as members.
        /// </summary>
        [EnumMember]
        [ResourceDescription("AddNetworkGroupNetworkGroupLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkGroupNetworkGroupLinkAddition = 93,

        /// <summary>
        /// Удаление связи между узлом, сформированным по шаблону и сетевой группой.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteNetworkGroupNodeLink")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkGroupNodeLinkDeletion = 94,

        /// <summary>
        /// Deleting a link between two network groups. Because the enum is a data contract, this
        /// member crosses the service boundary by its name, not by the number 95. Renaming it
        /// breaks exchange with any peer built on the old name, and it also changes the text used
        /// to match attributes. Changing the number while keeping the name leaves the wire format
        /// alone, but it moves the value that callers compare against and that may be kept with
        /// recorded events. This member has no MainAuditEvent attribute, so no domain object change
        /// maps to it. The event has to be raised explicitly by the code that performs the
        /// operation. Its resource key is the same as the member name, unlike its pair at 93. So
        /// the two keys of this pair cannot be derived from each other, and each must exist on its
        /// own in the resources. It belongs to the LinksChanges group, like its node-level pair at
        /// 94.
        /// </summary>
        [EnumMember]
        [ResourceDescription("NetworkGroupNetworkGroupLinkDeletion")]
        [AuditEventTypeDescription(AuditEventGroup.LinksChanges)]
        NetworkGroupNetworkGroupLinkDeletion = 95,

        /// <summary>
        /// Изменен список DNS-серверов сетевого узла.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DnsServersChanged")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        DnsServersChanged = 96,

        /// <summary>
        /// Изменен список WINS-серверов сетевого узла.
        /// </summary>
        [EnumMember]
        [ResourceDescription("WinsServersChanged")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        WinsServersChanged = 97,

        /// <summary>
        /// Изменен список диапазонов IP-адресов туннелей между координаторами.
        /// </summary>
        [EnumMember]
        [ResourceDescription("TunnelIpAddressesChanged")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Added, DomainModel.Coordinator)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Deleted, DomainModel.Coordinator)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Added, DomainModel.Coordinator)]
        [MainAuditEvent(DomainModel.Endpoint, AssociationType.CoordinatorWithTunnelIPRange, DomainEventType.Deleted, DomainModel.Coordinator)]
        TunnelIpRangesChanged = 98,

        /// <summary>
        /// Изменение координатора клиента с типом КСЗ.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ChangeEndpointCoordinator")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithEndpoint, DomainEventType.Added, DomainModel.Endpoint)]
        [MainAuditEvent(DomainModel.Coordinator, AssociationType.CoordinatorWithEndpoint, DomainEventType.Deleted, DomainModel.Endpoint)]
        EndpointsCoordinatorChange = 99,

        /// <summary>
        /// Изменены DNS-зоны сетевого узла.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DnsZonesChanged")]
        [AuditEventTypeDescription(AuditEventGroup.NetworkNodesParametersChanges)]
        DnsZonesChanged = 101,
    }
}
