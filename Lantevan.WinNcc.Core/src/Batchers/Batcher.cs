/*
 * Static factory for Batcher<T>: one overload fixes the batch size at 500, the other passes the
 * caller's size through unchanged.
 */
namespace Lantevan.WinNcc.Core.Batchers
{
    using System.Collections.Generic;

    public static class Batcher
    {
        public static Batcher<T> For<T>(IEnumerable<T> items)
        {
            return new Batcher<T>(items, 500);
        }

        public static Batcher<T> For<T>(IEnumerable<T> items, int batchSize)
        {
            return new Batcher<T>(items, batchSize);
        }
    }
}
