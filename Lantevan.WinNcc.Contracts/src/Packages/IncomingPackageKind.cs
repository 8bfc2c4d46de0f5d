using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Packages
{
    /// <summary>
    /// Специализированный тип входящего пакета (для определения приоритетов обработки).
    /// </summary>
    [DataContract]
    public enum IncomingPackageKind
    {
        /// <summary>
        /// Входящий импорт.
        /// </summary>
        [EnumMember]
        Import,

        /// <summary>
        /// Типовой запрос на сертификат.
        /// </summary>
        [EnumMember]
        CertificateRequest,

        /// <summary>
        /// Типовой запрос на ключи RPL.
        /// </summary>
        [EnumMember]
        RplRequest,

        /// <summary>
        /// Квитанция.
        /// </summary>
        [EnumMember]
        ReceiptRequest,
        /// <summary>
        /// Информация управляющего конверта экспорта.
        /// </summary>
        [EnumMember]
        ControlInfo
    }
}
