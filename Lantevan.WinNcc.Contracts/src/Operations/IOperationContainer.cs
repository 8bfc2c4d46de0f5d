using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Holds operations and allows enumeration over them, so they can be added one at a time or in
    /// batches.
    /// </summary>
    public interface IOperationContainer : IEnumerable<IOperation>
    {
        /// <summary>
        /// Добавляет операцию в контейнер.
        /// </summary>
        void Add(IOperation operation);

        /// <summary>
        /// Добавляет в контейнер список операций.
        /// </summary>
        void AddRange(IEnumerable<IOperation> operationsToAdd);
    }
}
