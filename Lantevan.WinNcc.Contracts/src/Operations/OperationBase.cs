using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Базовая операция
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class OperationBase : IOperation
    {
        /// <summary>
        /// Создать экземпляр OperationBase <see cref="OperationBase"/> класса.
        /// </summary>
        public OperationBase()
        {
            // Every instance gets a new Id. The deserialized Id then replaces it.
            this.Id = Guid.NewGuid();
            // This constructor leaves OperationMode, ObjectType and Tag at their defaults.
            this.OperationData = new OperationDataContainer();
        }

        /// <summary>
        /// Создать экземпляр OperationBase <see cref="OperationBase"/> класса.
        /// </summary>
        /// <param name="objectType">Тип объекта до изменения.</param>
        /// <param name="operationMode">Вид операции.</param>
        /// <param name="operationData">Данные операции.</param>
        /// <param name="tag">Тег.</param>
        public OperationBase(DomainModel objectType, OperationMode operationMode, OperationDataContainer operationData, string tag = null)
        {
            this.Id = Guid.NewGuid();
            this.OperationMode = operationMode;
            // The container is stored by reference, so it is shared with the caller. A null
            // container is accepted.
            this.OperationData = operationData;
            this.ObjectType = objectType;
            this.IsFakeOperation = false;
            this.Tag = tag;
        }

        /// <summary>
        /// Создать экземпляр OperationBase <see cref="OperationBase"/> класса.
        /// </summary>
        /// <param name="objectType">Тип объекта до изменения.</param>
        /// <param name="operationMode">Вид операции.</param>
        /// <param name="tag">Тег.</param>
        public OperationBase(DomainModel objectType, OperationMode operationMode, string tag = null)
            : this(objectType, operationMode, new OperationDataContainer(), tag)
        {
        }

        /// <summary>
        /// Уникальный идентификатор
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Признак фиктивной операции.
        /// </summary>
        [DataMember]
        public bool IsFakeOperation { get; set; }

        /// <summary>
        /// Признак обязательной операции
        /// </summary>
        public bool IsMandatory { get; set;}

        /// <summary>
        /// Тип изменяемого объекта 
        /// До операции
        /// </summary>
        [DataMember]
        public DomainModel ObjectType { get; set; }

        /// <summary>
        /// Данные операции  
        /// </summary>
        [DataMember]
        public OperationDataContainer OperationData { get; set; }

        /// <summary>
        /// Вид изменения
        /// </summary>
        [DataMember]
        public OperationMode OperationMode { get; set; }

        /// <summary>
        /// Дополнительный тег, идентифицирующий операцию
        /// </summary>
        [DataMember]
        public string Tag { get; private set; }

        /// <summary>
        /// Признак необходимости выполнять операцию в отдельном контексте.
        /// </summary>
        [DataMember]
        public bool UseSeparateContext { get; set; }

        /// <summary>
        /// Изменение вида операции
        /// </summary>
        /// <param name="operationMode">Новый вид операции</param>
        public void ChangeOperationMode(OperationMode operationMode)
        {
            this.OperationMode = operationMode;
        }

        /// <summary>
        /// Проверка типа объекта операции.
        /// </summary>
        /// <returns>Объект рабочей станции или конечной точки.</returns>
        public bool IsWorkstationOrEndpointType()
        {
            return this.ObjectType == DomainModel.Workstation || this.ObjectType == DomainModel.Endpoint;
        }

        /// <summary>
        /// Возвращает строковое представление объекта
        /// </summary>
        /// <returns>Строковое представление объекта</returns>
        public override string ToString()
        {
            // The format is mode; type; tag; fake flag, for example "Create; Endpoint; ; False".
            return string.Format("{0}; {1}; {2}; {3}", this.OperationMode, this.ObjectType, this.Tag, this.IsFakeOperation);
        }
    }
}
