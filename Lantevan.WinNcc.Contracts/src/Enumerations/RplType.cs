using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Тип полномочий ролевого ключа.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum RplType
    {
        /// <summary>
        /// Создание.
        /// </summary>
        [EnumMember]
        [ResourceDescription("CreateDst")]
        CreateDst = 1,

        /// <summary>
        /// Изменение.
        /// </summary>
        [EnumMember]
        [ResourceDescription("ObjectChange")]
        Change = 3,

        /// <summary>
        /// Удаление.
        /// </summary>
        [EnumMember]
        [ResourceDescription("DeleteObject")]
        Delete = 4,
        /// <summary>
        /// Отказ.
        /// </summary>
        [EnumMember]
        Rejection = 2
    }
}
