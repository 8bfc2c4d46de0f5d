using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Данные операции
    /// </summary>
    [Serializable]
    [KnownType(typeof(OperationData<int>))]
    [KnownType(typeof(OperationData<string>))]
    [KnownType(typeof(OperationData<System.Guid>))]
    [KnownType(typeof(OperationData<bool>))]
    [KnownType(typeof(OperationData<System.Collections.Generic.List<string>>))]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public abstract class BaseOperationData
    {
        /// <summary>
        /// Сравнить значение свойства на равенство
        /// </summary>
        /// <param name="valueToCompare">Сравниваемое значение</param>
        /// <returns>Признак равенства значений</returns>
        public abstract bool CompareValue(object valueToCompare);

        /// <summary>
        /// Получить данные свойства
        /// </summary>
        /// <returns>Значение свойства</returns>
        public abstract object GetValue();

        /// <summary>
        /// Возвращает строковое представление объекта
        /// </summary>
        /// <returns>Строковое представление объекта</returns>
        public override string ToString()
        {
            // For example, 5 produces "(Value:'5')", and a null value produces "(Value:'')".
            return string.Format("(Value:'{0}')", this.GetValue());
        }
    }
}
