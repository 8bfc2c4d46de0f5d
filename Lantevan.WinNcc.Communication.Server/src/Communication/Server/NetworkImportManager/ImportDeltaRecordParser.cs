using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// Парсер строки импорта
    /// </summary>
    public class ImportDeltaRecordParser
    {
        /// <summary>
        /// Регулярное выражение парсинга строки
        /// </summary>
        private readonly Regex regex;

        /// <summary>
        /// Инициализирует парсер
        /// </summary>
        /// <param name="regexPatternString">Регулярное выражение парсера</param>
        public ImportDeltaRecordParser(string regexPatternString)
        {
            // A null or empty pattern leaves the parser without a regex, and Parse then returns an
            // empty dictionary for every line.
            if (!string.IsNullOrEmpty(regexPatternString))
            {
                this.regex = new Regex(regexPatternString, RegexOptions.Compiled);
            }
        }

        /// <summary>
        /// Парсит строку
        /// </summary>
        /// <param name="basicString">Строка для парсинга</param>
        /// <returns>Словарь: Название поля файла - Значение поля</returns>
        public Dictionary<string, string> Parse(string basicString)
        {
            if (this.regex == null)            
            {
                return new Dictionary<string, string>();
            }

            // If the line does not match, every named group value is an empty string, so the
            // result has all its keys with empty values rather than being empty.
            var groups = this.regex.Match(basicString).Groups;
            var groupNames = this.regex.GetGroupNames();
            // Group "0" is the whole match and is skipped; numbered unnamed groups still appear
            // under names such as "1". Values are trimmed, so padding in fixed-width fields is
            // removed.
            return groupNames.Where(groupName => groupName != "0").ToDictionary(groupName => groupName, groupName => groups[groupName].Value.Trim());
        }
    }
}
