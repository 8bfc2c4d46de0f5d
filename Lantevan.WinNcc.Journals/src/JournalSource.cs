namespace Lantevan.WinNcc.Journals
{
    using System.Collections.Generic;
    using System.Data;

    /// <summary>
    /// Источник для построения запросов к ДБ.
    /// </summary>
    public class JournalSource: IJournalSource
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="name">Имя источника в БД.</param>
        public JournalSource(string name)
        {
            // Starts empty; callers fill in the columns, and the query code relies on them for
            // name matching and reading rows.
            this.Columns = new Dictionary<string, SqlDbType>();
            this.Name = name;
        }

        /// <summary>
        /// Колонки таблицы БД.
        /// </summary>
        public IDictionary<string, SqlDbType> Columns { get; private set; }

        /// <summary>
        /// Имя в БД.
        /// </summary>
        public string Name { get; private set; }
    }
}
