using System;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Структура <c>LinkCacheItem</c>
    /// служит для кэширования информации о связях между узлами
    /// </summary>
    public struct LinkCacheItem
    {
        /// <summary>
        /// Первый объект в связи
        /// </summary>
        public string FirstObjectId { get; set; }

        /// <summary>
        /// Второй объект в связи
        /// </summary>
        public string SecondObjectId { get; set; }

        /// <summary>
        /// Переопределенный метод сравнения, т.к. в объектах значения FirstObjectId и SecondObjectId
        /// могут идти в разных порядках
        /// </summary>
        /// <param name="obj">ставнимый объект</param>
        public override bool Equals(object obj)
        {
            // Two items are equal when their ordered text matches, so swapping FirstObjectId and
            // SecondObjectId gives the same item.
            return ToString().Equals(obj.ToString());
        }

        public override int GetHashCode()
        {
            // The hash comes from the same ordered text, which keeps it consistent with Equals.
            return ToString().GetHashCode();
        }

        public override string ToString()
        {
            // The larger id (case-insensitive) always comes first: ids "b" and "a" give "b a" in
            // either order. X4 has no effect on strings.
            return string.Format(
                string.Compare(FirstObjectId, SecondObjectId, StringComparison.InvariantCultureIgnoreCase) > 0
                    ? "{0:X4} {1:X4}"
                    : "{1:X4} {0:X4}",
                FirstObjectId,
                SecondObjectId);
        }
    }
}
