namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Lantevan.WinNcc.Edm;

    /// <summary>
    /// Базовый класс обработчика строк для терминалов
    /// </summary>
    public abstract class IplirTermialSettingsHandlerBase
    {
        /// <summary>
        /// Выполнить обработку строк.
        /// </summary>
        /// <param name="stringsToParse">строки</param>
        /// <param name="workstation">Рабочая станция</param>
        /// <param name="repository">Хранилице</param>
        /// <returns></returns>
        public abstract List<string> Handle(IEnumerable<string> stringsToParse, Workstation workstation, IEntityRepository repository);

        /// <summary>
        /// Выполняет разбор строки формата ауче.
        /// <para>Пример строки: " АУЧЕЛ наименование usb-модема" или "АУЧЕЛ наименование usb-модема"</para>
        /// </summary>
        /// <param name="line">Строка которую нужно разобрать</param>
        /// <param name="shouldStartWithWhiteSpace">Обязательность наличия пробела в начале, если равно <see langword="true"/> 
        /// то строка должна быть в формате " АУЧЕЛ наименование usb-модема".
        /// </param>
        /// <returns></returns>
        protected LineParseResult Parse(string line, bool shouldStartWithWhiteSpace)
        {
            // Если обязательно нужно начать с пробела, то проверяем что первый символ это пробел
            if (shouldStartWithWhiteSpace && !line.StartsWith(" "))
            {
                // With the flag set, a line without a leading space is rejected whole; a null line
                // would throw here instead.
                return LineParseResult.FaultedResult();
            }

            // Разбиваем по пробелу 
            var words = line.TrimStart().Split(' ');

            // если есть пустые строки, строка "неверна"
            if (words.Any(x => x == string.Empty))
            {
                // Empty words come from doubled or trailing spaces, e.g. "a=1  b=2" splits into
                // "a=1", "", "b=2", so such a line is rejected.
                return LineParseResult.FaultedResult();
            }

            // Разбиваем пары элементов по знаку равно и двоеточию
            List<string[]> splittedPairs = words.Select(x => SplitPair(x)).ToList();

            // Если есть пары не состоящие из двух элементов - ошибка
            // Если есть не уникальные ключи в парах - ошибка
            if (ContainsNotPair(splittedPairs) || ContainsNotUniqueKeys(splittedPairs))
            {
                // Key uniqueness is checked on lower-cased keys, as the dictionary below
                // lower-cases keys. "Name=a NAME=b" is rejected by this check before
                // ToDictionary.
                return LineParseResult.FaultedResult();
            }

            // Создаем словарь из валидных с точки зрения стркутуры пар
            var result = splittedPairs.ToDictionary(x => x[0].ToLowerInvariant(), x => x[1]);
            // Keys are lower-case and values keep their case, e.g. " Name=mts Phone:*99#" gives
            // {name: mts, phone: *99#}.
            return LineParseResult.SuccessfulResult(result);
        }

        /// <summary>
        /// Содержит ли список получившихся из строк пар не содержащих пару
        /// </summary>
        /// <param name="splittedPairs"></param>
        /// <returns></returns>
        private bool ContainsNotPair(List<string[]> splittedPairs)
        {
            // SplitPair returns an empty array for a word with no usable separator, so any such
            // word fails the line.
            return splittedPairs.Any(x => x.Length != 2);
        }

        /// <summary>
        /// Содержит ли список получившихся из строк пар неуникальные ключи
        /// </summary>
        /// <param name="splittedPairs"></param>
        /// <returns></returns>
        private bool ContainsNotUniqueKeys(List<string[]> splittedPairs)
        {
            // The count of distinct lower-cased keys is compared with the pair count; any repeated key
            // makes them differ.
            var distinctKeysCount = splittedPairs
                            .Select(x => x[0].ToLowerInvariant())
                            .Distinct()
                            .Count();

            return splittedPairs.Count != distinctKeysCount;
        }

        /// <summary>
        /// Разбить пару на два элемента
        /// </summary>
        /// <param name="pair"></param>
        /// <returns></returns>
        private string[] SplitPair(string pair)
        {
            // '=' is tried before ':', so "apn=host:8080" splits into apn and "host:8080", while
            // "a:b=c" splits at '='.
            var match = byEqualSignRegex.Match(pair);
            if (match.Success)
            {
                // Both groups require at least one character, so "=x" or "x=" do not match; the
                // colon form is tried next.
                return new[] { match.Groups[1].Value, match.Groups[2].Value };
            }

            match = byColonSignRegex.Match(pair);
            if (match.Success)
            {
                return new[] { match.Groups[1].Value, match.Groups[2].Value };
            }

            // An empty array marks the word as not a pair, which ContainsNotPair later rejects.
            return new string[0];
        }

        /// <summary>
        /// Регулярное выражения для разделения по знаку двоеточия
        /// </summary>
        private readonly Regex byColonSignRegex = new Regex("^([^:]+):(.+)$", RegexOptions.Compiled);

        /// <summary>
        /// Регулярное выражения для разделения по знаку равно
        /// </summary>
        private readonly Regex byEqualSignRegex = new Regex("^([^=]+)=(.+)$", RegexOptions.Compiled);

        /// <summary>
        /// Представлет результат разбора строки
        /// </summary>
        public class LineParseResult
        {
            /// <summary>
            /// Получить с данными успешно разобранной строки.
            /// </summary>
            public Dictionary<string, string> Data { get; private set; }

            /// <summary>
            /// Получить признак успешного разбора строки.
            /// </summary>
            public bool Success { get; private set; }

            /// <summary>
            /// Получить экземпляр <see cref="LineParseResult"/> с признаком "провального" разбора
            /// </summary>
            /// <returns></returns>
            public static LineParseResult FaultedResult()
            {
                // Data stays null on failure, so callers must check Success before reading it.
                return new LineParseResult() { Success = false };
            }

            /// <summary>
            /// Получить экземпляр <see cref="LineParseResult"/> с признаком успешного разбора.
            /// </summary>
            /// <param name="result"></param>
            /// <returns></returns>
            public static LineParseResult SuccessfulResult(Dictionary<string, string> result)
            {
                // Keys in the dictionary are always lower-case, as built by Parse.
                return new LineParseResult() { Success = true, Data = result };
            }
        }
    }
}
