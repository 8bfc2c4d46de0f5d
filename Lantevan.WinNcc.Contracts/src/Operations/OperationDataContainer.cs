using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Operations
{
    /// <summary>
    /// Контейнер данных свойств операции
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    public class OperationDataContainer
    {
        /// <summary> 
        /// Данные операции  
        /// </summary> 
        [DataMember]
        private Dictionary<string, BaseOperationData> operationData;

        /// <summary>
        /// Создать экземпляр OperationDataContainer класса.
        /// </summary>
        public OperationDataContainer()
        {
            operationData = new Dictionary<string, BaseOperationData>();
        }

        /// <summary>
        /// Добавляет значение свойства в контейнер
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="propertyValue">Значение свойства</param>
        public void Add<T>(string propertyName, T propertyValue)
        {
            // The first value for a name wins. Later Add calls with the same name are silently
            // ignored and do not overwrite it.
            if (operationData.ContainsKey(propertyName))
            {
                return;
            }

            operationData.Add(propertyName, new OperationData<T>(propertyValue));
        }

        /// <summary>
        /// Очищает контейнер
        /// </summary>
        public void Clear()
        {
            operationData.Clear();
        }

        /// <summary>
        /// Сравнить значение свойства с заданным на равенство
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="propertyValue">Значение сравнения</param>
        /// <returns>Признак равенства значений</returns>
        public bool Compare(string propertyName, object propertyValue)
        {
            bool isEqual = false;

            BaseOperationData objectData = null;

            if (operationData.TryGetValue(propertyName, out objectData))
            {
                // An absent name gives false, just as an unequal value does. Use Contains to tell
                // the two apart.
                isEqual = objectData.CompareValue(propertyValue);
            }

            return isEqual;
        }

        /// <summary>
        /// Признак наличия значения в коллекции
        /// </summary>
        /// <param name="propertyName">Имя свойства объекта</param>
        /// <returns>Признак наличия значения</returns>
        public bool Contains(string propertyName)
        {
            return operationData.ContainsKey(propertyName);
        }

        /// <summary>
        /// Возвращает значение указанного свойства
        /// </summary>
        /// <param name="propertyName">Название свойства</param>
        /// <returns>Значение свойства или null, если свойства с заданным именем нет</returns>
        public object Get(string propertyName)
        {
            BaseOperationData objectData = null;

            if (operationData.TryGetValue(propertyName, out objectData))
            {
                return objectData.GetValue();
            }

            // Null is returned both for an absent name and for a stored null value.
            return null;
        }

        /// <summary>
        /// Возвращает итератор
        /// </summary>
        /// <returns>Итератор</returns>
        public IEnumerator<System.Collections.Generic.KeyValuePair<string, object>> GetEnumerator()
        {
            // Values are unwrapped lazily in dictionary order, and changing the container during
            // enumeration throws.
            foreach (var kvp in operationData)
            {
                yield return new KeyValuePair<string, object>(kvp.Key, kvp.Value.GetValue());
            }
        }
    }
}
