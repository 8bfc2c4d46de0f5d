/*
 * Outcomes recorded for an audit event, each linked to a resource text key.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Enumerations
{
    /// <summary>
    /// Перечисление, содержащее результаты события "аудита"
    /// </summary>
    [DataContract(Namespace = Constants.WinNccNamespace)]
    public enum AuditEventState
    {
        /// <summary>
        /// Values start at 1, so an unset field (0) matches no named outcome.
        /// </summary>
        [ResourceDescription("Success")]
        [EnumMember]
        Success = 1,

        /// <summary>
        /// Fault uses the resource key Error rather than its own name.
        /// </summary>
        [ResourceDescription("Error")]
        [EnumMember]
        Fault = 2,
        /// <summary>
        /// Операция начата.
        /// </summary>
        [ResourceDescription("Start")]
        [EnumMember]
        Start = 3
    }
}
