/*
 * Export record with its current status and the date that status last changed.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.Export)]
    public class ExportDto : BaseDto
    {
        /// <summary>
        /// Non-nullable DateTime, so a value that is never set stays at DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime ChangeStatusDate { get; set; }

        [DataMember]
        public ExportStatus ExportStatus { get; set; }
    }
}
