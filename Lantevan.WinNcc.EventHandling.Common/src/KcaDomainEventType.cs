namespace Lantevan.WinNcc.EventHandling.Common
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип события об объекте предметной области той или иной КСА
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public enum KcaDomainEventType
    {
        /// <summary>
        /// Объект был удалён
        /// </summary>
        [EnumMember]
        Deleted = 0,

        /// <summary>
        /// Объект был создан
        /// </summary>
        [EnumMember]
        Added = 1,

        /// <summary>
        /// Объект был изменён
        /// </summary>
        [EnumMember]
        Modified = 2,

        /// <summary>
        /// Изменен вариант
        /// </summary>
        [EnumMember]
        VariantChanged = 5,

        /// <summary>
        /// Изменены КБ2 пользователей системы мониторинга.
        /// </summary>
        [EnumMember]
        KB2Changed = 6
    }
}
