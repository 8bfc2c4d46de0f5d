/*
 * Collects session log entries from incoming event batches into an observable collection that the
 * UI can bind to. Association and object events are turned into SessionEvent items and appended in
 * arrival order. A change of Events is announced once per batch.
 */
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.SessionLogs;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Viewmodel for session logs
    /// </summary>
    public class SessionLogViewModel : ViewModel
    {
        public ObservableCollection<SessionEvent> Events
        {
            get { return events; }
        }

        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            foreach (BaseEventData eventData in args.EventsData)
            {
                // The two type checks are independent, so an item matching both types is added
                // twice.
                if (eventData is AssociationEventData)
                {
                    events.Add(SessionEvent.Create(eventData as AssociationEventData));
                }

                if (eventData is ObjectEventData)
                {
                    events.Add(SessionEvent.Create(eventData as ObjectEventData));
                }
            }

            // The notification is raised once per batch, even when nothing was appended.
            Notify(() => Events);
        }

        private readonly ObservableCollection<SessionEvent> events = new ObservableCollection<SessionEvent>();
    }
}
