using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Типы событий, заносимых в журнал аудита
    /// </summary>
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum AuditEventGroup
    {
        /// <summary>
        /// События, связанные с удалением сетевых объектов
        /// </summary>
        [ResourceDescription("NetworkObjectsDeletion")]
        [EnumMember]
        NetworkObjectsDeletion = 2,

        /// <summary>
        /// Addition is 1 and Deletion is 2 even though Deletion is listed first; the numbers, not
        /// the order of declaration, are what get stored and exchanged, so keep them fixed.
        /// </summary>
        [ResourceDescription("AddingNetworkObjects")]
        [EnumMember]
        NetworkObjectsAddition = 1,

        /// <summary>
        /// События, связанные с управлением учетными записями пользователей
        /// </summary>
        [ResourceDescription("UsersAndDivisionsManagement")]
        [EnumMember]
        UsersAndDivisionsManagement = 3,

        /// <summary>
        /// События, связанные с управлением группами сетевых объектов
        /// </summary>
        [ResourceDescription("NetworkGroupsManagement")]
        [EnumMember]
        NetworkGroupsManagement = 4,

        /// <summary>
        /// События, связанные с изменением связей между объектами сети (изменение схемы сети)
        /// </summary>
        [ResourceDescription("LinksChange")]
        [EnumMember]
        LinksChanges = 5,

        /// <summary>
        /// События, связанные с изменением параметров объектов сети
        /// </summary>
        [ResourceDescription("NetworkNodeSettingsChange")]
        [EnumMember]
        NetworkNodesParametersChanges = 6,

        /// <summary>
        /// События, связанные с изменением профилей пользователей и ролей системных пользователей
        /// </summary>
        [ResourceDescription("RoleManagement")]
        [EnumMember]
        RolesManagement = 7,

        /// <summary>
        /// События связанные с управлением ключевой информацией
        /// </summary>
        [ResourceDescription("DictionaryActions")]
        [EnumMember]
        KeyInformationManagement = 8,

        /// <summary>
        /// События связанные с конфигурационным взаимодействием
        /// </summary>
        [ResourceDescription("NetworkInteraction")]
        [EnumMember]
        NetworkInteraction = 9,

        /// <summary>
        /// События связанные с Обновлением ПО
        /// </summary>
        [ResourceDescription("SoftwareUpdate")]
        [EnumMember]
        SoftwareUpdate = 10,

        /// <summary>
        /// Управление лицензиями
        /// </summary>
        [ResourceDescription("LicenseManagement")]
        [EnumMember]
        LicenseManagement = 11,

        /// <summary>
        /// Изменение настроек приложения
        /// </summary>
        [ResourceDescription("ApplicationSettingsChange")]
        [EnumMember]
        SettingsManagement = 12,

        /// <summary>
        ///  Управление учетными записями Центра управления
        /// </summary>
        [ResourceDescription("UserAccountManagement")]
        [EnumMember]
        SystemUsersManagement = 13,

        /// <summary>
        ///  Вход и выход в/из систему ЦУ ИБ
        /// </summary>
        [ResourceDescription("LoginLogout")]
        [EnumMember]
        LoginOrLogout = 14,

        /// <summary>
        /// Востановление конфигурации
        /// </summary>
        [ResourceDescription("ConfigurationRestore")]
        [EnumMember]
        SystemConfigurationRecover = 15,

        /// <summary>
        ///  Начальное развертывание
        /// </summary>
        [ResourceDescription("InitialDeployment")]
        [EnumMember]
        InitialDeployment = 16,

        /// <summary>
        ///  Очистка журнала аудита и проверка целостности
        /// </summary>
        [ResourceDescription("AuditJournalCleaningAndIntegrityChecking")]
        [EnumMember]
        AuditJournalManagement = 17,

        /// <summary>
        ///  Редактирование шаблонов
        /// </summary>
        [ResourceDescription("TemplateEdition")]
        [EnumMember]
        TemplateEdition = 18,
    }
}
