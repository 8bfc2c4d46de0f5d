/*
 * Base for one statistics row written as semicolon-separated text; subclasses store values by key
 * and supply completeness and the header line.
 */
namespace Lantevan.WinNcc.Core
{
    using System;

    public abstract class StatisticsRow
    {
        protected const string CsvDelimiter = ";";

        /// <summary>
        /// Keeps six fractional-second digits after a comma.
        /// </summary>
        protected const string TimeFormat = "dd.MM.yyyy HH:mm:ss,ffffff";

        public string RequestId { get; set; }

        public abstract bool IsCompleted { get; }

        public abstract void Add(string key, DateTimeOffset time);

        public abstract void Add(string key, string value);

        public abstract string GetHeader();
    }
}
