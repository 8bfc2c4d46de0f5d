using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Аргументы события обновления коллекции.
    /// </summary>
    public class CollectionUpdatedEventArgs : EventArgs
    {
        /// <summary>
        /// Идентификаторы объектов, выбранных до обновления.
        /// </summary>
        public List<int> SelectedIds { get; } = new List<int>();
    }
}
