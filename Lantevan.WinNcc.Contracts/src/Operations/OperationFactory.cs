using System;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Фабрика создания операций.
    /// </summary>
    [Serializable]
    public class OperationFactory
    {
        /// <summary>
        /// Создание операции.
        /// </summary>
        /// <param name="objectType">Тип объекта до изменения.</param>
        /// <param name="operationMode">Вид операции.</param>
        /// <returns>Созданная опреация.</returns>
        public OperationBase CreateOperation(DomainModel objectType, OperationMode operationMode)
        {
            // The cast to string chooses the overload that takes a tag, not the one that takes an
            // OperationDataContainer. The new operation gets an empty data container.
            return new OperationBase(objectType, operationMode, (string)null);
        }
    }
}
