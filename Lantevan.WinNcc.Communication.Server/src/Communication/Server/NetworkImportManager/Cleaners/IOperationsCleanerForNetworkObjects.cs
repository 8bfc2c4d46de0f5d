using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Процесс, очищающий контейнер от ненужных операций для сетевых объектов.
    /// </summary>
    public interface IOperationsCleanerForNetworkObjects
    {
        /// <summary>
        /// Добавляет операции удаления сетевых объектов к очистке.
        /// </summary>
        /// <param name="operations">операции</param>
        /// <param name="type">тип сетевого объекта</param>
        void AddOperationsForDeletion(IList<IOperation> operations, DomainModel type);

        /// <summary>
        /// Выполняет очистку операций для уже имеющихся сетевых объектов.
        /// </summary>
        /// <param name="operations">операции</param>
        /// <param name="type">тип сетевого объекта</param>
        void CleanOperationsForExistingObjects(IList<IOperation> operations, DomainModel type);
    }
}
