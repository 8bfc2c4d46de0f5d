/*
 * US date format with a 12-hour clock and AM/PM designator, and a plural that picks the first of
 * three variants for 1 and the third otherwise.
 */
namespace Lantevan.WinNcc.Core.Localization
{
    using System;

    public class UsaLocalizationManager : LocalizationManager
    {
        public override string GetDateTimeFormatString()
        {
            return "M/d/yyyy hh:mm tt";
        }

        public override string GetPlural(int number, string pattern)
        {
            // RemoveEmptyEntries drops empty parts, so "a||b|c" still counts as three variants.
            string[] splittedPattern = pattern.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (splittedPattern.Length != 3)
            {
                throw new ArgumentException("A pattern must have 3 variants", pattern);
            }

            int index = this.GetIndexByNumber(number);

            return splittedPattern[index];
        }

        private int GetIndexByNumber(int number)
        {
            if (number == 1)
            {
                return 0;
            }

            return 2;
        }
    }
}
