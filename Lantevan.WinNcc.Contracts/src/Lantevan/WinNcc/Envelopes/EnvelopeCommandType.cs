/*
 * Lists envelope command codes as one-byte values that DataContract serializes by member name.
 * PackageType attributes tag some commands with an IncomingPackageKind, and commands without the
 * attribute carry no kind. Every value must stay within 0 to 0xFF because the underlying type is
 * byte.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Packages;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Определяет возможные типы команд конверта.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum EnvelopeCommandType : byte
    {
        /// <summary>
        /// EnumMember has no Value, so the member name is what is serialized, and renaming a member
        /// breaks data already exchanged.
        /// </summary>
        [EnumMember]                                            
        SendFiles = 0x03,

        [EnumMember]
        SendFilesRequest = 0x04,

        [EnumMember]
        EnvelopeDeletionRequest = 0x08,

        [EnumMember]
        EnvelopePriorityChangeRequest = 0x09,

        /// <summary>
        /// The literal 0x010 equals 0x10, that is 16, so this value sits between 0x09 and 0x14.
        /// </summary>
        [EnumMember]
        EnvelopeResendRequest = 0x010,

        [EnumMember]
        TestBeginRequest = 0x14,

        [EnumMember]
        TestEndRequest = 0x15,

        [EnumMember]
        SendFilesToFolder = 0x1d,

        [EnumMember]
        SokFileAnswer = 0x20,

        [EnumMember]
        RplFileAnswer = 0x21,

        /// <summary>
        /// PackageType links this code to the ReceiptRequest kind, and many later codes share that
        /// kind.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        SentFilesAck = 0x67,

        /// <summary>
        /// This member and the five after it, through AnEndTstCmd, carry no PackageType attribute.
        /// </summary>
        [EnumMember]
        AnFilesCmd = 0x68,

        [EnumMember]
        AnDelEnvCmd = 0x6c,

        [EnumMember]
        AnChnPrtCmd = 0x6d,

        [EnumMember]
        AnRptEnvCmd = 0x74,

        [EnumMember]
        AnBegTstCmd = 0x78,

        [EnumMember]
        AnEndTstCmd = 0x79,

        /// <summary>
        /// This member and the next are the only codes tagged CertificateRequest and RplRequest,
        /// one each.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.CertificateRequest)]
        RqsokCmd = 0x84,

        [EnumMember]
        [PackageType(IncomingPackageKind.RplRequest)]
        RqRplCmd = 0x85,

        /// <summary>
        /// This is the only command in this enum tagged with the Import kind.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.Import)]
        SendExportFiles = 0xBE,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        AckExpFilesCmd = 0xBF,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]        
        AckPrimExpFiles_Cmd = 0xC0,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]        
        Anup2Cmd = 0xC6,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        Anup0Cmd = 0xC7,

        /// <summary>
        /// Запрос не обработан из-за ошибки.
        /// </summary>
        [EnumMember]
        NAckCmd = 0xC8,

        /// <summary>
        /// With no explicit value, each member counts up from NAckCmd: NAckImCmd is 0xC9,
        /// NAckFilesCmd 0xCA, NAckKeyCmd 0xCB and NAckSWCmd 0xCC. Inserting a member here shifts
        /// all of them.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        NAckImCmd,

        /// <summary>
        /// Unlike the NAck codes around it, this one has no PackageType attribute.
        /// </summary>
        [EnumMember]
        NAckFilesCmd,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        NAckKeyCmd,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        NAckLicCmd,

        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        NAckSWCmd,

        [EnumMember]
        NAckAckCmd = 0xFE,

        /// <summary>
        /// Команда неизвестна.
        /// </summary>
        [EnumMember]
        NAckUnknownCmd = 0xFF,
        /// <summary>
        /// Информация об обновлении ПО доставлена.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        SoftwareUpdateInformationDelivered = 0xCE,
        /// <summary>
        /// Информация об обновлении исполнена.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        UpdateInformationExecuted = 0xCF,
        /// <summary>
        /// Информация об обновлении исполнена в неверном порядке.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        UpdateInformationWasExecutedInWrongOrder = 0xD0,
        /// <summary>
        /// Получен результат обновления транспортного модуля.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        TransportUpdateResultReceived = 0xD1,
        /// <summary>
        /// Подтверждение установки справочников.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        DictionaryReceived = 0xD2,
    }
}
