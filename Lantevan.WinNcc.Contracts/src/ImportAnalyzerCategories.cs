namespace Lantevan.WinNcc.Contracts
{
    using Lantevan.WinNcc.Contracts.Attributes;
    
    /// <summary>
    /// Список категорий изменений для анализатора импорта
    /// </summary>
    public enum ImportAnalyzerCategories
    {
        /// <summary>
        /// Изменения свойств сети
        /// </summary>
        [ResourceDescription ("NetworkPropertiesChanged")]
        NetworkPropertiesChangesCategory = 1,

        /// <summary>
        /// Добавление новых узлов в сети
        /// </summary>
        [ResourceDescription ("NetworkNodesAdded")]
        AddedNetworkNodesCategory = 2,

        /// <summary>
        /// Добавление новых пользователей в сети
        /// </summary>
        [ResourceDescription ("UsersAdded")]
        AddedUsersCategory = 3,

        /// <summary>
        /// Добавление новых подразделений в сети
        /// </summary>
        [ResourceDescription ("UserGroupsAdded")]
        AddedDivisionsCategory = 4,

        /// <summary>
        /// Удаление узлов
        /// </summary>
        [ResourceDescription ("NetworkNodesDeleted")]
        DeletedNetworkNodesCategory = 5,

        /// <summary>
        /// Удаление пользователей
        /// </summary>
        [ResourceDescription ("UsersDeleted")]
        DeletedUsersCategory = 6,

        /// <summary>
        /// Удаление подразделений
        /// </summary>
        [ResourceDescription ("UserGroupsDeleted")]
        DeletedDivisionsCategory = 7,

        /// <summary>
        /// Изменения свойств координаторов
        /// </summary>
        [ResourceDescription ("CoordinatorsPropertiesChanged")]
        CoordinatorPropertiesChangesCategory = 8,

        /// <summary>
        /// Изменения свойств ПК
        /// </summary>
        [ResourceDescription ("ClientPropertiesChanged")]
        WorkstationPropertiesChangesCategory = 9,

        /// <summary>
        /// Изменения свойств пользователей
        /// </summary>
        [ResourceDescription ("UserPropertiesChanged")]
        UserPropertiesChangesCategory = 10,

        /// <summary>
        /// Изменения свойств подразделений
        /// </summary>
        [ResourceDescription ("UserGroupsPropertiesChanged")]
        DivisionPropertiesChangesCategory = 11,

        /// <summary>
        /// Добавление связей в доверенном режиме
        /// </summary>
        [ResourceDescription ("LinksAdded")]
        EnabledInTrustedNetworkLinks = 12,

        /// <summary>
        /// Запрет связей в доверенном режиме
        /// </summary>
        [ResourceDescription ("LinksRestricted")]
        DisabledInTrustedNetworkLinks = 13,

        /// <summary>
        /// Отклонение связей
        /// </summary>
        [ResourceDescription ("LinksRejected")]
        RejectedLinks = 14,

        /// <summary>
        /// Удаление связей
        /// </summary>
        [ResourceDescription ("LinksDeleted")]
        DeletedLinks = 15,

        /// <summary>
        /// Удаление коллективов
        /// </summary>
        [ResourceDescription ("CollectiveLinksDeleted")]
        DeletedLegacyCollectives = 16,

        /// <summary>
        /// Удаление межсетевых экранов
        /// </summary>
        [ResourceDescription ("NetworkNodesAsFirewallDeleted")]
        DeletedNetworkNodesAsFirewallCategory = 17,

        /// <summary>
        /// Удаление узлов с типом DnsServer
        /// </summary>
        [ResourceDescription ("NetworkNodesAsDnsSeverDeleted")]
        DeletedNetworkNodesAsDnsServerCategory = 18,

        /// <summary>
        /// Удаление узлов с типом WinsServer
        /// </summary>
        [ResourceDescription ("NetworkNodesAsWinsServerDeleted")]
        DeletedNetworkNodesAsWinsServerCategory = 19
    }
}
