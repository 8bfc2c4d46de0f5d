/*
 * Caches invariant-culture strings for an enum's values, seeded with every defined value on first
 * use. A non-enum T throws in the static constructor, so any later use fails with
 * TypeInitializationException.
 */
namespace Lantevan.WinNcc.Core
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public static class FastEnumStrings<T> where T : struct, IConvertible
    {
        private static readonly Dictionary<T, string> internalDictionary;

        static FastEnumStrings()
        {
            if (!typeof(T).IsEnum)
            {
                throw new Exception("Generic type must be an enumeration");
            }

            internalDictionary =
                Enum.GetValues(typeof(T)).OfType<T>().ToDictionary(i => i, i => i.ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(T value)
        {
            string s;
            // The lock guards the shared dictionary, because undefined values such as combined
            // flags are formatted once and added on first request.
            lock (internalDictionary)
            {
                if (!internalDictionary.TryGetValue(value, out s))
                {
                    s = value.ToString(CultureInfo.InvariantCulture);
                    internalDictionary.Add(value, s);
                }
            }

            return s;
        }
    }
}
