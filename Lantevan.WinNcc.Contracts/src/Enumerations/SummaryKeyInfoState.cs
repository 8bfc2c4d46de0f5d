using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Состояние сводки ключевой информации.
    /// </summary>
    [DataContract]
    public enum SummaryKeyInfoState
    {
        /// <summary>
        /// Сводка ключевой информации не сформирована.
        /// </summary>
        [EnumMember]
        NotFormed = 0,
        
        /// <summary>
        /// Идет сбор ключевой информации.
        /// </summary>
        [EnumMember]
        WaitingForKeys = 1,

        /// <summary>
        /// Сводка ключевой информации сформирована, но может быть обновлена при сборе новой ключевой информации.
        /// </summary>
        [EnumMember]
        ReadyToSend = 2,

        /// <summary>
        /// Сводка ключевой информации отправлена.
        /// </summary>
        [EnumMember]
        Sent = 3,

        /// <summary>
        /// Получена квитанция доставки на сетевые узлы, указанные в сводке ключевой информации.
        /// </summary>
        [EnumMember]
        Delivered = 4,

        /// <summary>
        /// Получена квитанция принятия.
        /// </summary>
        [EnumMember]
        Accepted = 5,

        /// <summary>
        /// Получена квитанция непринятия.
        /// </summary>
        [EnumMember]
        NotAccepted = 6,

        /// <summary>
        /// Невозможно принять ключи и справочники ввиду несоответствия локального времени.
        /// </summary>
        [EnumMember]
        CannotBeAccepted = 7
    }
}
