namespace Lantevan.WinNcc.Core.Batchers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Batch processing helper.
    /// Allows executing code with violating liminations when using large arguments, e.g. large IN clause ot huge HTTP POST payload.
    /// Provides a way to split the arguments into batches and execute the code to every batch.
    /// </summary>
    /// <typeparam name="T">The type of the items.</typeparam>
    public sealed class Batcher<T>
    {
        /// <summary>
        /// Must be positive, because GetBatches steps through the items by this value.
        /// </summary>
        private readonly int batchSize;

        private readonly List<T> items;

        private Func<Exception, List<T>, bool> processError;

        /// <summary>
        /// Initializes a new instance of the <see cref="Batcher{T}"/> class.
        /// </summary>
        /// <param name="items">The items to be batched.</param>
        /// <param name="batchSize">Desired size of the batch. <see cref="Batcher{T}"/> will split the items into bunches of specified size.</param>
        public Batcher(IEnumerable<T> items, int batchSize = 500)
        {
            this.batchSize = batchSize;
            // The items are copied once here. Later changes to the source are not seen, and a null
            // source throws.
            this.items = items.ToList();
            // By default every exception is rethrown, until OnError replaces this handler.
            this.processError = (e, batch) => false;
        }

        /// <summary>
        /// Execute the action on each batch sequentially.
        /// </summary>
        /// <param name="action">Action to be executed on every batch.</param>
        public void Execute(Action<List<T>> action)
        {
            // Batches run in order. The first exception that is not handled stops the remaining
            // batches.
            this.GetBatches()
                .ForEach(batch => this.ExecuteCore(action, batch));
        }

        /// <summary>
        /// Execute the action on each batch in parallel.
        /// </summary>
        /// <param name="action">Action to be executed on every batch.</param>
        public void ExecuteInParallel(Action<List<T>> action)
        {
            // Unhandled exceptions arrive wrapped in AggregateException. The action and the error
            // handler may run concurrently, so both must tolerate that.
            Parallel.ForEach(this.GetBatches(), batch => this.ExecuteCore(action, batch));
        }

        /// <summary>
        /// Handle the exceptions occured during processing.
        /// Should return <value>true</value> if the error is handled, otherwise <see cref="Batcher{T}"/> will rethrow the exception.
        /// </summary>
        /// <param name="action">The function to handle the error.</param>
        /// <returns><see cref="Batcher{T}"/> object.</returns>
        /// <exception cref="ArgumentNullException">Thrown when the <paramref name="action"/> is null.</exception>
        public Batcher<T> OnError(Func<Exception, List<T>, bool> action)
        {
            if (action == null)
            {
                throw new ArgumentNullException("action");
            }

            this.processError = action;
            return this;
        }

        /// <summary>
        /// Collect the result from each batch.
        /// </summary>
        /// <typeparam name="TResult">The result type.</typeparam>
        /// <param name="query">The function that should return collection with a query result.</param>
        /// <returns>List of results from all batches.</returns>
        public List<TResult> Query<TResult>(Func<List<T>, IEnumerable<TResult>> query)
        {
            // Results keep batch order. A failed batch whose error was handled adds nothing, so
            // the list can be shorter.
            return this.GetBatches()
                .SelectMany(x => this.QueryCore(query, x))
                .ToList();
        }

        private void ExecuteCore(Action<List<T>> action, Batch<T> batch)
        {
            try
            {
                action(batch.Items);
            }
            catch (Exception ex)
            {
                if (!this.processError(ex, batch.Items))
                {
                    throw;
                }
            }
        }

        private List<Batch<T>> GetBatches()
        {
            var batches = new List<Batch<T>>();
            // For example, 1200 items with size 500 give batches of 500, 500 and 200. An empty
            // list gives no batches, so the action never runs.
            for (var i = 0; i < this.items.Count; i += this.batchSize)
            {
                var batch = new Batch<T>(this.items.Skip(i).Take(this.batchSize).ToList());
                batches.Add(batch);
            }

            return batches;
        }

        private List<TResult> QueryCore<TResult>(Func<List<T>, IEnumerable<TResult>> query, Batch<T> batch)
        {
            try
            {
                return query(batch.Items).ToList();
            }
            catch (Exception ex)
            {
                if (!this.processError(ex, batch.Items))
                {
                    throw;
                }

                return new List<TResult>();
            }
        }

        private sealed class Batch<TItem>
        {
            public Batch(List<TItem> items)
            {
                this.Items = items;
            }

            public List<TItem> Items { get; private set; }
        }
    }
}
