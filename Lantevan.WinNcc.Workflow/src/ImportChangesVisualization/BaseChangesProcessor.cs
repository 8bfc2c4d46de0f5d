using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Workflow.ImportChangesVisualization
{
    /// <summary>
    /// Базовый класс для классов, обрабатывающих результаты распаковки пакета обновления.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.ReadabilityRules", "SA1649:FileNameMustMatchTypeName", Justification = "Внутренний класс, предназначенный для использования внутри библиотеки")]
    internal abstract class BaseChangesProcessor
    {
        /// <summary>
        /// Both the repository and the operation map are shared by the subclasses and are not
        /// copied.
        /// </summary>
        protected BaseChangesProcessor(IEntityRepository repository, IDictionary<Guid, IOperation> allOperations)
        {
            Repository = repository;
            AllOperations = allOperations;
        }

        /// <summary>
        /// Все операции.
        /// </summary>
        protected IDictionary<Guid, IOperation> AllOperations { get; set; }

        /// <summary>
        /// Репозиторий.
        /// </summary>
        protected IEntityRepository Repository { get; set; }

        /// <summary>
        /// Возвращает тип модели сетевого объекта.
        /// </summary>
        /// <param name="networkObject">Сетевой объект.</param>
        /// <returns>Тип модели сетевого объекта.</returns>
        protected DomainModel GetDomainModelForNetworkObject(NetworkObject networkObject)
        {
            // Order matters where types are more specific. Anything not matched falls back to
            // NetworkNodes.
            if (networkObject.IsType<User>())
            {
                return DomainModel.User;
            }

            if (networkObject.IsType<Division>())
            {
                return DomainModel.Division;
            }

            if (networkObject.IsType<Coordinator>())
            {
                return DomainModel.Coordinator;
            }

            if (networkObject.IsType<Endpoint>())
            {
                return DomainModel.Endpoint;
            }

            return DomainModel.NetworkNode;
        }

        /// <summary>
        /// Возвращает объект EDM с учетом операций.
        /// </summary>
        /// <typeparam name="T">Тип сущности EDM.</typeparam>
        /// <param name="operation">Текущая операция.</param>
        /// <param name="propertyName">Имя свойства, содержащего идентификатор объекта (Id или OperationId).</param>
        /// <returns>Объект EDM.</returns>
        protected T GetExistingEntityObject<T>(IOperation operation, string propertyName)
            where T : EntityKeyObject
        {
            // Объект, ссылающийся на другой объект, может в свойство идентификатор вставлять идентификатор, либо идентификатор операции.
            var objectId = -1;
            // A referenced object may be stored either as a database id or as the Guid of the
            // operation that creates it in the same package.
            var objectIdObject = operation.OperationData.Get(propertyName);
            
            // A plain int is used as the id directly, whatever the property name.
            if (objectIdObject is int)
            {
                objectId = (int)objectIdObject;
            }
            else if (objectIdObject is Guid)
            {
                var objectOperationId = (Guid)objectIdObject;

                // An empty Guid means no object is referenced, so null is returned without a
                // lookup.
                if (objectOperationId == Guid.Empty)
                {
                    return null;
                }

                // The Guid must name an operation in the same package.
                var objectCreateOperation = AllOperations[objectOperationId];

                if (objectCreateOperation == null)
                {
                    throw new BusinessRuleException(string.Format(Properties.Resources.OperationNotFoundMessage, objectOperationId));
                }

                // Only a create operation that already carries an "Id" yields an id. Any other
                // operation leaves the id at -1.
                if (objectCreateOperation.OperationMode == OperationMode.Create && objectCreateOperation.OperationData.Contains("Id"))
                {
                    objectId = (int)objectCreateOperation.OperationData.Get("Id");    
                }
            }

            // The lookup always runs, even with -1, so the result depends on what the repository
            // returns for that id.
            return Repository.GetById<T>(objectId);
        }
        
        /// <summary>
        /// Возвращает наименование сетевого объекта из операции.
        /// </summary>
        /// <param name="operation">Операция, привязанная к сетевому объекту</param>
        /// <param name="propertyName">Название поля сетевого объекта</param>
        /// <returns>Наименование сетевого объекта, привязанного к операции.</returns>
        protected string GetNetworkObjectName(IOperation operation, string propertyName)
        {
            // This overload drops the object type for callers that need only the name.
            DomainModel dummy;

            return GetNetworkObjectName(operation, propertyName, out dummy);
        }

        /// <summary>
        /// Возвращает наименование сетевого объекта из операции.
        /// </summary>
        /// <param name="operation">Операция, привязанная к сетевому объекту.</param>
        /// <param name="propertyName">Название поля сетевого объекта.</param>
        /// <param name="domainModel">Тип модели сетевого объекта.</param>
        /// <returns>Наименование сетевого объекта, привязанного к операции.</returns>
        protected string GetNetworkObjectName(IOperation operation, string propertyName, out DomainModel domainModel)
        {
            var nodeIdObject = operation.OperationData.Get(propertyName);
            // Only an operation reference (Guid) can be resolved to a name. Any other value ends
            // in the exception below.
            if (nodeIdObject is Guid)
            {
                var nodeOperationId = (Guid)nodeIdObject;

                var nodeCreateOperation = AllOperations[nodeOperationId];
                if (nodeCreateOperation == null)
                {
                    throw new BusinessRuleException(string.Format(Properties.Resources.OperationNotFoundMessage, nodeOperationId));
                }

                if (nodeCreateOperation.OperationMode == OperationMode.Create && nodeCreateOperation.OperationData.Contains("Id"))
                {
                    // Для большей части операций используется идентификатор и такой механизм передачи идентификатора как свойство.
                    // Для таких объектов смотрим сразу в EDM.
                    var nodeId = (int)nodeCreateOperation.OperationData.Get("Id");
                    // The name is taken from the stored object, so the object must already exist
                    // in the repository.
                    var nodeObject = Repository.GetById<NetworkObject>(nodeId);

                    // If the object is not found, control falls through to the exception rather
                    // than returning a name.
                    if (nodeObject != null)
                    {
                        domainModel = GetDomainModelForNetworkObject(nodeObject);
                        return nodeObject.Name;
                    }
                }
                else if (nodeCreateOperation.OperationMode == OperationMode.Delete && nodeCreateOperation.OperationData.Contains("Name"))
                {
                    // Для операций удаления есть ситуации, когда мы в операции имеем только имя, поэтому проверяем и это.
                    domainModel = nodeCreateOperation.ObjectType;
                    // The object type of a delete operation is taken from the operation itself,
                    // because the object may no longer exist.
                    return nodeCreateOperation.OperationData.Get("Name").ToString();
                }
            }

            // This is reached whenever no name can be resolved, so callers never receive a null
            // name.
            throw new BusinessRuleException(string.Format(Properties.Resources.NetworkObjectNameNotFound, operation.Id));
        }

        /// <summary>
        /// Метод для получения списка DTO, содержащих данные об объектах, операции с которыми обрабатывает класс.
        /// </summary>
        /// <param name="operation">Текущая операция.</param>
        /// <returns>Список DTO сообщений.</returns>
        public abstract IEnumerable<ImportOperationDto> GetMessage(IOperation operation);
    }
}
