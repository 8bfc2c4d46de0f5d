/*
 * Deletes a legacy collective by its id. The class is selected by the "Legacy" tag next to the
 * same object type and mode as the regular collective deletion. The work is passed to
 * repository.DeleteLegacyCollective. This executor does not call Save itself and always returns
 * null.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции удаления устаревшего коллектива.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.Collective | DomainModel.None,
        OperationMode = OperationMode.Delete,
        Tag = "Legacy")]
    public class DeleteLegacyCollectiveOperationExecutor : OperationExecutorBase
    {
        /// <summary>
        ///     Выполнить операцию.
        /// </summary>
        /// <param name="operation">Данные операций.</param>
        /// <param name="cache">Кеш объектов репозитория.</param>
        /// <param name="repository">Репозиторий для выполнения операции.</param>
        /// <returns>Результат выполнения операции.</returns>
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            // The id is read and cast before the try, so a missing or non-int value throws without
            // the error message being raised.
            int collectiveId = (int) operation.OperationData.Get("Id");
            try
            {
                if (operation.OperationMode != OperationMode.Delete)
                {
                    throw new ArgumentException(Resources.ImpossibleInOperationOfDeletionOfCollectiveProcessOperationOfAnotherType);
                }
                // The object name is not known here, so any failure is reported with an empty
                // name.
                repository.DeleteLegacyCollective(collectiveId);
                return null;
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, string.Empty, operation.OperationMode));
                throw;
            }
        }
     }
}
