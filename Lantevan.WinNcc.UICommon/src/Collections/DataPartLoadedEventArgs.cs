/*
 * Carries one loaded part of a collection together with the Guid of the query that produced it,
 * both fixed at construction.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.Collections
{
    /// <summary>
    /// Класс содержит информацию для события загрузки части данных
    /// </summary>
    public class DataPartLoadedEventArgs<T> : EventArgs
    {
        public DataPartLoadedEventArgs(IEnumerable<T> collectionPart, Guid queryId)
        {
            CollectionPart = collectionPart;
            // The setters are private, so both values are read-only once the event arguments are
            // built.
            QueryId = queryId;
        }
        public IEnumerable<T> CollectionPart { get; private set; }
        public Guid QueryId { get; private set; }
    }
}
