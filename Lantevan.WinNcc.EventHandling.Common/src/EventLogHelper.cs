/*
 * Writes a sequence of event data to the debug log, one entry per event, formatted as "source ::
 * event" under the "EventMessage" category. A null sequence and an empty sequence each produce a
 * single marker entry instead.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    ///     Помощник для ведения журнала событий.
    /// </summary>
    public static class EventLogHelper
    {
        #region Константы

        private const string EventsLogEntryMessage = "{0} :: {1}";

        #endregion

        #region Методы

        #region Public

        /// <summary>
        ///     Ведёт журнал событий.
        /// </summary>
        /// <param name="eventsData">События, которые следует занести в журнал.</param>
        /// <param name="source">Источкик событий</param>
        public static void LogEvents(this IEnumerable<BaseEventData> eventsData, string source = null)
        {
            // Entries from a caller that gives no source are labelled "unknown".
            string logEntrySource = source ?? "unknown";

            if (eventsData == null)
            {
                WriteEventDataToLog(logEntrySource, "null");
                return;
            }

            // Any() here and the foreach below each enumerate the sequence, so a lazily produced
            // sequence is evaluated twice.
            if (!eventsData.Any())
            {
                WriteEventDataToLog(logEntrySource, "empty message set");
                return;
            }

            foreach (BaseEventData item in eventsData)
            {
                // The item is passed as object, so string.Format uses its ToString for the log
                // text.
                WriteEventDataToLog(logEntrySource, item);
            }
        }

        #endregion

        #region Private

        private static void WriteEventDataToLog(string logEntrySource, object eventData)
        {
            // The source fills {0} and the event text fills {1} of EventsLogEntryMessage.
            WinNccLogger.WriteDebug(string.Format(EventsLogEntryMessage, logEntrySource, eventData),
                                    "EventMessage");
        }

        #endregion

        #endregion
    }
}
