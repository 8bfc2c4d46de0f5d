/*
 * Selects a journal by id and category, with a set of BaseMetadata filter properties keyed by
 * string.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Requests
{
    [DataContract(Namespace = "http://winncc.example")]
    public class JournalRequest : BaseRequest
    {
        public JournalRequest(int journalId, JournalCategory journalCategory)
        {
            JournalId = journalId;
            JournalCategory = journalCategory;
            // The filter map starts empty rather than null, so a request without filters carries
            // an empty map and Add can be called right after construction. JournalId has a private
            // setter, so it is fixed by the constructor.
            FilterProperties = new Dictionary<string, BaseMetadata>();
        }

        #region Свойства
        [DataMember]
        public IDictionary<string, BaseMetadata> FilterProperties { get; set; }

        [DataMember]
        public JournalCategory JournalCategory { get; set; }

        [DataMember]
        public int JournalId { get; private set; } 
        #endregion
    }
}
