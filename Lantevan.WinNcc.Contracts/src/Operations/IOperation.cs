using System;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// A single data operation on a domain object, carrying its mode, data and execution flags.
    /// </summary>
    public interface IOperation
    {
        /// <summary>
        /// Уникальный идентификатор операции
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Marks an operation that is held in the container but treated as not real; it is settable
        /// after creation.
        /// </summary>
        bool IsFakeOperation { get; set; }

        /// <summary>
        /// Признак, говорящий о том, являлась ли операция обязательной при добавлении в контейнер операций
        /// </summary>
        bool IsMandatory { get; set; }

        /// <summary>
        /// The kind of domain object the operation acts on.
        /// </summary>
        DomainModel ObjectType { get; }

        /// <summary>
        /// The payload the operation works with.
        /// </summary>
        OperationDataContainer OperationData { get; }

        /// <summary>
        /// Can only be changed through ChangeOperationMode, not through a setter.
        /// </summary>
        OperationMode OperationMode { get; }

        /// <summary>
        /// An arbitrary tag attached to the operation.
        /// </summary>
        string Tag { get; }

        /// <summary>
        /// When set, the operation is asked to run in its own context rather than a shared one.
        /// </summary>
        bool UseSeparateContext { get; set; }

        /// <summary>
        /// Предоставляет способ изменения режима выполнения операции.
        /// </summary>
        /// <param name="operationMode">Режим выполнения операции</param>
        void ChangeOperationMode(OperationMode operationMode);

        /// <summary>
        /// Определяет, является ли данная операция операцией над хост узлом или рабочей станцией
        /// </summary>
        /// <returns>Да\Нет</returns>
        bool IsWorkstationOrEndpointType();
    }
}
