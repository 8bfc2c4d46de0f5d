namespace Lantevan.WinNcc.Edm
{
    using System.Collections.Generic;
    using global::NHibernate.Event;

    /// <summary>
    /// A listener that never acts. In NHibernate, returning false from a pre-insert or pre-update
    /// handler means the operation is not vetoed.
    /// </summary>
    public class FakeMainEventListener : IMainEventListener
    {
        public void OnDelete(DeleteEvent deleteEvent)
        {
        }

        public void OnDelete(DeleteEvent deleteEvent, ISet<object> transientEntities)
        {
        }

        public void OnFlushEntity(FlushEntityEvent flushEvent)
        {
        }

        public void OnPostUpdate(PostUpdateEvent postUpdateEvent)
        {
        }

        public bool OnPreInsert(PreInsertEvent ev)
        {
            return false;
        }

        public bool OnPreUpdate(PreUpdateEvent preUpdateEvent)
        {
            return false;
        }

        public void OnSaveOrUpdate(SaveOrUpdateEvent ev)
        {
        }
    }
}
