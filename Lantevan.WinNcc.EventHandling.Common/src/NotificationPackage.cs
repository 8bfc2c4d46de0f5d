using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Представляет пакет сведений о событиях.
    /// </summary>
    [DataContract(Namespace = "http://eventhandling.lantevan.ru")]
    public class NotificationPackage : ICollection<BaseEventData>
    {
        /// <summary>
        /// The private list is the serialized member, so clients receive the events together with
        /// the request and session ids.
        /// </summary>
        [DataMember]
        private List<BaseEventData> eventsData = new List<BaseEventData>();

        /// <summary>
        /// Gets the identifier of the request that was sent with this package.
        /// </summary>
        [DataMember]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets the identifier of the session into which this package has come.
        /// </summary>
        [DataMember]
        public Guid SessionId { get; set; }

        /// <summary>
        /// Добавляет последовательность объектов к текущей коллекции.
        /// </summary>
        /// <param name="items">
        /// Последовательность добавляемых объектов.
        /// </param>
        public void AddRange(IEnumerable<BaseEventData> items)
        {
            eventsData.AddRange(items);
        }

        #region ICollection<BaseEventData> Members

        public void Add(BaseEventData item)
        {
            eventsData.Add(item);
        }

        public void Clear()
        {
            eventsData.Clear();
        }

        public bool Contains(BaseEventData item)
        {
            return eventsData.Contains(item);
        }

        public void CopyTo(BaseEventData[] array, int arrayIndex)
        {
            eventsData.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return eventsData.Count; }
        }

        public bool IsReadOnly
        {
            // The package can always be changed, including after it has been raised to
            // subscribers.
            get { return false; }
        }

        public bool Remove(BaseEventData item)
        {
            return eventsData.Remove(item);
        }

        #endregion

        #region IEnumerable<BaseEventData> Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<BaseEventData> GetEnumerator()
        {
            return eventsData.GetEnumerator();
        }

        #endregion
    }
}
