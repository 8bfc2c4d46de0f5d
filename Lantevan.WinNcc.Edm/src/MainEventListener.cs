/*
 * Records change details on entities that carry an EntityStateEntry as NHibernate inserts, deletes
 * and flushes them, and runs an entity's own removal logic on delete. OnPreInsert and OnDelete tag
 * the entry Added or Deleted. At flush, OnFlushEntity reconciles that tag with the entity's
 * session status and dirty state through GetNewChangeState, then copies old and new values of
 * selected properties into the entry. The entry on each entity is the state shared between these
 * calls, so a tag set by an earlier event decides how a later flush is classified. Every async
 * member runs its synchronous twin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.ServiceLocation;
using Unity;
using Unity.Resolution;
using NHibernate.Engine;
using NHibernate.Event;
using NHibernate.Event.Default;
using NHibernate.Persister.Entity;
using Status = NHibernate.Engine.Status;

namespace Lantevan.WinNcc.Edm
{
    public class MainEventListener : global::NHibernate.EmptyInterceptor,
                               IMainEventListener,
                               ISaveOrUpdateEventListener,
                               IPreUpdateEventListener,
                               IPreInsertEventListener,
                               IDeleteEventListener,
                               IPostUpdateEventListener,
                               IFlushEntityEventListener
    {
        #region IDeleteEventListener Members

        /// <summary>
        /// Tags the entry Deleted. For entities with their own removal logic, it resolves an
        /// IEntityRepository whose UnitOfWork wraps this event's session, so the entity's Delete
        /// runs inside the session that is deleting it.
        /// </summary>
        public void OnDelete(DeleteEvent deleteEvent)
        {
            // для поддержки логирования событий из прикладного слоя
            if (deleteEvent.Entity is INccEntity2)
            {
                ((INccEntity2)deleteEvent.Entity).EntityStateEntry.EventType = DomainEventType.Deleted;
            }

            if (deleteEvent.Entity is IEntityWithComplexRemovalLogic2)
            {
                var repository = ServiceLocator.Current.Resolve<IEntityRepository>(
                    new DependencyOverride(typeof(UnitOfWork),
                        new UnitOfWork(deleteEvent.Session)));

                ((IEntityWithComplexRemovalLogic2)deleteEvent.Entity).Delete(repository);
            }
        }

        /// <summary>
        /// Entities reaching this overload are neither tagged nor given their removal logic.
        /// </summary>
        public void OnDelete(DeleteEvent deleteEvent, ISet<object> transientEntities)
        {
        }

        #endregion

        #region IFlushEntityEventListener Members

        /// <summary>
        /// These properties are recorded on every flush even when unchanged. When one of them is an
        /// association, its values are stored as entity Ids.
        /// </summary>
        private readonly string[] mandatoryProperties = { "Name", "InnerNetworkIdentifier", "Number", "Code", "FirstNetworkNode",
            "SecondNetworkNode", "FirstLinkedUser", "SecondLinkedUser", "LicenseVersion"};

        /// <summary>
        /// Entities that are not INccEntity2 are skipped. The event type is settled first, then the
        /// selected property values are added to the entity's EntityStateEntry.
        /// </summary>
        public void OnFlushEntity(FlushEntityEvent flushEvent)
        {
            var entity = flushEvent.Entity as INccEntity2;
            if (entity == null)
            {
                return;
            }

            var entry = flushEvent.EntityEntry;
            var eventInfo = entity.EntityStateEntry;
            // An AssociationDeleted tag on an entry that still holds associations is treated as
            // AssociationChanged from here on.
            if (eventInfo.Associations.Any() && eventInfo.EventType == DomainEventType.AssociationDeleted)
            {
                eventInfo.EventType = DomainEventType.AssociationChanged;
            }

            // DirtyProperties may be null; an empty array lets the Contains and Any checks below
            // run unchanged.
            var dirtyProperties = flushEvent.DirtyProperties ?? new int[0];
            var newChangeState = GetNewChangeState(flushEvent, eventInfo.EventType, entry, dirtyProperties);
            // Both values are AssociationDeleted only when the entity was not deleted, had no
            // dirty property and had no dirty collection, because GetNewChangeState then returns
            // the current type; nothing is recorded in that case.
            if (newChangeState == DomainEventType.AssociationDeleted && eventInfo.EventType == DomainEventType.AssociationDeleted)
            {
                return;
            }

            // Trace: an entity tagged AssociationDeleted with one dirty property gets Modified,
            // which is adopted here. An entity tagged Added and then deleted gets
            // AssociationDeleted, which neither this rule nor the next adopts, so it keeps Added.
            if (eventInfo.EventType == DomainEventType.AssociationDeleted || newChangeState == DomainEventType.Deleted)
            {
                eventInfo.EventType = newChangeState;
            }

            // A dirty property outranks a pure association change; all other combinations keep the
            // existing type.
            if (eventInfo.EventType == DomainEventType.AssociationChanged && newChangeState == DomainEventType.Modified)
            {
                eventInfo.EventType = newChangeState;
            }

            var sessionImpl = flushEvent.Session.GetSessionImplementation();
            var persister = sessionImpl.GetEntityPersister(entry.EntityName, entity);

            // Each name is paired with its index in PropertyNames. A property is kept if its name
            // is in mandatoryProperties or its index is in dirtyProperties.
            var properties = persister.PropertyNames
                .Select((p, i) => new Property(p, i))
                .Where(property => mandatoryProperties.Contains(property.Name)
                    || dirtyProperties.Contains(property.Number));

            var currentState = entry.LoadedState;
            var currentEntityValues = persister.GetPropertyValues(entity);
            foreach (var property in properties)
            {
                // Without a loaded state, the old value is recorded as an empty string.
                var oldValue = currentState != null ? currentState[property.Number] : string.Empty;
                var newValue = currentEntityValues[property.Number];
                var propertyType = persister.PropertyTypes[property.Number];
                if (!propertyType.IsAssociationType)
                {
                    eventInfo.Add(property.Name, oldValue, newValue);
                    continue;
                }

                // Dirty associations outside mandatoryProperties are skipped. Example:
                // FirstLinkedUser going from a user with Id 4 to null is recorded as 4 and 0; a
                // value that is not an INccEntity2 also counts as 0.
                if (mandatoryProperties.Contains(property.Name))
                {
                    var obsoleteAssociation = oldValue as INccEntity2;
                    var currentAssociation = newValue as INccEntity2;

                    eventInfo.Add(property.Name, obsoleteAssociation == null ? 0 : obsoleteAssociation.Id, currentAssociation == null ? 0 : currentAssociation.Id);
                }
            }
        }

        #endregion

        #region IPostUpdateEventListener Members

        public void OnPostUpdate(PostUpdateEvent postUpdateEvent)
        {
        }

        #endregion

        #region IPreInsertEventListener Members

        /// <summary>
        /// The Added tag set here stays in force at later flushes unless the entity is deleted.
        /// </summary>
        public bool OnPreInsert(PreInsertEvent ev)
        {
            // для поддержки логирования событий из прикладного слоя
            if (ev.Entity is INccEntity2)
            {
                ((INccEntity2)ev.Entity).EntityStateEntry.EventType = DomainEventType.Added;
            }

            // False lets NHibernate go on with the insert; true would veto it.
            return false;
        }

        #endregion

        #region IPreUpdateEventListener Members

        public bool OnPreUpdate(PreUpdateEvent preUpdateEvent)
        {
            return false;
        }

        #endregion

        #region ISaveOrUpdateEventListener Members

        public void OnSaveOrUpdate(SaveOrUpdateEvent ev)
        {
        }

        #endregion

        #region Async Members

        /// <summary>
        /// The cancellation token is not observed by any async member.
        /// </summary>
        public Task OnDeleteAsync(DeleteEvent deleteEvent, CancellationToken cancellationToken)
        {
            OnDelete(deleteEvent);
            return Task.CompletedTask;
        }

        public Task OnDeleteAsync(DeleteEvent deleteEvent, ISet<object> transientEntities, CancellationToken cancellationToken)
        {
            OnDelete(deleteEvent, transientEntities);
            return Task.CompletedTask;
        }

        public Task OnFlushEntityAsync(FlushEntityEvent flushEvent, CancellationToken cancellationToken)
        {
            OnFlushEntity(flushEvent);
            return Task.CompletedTask;
        }

        public Task OnPostUpdateAsync(PostUpdateEvent postUpdateEvent, CancellationToken cancellationToken)
        {
            OnPostUpdate(postUpdateEvent);
            return Task.CompletedTask;
        }

        public Task<bool> OnPreInsertAsync(PreInsertEvent ev, CancellationToken cancellationToken)
        {
            return Task.FromResult(OnPreInsert(ev));
        }

        public Task<bool> OnPreUpdateAsync(PreUpdateEvent preUpdateEvent, CancellationToken cancellationToken)
        {
            return Task.FromResult(OnPreUpdate(preUpdateEvent));
        }

        public Task OnSaveOrUpdateAsync(SaveOrUpdateEvent ev, CancellationToken cancellationToken)
        {
            OnSaveOrUpdate(ev);
            return Task.CompletedTask;
        }

        #endregion

        /// <summary>
        /// The order of checks sets precedence. A Deleted or Gone status wins, giving
        /// AssociationDeleted if the entry is still Added and Deleted otherwise. An Added tag is
        /// then kept. Any dirty property gives Modified, and dirty collections give
        /// AssociationChanged. Otherwise the current type is returned unchanged.
        /// </summary>
        private static DomainEventType GetNewChangeState(FlushEntityEvent flushEvent, DomainEventType currentState, EntityEntry entityEntry, int[] dirtyProperties)
        {
            if (IsDeleted(entityEntry))
            {
                return currentState == DomainEventType.Added ? DomainEventType.AssociationDeleted : DomainEventType.Deleted;
            }

            if (currentState == DomainEventType.Added)
            {
                return currentState;
            }

            if (dirtyProperties.Any())
            {
                return DomainEventType.Modified;
            }

            if (HasDirtyCollections(flushEvent, flushEvent.EntityEntry.Persister, flushEvent.EntityEntry.Status))
            {
                return DomainEventType.AssociationChanged;
            }

            return currentState;
        }

        /// <summary>
        /// Runs NHibernate's DirtyCollectionSearchVisitor over the event's property values and
        /// writes the result to the event's HasDirtyCollection before returning it. When the check
        /// is not needed, it returns false and leaves the event untouched.
        /// </summary>
        private static bool HasDirtyCollections(FlushEntityEvent @event, IEntityPersister persister, Status status)
        {
            if (IsCollectionDirtyCheckNecessary(persister, status))
            {
                DirtyCollectionSearchVisitor visitor = new DirtyCollectionSearchVisitor(@event.Session, persister.PropertyVersionability);
                visitor.ProcessEntityPropertyValues(@event.PropertyValues, persister.PropertyTypes);
                bool hasDirtyCollections = visitor.WasDirtyCollectionFound;
                @event.HasDirtyCollection = hasDirtyCollections;
                return hasDirtyCollections;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only loaded or read-only entities of a versioned persister with collections are
        /// searched, so collection changes on other entities never yield AssociationChanged.
        /// </summary>
        private static bool IsCollectionDirtyCheckNecessary(IEntityPersister persister, Status status)
        {
            return (status == Status.Loaded || status == Status.ReadOnly) && persister.IsVersioned && persister.HasCollections;
        }

        private static bool IsDeleted(EntityEntry entityEntry)
        {
            return entityEntry.Status == Status.Deleted || entityEntry.Status == Status.Gone;
        }

        /// <summary>
        /// The index addresses LoadedState, the current values and PropertyTypes alike.
        /// </summary>
        private struct Property
        {
            private readonly string name;

            private readonly int number;

            public Property(string name, int number)
            {
                this.number = number;
                this.name = name;
            }

            public string Name
            {
                get { return this.name; }
            }

            public int Number
            {
                get { return this.number; }
            }
        }
    }
}
