/*
 * Deletes the link between two users in the same way as node links are deleted. If either user is
 * missing, the method returns null quietly. The link is found by the two user ids and removed only
 * when it belongs to the own network. It is detached from both linked users, deleted, and saved
 * unless "DelaySave" is true. The result is the link id and type, or null for a link that is not
 * removed.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции удаления связи между пользователями.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.UsersLink | DomainModel.None,
        OperationMode = OperationMode.Delete)]
    public class DeleteUserLinkOperationExecutor : BaseLinkOperationExecutor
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
            // Kept outside the try so the catch message can include whichever user names were
            // resolved.
            User firstUser = null;
            User secondUser = null;
            try
            {
                firstUser = GetValueFromCacheByParameterName<User>("FirstUser", operation, cache, repository);
                secondUser = GetValueFromCacheByParameterName<User>("SecondUser", operation, cache, repository);
                if (firstUser == null || secondUser == null)
                {
                    return null;
                }
                // The lookup uses ids only, so the link is found regardless of which object
                // instances were resolved.
                var link = repository.GetUserLink(firstUser.Id, secondUser.Id);
                if (link.IsOwnNetworkLink)
                {
                    // Detaches through the users held by the link itself rather than the resolved
                    // users.
                    link.FirstLinkedUser.RemoveUserLinkUnsafe(link);
                    link.SecondLinkedUser.RemoveUserLinkUnsafe(link);
                    repository.Delete(link);
                    // A missing key counts as false, so the default is to save immediately.
                    if (!operation.OperationData.Contains("DelaySave") || !(bool)operation.OperationData.Get("DelaySave"))
                    {
                        repository.Save();
                    }
                    return new OperationResult(link.Id, link.GetType());
                }
                return null;
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, firstUser?.Name, secondUser?.Name, operation.OperationMode));
                throw;
            }
        }
    }
}
