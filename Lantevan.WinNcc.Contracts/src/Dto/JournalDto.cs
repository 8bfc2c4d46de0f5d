/*
 * Base journal DTO holding a category and a dictionary of named property descriptions. The
 * constructor reads the JournalCategoryAttribute declared on the concrete subclass, so
 * AuditJournalDto gets Audit and EnvelopeJournalDto gets Envelope without passing any value.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Dto
{
    [DataContract(Namespace = DataContractNamespace.DefaultNamespace)]
    public class JournalDto : NamedDto
    {
        public JournalDto()
        {
            Properties = new Dictionary<string, JournalPropertyDescription>();
            // GetType returns the runtime subclass, the false argument skips inherited attributes,
            // and only the first match is used.
            var journalCategoryAttribute = GetType().GetCustomAttributes(typeof(JournalCategoryAttribute), false).OfType<JournalCategoryAttribute>().FirstOrDefault();
            // Falls back to Undefined when the class has no category attribute, as for a plain
            // JournalDto.
            JournalCategory = journalCategoryAttribute != null ? journalCategoryAttribute.Category : JournalCategory.Undefined;
        }

        /// <summary>
        /// Категория журнала.
        /// </summary>
        [DataMember]
        public JournalCategory JournalCategory { get; private set; }

        /// <summary>
        /// Свойства журнала.
        /// </summary>
        [DataMember]
        public Dictionary<string, JournalPropertyDescription> Properties { get; private set; }
    }
}
