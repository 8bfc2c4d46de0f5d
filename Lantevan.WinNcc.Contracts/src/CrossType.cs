namespace Lantevan.WinNcc.Contracts
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Структурированный тип кросса
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    public enum CrossType
    {
        /// <summary>
        /// Коллективы
        /// </summary>
        [EnumMember]
        Collective = 0,

        /// <summary>
        /// Подразделения регистрации
        /// </summary>
        [EnumMember]
        UserDivisionRegistration = 1,

        /// <summary>
        /// Задачи
        /// </summary>
        [EnumMember]
        AppliedTaskRegistration = 2,

        /// <summary>
        /// Элементы шаблонов конфигурации
        /// </summary>
        [EnumMember]
        AppliedTaskTemplateItem = 3,

        /// <summary>
        /// Связи пользователя с другими обьектами
        /// </summary>
        [EnumMember]
        UsersLink = 4,

        /// <summary>
        /// Связи подразделения с другими объектами
        /// </summary>
        [EnumMember]
        UserDivisionLink = 5,

        /// <summary>
        /// Связи узла сети с другими объектами
        /// </summary>
        [EnumMember]
        NetworkNodesLink = 6,

        /// <summary>
        /// Связи между узлами сети и группами узлов сети
        /// </summary>
        [EnumMember]
        NetworkGroupNodeLink = 7,

        /// <summary>
        /// Связи между группами узлов сети и другими объектами
        /// </summary>
        [EnumMember]
        NetworkGroupsLink = 8,
    }
}
