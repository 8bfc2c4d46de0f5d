/*
 * Russian plural choice among three "|"-separated variants: the form for one, for two to four, and
 * for many.
 */
namespace Lantevan.WinNcc.Core.Localization
{
    using System;

    public class RussianLocalizationManager : LocalizationManager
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
        /// Example: 21 gives 0, 23 gives 1, 25 gives 2, and 12 or 111 give 2 because the 10..20
        /// check on the last two digits comes first. In C# a negative number keeps a negative
        /// remainder, so -1 has last digit -1, matches no branch and throws ApplicationException.
        /// </summary>
        private int GetIndexByNumber(int number)
        {
            int lastTwoDigits = number % 100;
            if (lastTwoDigits >= 10 && lastTwoDigits <= 20)
            {
                return 2;
            }

            int lastDigit = number % 10;
            if (lastDigit == 1)
            {
                return 0;
            }

            if (lastDigit >= 2 && lastDigit <= 4)
            {
                return 1;
            }

            if ((lastDigit >= 5 && lastDigit <= 9) || lastDigit == 0)
            {
                return 2;
            }

            throw new ApplicationException("A plural is not defined");
        }
    }
}
