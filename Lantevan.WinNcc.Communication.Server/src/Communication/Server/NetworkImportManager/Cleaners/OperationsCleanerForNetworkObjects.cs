using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Operations;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners
{
    /// <summary>
    /// Класс, производящий очистку операций обновления от несущестующих объектов.
    /// </summary>
    public class OperationsCleanerForNetworkObjects : IOperationsCleanerForNetworkObjects
    {
        /// <summary>
        /// Replaces the operations of objects that already exist with the stored ones and appends
        /// deletions for objects that are obsolete.
        /// </summary>
        private readonly IImportOperationCache cache;

        private readonly int trustedNetworkNumber;

        /// <summary>
        /// Сетевые объекты, для которых следует выполнить проверку.
        /// </summary>
        private readonly DomainModel[] types = new DomainModel[]
        {
            DomainModel.NetworkGroup,
            DomainModel.Coordinator,
            DomainModel.Workstation,
            DomainModel.Endpoint,
            DomainModel.User
        };

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="cache">Кэш.</param>
        public OperationsCleanerForNetworkObjects(IImportOperationCache cache, int trustedNetworkNumber)
        {
            this.cache = cache;
            this.trustedNetworkNumber = trustedNetworkNumber;
        }

        /// <summary>
        /// Добавить операции для удаления.
        /// </summary>
        /// <param name="operations">Операции.</param>
        /// <param name="type">Тип.</param>
        public void AddOperationsForDeletion(IList<IOperation> operations, DomainModel type)
        {
            if (!this.types.Contains(type))
            {
                throw new ArgumentException(Resources.WrongTypeOfObject);
            }

            // Each identifier becomes its own Delete operation carrying only "Id". An empty result
            // adds nothing.
            var identifiers = this.cache.GetNetworkObjectsToDelete(type);
            OperationBase operation;

            foreach (var id in identifiers)
            {
                operation = new OperationBase(type, OperationMode.Delete);
                operation.OperationData.Add("Id", id);
                operations.Add(operation);
            }
        }

        /// <summary>
        /// Очистить операции обновления от уже существующих элементов.
        /// </summary>
        /// <param name="operations">Список операций обновления.</param>
        /// <param name="type">Тип.</param>
        public void CleanOperationsForExistingObjects(IList<IOperation> operations, DomainModel type)
        {
            if (!this.types.Contains(type))
            {
                throw new ArgumentException(Resources.WrongTypeOfObject);
            }

            // Очищаем элементы, которые уже существуют.
            var networkObjects = operations
                .Where(item => item.ObjectType == type && item.OperationMode == OperationMode.Update)
                .ToArray();

            IOperation retrieveOperation;
            OperationDataContainer operationDataForUpdate;
            foreach (var operation in networkObjects)
            {
                // A null result means the object is new, and its operation is left unchanged.
                retrieveOperation = this.cache.GetNetworkObjectByOperationId(operation.Id, type);
                if (retrieveOperation != null)
                {
                    // The address modification is queued before the swap, and it uses the stored
                    // object's Id, not the incoming one.
                    operationDataForUpdate = this.GetOperationDataForUpdateNetworkAddress(type, operation);
                    if (operationDataForUpdate != null)
                    {
                        this.CreateOperationForUpdateNetworkAddress(operations, operationDataForUpdate, retrieveOperation.Id);
                    }

                    operations.Remove(operation);
                    // The incoming update is replaced by the stored object's operation, so later
                    // link lookups resolve to the existing Id.
                    operations.Add(retrieveOperation);
                }
            }
        }

        /// <summary>
        /// Создать операцию для обновления сетевого адреса абонентского пункта.
        /// </summary>
        /// <param name="operations">Список операций.</param>
        /// <param name="operationDataForUpdate">Данные операции для обновления сетевого адреса абонентского пункта.</param>
        /// <param name="retrieveOperationId">Идентификатор операции для обновления сетевого адреса абонентского пункта.</param>
        private void CreateOperationForUpdateNetworkAddress(
            IList<IOperation> operations,
            OperationDataContainer operationDataForUpdate,
            Guid retrieveOperationId)
        {
            var operation = new OperationBase(DomainModel.Workstation, OperationMode.Update);
            // The new operation takes over the container that was passed in, then gets "Id" added
            // to it.
            operation.OperationData = operationDataForUpdate;
            operation.OperationData.Add("Id", retrieveOperationId);
            operations.Add(operation);
        }

        /// <summary>
        /// Получить данные операции для обновления сетевого адреса абонентского пункта.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <param name="operation">Новая операция обновления абонентского пункта.</param>
        /// <returns>Данные.</returns>
        private OperationDataContainer GetOperationDataForUpdateNetworkAddress(DomainModel type, IOperation operation)
        {
            if (!this.ShouldGetOperationDataForUpdateNetworkAddress(type, operation))
            {
                return null;
            }

            var address = this.cache.GetNetworkNetworkAddressFromDbCache(operation.Id);
            // The stored address is a tuple of network number, coordinator number and number on
            // coordinator. Nodes outside the trusted network are never readdressed.
            if (address == null || address.Item1 != this.trustedNetworkNumber)
            {
                return null;
            }

            var data = new OperationDataContainer();
            // ShouldGet... has confirmed that this key exists. The value must be boxed as an int,
            // or the cast throws.
            var numberOnCoordinator = (int)operation.OperationData.Get("NumberOnCoordinator");
            data.Add("NumberOnCoordinator", numberOnCoordinator);

            int coordinatorNumber;
            if (operation.OperationData.Contains("CoordinatorNumber"))
            {
                coordinatorNumber = (int)operation.OperationData.Get("CoordinatorNumber");
                data.Add("CoordinatorNumber", coordinatorNumber);
            }
            else
            {
                // With no explicit coordinator number, the number is taken from the coordinator's
                // stored address. A coordinator with no stored address is new, so the node's
                // address has changed.
                var coordinatorId = (Guid)operation.OperationData.Get("Coordinator");
                data.Add("Coordinator", coordinatorId);
                var addressCoordinator = this.cache.GetNetworkNetworkAddressFromDbCache(coordinatorId);
                if (addressCoordinator == null)
                {
                    return data;
                }

                coordinatorNumber = addressCoordinator.Item2;
            }

            // The address is unchanged. For example, stored (N, 5, 12) against incoming
            // coordinator 5 and number 12 yields no modification.
            if (address.Item2 == coordinatorNumber && address.Item3 == numberOnCoordinator)
            {
                return null;
            }

            return data;
        }

        /// <summary>
        /// Нужно ли получить данные операции для обновления сетевого адреса абонентского пункта.
        /// </summary>
        /// <param name="type">Тип.</param>
        /// <param name="operation">Старая операция обновления абонентского пункта.</param>
        /// <returns>Флаг.</returns>
        private bool ShouldGetOperationDataForUpdateNetworkAddress(DomainModel type, IOperation operation)
        {
            // Only NodeName operations with a number on the coordinator and some coordinator
            // reference can carry an address change.
            return type == DomainModel.Workstation && operation.OperationData.Contains("NumberOnCoordinator") &&
                                   (operation.OperationData.Contains("CoordinatorNumber") || operation.OperationData.Contains("Coordinator"));
        }
    }
}
