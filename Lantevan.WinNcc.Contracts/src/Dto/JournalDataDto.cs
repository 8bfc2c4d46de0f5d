using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Dto
{
    /// <summary>
    /// Данные журнала по которым построен отфильтрованный журнал
    /// </summary>
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class JournalDataDto : BaseDto
    {
        public JournalDataDto()
        {
            // Starts as an empty list. ExistJournalRows is set separately and can be true even
            // when the filtered list is empty.
            FilteredJournalRows = new List<JournalRowDto>();
        }

        /// <summary>
        /// Существуют ли записи в журнале
        /// </summary>
        [DataMember]
        public bool ExistJournalRows { get; set; }

        /// <summary>
        /// Отфильтрованный журнал
        /// </summary>
        [DataMember]
        public List<JournalRowDto> FilteredJournalRows { get; set; }
    }
}
