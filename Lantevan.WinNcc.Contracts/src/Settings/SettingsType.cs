using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Settings
{
    /// <summary>
    /// Определяет типы настроек.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum SettingsType
    {
        /// <summary>
        /// Не определен.
        /// </summary>
        [EnumMember]
        Unknown,

        /// <summary>
        /// Удаленные и перемещенные объекты.
        /// </summary>
        [EnumMember]
        ObjectOperations,

        /// <summary>
        /// Локальные настройки.
        /// </summary>
        [EnumMember]
        Local,

        /// <summary>
        /// Прикладные задачи.
        /// </summary>
        [EnumMember]
        AppliedTasks,

        /// <summary>
        /// Время выпуска нового списка отзыва.
        /// </summary>
        [EnumMember]
        CrlDistributionTime,

        /// <summary>
        /// Настройки журнала.
        /// </summary>
        [EnumMember]
        Journal,

        /// <summary>
        /// Настройки безопасности
        /// </summary>
        [EnumMember]
        Security,

        /// <summary>
        /// Настройки менеджера соединений.
        /// </summary>
        [EnumMember]
        ConnectionManager,

        /// <summary>
        /// Настройки типа соединения.
        /// </summary>
        [EnumMember]
        ConnectionType,

        /// <summary>
        /// Настройки менеджера сети.
        /// </summary>
        [EnumMember]
        NetworkManager,

        /// <summary>
        /// Настройки сервиса TransportCalculator.
        /// </summary>
        [EnumMember]
        TransportCalculator
    }
}
