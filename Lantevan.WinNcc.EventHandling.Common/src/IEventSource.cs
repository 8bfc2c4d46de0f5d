namespace Lantevan.WinNcc.EventHandling.Common
{
    using System;

    /// <summary>
    /// Источник событий
    /// </summary>
    public interface IEventSource
    {
        /// <summary>
        /// Возникновение событий
        /// </summary>
        event EventHandler<VipNetEventArgs> EventsOccured;
    }
}
