/*
 * Audit journal DTO whose JournalCategory attribute makes the JournalDto base constructor set the
 * category to Audit; it adds a list of audit event groups.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.AuditJournal)]
    [JournalCategory(JournalCategory.Audit)]
    public class AuditJournalDto : JournalDto
    {
        /// <summary>
        /// The list starts empty, and its private setter means callers fill it in place rather than
        /// assign a new one.
        /// </summary>
        public AuditJournalDto()
        {
            AuditEventGroups = new List<AuditEventGroup>();
        }

        /// <summary>
        /// Группы событий журнала аудита.
        /// </summary>
        [DataMember]
        public List<AuditEventGroup> AuditEventGroups { get; private set; }
    }
}
