/*
 * Deletes the registration that ties an applied task to a network node. Both the task and the node
 * are resolved from the cache, and the registration is found by a query on both ids. The
 * registration is kept when its node is in the own network and its task code is 4 or 12. In every
 * other case it is deleted and saved. The result carries the registration id, or 0 when none
 * exists. Failures raise an error message with the node and task names and rethrow.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции удаления регистрации выполняемого приложением задания.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.AppliedTaskRegistration | DomainModel.None,
        OperationMode = OperationMode.Delete)]
    public class DeleteAppliedTaskRegistrationOperationExecutor : OperationExecutorBase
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
            var nodeName = string.Empty;
            var appTaskName = string.Empty;
            try
            {
                // The mode check is inside the try, so a wrong mode also raises the error message,
                // with both names still empty.
                if (operation.OperationMode != OperationMode.Delete)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeDeletion);
                }
                var appliedTask = GetValueFromCacheByParameterName<AppliedTask>(
                    "AppliedTask",
                    operation,
                    cache,
                    repository);
                var networkNode = GetValueFromCacheByParameterName<NetworkNode>(
                    "NetworkNode",
                    operation,
                    cache,
                    repository);
                // The names are captured before the lookup so any later failure can be reported
                // with them.
                appTaskName = appliedTask.Name;
                nodeName = networkNode.Name;
                var registration = GetAppliedTaskRegistration(appliedTask, networkNode, repository);
                if (registration != null)
                {
                    var networkNodeIsOwn = registration.NetworkNode.Network.IsOwnNetwork;
                    // The codes are compared as AppliedTaskNumber values cast from the integers 4
                    // and 12.
                    var registeredTaskIsSystem = registration.AppliedTask.Code == (AppliedTaskNumber) 4 || registration.AppliedTask.Code == (AppliedTaskNumber) 12;
                    // Deletion is skipped only when both conditions hold; for example, a
                    // registration of code 4 on a node of a foreign network is deleted.
                    if (!networkNodeIsOwn || !registeredTaskIsSystem)
                    {
                        repository.Delete(registration);
                        repository.Save();
                    }            
                }

                // The id is returned even when deletion was skipped; 0 signals that no
                // registration matched.
                return new OperationResult(registration != null ? registration.Id : 0, typeof(AppliedTaskRegistration));
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, nodeName, appTaskName, operation.OperationMode));
                throw;
            }
        }

        /// <summary>
        /// Filters registrations by task id and node id; FirstOrDefault yields null when none match
        /// and the first one when several do.
        /// </summary>
        private AppliedTaskRegistration GetAppliedTaskRegistration(AppliedTask task, NetworkNode node, IEntityRepository repository)
        {
            var query = new QueryObject(DomainModel.AppliedTaskRegistration, false, false);
            query.Filters.AddProperty("AppliedTask", task.Id);
            query.Filters.AddProperty("NetworkNode", node.Id);
            return repository.GetEntityObjectsByQuery(query).Cast<AppliedTaskRegistration>().FirstOrDefault();
        }
    }
}
