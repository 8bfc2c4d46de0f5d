/*
 * Runs the per-session WCF endpoint through which clients register duplex callback channels, and
 * broadcasts server event batches to all of them. Registrations live in a static list shared by
 * every session and guarded by a reader-writer lock. A broadcast merges same-typed object and
 * association events into composite entries, snapshots the list and sends the package to each open
 * channel; a channel that is not open or whose call fails is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.EventHandling.Server
{
	/// <summary>
	/// Реализует службу уведомлений
	/// </summary>
    [ServiceBehavior(
        InstanceContextMode = InstanceContextMode.PerSession,
        ConcurrencyMode = ConcurrencyMode.Multiple,
        MaxItemsInObjectGraph = int.MaxValue,
        UseSynchronizationContext = false,
        ConfigurationName = "NotificationService")]
    [ServiceErrorBehavior]
    public class NotificationService : INotificationService
    {
        /// <summary>
        /// Shared by all per-session instances and the static broadcast; every add and remove
        /// happens under the write lock of lockObject.
        /// </summary>
        private static readonly IList<IEventPublisher> Subscribers;
        private static readonly System.Threading.ReaderWriterLockSlim lockObject = new System.Threading.ReaderWriterLockSlim();
        //Менеджер сессий пользователй
        private static readonly IUserSessionManager sessionManager = ServiceLocator.Current.Resolve<IUserSessionManager>();
        public static int MaxPackageEventsCount { get; set; }

        static NotificationService()
        {
            Subscribers = new List<IEventPublisher>();
            MaxPackageEventsCount = 100;
        }

        /// <summary>
        ///     Подписка на службу событий, для запуска функционала необходимо подключить
        ///     потребителя событий к списку клиентов <value>Subscribers</value>
        /// </summary>
        public void Subscribe()
        {
            try
            {
                UpdateUserSession();

                var subscriber = GetCurrentSubscriber();
                if (subscriber == null)
                    return;

                // Cheap check without the lock; it is repeated under the write lock because
                // another session may add the same channel in between.
                if (Subscribers.Contains(subscriber))
                    return;
                if (!lockObject.TryGetWriteLock(5000)) 
                    return;
                try
                {
                    if (!Subscribers.Contains(subscriber))
                    {
                        Subscribers.Add(subscriber);
                        WinNccLogger.WriteInformation("New subscriber registered", "Events");
                    }
                }
                finally
                {
                    if (lockObject.IsWriteLockHeld)
                        lockObject.ExitWriteLock();
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Events");
            }
        }

        /// <summary>
        ///     Отписка от службы событий, для завершения функционала необходимо удалить
        ///     потребителя событий из списка клиентов <value>Subscribers</value>
        /// </summary>
        public void Unsubscribe()
        {
            var subscriber = GetCurrentSubscriber();
            if (subscriber == null)
                return;
            RemoveSubscriber(subscriber);
        }

        internal static void RaisEventOnSubscribers(NotificationPackage eventsData)
        {
            EventLogHelper.LogEvents(eventsData, "NotificationService.RaisEventOnSubscribers");
            try
            {
                #region calculate complex objects states
                // Object events with the same entity type and event type become one
                // CompositeObjectEventData listing their ids; e.g. (A, Created, 1), (A, Created,
                // 2), (B, Deleted, 3) give two entries, [1, 2] for A/Created and [3] for
                // B/Deleted.
                var objectDataEvents = from ev in eventsData.OfType<ObjectEventData>()
                    group ev.ObjectId by new Tuple<DomainModel, DomainEventType>(ev.EntityType, ev.EventType)
                    into g
                    select new CompositeObjectEventData((from id in g select id).ToList(), g.Key.Item2, g.Key.Item1);

                var associationDataEvents = from ev in eventsData.OfType<AssociationEventData>()
                    group ev.ObjectId by new Tuple<DomainModel, AssociationType>(ev.EntityType, ev.AssociationType)
                    into g
                    select new CompositeAssociationEventData((from id in g select id).ToList(), g.Key.Item2, g.Key.Item1);
                // Every other event is kept unchanged, so each item of the incoming package ends
                // up in the result.
                var additionalData = eventsData.Where(data => !(data is ObjectEventData) && !(data is AssociationEventData)).ToList();
                #endregion

                var result = new NotificationPackage
                {
                    RequestId = eventsData.RequestId,
                    SessionId = eventsData.SessionId,
                };
                result.AddRange(objectDataEvents);
                result.AddRange(associationDataEvents);
                result.AddRange(additionalData);
                // The list is copied and the read lock released before sending, so slow client
                // calls don't hold the lock and RemoveSubscriber can ask for the write lock while
                // this thread holds no read lock.
                lockObject.EnterReadLock();
                var subscribers = Subscribers.ToList();
                lockObject.ExitReadLock();
                foreach (var subscriber in subscribers)
                {
                    RaiseEventOnSubscriber(subscriber, result);
                }
            }
            catch (Exception ex)
            {
                // Failures here are logged and not rethrown, so the publisher's EventsOccured
                // handler returns normally.
                WinNccLogger.WriteError(ex, "EventMessage");
            }
        }

        private static IEventPublisher GetCurrentSubscriber()
        {
            // OperationContext.Current exists only while a service operation is executing, so this
            // works only inside Subscribe or Unsubscribe.
            return OperationContext.Current.GetCallbackChannel<IEventPublisher>();
        }

        private static IClientChannel GetSubscriberChannel(IEventPublisher subscriber)
        {
            return (IClientChannel)subscriber;
        }

        private static void RaiseEventOnSubscriber(IEventPublisher subscriber, NotificationPackage eventsData)
        {
            var subscriberChannel = GetSubscriberChannel(subscriber);
            var communicationState = subscriberChannel.State;
            // Only Opened channels receive events; any other state, such as Faulted or Closed,
            // drops the subscriber without a send attempt.
            if (communicationState == CommunicationState.Opened)
            {
                try
                {
                    // Locking on the channel object serializes sends to one client when several
                    // broadcasts run on different threads.
                    lock (subscriber)
                    {
                        subscriber.RaiseEvents(eventsData);
                        EventLogHelper.LogEvents(eventsData, "NotificationService.RaiseEventOnSubscriber");
                    }
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Events");
                    // A failed callback unregisters the client, so later broadcasts skip it until
                    // it calls Subscribe again.
                    RemoveSubscriber(subscriber);
                }
            }
            else
            {
                RemoveSubscriber(subscriber);
            }
        }

        private static void RemoveSubscriber(IEventPublisher subscriber)
        {
            // If the write lock is not obtained, the subscriber stays in the list and is checked
            // again on the next broadcast.
            if (!lockObject.TryGetWriteLock(5000)) 
                return;
            try
            {
                Subscribers.Remove(subscriber);
                WinNccLogger.WriteInformation("Subscriber unregistered", "Events");
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Events");
            }
            finally
            {
                if (lockObject.IsWriteLockHeld) 
                    lockObject.ExitWriteLock();
            }
        }

        /// <summary>
        ///     Обновляет сессию текущего пользователя
        /// </summary>
        private static void UpdateUserSession()
        {
            try
            {
                var userName = sessionManager.GetCallerLogin();
                if (!string.IsNullOrWhiteSpace(userName))
                    sessionManager.UpdateUserSession(userName);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Authentication");
            }
        }
    }
}
