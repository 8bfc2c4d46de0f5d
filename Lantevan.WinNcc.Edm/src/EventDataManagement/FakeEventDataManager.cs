/*
 * An IEventDataManager that does nothing: it ignores added entities and context clears, and
 * GetEventsData always returns an empty sequence.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Edm.EventDataManagement
{
    public class FakeEventDataManager : IEventDataManager
    {
        public void AddEvent(INccEntity2 entity)
        {
        }

        public void ClearContext()
        {
        }

        public IEnumerable<BaseEventData> GetEventsData()
        {
            return Enumerable.Empty<BaseEventData>();
        }
    }
}
