/*
 * Creates an endpoint from the operation data, saves the repository and returns the endpoint's id
 * and runtime type. If the data holds "InnerNetworkIdentifier", the work goes to a helper that
 * first looks for an endpoint with that identifier in the target network and returns it if found.
 * Otherwise the helper builds a new endpoint with the identifier and its number on the
 * coordinator. Without that key, a plain endpoint is created under the coordinator taken from the
 * cache. On any exception an error message with the endpoint name is raised and the exception is
 * rethrown unchanged.
 */
using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm.Helpers;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    ///     Обработчик операции создания конечного узла.
    /// </summary>
    [OperationExecutor(
        ObjectType = DomainModel.Endpoint | DomainModel.None,
        OperationMode = OperationMode.Create)]
    public class CreateEndpointOperationExecutor : NetworkNodeOperationExecutorBase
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
            // Starts empty so the catch block can still build its message when the failure comes
            // before "Name" is read.
            var name = string.Empty;
            try
            {
                var factory = CreateRepositoryDependentObject<EndpointFactory>(repository);
                name = GetValueFromOperationData<string>("Name", operation);
                Endpoint endpoint;
                // The branch depends only on whether the key is present, not on its value.
                if (operation.OperationData.Contains("InnerNetworkIdentifier"))
                {
                    endpoint = CreateEndpointWithInnerNetworkIdentifier(operation, cache, repository, factory, name);
                }
                else
                {
                    // The coordinator is resolved through the cache, falling back to the
                    // repository, by the parameter name "Coordinator".
                    var coordinator = GetValueFromCacheByParameterName<Coordinator>(
                        "Coordinator",
                        operation,
                        cache,
                        repository);
                    endpoint = factory.Create(name, coordinator);
                }
                // Save runs once for both branches; when an existing endpoint is reused, nothing
                // new is added by this call.
                repository.Save();
                // The result type is taken from the instance at run time rather than fixed to
                // Endpoint.
                return new OperationResult(endpoint.Id, endpoint.GetType());
            }
            catch (Exception)
            {
                RaiseMessageGenerated(MessageBuilder.GetErrorMessageByOperation(operation.ObjectType, name, operation.OperationMode));
                // A bare throw keeps the original stack trace after the message has been raised.
                throw;
            }
        }

        /// <summary>
        /// Создать узел удаленной обработки с внутренним идентификатором.
        /// </summary>
        /// <param name="operation">Данные операций.</param>
        /// <param name="cache">Кеш объектов репозитория.</param>
        /// <param name="repository">Репозиторий для выполнения операции.</param>
        /// <param name="endpointFactory">Фабрика объектов класса <see cref="Endpoint"/>.</param>
        /// <param name="endpointName">Имя создаваемого узла удаленной обработки.</param>
        /// <returns> Созданный удаленный узел обработки.</returns>
        private Endpoint CreateEndpointWithInnerNetworkIdentifier(
            IOperation operation,
            IOperationContainerHandlerCache cache,
            IEntityRepository repository,
            EndpointFactory endpointFactory,
            string endpointName)
        {
            Endpoint endpoint;
            // Both numbers are read before the branch because both branches need them for the
            // factory call.
            var number = GetValueFromOperationData<int>("NumberOnCoordinator", operation);
            var innerId = GetValueFromOperationData<int>("InnerNetworkIdentifier", operation);

            // With "Coordinator" the network comes from the coordinator; without it, "Network" and
            // "CoordinatorNumber" are read separately.
            if (operation.OperationData.Contains("Coordinator"))
            {
                var coordinator = GetValueFromCacheByParameterName<Coordinator>(
                    "Coordinator",
                    operation,
                    cache,
                    repository);
                // The lookup is scoped by network id, so the same inner identifier in two networks
                // refers to two different endpoints.
                endpoint = GetExistingObject<Endpoint>(
                    DomainModel.Endpoint,
                    innerId,
                    coordinator.Network.Id,
                    repository);
                // A found endpoint is returned as it is: the given name and number are not applied
                // to it.
                if (endpoint == null)
                {
                    endpoint = endpointFactory.Create(
                        endpointName,
                        coordinator,
                        true,
                        innerId,
                        number);
                }
            }
            else
            {
                // "CoordinatorNumber" is used only on this path, where no coordinator object is
                // supplied.
                var coordinatorNumber = GetValueFromOperationData<int>("CoordinatorNumber", operation);
                var network = GetValueFromCacheByParameterName<Network>(
                    "Network",
                    operation,
                    cache,
                    repository);
                endpoint = GetExistingObject<Endpoint>(DomainModel.Endpoint, innerId, network.Id, repository);
                if (endpoint == null)
                {
                    endpoint = endpointFactory.Create(
                        endpointName,
                        network,
                        coordinatorNumber,
                        true,
                        innerId,
                        number);
                }
            }

            return endpoint;
        }
    }
}
