/*
 * Envelope journal DTO whose JournalCategory attribute makes the JournalDto base constructor set
 * the category to Envelope; it adds a list of envelope types.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Журнал конвертов.
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    [DtoDomainType(DomainType = DomainModel.EnvelopeJournal)]
    [JournalCategory(JournalCategory.Envelope)]
    public class EnvelopeJournalDto : JournalDto
    {
        /// <summary>
        /// The list starts empty, and its private setter means callers fill it in place rather than
        /// assign a new one.
        /// </summary>
        public EnvelopeJournalDto()
        {
            EnvelopeTypes = new List<EnvelopeType>();
        }

        /// <summary>
        /// Тип конверта.
        /// </summary>
        [DataMember]
        public List<EnvelopeType> EnvelopeTypes { get; private set; }
    }
}
