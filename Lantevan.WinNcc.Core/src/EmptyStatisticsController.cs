namespace Lantevan.WinNcc.Core
{
    using System;

    /// <summary> Контроллер статистики </summary>
    public class EmptyStatisticsController<TRow, TKey> : IStatisticsController<TKey> where TRow : StatisticsRow
    {
        /// <summary> Отправляет данные </summary>
        public void Flush()
        {
        }

        /// <summary> Добавляет в текущую строку информацию </summary>
        /// <param name="rowId">ID строки</param>
        /// <param name="key">Критерий</param>
        public void Pulse(string rowId, TKey key)
        {
        }

        /// <summary> Добавляет в текущую строку информацию </summary>
        /// <param name="rowId">ID строки</param>
        /// <param name="key">Критерий</param>
        public void Pulse(string rowId, TKey key, DateTimeOffset time)
        {
        }

        /// <summary> Добавляет в текущую строку информацию </summary>
        /// <param name="rowId">ID строки</param>
        /// <param name="key">Критерий</param>
        public void Pulse(string rowId, TKey key, string value)
        {
        }
    }
}
