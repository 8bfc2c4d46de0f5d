/*
 * Stores operation results keyed by operation Guid. OperationContainerHandler adds the results of
 * Create and Retrieve operations here, and executors read them back through the cache argument
 * passed to Execute. Results can also be enumerated as key/value pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Кэш обработчика набора операций.
    /// </summary>
    public class OperationContainerHandlerCache : IOperationContainerHandlerCache, IEnumerable<KeyValuePair<Guid, OperationResult>>
    {
        /// <summary>
        /// Словарь результатов выполнения операций. Ключ — идентификатор объекта. Значение — результат выполнения операции.
        /// </summary>
        private readonly Dictionary<Guid, OperationResult> operationsResult;

        /// <summary>
        /// Создает экземпляр класса <see cref="OperationContainerHandlerCache"/>.
        /// </summary>
        public OperationContainerHandlerCache()
        {
            // The dictionary is created empty, one per handler instance, and shared by every
            // operation that handler runs.
            this.operationsResult = new Dictionary<Guid, OperationResult>();
        }

        /// <summary>
        /// Both enumerators are explicit interface implementations, so enumeration only works
        /// through an IEnumerable reference.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.operationsResult.GetEnumerator();
        }

        IEnumerator<KeyValuePair<Guid, OperationResult>> IEnumerable<KeyValuePair<Guid, OperationResult>>.GetEnumerator()
        {
            return this.operationsResult.GetEnumerator();
        }

        /// <inheritdoc />
        public void Add(Guid id, OperationResult value)
        {
            // The first result stored for an id is kept, and later results for the same id are
            // silently ignored.
            if (!this.operationsResult.ContainsKey(id))
            {
                this.operationsResult.Add(id, value);
            }
        }

        /// <inheritdoc />
        public OperationResult Get(Guid id)
        {
            OperationResult result;
            // For an unknown id, TryGetValue leaves result as null, so Get returns null instead of
            // throwing.
            this.operationsResult.TryGetValue(id, out result);
            return result;
        }
    }
}
