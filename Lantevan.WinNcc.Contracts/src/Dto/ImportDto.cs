/*
 * Import record with its status, the envelope name and three optional dates.
 */
using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.Import)]
    public class ImportDto : BaseDto
    {
        /// <summary>
        /// All dates here are nullable, so null is sent when a date is not set, unlike the
        /// non-nullable ChangeStatusDate in ExportDto.
        /// </summary>
        [DataMember]
        public DateTime? ChangeStatusDate { get; set; }

        [DataMember]
        public DateTime? CreationDate { get; set; }

        [DataMember]
        public string EnvelopeName { get; set; }

        [DataMember]
        public ImportStatus ImportStatus { get; set; }

        [DataMember]
        public DateTime? LastAcceptedImportCreationDate { get; set; }
    }
}
