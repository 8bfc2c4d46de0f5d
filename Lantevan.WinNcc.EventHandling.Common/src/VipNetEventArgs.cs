namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Данные о событии
    /// </summary>
    [Serializable]
    public class VipNetEventArgs : EventArgs
    {
        /// <summary>
        /// Инициализация нового объекта <see cref="VipNetEventArgs"/>
        /// </summary>
        /// <param name="eventsData">данные о событии</param>
        public VipNetEventArgs(NotificationPackage eventsData)
        {
            // The constructor reads eventsData with no null check, so a null package fails right
            // here.
            RequestId = eventsData.RequestId;
            // ToArray copies the items at construction time. Later changes to the package are not
            // seen, and the events can be enumerated more than once.
            EventsData = eventsData.ToArray();
            SessionId = eventsData.SessionId;
        }

        /// <summary>
        /// Данные о событии
        /// </summary>
        public IEnumerable<BaseEventData> EventsData { get; private set; }

        /// <summary>
        /// Ид запроса
        /// </summary>
        public Guid RequestId { get; private set; }

        /// <summary>
        /// Ид сессии
        /// </summary>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// Представление в строке
        /// </summary>
        public override string ToString()
        {
            // Only the two identifiers are printed, so log lines stay short however many events
            // the package carries.
            return string.Format("RequestId={0},SessionId={1}", RequestId, SessionId);
        }
    }
}
