using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Базовая операция для контейнера операций
    /// </summary>
    [Serializable]
    [CollectionDataContract(Namespace = "http://winncc.lantevan.ru")]
    [KnownType(typeof(OperationBase))]
    public class OperationContainerBase : IOperationContainer, IEnumerable<IOperation>, IEnumerable
    {
        /// <summary>
        /// Набор операций
        /// </summary>
        [DataMember]
        private IList<IOperation> operations;

        /// <summary>
        /// Создать экземпляр OperationContainerBase <see cref="OperationContainerBase"/> класса.
        /// </summary>
        public OperationContainerBase()
        {
            // The list is created only in the constructor. As the serializer skips constructors,
            // deserialized instances depend on the payload to fill it.
            operations = new List<IOperation>();
        }

        /// <summary>
        /// Создать экземпляр OperationContainerBase <see cref="OperationContainerBase"/> класса.
        /// </summary>
        /// <param name="operations">Операции для добавления.</param>
        public OperationContainerBase(IEnumerable<IOperation> operations)
            : this()
        {
            AddRange(operations);
        }

        /// <summary>
        /// Возвращает итератор
        /// </summary>
        /// <returns>Итератор</returns>
        public IEnumerator GetEnumerator()
        {
            return operations.GetEnumerator();
        }

        /// <summary>
        /// Возвращает итератор
        /// </summary>
        /// <returns>Итератор</returns>
        IEnumerator<IOperation> IEnumerable<IOperation>.GetEnumerator()
        {
            return operations.GetEnumerator();
        }

        /// <summary>
        /// Добавляет операцию в список
        /// </summary>
        /// <param name="operation">Операция для добавления</param>
        public void Add(IOperation operation)
        {
            // Null operations are dropped in Add but kept by AddRange.
            if (operation == null)
            {
                return;
            }

            operations.Add(operation);
        }

        /// <summary>
        /// Добавить элементы в конец коллекции.
        /// </summary>
        /// <param name="operationsToAdd">Операции.</param>
        public void AddRange(IEnumerable<IOperation> operationsToAdd)
        {
            // Null input is treated as empty.
            if (operations == null || operationsToAdd == null)
            {
                return;
            }

            foreach (IOperation operation in operationsToAdd)
            {
                operations.Add(operation);
            }
        }
    }
}
