using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Values start at 1, so a default of zero matches no member; values go across the wire, so
    /// keep existing numbers when adding members.
    /// </summary>
    [DataContract(Namespace = Contracts.Constants.WinNccNamespace)]
    public enum AppliedTaskGroup
    {
        /// <summary>
        /// Стартовая задача для ВАР
        /// </summary>
        [EnumMember]
        AllVPN = 1,

        /// <summary>
        /// Стартовая задача для ВАР
        /// </summary>
        [EnumMember]
        ServerVPN = 2,

        /// <summary>
        /// Стартовая задача для САП
        /// </summary>
        [EnumMember]
        StandAloneApps = 3,

        /// <summary>
        /// Стартовая задача для терминалов и центров управления
        /// </summary>
        [EnumMember]
        Terminals = 4,

        /// <summary>
        /// Стартовая задача для ЛПМ сотрудника
        /// </summary>
        [EnumMember]
        HW100 = 5,

        /// <summary>
        /// Стартовая задача для рабочих станций и центров управления
        /// </summary>
        [EnumMember]
        HW1000 = 6,

        /// <summary>
        /// Группа задач дополнительных начальных задач
        /// </summary>
        [EnumMember]
        NotManaged = 7,

        /// <summary>
        /// Техническая задача "Пропустить - неверное наличие в схеме"
        /// </summary>
        [EnumMember]
        Skip = 8,

        /// <summary>
        /// Values are fixed per member, so new groups take the next unused number (25) rather than
        /// filling a gap or renumbering.
        /// </summary>
        [EnumMember]
        TerminalsWin = 9,

        /// <summary>
        /// Группа задач для НЕуправляемых терминалов
        /// </summary>
        [EnumMember]
        UnmanagedTerminals = 10,

        [EnumMember]
        VPN_Server = 11,

        [EnumMember]
        OnlySM = 12,

        [EnumMember]
        APandSM = 13,

        /// <summary>
        /// Техническая задача - заглушка на место доступа, который подключен
        /// к управляемому серверу, но не указан в схеме.
        /// </summary>
        [EnumMember]
        ReservedTerminals = 14,

        [EnumMember]
        AllSufficient = 15,

        [EnumMember]
        NotExp = 16,

        /// <summary>
        /// The "С" in the Compatible names of this member and the next two is a Cyrillic letter;
        /// code that refers to these names as text must use the same character or it will not
        /// match.
        /// </summary>
        [EnumMember]
        OpenInternetСompatible = 17,

        [EnumMember]
        FailoverСompatible = 18,

        [EnumMember]
        MSAСompatible = 19,

        [EnumMember]
        FixedTunnelsCount = 20,

        [EnumMember]
        HW2000 = 21,

        [EnumMember]
        HWVA = 22,

        [EnumMember]
        Basic = 23,

        [EnumMember]
        Win = 24,
        /// <summary>
        /// Группа не задана.
        /// </summary>
        [EnumMember]
        None = 0,

        [EnumMember]
        CommunicationCheck = 25,

        [EnumMember]
        HW = 26,

        [EnumMember]
        VipnetFailover = 27,

        [EnumMember]
        VipnetFailoverFtp = 28,

        [EnumMember]
        VipnetFailoverGroup = 29,

        [EnumMember]
        VipnetFailovers_2_5_2000 = 30,

        [EnumMember]
        VipnetIPSec = 31,
        [EnumMember]
        NodeOuterProtectionRoles = 32,

        [EnumMember]
        NodeSkzProtectionRoles = 33,

        [EnumMember]
        NetworkUnprotectedRoles = 34,

        [EnumMember]
        BeslRoles = 35,

        [EnumMember]
        JamingProtectionRoles = 36
    }
}
