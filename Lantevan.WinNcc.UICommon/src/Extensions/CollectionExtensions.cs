using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Методы расширения коллекций (IList, HashSet, ObservableCollection).
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>Добавляет элементы в коллекцию по одному, в порядке перечисления.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                collection.Add(item);
            }
        }
    }
}
