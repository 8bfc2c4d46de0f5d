using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Процесс, очищающий контейнер от ненужных операций для связей.
    /// </summary>
    public interface IOperationsCleanerForLinks
    {
        /// <summary>
        /// Добавляет операции удаления связей к очистке.
        /// </summary>
        /// <param name="operations">операции</param>
        /// <param name="type">тип связи</param>
        /// <param name="deleteOperations">операции удаления</param>
        void AddOperationsForDeletion(IList<IOperation> operations, AssociationType type, IEnumerable<IOperation> deleteOperations);

        /// <summary>
        /// Выполняет очистку операций для уже имеющихся связей.
        /// </summary>
        /// <param name="operations">операции</param>
        /// <param name="type">тип связи</param>
        void CleanOperationsForExistingLinks(IList<IOperation> operations, AssociationType type);
    }
}
