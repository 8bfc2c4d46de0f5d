namespace Lantevan.WinNcc.Contracts
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Тип узла сети приемника для приложеннной задачи
    /// </summary>
    [DataContract(Namespace = "http://winncc.example")]
    [Flags]
    public enum NodeTypeForAppliedTask
    {
        /// <summary>
        /// Не задан
        /// </summary>
        [EnumMember]
        None = 0,

        /// <summary>
        /// Автоматизированное рабочее место
        /// </summary>
        [EnumMember]
        Workstation = 0x01,

        /// <summary>
        /// Координатор
        /// </summary>
        [EnumMember]
        Coordinator = 0x02,

        /// <summary>
        /// Дополнительный узел (Endpoint)
        /// </summary>
        [EnumMember]
        Endpoint = 0x04,

        /// <summary>
        /// Автоматизированное рабочее место или координатор
        /// </summary>
        [EnumMember]
        WorkstationOrCoordinator = Workstation | Coordinator,

        /// <summary>
        /// Все типы
        /// </summary>
        [EnumMember]
        All = Endpoint | WorkstationOrCoordinator,
        /// <summary>
        /// Сеть (отдельный тип узла, не сочетание флагов).
        /// </summary>
        [EnumMember]
        Network = 8
    }
}
