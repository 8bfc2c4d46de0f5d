// Stand-in for Microsoft Enterprise Library's Common.Utility.EnumerableExtensions (Enterprise Library is not served).
// Only ForEach is used (UICommon: TextBoxWithSeparator, TreeViewJournalFilterRowViewModel).
namespace Microsoft.Practices.EnterpriseLibrary.Common.Utility
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Методы расширения для перечислений.
    /// </summary>
    public static class EnumerableExtensions
    {
        /// <summary>
        /// Выполняет действие для каждого элемента последовательности.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> sequence, Action<T> action)
        {
            if (sequence == null)
            {
                throw new ArgumentNullException(nameof(sequence));
            }

            foreach (T item in sequence)
            {
                action(item);
            }
        }
    }
}
