/*
 * Splits a collection into consecutive lists of one computed size, keeping item order. The size is
 * the item count divided by the minimum batch count, clamped between the minimum and maximum
 * sizes, and the last list holds the remainder.
 */
namespace Lantevan.WinNcc.Core.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class CollectionExtensions
    {        
        private const int MinBatchCount = 1;        
        private const int MinBatchSize = 10;        
        private const int MaxBatchSize = 100;        

        /// <summary>
        /// Defaults ask for at least one batch of 10 to 100 items.
        /// </summary>
        public static List<List<T>> SplitInBatches<T>(this ICollection<T> items)
        {
            return SplitInBatches(items, MinBatchSize, MaxBatchSize, MinBatchCount);
        }

        public static List<List<T>> SplitInBatches<T>(
            this ICollection<T> items, 
            int minBatchSize, 
            int maxBatchSize, 
            int minBatchCount)
        {
            var batchSize = GetBatchSize(items.Count, minBatchSize, maxBatchSize, minBatchCount);
            
            var result = new List<List<T>>(items.Count / batchSize);
            var resultItem = new List<T>(batchSize);

            var count = 0;
            foreach (var item in items)
            {
                // A full batch is added only when another item arrives, so the last one is added
                // after the loop; an empty collection gives an empty list.
                if (count == batchSize)
                {
                    result.Add(resultItem);
                    count = 0;
                    resultItem = new List<T>();
                }

                resultItem.Add(item);
                count++;
            }

            if (resultItem.Count > 0)
            {
                result.Add(resultItem);
            }

            return result;
        }

        /// <summary>
        /// Example with defaults: 250 items gives 250 / 1 = 250, clamped to 100, so batches of 100,
        /// 100 and 50; 5 items give 5, raised to 10, so one batch. A minBatchCount of 0 throws
        /// DivideByZeroException.
        /// </summary>
        private static int GetBatchSize(int count, int minBatchSize, int maxBatchSize, int minBatchCount)
        {
            int avgBatchSize = count / minBatchCount;
            if (avgBatchSize < minBatchSize)
            {
                return minBatchSize;
            }

            if (avgBatchSize > maxBatchSize)
            {
                return maxBatchSize;
            }

            return avgBatchSize;
        }
    }
}
