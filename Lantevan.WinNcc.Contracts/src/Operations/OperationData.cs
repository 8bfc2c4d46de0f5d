using System;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Данные операции
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class OperationData<T> : BaseOperationData
    {
        /// <summary>
        /// Создать экземпляр OperationData <see cref="OperationData{T}"/> класса.
        /// </summary>
        /// <param name="value">Значение</param>
        public OperationData(T value)
        {
            Value = value;
        }

        /// <summary>
        /// Значение свойства
        /// </summary>
        [DataMember]
        protected T Value { get; set; }

        /// <summary>
        /// Сравнить значение свойства на равенство
        /// </summary>
        /// <param name="valueToCompare">Сравниваемое значение</param>
        /// <returns>Признак равенства значений</returns>
        public override bool CompareValue(object valueToCompare)
        {
            bool comparisionResult = false;

            // A null argument, or one of a different type, gives false. A null stored Value gives
            // false when the argument has type T.
            if (valueToCompare is T)
            {
                comparisionResult = Value != null && Value.Equals((T)valueToCompare);
            }

            return comparisionResult;
        }

        /// <summary>
        /// Получить данные свойства
        /// </summary>
        /// <returns>Значение свойства</returns>
        public override object GetValue()
        {
            return Value;
        }
    }
}
