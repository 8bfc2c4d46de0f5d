using Lantevan.WinNcc.Contracts;
using System.Collections.Generic;

namespace Lantevan.WinNcc.EventHandling.Common.EventData
{
    /// <summary>
    /// Represents a group of events associated with a particular domain object.
    /// </summary>
    public class EventsGroupData
    {
        /// <summary>
        /// The events sequence is stored as given and not copied or enumerated here.
        /// </summary>
        public EventsGroupData(DomainModel sourceType, int sourceId, IEnumerable<BaseEventData> eventsList)
        {
            SourceType = sourceType;
            SourceId = sourceId;
            EventsList = eventsList;
        }

        /// <summary>
        /// Gets a list of events.
        /// </summary>
        public IEnumerable<BaseEventData> EventsList { get; private set; }

        /// <summary>
        /// Gets the source identifier.
        /// </summary>
        public int SourceId { get; private set; }

        /// <summary>
        /// Gets the source type.
        /// </summary>
        public DomainModel SourceType { get; private set; }
    }
}
