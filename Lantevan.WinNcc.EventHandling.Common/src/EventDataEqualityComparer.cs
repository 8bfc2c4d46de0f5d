/*
 * Equality comparer that defers to each event's own Equals and GetHashCode. Distinct uses it in
 * FilterEventsDataSet to drop duplicate event data.
 */
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Предоставляет сравнителя для <see cref="BaseEventData" />.
    /// </summary>
    public class EventDataEqualityComparer : IEqualityComparer<BaseEventData>
    {
        #region Implementation of IEqualityComparer<in BaseEventData>

        public bool Equals(BaseEventData x, BaseEventData y)
        {
            // A null x is unequal to everything, including another null; y is passed to x.Equals
            // unchanged.
            return x != null && x.Equals(y);
        }

        public int GetHashCode(BaseEventData obj)
        {
            return obj.GetHashCode();
        }

        #endregion
    }
}
