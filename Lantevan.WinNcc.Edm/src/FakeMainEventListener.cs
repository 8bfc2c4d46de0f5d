/*
 * Implements IMainEventListener with handlers that do nothing, so NHibernate delete, flush,
 * update, insert and save events pass through it without side effects. The synchronous and
 * asynchronous forms behave alike.
 */
namespace Lantevan.WinNcc.Edm
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using global::NHibernate.Event;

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

        /// <summary>
        /// Returning false lets NHibernate go on with the insert; true would veto it.
        /// </summary>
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

        /// <summary>
        /// Each async handler returns an already completed task and ignores the cancellation token,
        /// so awaiting it never waits or throws.
        /// </summary>
        public Task OnDeleteAsync(DeleteEvent deleteEvent, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task OnDeleteAsync(DeleteEvent deleteEvent, ISet<object> transientEntities, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task OnFlushEntityAsync(FlushEntityEvent flushEvent, CancellationToken cancellationToken) => Task.CompletedTask;

        public Task OnPostUpdateAsync(PostUpdateEvent postUpdateEvent, CancellationToken cancellationToken) => Task.CompletedTask;

        /// <summary>
        /// Task.FromResult(false) matches OnPreInsert, so the insert is not vetoed.
        /// </summary>
        public Task<bool> OnPreInsertAsync(PreInsertEvent ev, CancellationToken cancellationToken) => Task.FromResult(false);

        public Task<bool> OnPreUpdateAsync(PreUpdateEvent preUpdateEvent, CancellationToken cancellationToken) => Task.FromResult(false);

        public Task OnSaveOrUpdateAsync(SaveOrUpdateEvent ev, CancellationToken cancellationToken) => Task.CompletedTask;
    }
}
