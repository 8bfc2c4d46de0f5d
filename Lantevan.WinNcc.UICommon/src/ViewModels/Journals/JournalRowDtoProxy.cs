/*
 * Wraps one journal row as a dynamic object for grid binding: member names come from the parent
 * journal's property keys, the same keys JournalReportViewModel turns into columns, while values
 * come from the row's metadata dictionary. TryGetMember unwraps metadata through GetValue and
 * formats ContentLength with the BRecord resource; GetDynamicMember is a plain string lookup.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;

namespace Lantevan.WinNcc.UICommon.ViewModels.Journals
{
    using Contracts.Metadata;
    using Properties;

    /// <summary>
    /// Прокси класс для строки журнала. Возвращает динамическое представление строки.
    /// </summary>
    public class JournalRowDtoProxy : DynamicObject
    {
        private readonly JournalDto journalDto;
        private readonly JournalRowDto journalRowDto;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public JournalRowDtoProxy(JournalDto journalDto, JournalRowDto journalRowDto)
        {
            this.journalDto = journalDto;
            this.journalRowDto = journalRowDto;
        }

        /// <summary>
        /// Метаданные.
        /// </summary>
        public IDictionary<string, BaseMetadata> Properties
        {
            get
            {
                return journalRowDto.Properties;
            }
        }

        /// <summary>
        /// Возвращает значение свойства.
        /// </summary>
        public string GetDynamicMember(string memberName)
        {
            // Looks only at the row, not at the journal's key set, and returns the metadata's
            // ToString without ContentLength formatting; a missing key gives an empty string.
            if (journalRowDto.Properties.ContainsKey(memberName))
            {
                return journalRowDto.Properties[memberName].ToString();
            }

            return string.Empty;
        }


        /// <summary>
        /// Возвращает имена свойств.
        /// </summary>
        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return journalDto.Properties.Select(i => i.Key);
        }

        /// <summary>
        /// Возвращает значение запрашиваемого свойства.
        /// </summary>
        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            // A name the journal does not define fails the lookup, even if the row holds it.
            if (!journalDto.Properties.Select(i => i.Key).Contains(binder.Name))
            {
                result = null;
                return false;
            }

            if (journalRowDto.Properties.ContainsKey(binder.Name))
            {
                result = journalRowDto.Properties[binder.Name];
                var metadata = result as BaseMetadata;
                // An entry stored as null comes back as null and still counts as found.
                if (metadata != null)
                {
                    result = metadata.GetValue();

                    if (binder.Name == "ContentLength")
                    {
                        result = string.Format(Resources.BRecord, result);
                    }
                }

                return true;
            }

            // A journal key absent from this row falls to DynamicObject's default, which reports
            // failure with a null result.
            return base.TryGetMember(binder, out result);
        }
    }
}
