/*
 * One journal row whose values are stored as metadata objects keyed by property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class JournalRowDto : BaseDto
    {
        /// <summary>
        /// Starts with an empty dictionary; the private setter keeps callers from swapping it out.
        /// </summary>
        public JournalRowDto()
        {
            Properties = new Dictionary<string, BaseMetadata>();
        }

        /// <summary>
        /// Свойства объекта.
        /// </summary>
        [DataMember]
        public IDictionary<string, BaseMetadata> Properties { get; private set; }
    }
}
