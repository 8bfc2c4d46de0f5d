namespace Lantevan.WinNcc.Edm
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Расширения коллекций.
    /// </summary>
    internal static class CollectionExtensions
    {
        /// <summary>
        /// Возвращает список элементов последовательности; для null - пустой список.
        /// </summary>
        public static List<T> ToListIfNull<T>(this IEnumerable<T> source)
        {
            return source == null ? new List<T>() : source.ToList();
        }
    }
}
