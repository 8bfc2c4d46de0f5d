/*
 * Checks a DNS zone name: its trimmed length must be 1 to 255, and it must be dot-separated labels
 * of letters and digits with inner hyphens, each 1 to 63 characters.
 */
namespace Lantevan.WinNcc.Core.Validation
{
    using System.Text.RegularExpressions;

    public class DnsZoneValidator
    {
        public static bool Validate(string zoneName)
        {
            string trimmedValue = zoneName.Trim();

            if (trimmedValue.Length < 1 || trimmedValue.Length > 255)
            {
                return false;
            }

            string namePart = @"([\p{L}\d]|[\p{L}\d][\p{L}\d\-]{0,61}[\p{L}\d])";
            string regex = "^(" + namePart + @"\.)*" + namePart + "$";

            return Regex.IsMatch(zoneName, regex);
        }
    }
}
