/*
 * Validates a network number entered as text: blank or whitespace input fails with a prompt to
 * enter one, input with any character outside ASCII 0–9 fails with a digits-only message, and
 * anything else passes.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.CustomValidationRules
{
    public class NetworkNumberValidationRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A direct cast, so a non-string value throws InvalidCastException instead of failing
            // validation.
            string inputString = (string)value;
            
            if (string.IsNullOrWhiteSpace(inputString))
            {
                return new ValidationResult(false, Resources.EnterNetworkNumber);
            }

            // Accepts one or more ASCII digits with no sign, spaces or length limit, so "0012"
            // passes and "12 " fails.
            if (!Regex.IsMatch(inputString, "^[0-9]+$"))
            {
                return new ValidationResult(false, Resources.NetworkNumberMustBeBetween0And9);
            }

            return new ValidationResult(true, null);
        }
    }
}
