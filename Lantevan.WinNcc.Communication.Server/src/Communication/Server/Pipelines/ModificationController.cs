using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Представляет собой базовый контроллер для выполнения запросов на модификацию сущностей.
    /// </summary>
    /// <typeparam name="T">Тип запроса.</typeparam>
    public abstract class ModificationController<T> : Controller
        where T : BaseRequest
    {
        /// <summary>
        /// Позволяет выполнить команду, имеющую определенный тип, и связанное с ней событие модификации.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        /// <param name="eventsCache">Кеш оповещений.</param>
        /// <returns>Список дтошек сущеностей, над которыми производилась операции.</returns>
        protected abstract IList<EventsGroupData> ExecuteCore(Guid sessionId, T request, IEventsCache eventsCache);

        /// <summary>
        /// Запустить выполнение контроллера.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Запрос.</param>
        public override void Execute(Guid sessionId, BaseRequest request)
        {
            // The cache is resolved before the try block so that events collected during
            // ExecuteCore can be published after it.
            var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            try
            {
                // The request is cast to T unchecked. A request of another type throws
                // InvalidCastException, which the catch below reports to the client as an error
                // message.
                if (!this.Validate((T)request))
                {
                    throw new ArgumentException("Incorrect request.");
                }

                var events = this.ExecuteCore(sessionId, (T)request, eventsCache);

                // The order matters here. Per-object notifications go out first, then the grouped
                // events with database logging, and last whatever is still left in the cache after
                // ExecuteCore popped its groups.
                this.NotifyModifiedObjectAffected(sessionId, request, events);
                this.RaiseEvents(sessionId, request, events);
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, eventsCache.PopEventsData());
            }
            catch (Exception ex)
            {
                // Exceptions never propagate to the caller. They are logged and turned into a
                // single error InformationData event for this session and request.
                WinNccLogger.WriteError(ex, "NetworkManagement");
                var exceptionEvent = new InformationData { MessageType = MessageType.Error, Message = ex.Message };
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new[] { exceptionEvent });
            }
        }

        /// <summary>
        /// Создает контейнер, содержащий всю информацию о последних событиях, произошедших с моделью домена.
        /// </summary>
        /// <param name="dto"> Дто объекта, с которыми происходили события домена. </param>
        /// <param name="eventsCache"> Хранилище данных о событиях домена. </param>
        /// <returns> Контейнер, содержащий всю информацию о последних событиях, произошедших с моделью домена. </returns>
        protected EventsGroupData CreateEventsGroup(BaseDto dto, IEventsCache eventsCache)
        {
            // PopEventsData drains the cache, so each group takes only the events raised since the
            // previous pop. Calling this twice in a row gives the second group no events.
            return new EventsGroupData(dto.DomainType, dto.Id, eventsCache.PopEventsData());
        }

        /// <summary>
        /// Создает список из одного элемента с информацией о последних событиях, произошедших с моделью домена.
        /// </summary>
        /// <param name="dto"> Модель домена. </param>
        /// <param name="eventsCache"> Хранилище данных о событиях домена. </param>
        /// <returns>
        /// Список, содержащий всю информацию о последних событиях, произошедших с моделью домена.
        /// </returns>
        protected IList<EventsGroupData> CreateEventsGroupList(BaseDto dto, IEventsCache eventsCache)
        {
            return new[] { this.CreateEventsGroup(dto, eventsCache) };
        }

        /// <summary>
        /// Вызывает процесс рассылки оповещений о событиях домена.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="request">Исходящий запрос.</param>
        /// <param name="events">Список связок дто сохраненный сущностей и событий их модификации.</param>
        protected virtual void RaiseEvents(Guid sessionId, BaseRequest request, IList<EventsGroupData> events)
        {
            // This is virtual so that subclasses can change how grouped events are published. By
            // default every event is also logged to the database.
            SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(sessionId, request.RequestId, events);
        }

        /// <summary>
        /// Получить признак валидности запроса для контроллера.
        /// </summary>
        /// <param name="request"> Запрос. </param>
        /// <returns> Признак валидности запроса. </returns>
        protected virtual bool Validate(T request)
        {
            // By default every request is accepted. Subclasses override this to reject a request,
            // which makes Execute report an "Incorrect request." error.
            return true;
        }

        /// <summary>
        /// Проверяет валидность запроса типа "один ко многим".
        /// </summary>
        /// <param name="collection1">Первая коллекция.</param>
        /// <param name="collection2">Вторая коллекция.</param>
        /// <returns>Признак валидности запроса.</returns>
        protected bool ValidateOneToManyRequest(IEnumerable<BaseDto> collection1, IEnumerable<BaseDto> collection2)
        {
            // A null collection on either side makes the request invalid.
            if (collection1 == null || collection2 == null)
            {
                return false;
            }

            // Both sides need at least one element.
            if (!collection1.Any() || !collection2.Any())
            {
                return false;
            }

            // At most one side may have several elements. For example, 1 to 5 passes and 5 to 1
            // passes, but 2 to 3 fails.
            if (collection1.Count() > 1 && collection2.Count() > 1)
            {
                return false;
            }

            return true;
        }

        private void NotifyModifiedObjectAffected(Guid sessionId, BaseRequest request, IList<EventsGroupData> events)
        {
            var modifyObjectRequest = request as ModifyObjectRequest;
            if (modifyObjectRequest == null)
            {
                return;
            }

            foreach (var modify in modifyObjectRequest.ObjectsToModify)
            {
                // This query is deferred, so it is enumerated once for publishing and again by Any
                // below. The events list must not change between the two.
                var modifiedObjectEvents = events.SelectMany(x => x.EventsList)
                    .OfType<ObjectEventData>()
                    .Where(x => x.EntityType == modify.DomainType && x.ObjectId == modify.Id);
                SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, modifiedObjectEvents);
                // A modified object that produced no event of its own still gets a ContentModified
                // event, so clients always refresh every object they asked to modify.
                if (!modifiedObjectEvents.Any())
                {
                    SingletonEventPublisher.Instance.RaiseEvents(sessionId, request.RequestId, new List<ObjectEventData> { new ObjectEventData(modify.Id, modify.DomainType, DomainEventType.Modified) });
                }
            }
        }
    }
}
