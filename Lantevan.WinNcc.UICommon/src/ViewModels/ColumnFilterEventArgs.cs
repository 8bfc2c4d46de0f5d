using System;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Аргументы события изменения фильтра колонки или строки поиска коллекции колонок.
    /// </summary>
    public class ColumnFilterEventArgs : EventArgs
    {
        /// <summary>
        /// Колонка, фильтр которой изменился (null для строки поиска коллекции).
        /// </summary>
        public GridColumnModel Source { get; set; }
    }
}
