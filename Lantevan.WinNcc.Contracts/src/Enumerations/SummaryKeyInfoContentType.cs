using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Содержимое сводки ключевой информации.
    /// </summary>
    [Flags]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum SummaryKeyInfoContentType
    {
        /// <summary>
        /// Словари.
        /// </summary>
        [EnumMember]
        [ResourceDescription("Dictionaries")]
        Directories = 1,
        
        /// <summary>
        /// Ключи между сетевыми узлами.
        /// </summary>
        [EnumMember]
        [ResourceDescription("NodeKeys")]
        NodeKeys = 2,
        
        /// <summary>
        /// Ключи между пользователями.
        /// </summary>
        [EnumMember]
        [ResourceDescription("UserKeys")]
        UserKeys = 4
    }
}
