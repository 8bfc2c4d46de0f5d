/*
 * Lists envelope kinds as one-byte values numbered implicitly from 0, so AppliedEnvelope is 0 and
 * InnerClusterEnvelope is 5. PackageType attributes map a kind to one or more IncomingPackageKind
 * values.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Packages;

namespace Lantevan.WinNcc.Envelopes
{
    /// <summary>
    /// Определяет возможные типы конвертов.
    /// </summary>
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public enum EnvelopeKind : byte
    {
        [EnumMember]
        AppliedEnvelope,

        [EnumMember]
        AppliedTicket,

        [EnumMember]
        TransportTicket,

        [EnumMember] 
        [PackageType(IncomingPackageKind.Import)]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        ControlRequest,

        /// <summary>
        /// This member carries three PackageType attributes, which compiles only because that
        /// attribute allows multiple use.
        /// </summary>
        [EnumMember]
        [PackageType(IncomingPackageKind.CertificateRequest)]
        [PackageType(IncomingPackageKind.RplRequest)]
        [PackageType(IncomingPackageKind.ReceiptRequest)]
        ReplyOnControlRequest,

        [EnumMember]
        InnerClusterEnvelope,
    }
}
