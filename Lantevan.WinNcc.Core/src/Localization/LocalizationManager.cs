/*
 * Abstract base for culture-specific date formats and plural choice, with one shared instance
 * chosen lazily from the current culture.
 */
namespace Lantevan.WinNcc.Core.Localization
{
    using System;
    using System.Globalization;
    using System.Threading;

    public abstract class LocalizationManager
    {
        public abstract string GetDateTimeFormatString();

        public abstract string GetPlural(int number, string pattern);

        public static LocalizationManager Current
        {
            get { return current.Value; }
        }
        
        /// <summary>Короткое имя региональные параметры текущего системного потока</summary>
        /// <returns>Короткое имя региональные параметры текущего системного потока</returns>
        public static string GetCurrentCultureShortName()
        {
            // Reads the UI culture, while the manager choice reads CurrentCulture, so the two can
            // differ.
            return Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
        }

        /// <summary>
        /// Runs once, on first access to Current, with the calling thread's CurrentCulture; later
        /// culture changes keep the same instance. Only the exact names ru-RU, en-US and de-DE
        /// match, so de-AT or ru get the US manager.
        /// </summary>
        private static LocalizationManager GetLocalizationManager()
        {
            switch (CultureInfo.CurrentCulture.Name)
            {
                case "ru-RU":
                    return new RussianLocalizationManager();
                case "en-US":
                    return new UsaLocalizationManager();
                case "de-DE":
                    return new GermanLocalizationManager();
                default:
                    return new UsaLocalizationManager();
            }
        }
        
        private static readonly Lazy<LocalizationManager> current = new Lazy<LocalizationManager>(GetLocalizationManager);
    }
}
