using System;

using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Messaging;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Представляет обработчик команды.
    /// </summary>
    public interface IOperationExecutor
    {
        /// <summary>
        /// Вызывается, когда генерируется сообщение во время выполнения операции.
        /// </summary>
        event EventHandler<OperationMessageEventArgs> MessageGenerated;

        /// <summary>
        /// Выполняет команду.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="operation">Команда.</param>
        /// <param name="cache">Кеш для хранения результатов выполнения команды.</param>
        /// <returns>Результат выполнения команды.</returns>
        OperationResult Execute(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository);
    }
}
