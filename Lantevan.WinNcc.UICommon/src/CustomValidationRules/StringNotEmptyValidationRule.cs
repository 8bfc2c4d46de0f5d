/*
 * Fails validation for null, empty, whitespace-only or non-string values and passes everything
 * else.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.CustomValidationRules
{
    public class StringNotEmptyValidationRule : ValidationRule
    {
        /// <summary>
        /// Returned as the error content on failure. It can be any object, such as a message string
        /// set in XAML.
        /// </summary>
        public object ErrorContent { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (string.IsNullOrWhiteSpace(value as string))
            {
                return new ValidationResult(false, ErrorContent);
            }

            return ValidationResult.ValidResult;
        }
    }
}
