/*
 * Checks a DNS segment name and throws BusinessRuleException at the first broken rule: it is
 * empty, it is longer than 50 characters, or it contains a forbidden character. If it returns
 * without throwing, the name passed.
 */
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Contracts.Validation.DnsSegments
{
    /// <summary>Валидатор имени сегмента DNS</summary>
    public static class DnsSegmentNameValidator
    {
        private const int DnsNameMaxLength = 50;

        /// <summary>
        /// Проверить имя сегмента DNS.
        /// </summary>
        /// <param name="name">Проверяемое имя сегмента DNS.</param>
        public static void Validate(string name)
        {
            // Null and "" are rejected here, but a name made only of spaces gets past this check.
            if (string.IsNullOrEmpty(name))
            {
                throw new BusinessRuleException(Resources.DnsSegmentEmptyName);
            }

            if (name.Length > DnsNameMaxLength)
            {
                // The limit is passed as an argument so the message can show it. A name of 51
                // characters fails here.
                throw new BusinessRuleException(Resources.DnsSegmentWrongNameLength, DnsNameMaxLength);
            }

            // One forbidden character anywhere fails the name: * ? : \ / " | or &. For example,
            // "a/b" is rejected.
            if (Regex.IsMatch(name, @"[\*\?:\\/""\|\&]+"))
            {
                throw new BusinessRuleException(Resources.DnsSegmentBadFormat);
            }
        }
    }
}
