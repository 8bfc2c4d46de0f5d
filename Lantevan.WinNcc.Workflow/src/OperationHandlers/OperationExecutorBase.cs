namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    using System;
    using System.Data.Entity.Core;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Exceptions;
    using Lantevan.WinNcc.Contracts.Operations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Entities.Interfaces;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Workflow.Messaging;
    using Unity;
    using Unity.Resolution;

    /// <summary>
    /// Класс, предоставляющий базовые обработчики контейнеров операций по конфигурации сети и ЛВС.
    /// </summary>
    public abstract class OperationExecutorBase : IOperationExecutor
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="OperationExecutorBase"/> class.
        /// </summary>
        protected OperationExecutorBase()
        {
            this.MessageBuilder = new OperationMessageBuilder();
        }

        #endregion

        #region Events

        /// <summary>
        /// Событие, генерируемое при изменении статуса выполнения контейнера операций.
        /// </summary>
        public event EventHandler<OperationMessageEventArgs> MessageGenerated;

        #endregion

        #region Properties

        /// <summary>
        /// Конструктор сообщений.
        /// </summary>
        protected OperationMessageBuilder MessageBuilder { get; private set; }

        #endregion

        #region Methods

        /// <inheritdoc />
        public OperationResult Execute(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
        {
            if (operation == null)
            {
                throw new ArgumentNullException("operation");
            }

            if (operation.OperationData == null)
            {
                throw new ArgumentNullException("OperationData");
            }

            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            OperationResult result = null;

            // A fake operation is still validated above but never executed. Execute then returns
            // null, so callers must allow for a null result.
            if (!operation.IsFakeOperation)
            {
                result = this.ExecuteOperation(operation, cache, repository);
            }

            return result;
        }

        /// <summary>
        /// Создает объект, завивящий от репозитария.
        /// </summary>
        /// <param name="repository">
        /// Репозитарий.
        /// </param>
        /// <typeparam name="T">
        /// Тип.
        /// </typeparam>
        /// <returns>
        /// Объект, зависящий от репозитария.
        /// </returns>
        protected T CreateRepositoryDependentObject<T>(IEntityRepository repository)
        {
            // The supplied repository overrides any registered IEntityRepository. The resolved
            // object therefore works within the caller's repository rather than one from the
            // container.
            var overrideParameter = new DependencyOverride(typeof(IEntityRepository), repository);
            return ServiceLocator.Current.Resolve<T>(overrideParameter);
        }

        protected T GetExistingObject<T>(DomainModel objectType, int innerNetworkIdentifier, int networkId, IEntityRepository repository)
            where T : EntityKeyObject
        {
            var queryObject = new QueryObject(objectType);

            queryObject.Filters["InnerNetworkIdentifier"] = innerNetworkIdentifier;
            queryObject.Filters["Network.Id"] = networkId;

            // The lookup filters on both InnerNetworkIdentifier and Network.Id, because the inner
            // identifier is matched within one network only. If nothing matches, the result is
            // null.
            return repository.GetEntityObjectsByQuery<T>(queryObject).FirstOrDefault();
        }

        /// <summary>
        /// Получает значение параметра операции.
        /// </summary>
        /// <typeparam name="T">
        /// Тип требуемого значения.
        /// </typeparam>
        /// <param name="parameterName">
        /// Имя параметра.
        /// </param>
        /// <param name="operation">
        /// Операция.
        /// </param>
        /// <returns>
        /// Затребованное значение.
        /// </returns>
        /// <exception cref="OperationContainerProcessingException">
        /// В переданной коллекции параметров операции отсутствует затребованное значение.
        /// </exception>
        protected T GetValueFromOperationData<T>(string parameterName, IOperation operation)
        {
            object value = operation.OperationData.Get(parameterName);

            // A missing key and a stored null are both treated as absent and throw. The cast below
            // throws InvalidCastException when the stored type differs from T.
            if (value == null)
            {
                throw new OperationContainerProcessingException(this.MessageBuilder.GetNotExistingValueFromOperationDataErrorMessage(parameterName, operation));
            }

            return (T)value;
        }

        /// <summary>
        /// Инициирует событие <see cref="OperationExecutorBase.MessageGenerated"/>, информирующее о возможности
        /// изменения статуса выполнения контейнера операций.
        /// </summary>
        /// <param name="message">
        /// Сообщение.
        /// </param>
        protected void RaiseMessageGenerated(string message)
        {
            // With no subscribers the message is simply dropped.
            if (this.MessageGenerated != null)
            {
                this.MessageGenerated(this, new OperationMessageEventArgs(message));
            }
        }

        /// <summary>
        /// Устанавливает имя именованного объекта.
        /// </summary>
        /// <param name="namedEntity">
        /// Объект.
        /// </param>
        /// <param name="operation">
        /// Операция.
        /// </param>
        /// <param name="repository">
        /// Репозитарий.
        /// </param>
        protected void SetName(INamedEntity2 namedEntity, IOperation operation, IEntityRepository repository)
        {
            // Name is optional. If it is absent, the entity's name stays as it was. If the key is
            // present with a null value, GetValueFromOperationData throws.
            if (operation.OperationData.Contains("Name"))
            {
                var name = this.GetValueFromOperationData<string>("Name", operation);
                namedEntity.SetName(name, repository);
            }
        }

        /// <summary>
        /// Пытается получить значение параметра операции.
        /// </summary>
        /// <typeparam name="T">
        /// Тип требуемого значения.
        /// </typeparam>
        /// <param name="parameterName">
        /// Имя параметра.
        /// </param>
        /// <param name="operation">
        /// Операция.
        /// </param>
        /// <param name="result">
        /// Затребованное значение.
        /// </param>
        /// <returns>
        /// <b>true</b> если значение параметра получено, иначе <b>false</b>.
        /// </returns>
        protected bool TryGetValueFromOperationData<T>(string parameterName, IOperation operation, out T result)
        {
            result = default(T);

            try
            {
                if (operation.OperationData.Contains(parameterName))
                {
                    // A key present with a null value unboxes to a value type and throws. With a
                    // reference type the result is null and the method returns true.
                    result = (T)operation.OperationData.Get(parameterName);
                    return true;
                }
            }
            catch (InvalidCastException exception)
            {
                Core.WinNccLogger.WriteError(exception, "Workflow");
            }

            return false;
        }

        /// <summary>
        /// Выполняет операцию.
        /// </summary>
        /// <param name="operation">
        /// Операция.
        /// </param>
        /// <param name="cache">
        /// Кэш обработчиков контейнеров операций.
        /// </param>
        /// <param name="repository">
        /// Репозитарий объектов. 
        /// </param>
        /// <returns>
        /// Результат выполнения операции.
        /// </returns>
        protected abstract OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository);

        /// <summary>
        /// Получает идентификатор объекта, который был изменен, создан или удален, из кэша результатов операции.
        /// </summary>
        /// <param name="operation">
        /// Операция.
        /// </param>
        /// <param name="cache">
        /// Кэш результатов операций.
        /// </param>
        /// <returns>
        /// Идентификатор объекта, который был изменен, создан или удален.
        /// </returns>
        protected int GetObjectIdFromCache(IOperation operation, IOperationContainerHandlerCache cache)
        {
            OperationResult result = this.GetOperationResultFromCache("Id", operation, cache);

            return result.Id;
        }

        /// <summary>
        /// Получает объект, созданный или полученный ранее операцией, ссылка на которую хранится в параметре операции.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="parameterName">Имя параметра.</param>
        /// <param name="operation">Операция.</param>
        /// <param name="cache">Кэш результатов операций.</param>
        /// <param name="repository">Репозитарий.</param>
        /// <returns>Объект из репозитария.</returns>
        protected T GetValueFromCacheByParameterName<T>(string parameterName, IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository)
            where T : EntityKeyObject
        {
            return this.GetEntity<T>(this.GetOperationResultFromCache(parameterName, operation, cache), operation, repository);
        }

        /// <summary>
        /// Пытается получить объект, ссылка на операцию которого хранится в параметре операции.
        /// </summary>
        /// <returns><b>true</b>, если объект получен, иначе <b>false</b>.</returns>
        protected bool TryGetValueFromCacheByParameterName<T>(string parameterName, IOperation operation, IOperationContainerHandlerCache cache, IEntityRepository repository, out T result)
            where T : EntityKeyObject
        {
            Guid operationResultKey;
            OperationResult operationResult;
            result = this.TryGetValueFromOperationData(parameterName, operation, out operationResultKey)
                     && (operationResult = cache.Get(operationResultKey)) != null
                         ? repository.GetById(operationResult.Id, operationResult.Type) as T
                         : null;
            return result != null;
        }

        /// <summary>
        /// Получает объект, созданный или полученный ранее переданной операцией.
        /// </summary>
        /// <param name="resultOperation">Операция, результат которой хранится в кэше.</param>
        protected T GetOperationResult<T>(IOperation resultOperation, IOperationContainerHandlerCache cache, IEntityRepository repository)
            where T : EntityKeyObject
        {
            OperationResult result = cache.Get(resultOperation.Id);
            if (result == null)
            {
                throw new OperationContainerProcessingException(this.MessageBuilder.GetNotExistingValueFromOperationDataErrorMessage(resultOperation.Id.ToString(), resultOperation));
            }

            return this.GetEntity<T>(result, resultOperation, repository);
        }

        /// <summary>
        /// Извлекает элемент списка параметров операции по заданному имени ключа и пытается привести его к <see cref="OperationResult"/> (результат операции)
        /// </summary>
        /// <param name="parameterName">
        /// Имя ключа
        /// </param>
        /// <param name="operation">
        /// Операция
        /// </param>
        /// <param name="cache">
        /// Кэш
        /// </param>
        /// <exception cref="OperationContainerProcessingException">
        /// В случае, если в списке параметров операции не было найдено параметра с заданным именем или найденный параметар не приводится к <see cref="OperationResult"/>
        /// </exception>
        private OperationResult GetOperationResultFromCache(string parameterName, IOperation operation, IOperationContainerHandlerCache cache)
        {
            // The parameter holds a Guid key into the results cache, not the object id itself.
            // This lets an operation refer to an object created earlier in the same container.
            var operationResultKey = this.GetValueFromOperationData<Guid>(parameterName, operation);

            OperationResult result = cache.Get(operationResultKey);

            // A key with no cached result throws the same message as a missing parameter.
            // GetObjectIdFromCache therefore never returns an id for an operation that was not
            // run.
            if (result == null)
            {
                throw new OperationContainerProcessingException(this.MessageBuilder.GetNotExistingValueFromOperationDataErrorMessage(parameterName, operation));
            }

            return result;
        }

        /// <summary>
        /// Получает из репозитария объект, указанный в результате операции.
        /// </summary>
        /// <exception cref="ObjectNotFoundException">
        /// Объект отсутствует в репозитарии или имеет другой тип.
        /// </exception>
        private T GetEntity<T>(OperationResult result, IOperation operation, IEntityRepository repository)
            where T : EntityKeyObject
        {
            var entity = repository.GetById(result.Id, result.Type) as T;
            if (entity == null)
            {
                throw new ObjectNotFoundException(this.MessageBuilder.GetNotExistingObjectErrorMessage<T>(operation));
            }

            return entity;
        }

        #endregion
    }
}
