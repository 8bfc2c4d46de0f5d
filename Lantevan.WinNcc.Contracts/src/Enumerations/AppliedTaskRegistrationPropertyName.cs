/*
 * Names the properties that can be recorded for an applied task registration, and tags each one
 * with attributes that other code reads. PropertyType gives a member's value type. The eight
 * license-limit members also carry a ValidationPropertyDescription key in the license context plus
 * the ValidateLicenseRestrictions marker, and all eight are typed int. Most remaining members are
 * typed string, while PolicyManager, IpAddress, FileExchangeSign and ChatSign carry no
 * PropertyType at all. Every member is an EnumMember, so data contract serialization writes the
 * member name.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Validation;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// No member has an explicit value, so values come from order: OpenInternetServerSign is 0,
    /// IPSecClientToSiteAmount is 12 and OperationMode is 39. Inserting or reordering a member
    /// renumbers every later one, which changes any integer already stored or compared, even though
    /// the serialized names stay the same.
    /// </summary>
    [DataContract(Namespace = Contracts.Constants.WinNccNamespace)]
    public enum AppliedTaskRegistrationPropertyName
    {
        /// <summary>
        ///  Признак серверного решения "Открытый интернет"
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        OpenInternetServerSign,

        /// <summary>
        /// Ограничение количества запросов на формирование дистрибутивов
        /// </summary>
        [ValidationPropertyDescription("DistributiveRequestCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        RestrictionOfDistributiveRequestsAmount,

        /// <summary>
        /// Ограничение количества запросов на выпуск сертификатов
        /// </summary>
        [ValidationPropertyDescription("CertificateRequestCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        RestrictionOfСertificateRequestsAmount,

        /// <summary>
        /// Количество адресов шлюза WEB
        /// </summary>
        [ValidationPropertyDescription("WebGateAddressesCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        WebGatewayAddressesNumber,

        /// <summary>
        /// Количество элементов производительного кластера
        /// </summary>
        [ValidationPropertyDescription("PerfomanceClusterElementsCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        EfficientClusterElementsCount,

        /// <summary>
        /// Количество управляемых устройств мониторинга сотояний
        /// </summary>
        [ValidationPropertyDescription("ManagedMonitoringNodesCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        StateWatcherManagedNodesNumber,

        /// <summary>
        /// Количество подчиненных устройств мониторинга сотояний
        /// </summary>
        [ValidationPropertyDescription("ChildMonitoringNodesCount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        StateWatcherDerivedNodesNumber,

        /// <summary>
        /// Возможность работы с контроллером политик ЦУ ИБ
        /// </summary>
        [EnumMember]
        PolicyManager,

        /// <summary>
        /// Публичный IP адрес
        /// </summary>
        [EnumMember]
        IpAddress,

        /// <summary>
        /// Признак серверного решения "Файловый обмен"
        /// </summary>
        [EnumMember]
        FileExchangeSign,

        /// <summary>
        /// Признак использования модуля сервера чата
        /// </summary>
        [EnumMember]
        ChatSign,

        /// <summary>
        /// Ограничение количества соединений (для шлюза IPSec)
        /// </summary>
        [ValidationPropertyDescription("IPSecGatewayConnectionAmount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        IPSecGatewayConnectionAmount,

        /// <summary>
        /// Ограничение числа IPSec-соединений для удаленных клиентов
        /// </summary>
        [ValidationPropertyDescription("IPSecClientToSiteAmount",
            Context = "license")]
        [ValidateLicenseRestrictions]
        [EnumMember]
        [PropertyType(typeof(int))]
        IPSecClientToSiteAmount,

        /// <summary>
        /// Набор ПО межсетевого экрана
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        IgFirewallType,
        /// <summary>
        /// DCA through FGW hold values 14 to 19, one per member in order, and each is typed string.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        DCA,

        [PropertyType(typeof(string))]
        [EnumMember]
        NCC,

        [PropertyType(typeof(string))]
        [EnumMember]
        FB,

        [PropertyType(typeof(string))]
        [EnumMember]
        MAA,

        [PropertyType(typeof(string))]
        [EnumMember]
        RG,

        [PropertyType(typeof(string))]
        [EnumMember]
        FGW,

        /// <summary>
        /// ReserveChannel is 20; OpenToCommunicateEther and OpenToCommunicateNetwork follow as 21
        /// and 22.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        ReserveChannel,

        [PropertyType(typeof(string))]
        [EnumMember]
        OpenToCommunicateEther,

        [PropertyType(typeof(string))]
        [EnumMember]
        OpenToCommunicateNetwork,
        /// <summary>
        /// ExpirationDateTime is declared as string, not DateTime, so PropertyType reports string
        /// for it.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        ExpirationDateTime,

        /// <summary>
        /// WorkAreas and Performers are 24 and 25, and both are typed string.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        WorkAreas,

        [PropertyType(typeof(string))]
        [EnumMember]
        Performers,
        /// <summary>
        /// IsVerifyCertificates is likewise typed string rather than bool.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        IsVerifyCertificates,
        [PropertyType(typeof(string))]
        [EnumMember]
        Ruleset,
        [PropertyType(typeof(string))]
        [EnumMember]
        SpeechGateDiffServRule,
        [PropertyType(typeof(string))]
        [EnumMember]
        CryptChannelDiffServRule,
        /// <summary>
        /// PrivateNetStartAddress and PrivateNetEndAddress are separate members, 30 and 31, each
        /// with its own string value.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        PrivateNetStartAddress,
        [PropertyType(typeof(string))]
        [EnumMember]
        PrivateNetEndAddress,
        /// <summary>
        /// DiffServStartRange and DiffServEndRange follow as 32 and 33, also typed string.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        DiffServStartRange,
        [PropertyType(typeof(string))]
        [EnumMember]
        DiffServEndRange,
        [PropertyType(typeof(string))]
        [EnumMember]
        AuthorRoutingOn,
        /// <summary>
        /// MaximumBackupWayCost is typed string, not int, unlike the license limits above.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        MaximumBackupWayCost,
        /// <summary>
        /// ServerRole, CryptoServiceRole and SafeDiskServerRole take 36, 37 and 38.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        ServerRole,
        [PropertyType(typeof(string))]
        [EnumMember]
        CryptoServiceRole,
        [PropertyType(typeof(string))]
        [EnumMember]
        SafeDiskServerRole,
        /// <summary>
        /// OperationMode is last at 39. A member appended after it leaves every earlier value
        /// unchanged, and the trailing comma lets one be added without editing this line.
        /// </summary>
        [PropertyType(typeof(string))]
        [EnumMember]
        OperationMode,
    }
}
