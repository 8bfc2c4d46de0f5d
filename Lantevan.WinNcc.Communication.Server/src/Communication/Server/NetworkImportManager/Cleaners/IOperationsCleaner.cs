using Lantevan.WinNcc.Contracts.Operations;

using System.Collections.Generic;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Интерфейс процесса, очищающего контейнер от ненужных операций.
    /// </summary>
    public interface IOperationsCleaner
    {
        /// <summary>
        /// Выполняет очистку операций.
        /// </summary>
        /// <param name="operations">операции</param>
        IEnumerable<IOperation> Process(IList<IOperation> operations);
    }
}
