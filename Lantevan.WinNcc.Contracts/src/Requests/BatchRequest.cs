using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Requests
{
    /// <summary>
    /// Запрос над набором элементов: обходится как последовательность своих элементов.
    /// </summary>
    /// <typeparam name="T">Тип элемента</typeparam>
    [DataContract(Namespace = "http://winncc.example")]
    public class BatchRequest<T> : BaseRequest, IEnumerable<T>
    {
        /// <summary>
        /// Items starts empty, so Count is 0 rather than failing. Deserialization does not run this
        /// constructor, so Items then holds only what the message carries.
        /// </summary>
        public BatchRequest()
        {
            Items = new List<T>();
        }

        /// <summary>
        /// Элементы запроса.
        /// </summary>
        [DataMember]
        public List<T> Items { get; private set; }

        public int Count
        {
            get { return Items.Count; }
        }

        public void Add(T item)
        {
            Items.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            // A null sequence throws ArgumentNullException.
            Items.AddRange(items);
        }

        /// <summary>
        /// This enumerates the live list. Adding items while it runs throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            return Items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
