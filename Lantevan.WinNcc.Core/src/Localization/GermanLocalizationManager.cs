/*
 * German date format and a two-form plural over a pattern that must split on "|" into exactly
 * three parts.
 */
namespace Lantevan.WinNcc.Core.Localization
{
    using System;

    public class GermanLocalizationManager : LocalizationManager
    {
        public override string GetDateTimeFormatString()
        {
            return "dd.MM.yy HH:mm";
        }

        public override string GetPlural(int number, string pattern)
        {
            string[] splittedPattern = pattern.Split(new[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
            if (splittedPattern.Length != 3)
            {
                throw new ArgumentException("A pattern must have 3 variants", pattern);
            }

            int index = this.GetIndexByNumber(number);

            return splittedPattern[index];
        }

        /// <summary>
        /// Only 1 picks the first variant; every other number, including 0 and negatives, picks the
        /// third, so the middle variant is never used.
        /// </summary>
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
