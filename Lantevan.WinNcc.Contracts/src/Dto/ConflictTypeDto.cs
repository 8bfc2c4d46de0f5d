/*
 * Conflict type DTO with a severity and a network-wide flag; its type number is read from the
 * inherited Id rather than sent separately.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class ConflictTypeDto : BaseDto
    {
        [DataMember]
        public ConflictSeverity ConflictSeverity { get; set; }

        /// <summary>
        /// Not a data member: the enum is cast from Id, and an Id with no matching enum member
        /// still casts without error.
        /// </summary>
        public ConflictTypeNumber ConflictTypeNumber { get { return (ConflictTypeNumber) Id; } }

        [DataMember]
        public bool IsForAllNetwork { get; set; }
    }
}
