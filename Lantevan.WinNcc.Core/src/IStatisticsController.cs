namespace Lantevan.WinNcc.Core
{
    using System;

    /// <summary>
    /// Сбор данных статистики и запись в файл по ключу и значению <typeparamref name="T" /> и соответствующей строке в файле.
    /// </summary>
    /// <typeparam name="T"> Тип данных в хранилище </typeparam>
    public interface IStatisticsController<T>
    {
        /// <summary>
        /// Записать в файл хранилище и сбросить.
        /// </summary>
        void Flush();

        /// <summary>
        /// Записать текущее время в хранилище по ключу.
        /// </summary>
        /// <param name="rowId"> Идентификатор строки в файле. </param>
        /// <param name="key"> Ключ в хранилище </param>
        void Pulse(string rowId, T key);

        /// <summary>
        /// Записать переданное время в хранилище по ключу. 
        /// </summary>
        /// <param name="rowId"> Идентификатор строки в файле. </param>
        /// <param name="key"> Ключ в хранилище. </param>
        /// <param name="time"> Время для сохранения. </param>
        void Pulse(string rowId, T key, DateTimeOffset time);

        /// <summary>
        /// Сохранить в файл статистики значение value по ключу key, в результирующую строку, соответствующую rowId.
        /// </summary>
        /// <param name="rowId"> Идентификатор строки в файле. </param>
        /// <param name="key"> Ключ в хранилище. </param>
        /// <param name="value"> Значение. </param>
        void Pulse(string rowId, T key, string value);
    }
}
