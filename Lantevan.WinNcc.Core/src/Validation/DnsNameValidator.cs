namespace Lantevan.WinNcc.Core.Validation
{
    using System;
    using System.Linq;
    using System.Text.RegularExpressions;

    public class DnsNameValidator
    {
        public static bool Validate(string dnsName)
        {
            // Requires at least one letter or digit, no leading dot, and a letter or digit as the
            // last character; Cyrillic letters are accepted.
            var dnsRegex = new Regex(@"^(?=.*?[a-zA-Zа-яА-ЯёЁ\d])(?!\.)[a-zA-Zа-яА-ЯёЁ\d.-]*[a-zA-Zа-яА-ЯёЁ\d]$");
            // Throws on null. Limits are 255 characters overall and 64 per dot-separated label.
            bool result = dnsName.Length <= 255
                          && dnsName.Split('.').All(s => s.Length < 65);
            return result && !dnsName.Contains("..") && dnsRegex.IsMatch(dnsName);
        }

        /// <summary>
        /// Проверить, соответствует ли доменное имя для записи типа PTR (примечание RFC 2317)
        /// </summary>
        public static bool ValidateExtendedUnicodeDnsName(string dnsName)
        {
            if (dnsName == null)
            {
                throw new ArgumentNullException("dnsName");
            }

            string trimmedValue = dnsName.Trim();
            if (trimmedValue.Length < 1 || trimmedValue.Length > 255)
            {
                return false;
            }

            // A single leading dot is dropped before checking, so ".example" is accepted like
            // "example".
            string value = trimmedValue.StartsWith(".")
                               ? trimmedValue.Substring(1)
                               : trimmedValue;
            return ValidateUnicodeDnsName(value);
        }

        public static bool ValidateUnicodeDnsName(string dnsName) // RFC 3490
        {
            if (dnsName == null)
            {
                throw new ArgumentNullException("dnsName");
            }

            string trimmedValue = dnsName.Trim();
            if (trimmedValue.Length < 1 || trimmedValue.Length > 255)
            {
                return false;
            }

            // A label is one letter or digit, or 2 to 63 characters that start with a letter or
            // digit, end with a letter or digit and hold only letters, digits and hyphens in between.
            string namePart = @"([\p{L}\d]|[\p{L}\d][\p{L}\d\-]{0,61}[\p{L}\d])";
            string regex = "^(" + namePart + @"\.)*" + namePart + "$";
            // The length check uses the trimmed value but the pattern runs on the untrimmed input,
            // so surrounding spaces still make the match fail.
            return Regex.IsMatch(dnsName, regex);
        }
    }
}
