using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.QueryObjects
{
    /// <summary>
    /// Flags enum: values are powers of two so several actions can be combined, for example 0x01 |
    /// 0x20 = 0x21.
    /// </summary>
    [DataContract]
    [Flags]
    public enum ActionParameter
    {
        /// <summary>
        /// None is zero, so a check with HasFlag(None) is always true; test other flags explicitly.
        /// </summary>
        [EnumMember]
        None = 0x00,

        /// <summary>
        /// Требуется создание пользователя
        /// для рабочих станций, подключенных к плоскому сетевому узлу
        /// </summary>
        [EnumMember]
        CreateUserOnNetworkNode = 0x00000001,

        /// <summary>
        /// Требуется удаление пользователя
        /// для рабочих станций, подключенных к плоскому сетевому узлу
        /// </summary>
        [EnumMember]
        DeleteUserOnNetworkNode = 0x00000002,

        /// <summary>
        /// Требуется удаление плоского сетевого узла у пользователя,
        /// если удаляется последняя привязанная к пользователю рабочая станция
        /// </summary>
        [EnumMember]
        DeleteNetworkNodeOnUser = 0x00000004,

        /// <summary>
        /// Требуется удалить связи между подразделениями пользователя и назначенными ему плоскими сетевыми узлами
        /// </summary>
        [EnumMember]
        DeleteUserDivisionLink = 0x00000008,

        /// <summary>
        /// Требуется переименовать имя рабочей станции в соответствии с именем пользователя, назначенного ей же.
        /// </summary>
        [EnumMember]
        RenameWorkstationToMatchUser = 0x00000010,

        /// <summary>
        /// Требуется создать связи между подразделениями пользователя и назначенными ему плоскими сетевыми узлами
        /// </summary>
        [EnumMember]
        LinkNetworkNodes = 0x00000020,

        /// <summary>
        /// Next free bit after LinkNetworkNodes (0x20); any new member must take 0x80 to avoid
        /// clashing.
        /// </summary>
        [EnumMember]
        RenameUserToMatchNetworkNode = 0x00000040,

        /// <summary>
        /// Применить к созданным узлам шаблон по умолчанию.
        /// </summary>
        [EnumMember]
        ApplyDefaultTemplate = 0x00000080,
    }
}
