using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Exceptions;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Обработчик набора операций.
    /// </summary>
    public class OperationContainerHandler
    {
        /// <summary>
        /// Исполнители операций.
        /// </summary>
        private static readonly IDictionary<Tuple<OperationMode, DomainModel, string>, IOperationExecutor>
            operationExecutors;

        /// <summary>
        /// Общий кэш всех операций.
        /// </summary>
        private readonly IOperationContainerHandlerCache cache;

        /// <summary>
        /// Делегат логгирования операций.
        /// </summary>
        private readonly Action<int, DomainModel, List<BaseEventData>> logAction;

        /// <summary>
        /// The executor table is built once per process, so every handler instance shares the same
        /// mapping.
        /// </summary>
        static OperationContainerHandler()
        {
            operationExecutors = OperationsHelper.GetOperationsExecutors();
        }

        /// <summary>
        /// Создает экземпляр класса <see cref="OperationContainerHandler"/>.
        /// </summary>
        /// <param name="logAction">Функция для логгирования операций.</param>
        public OperationContainerHandler(Action<int, DomainModel, List<BaseEventData>> logAction = null)
        {
            this.logAction = logAction;
            this.cache = new OperationContainerHandlerCache();
        }

        /// <summary>
        /// Обработать последовательность операций.
        /// </summary>
        /// <param name="operationContainer">Последовательность операций.</param>
        /// <returns>Кэш операций.</returns>
        public IOperationContainerHandlerCache ProcessSequenceOfOperations(
            IEnumerable<IOperation> operationContainer)
        {
            return this.ExecuteOperations(operationContainer, false);
        }

        /// <summary>
        /// Обработать последовательность операций с продолжением обработки при возникновении ошибки.
        /// </summary>
        /// <param name="operationContainer">Последовательность операций.</param>
        /// <param name="notifier">Оповещатель об ошибках.</param>
        /// <param name="onError">Обработчик ошибок возвращающий true, если необходимо прервать обработку операитор при данной ошибке.</param>
        public void ProcessSequenceOfOperationsWithContinuation(
            IEnumerable<IOperation> operationContainer, IOperationProgressNotifier notifier, Func<Exception, bool> onError = null)
        {
            this.ExecuteOperations(operationContainer, true, notifier, onError);
        }

        /// <summary>
        /// Обработать последовательность операций в транзации.
        /// </summary>
        /// <param name="operationContainer">Последовательность операций.</param>
        /// <returns>Кэш операций.</returns>
        public IOperationContainerHandlerCache ProcessSequenceOfOperationsWithTransaction(
            IEnumerable<IOperation> operationContainer)
        {
            // Сохраняем изменения до создания операций соединений сетевых узлов.
            // Необходимо, чтобы сетевые узлы с соединениями были гарантированно сохранены в БД. Save в конце транзакции не отработает, т.к. транзакция принимается.
            using (var transaction = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                ExecuteOperations(operationContainer.Where(x => IsRetrieveOperation(x)), false);
                // Node link creations are held back; they need the nodes to be committed first,
                // and a Save at the end of the transaction would come too late.
                ExecuteOperations(operationContainer.Where(x => !IsRetrieveOperation(x) && !IsNetworkNodeLinkCreationOperation(x)), false);

                var repository = ServiceLocator.Current.Resolve<IEntityRepository>();
                repository.Save();

                // Node link creations run after the commit, outside any transaction, so a failure
                // there leaves the earlier changes in place.
                transaction.Complete();
            }

            // The sequence is enumerated three times, so it must give the same operations on every
            // pass.
            ExecuteOperations(operationContainer.Where(x => IsNetworkNodeLinkCreationOperation(x)), false);
                
            return this.cache;
        }

        /// <summary>
        /// Обработать операцию.
        /// </summary>
        /// <param name="operation">Операция.</param>
        private void ExecuteOperation(IOperation operation)
        {
            var executor = this.GetExecutor(operation.OperationMode, operation.ObjectType, operation.Tag);
            if (executor == null)
            {
                throw new OperationContainerProcessingException(
                    string.Format(Resources.ProcessorForOperationNotFound, operation));
            }
            var result = this.ProcessOperation(executor, operation);
            if (result != null)
            {
                // Only Create and Retrieve results go into the cache; update results are logged
                // but never cached.
                if (operation.OperationMode == OperationMode.Create || operation.OperationMode == OperationMode.Retrieve)
                {
                    this.cache.Add(operation.Id, result);
                }
            }
            // Events are popped only when a result exists, so events from an operation that
            // returns null remain in the events cache.
            if (this.logAction != null && result != null)
            {
                var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
                var events = eventsCache.PopEventsData().ToList();
                this.logAction(result.Id, operation.ObjectType, events);
            }
        }

        /// <summary>
        /// Обработать последовательность операций.
        /// </summary>
        /// <param name="operationContainer">Последовательность операций.</param>
        /// <param name="continueAfterFailure">Флаг продолжения обработки операций в случае отказа.</param>
        /// <param name="notifier">Оповещатель об ошибках.</param>
        /// <param name="onError">Обработчик ошибок возвращающий true, если необходимо прервать обработку опирации при данной ошибке.</param>
        /// <returns>Кэш операций.</returns>
        private IOperationContainerHandlerCache ExecuteOperations(
            IEnumerable<IOperation> operationContainer, bool continueAfterFailure, IOperationProgressNotifier notifier = null, Func<Exception, bool> onError = null)
        {
            foreach (var operation in operationContainer)
            {
                try
                {
                    ExecuteOperation(operation);
                }
                catch (Exception e)
                {
                    // onError is consulted even in stop-on-failure mode, but its answer only
                    // matters when continueAfterFailure is true.
                    var exit = onError != null && onError(e);
                    // When continuing, the error is reported to the notifier and the loop moves on
                    // unless onError asked to stop.
                    if (continueAfterFailure)
                    {
                        // оповещачем об ошибке
                        notifier?.NotifyAboutError(e);
                        // останавливаем обработку
                        if (exit)
                        {
                            throw;
                        }
                    }
                    else
                    {
                        // останавливаем обработку
                        throw;
                    }
                }
            }

            return this.cache;
        }

        /// <summary>
        /// Вернуть исполнителя операции.
        /// </summary>
        /// <param name="operationMode">Режим работы операции.</param>
        /// <param name="objectType">Тип объекта операции.</param>
        /// <param name="tag">Область действия операции.</param>
        /// <returns>Исполнитель операции; null — в случае отсутствия исполнителя.</returns>
        private IOperationExecutor GetExecutor(OperationMode operationMode, DomainModel objectType, string tag)
        {
            IOperationExecutor result;
            if (operationMode == OperationMode.Retrieve)
            {
                // Every Retrieve operation uses the first Retrieve executor found, whatever its
                // object type or tag.
                result = operationExecutors
                    .Where(item => item.Key.Item1 == OperationMode.Retrieve)
                    .Select(item => item.Value)
                    .FirstOrDefault();
            }
            else
            {
                // Lookup is by the exact mode, type and tag triple; a null tag matches only an
                // executor registered with no Tag.
                operationExecutors.TryGetValue(new Tuple<OperationMode, DomainModel, string>(operationMode, objectType, tag), out result);
            }

            return result;
        }
        
        /// <summary>
        /// Признак того, что операция является операцией создания соединения сетевых узлов.
        /// </summary>
        /// <param name="operation">Шаблон операции.</param>
        /// <returns>True - операция является операцией создания, иначе False.</returns>
        private bool IsNetworkNodeLinkCreationOperation(IOperation operation)
        {
            return operation.OperationMode == OperationMode.Create
                   && operation.ObjectType == DomainModel.NetworkNodesLink;
        }

        /// <summary>
        /// Признак того, что операция является операцией получения объектов.
        /// </summary>
        /// <param name="operation">Шаблон операции.</param>
        /// <returns>True - операция является операцией получения, иначе False.</returns>
        private bool IsRetrieveOperation(IOperation operation)
        {
            return operation.OperationMode == OperationMode.Retrieve;
        }

        /// <summary>
        /// Each operation gets its own repository, which is disposed when the operation ends.
        /// </summary>
        private OperationResult ProcessOperation(IOperationExecutor executor, IOperation operation)
        {
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                OperationResult result = null;
                try
                {
                    result = executor.Execute(operation, this.cache, repository);
                }
                catch (Exceptions.LicenseException ex)
                {
                    WinNccLogger.WriteError(ex, "Не удалось выполнить операцию.", "Workflow");
                    throw;
                }
                catch (Exception ex)
                {
                    // With UseSeparateContext, any other failure is logged and swallowed, and the
                    // operation yields a null result.
                    if (!operation.UseSeparateContext)
                    {
                        throw;
                    }

                    WinNccLogger.WriteError(ex, "Не удалось выполнить операцию.", "Workflow");
                }

                return result;
            }
        }
    }
}
