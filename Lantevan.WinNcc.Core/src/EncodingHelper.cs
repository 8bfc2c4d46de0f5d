namespace Lantevan.WinNcc.Core
{
    using System.Configuration;
    using System.Text;

    /// <summary>
    /// Класс описывает методы для работы с кодировками
    /// </summary>
    public class EncodingHelper
    {
        /// <summary>
        /// Кодовая страница для словаря
        /// </summary>
        private static readonly int dictionaryCodePage;

        /// <summary>
        /// Кодовая страница для данных о ВрХС
        /// </summary>
        private static readonly int internetworkInfoCodePage;

        /// <summary>
        /// Инициализирует статический класс
        /// </summary>
        static EncodingHelper()
        {
            // The code pages are read once, when the type is first used. Later configuration
            // changes are not seen until restart.
            dictionaryCodePage = GetDictionaryCodePage();
            internetworkInfoCodePage = GetInternetworkInfoCodePage();
        }

        /// <summary>
        /// Возвращает кодировку словаря
        /// </summary>
        /// <returns>Кодировка словаря</returns>
        public static Encoding GetDictionaryEncoding()
        {
            // The code page is not validated. A number the platform does not know makes every call
            // throw.
            return Encoding.GetEncoding(dictionaryCodePage);
        }

        /// <summary>
        /// Возвращает кодировку данных о ВрХС
        /// </summary>
        /// <returns>Кодировка данных о ВрХС</returns>
        public static Encoding GetInternetworkInfoEncoding()
        {
            return Encoding.GetEncoding(internetworkInfoCodePage);
        }

        /// <summary>
        /// Возвращает кодовую страницу для словаря
        /// </summary>
        /// <returns>Кодовая страница для словаря</returns>
        private static int GetDictionaryCodePage()
        {
            int result;

            // A missing or non-numeric setting falls back to 866.
            return int.TryParse(ConfigurationManager.AppSettings["DictionaryCodePage"], out result)
                       ? result : 866;
        }

        /// <summary>
        /// Возвращает кодовую страницу для данных о ВрХС
        /// </summary>
        /// <returns>Кодовая страница для данных о ВрХС</returns>
        private static int GetInternetworkInfoCodePage()
        {
            int result;

            // Uses the same fallback rule as the dictionary code page, but under its own key.
            return int.TryParse(ConfigurationManager.AppSettings["InternetworkInfoCodePage"], out result)
                       ? result : 866;
        }
    }
}
