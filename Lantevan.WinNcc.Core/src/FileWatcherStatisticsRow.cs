namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary> Строка статистики для FileWatcher </summary>
    public sealed class FileWatcherStatisticsRow : StatisticsRow
    {
        /// <summary> Временные метки событий </summary>
        private readonly Dictionary<string, string> events;

        /// <summary>
        /// Здесь можно было бы вручную перечислить все ключи, но тогда нужно будет перечислять
        /// каждый новый добавленный ключ здесь.
        /// Поэтому генерируем весь список без исключений, а удалить лишнее можно будет позже,
        /// когда возникнет такая необходимость.
        /// </summary>
        private static readonly List<string> keys =
            Enum.GetValues(typeof(StatisticsKeyForFileWatcher))
                .Cast<StatisticsKeyForFileWatcher>()
                .OrderBy(x => x)
                .Select(x => x.ToString())
                .ToList();

        /// <summary>Инициализирует новый экземпляр класса Lantevan.WinNcc.Core.FileWatcherStatisticsRow</summary>
        public FileWatcherStatisticsRow()
        {
            this.events = new Dictionary<string, string>();
        }

        /// <summary>Возвращает, собрана ли статистика полностью</summary>
        public override bool IsCompleted
        {
            get
            {
                // A row counts as complete once the send start time and the file name are both
                // recorded. Other keys are optional.
                return this.events.ContainsKey(StatisticsKeyForFileWatcher.StartSendRplToNccServer.ToString())
                       && this.events.ContainsKey(StatisticsKeyForFileWatcher.RplFileName.ToString());
            }
        }

        /// <summary> Добавляет в текущую строку информацию</summary>
        /// <param name="key">Критерий</param>
        /// <param name="time">Время</param>
        public override void Add(string key, DateTimeOffset time)
        {
            // A repeated key overwrites the earlier entry. The time is stored already formatted,
            // so ToString only joins strings.
            this.events[key] = time.ToString(TimeFormat);
        }

        /// <summary> Добавляет в текущую строку информацию </summary>
        /// <param name="key">Критерий</param>
        /// <param name="value">Информация которая добавляется в текущую строку</param>
        public override void Add(string key, string value)
        {
            // Keys that are not names of StatisticsKeyForFileWatcher are stored but never written
            // out.
            this.events[key] = value;
        }

        /// <summary>Возвращает заголовок таблицы </summary>
        /// <returns>Возвращает заголовок таблицы</returns>
        public override string GetHeader()
        {
            // Column order follows the numeric enum order, with RequestId last. ToString uses the
            // same list, so header and rows line up. Adding an enum member adds a column and
            // shifts the later ones.
            var allKeys = keys.ConvertAll(x => x.ToString());
            allKeys.Add("RequestId");

            return string.Join(CsvDelimiter, allKeys);
        }

        /// <summary>Преобразует строку статистики в строку с разделением CsvDelimiter</summary>
        /// <returns>Возвращает строку с разделением CsvDelimiter</returns>
        public override string ToString()
        {
            // Every key yields a field, empty when missing, so each row has as many fields as the
            // header.
            var keyValues = keys.ConvertAll(GetValue);
            keyValues.Add(this.RequestId);

            return string.Join(CsvDelimiter, keyValues);
        }

        /// <summary>Возвращает значение по ключу</summary>
        /// <param name="key">Ключ . Он передается в факультативном порядке, чтобы данные выстроись в нужном порядке.</param>
        /// <returns>Значение по ключу</returns>
        private string GetValue(string key)
        {
            if (this.events.ContainsKey(key))
            {
                return this.events[key];
            }

            return string.Empty;
        }
    }
}
