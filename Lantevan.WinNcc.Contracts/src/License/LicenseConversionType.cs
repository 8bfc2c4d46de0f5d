using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.License
{
    /// <summary>
    /// Типы конверсии лицензии
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [Flags]
    public enum LicenseConversionType
    {
        /// <summary>
        /// Конверсия не требуется
        /// </summary>
        [EnumMember]
        NoConversion = 0,

        /// <summary>
        /// Конверсия из НезависимойНеиерархичной в НезависимаяЗависимая
        /// </summary>
        [EnumMember]
        FromNoHierarchicalToDependent = 1,

        /// <summary>
        /// Конверсия из НезависимойНеиерархичной в НезависимаяГлавная
        /// </summary>
        [EnumMember]
        FromNoHierarchicalToMain = 2,

        /// <summary>
        /// Конверсия из Reg в Drametec.
        /// </summary>
        [EnumMember]
        FromRegToItcLicense = 4
    }
}
