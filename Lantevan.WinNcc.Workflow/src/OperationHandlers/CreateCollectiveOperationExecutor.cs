using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции создания коллектива (регистрации абонента или группы абонентов на сетевом узле).
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.Collective,
        OperationMode = OperationMode.Create)]
    public class CreateCollectiveOperationExecutor : OperationExecutorBase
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
            // Both names are null until read, so the error message names only the objects that
            // were resolved before the failure.
            string objectName = null;
            string nodeName = null;
            try
            {
                // The attribute registers this executor only for Create. This check rejects any
                // other mode that reaches it directly.
                if (operation.OperationMode != OperationMode.Create)
                {
                    throw new ArgumentException(Resources.OperationTypeShouldBeCreation);
                }

                var linkableNetworkObject = GetValueFromCacheByParameterName<LinkableNetworkObject>(
                    "LinkableNetworkObject",
                    operation,
                    cache,
                    repository);
                var networkNode = GetValueFromCacheByParameterName<NetworkNode>(
                    "NetworkNode",
                    operation,
                    cache,
                    repository);
                objectName = linkableNetworkObject != null ? linkableNetworkObject.Name : null;
                nodeName = networkNode != null ? networkNode.Name : null;

                // Абонент регистрируется через узел (проверки сети, лицензии и запретов), группа абонентов — фабрикой коллективов.
                var collectiveFactory = CreateRepositoryDependentObject<CollectiveFactory>(repository);
                // A null linkableNetworkObject is not a User and goes to the factory. A User with
                // a null networkNode throws here, and the catch below reports it.
                var collective = linkableNetworkObject is User
                    ? networkNode.RegisterUser((User) linkableNetworkObject, collectiveFactory, repository)
                    : collectiveFactory.Create(linkableNetworkObject, networkNode);

                repository.Save();
                return new OperationResult(collective.Id, collective.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, objectName, nodeName, operation.OperationMode));
                throw;
            }
        }
    }
}
