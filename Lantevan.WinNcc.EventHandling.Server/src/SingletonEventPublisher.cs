using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.EventHandling.Server
{
    /// <summary>
    ///     Класс получения событий с ВС, которые создаются основным потоком и
    ///     передаются в службу событий
    /// </summary>
    public sealed class SingletonEventPublisher : EventPublisher
    {
        /// <summary>
        /// A static readonly initialiser makes creation thread-safe. The private constructor keeps
        /// this the only instance.
        /// </summary>
        private static readonly SingletonEventPublisher instance = new SingletonEventPublisher();

        private bool isServiceStoped;

        private SingletonEventPublisher()
        {
        }

        /// <summary>
        ///     Singleton объект SingletonEventPublisher для получения единого экземпляра
        ///     на всё приложение
        /// </summary>
        public static SingletonEventPublisher Instance
        {
            get { return instance; }
        }

        /// <summary>
        /// Отправляет подключенным клиентам сообщение об ошибке или рабочее
        /// </summary>
        public static void SendErrorMessageToClient(Guid sessionId, Guid requestId, string messageText,
                                                    MessageType messageType = MessageType.Error)
        {
            // Only Information and Error are accepted. Any other type throws before anything is
            // sent.
            if (messageType != MessageType.Information && messageType != MessageType.Error)
                throw new ArgumentException("messageType");

            var eventsData = new List<BaseEventData>();

            var message = new InformationData
            {
                MessageType = messageType,
                Message = messageText
            };

            eventsData.Add(message);
            Instance.RaiseEvents(sessionId, requestId, eventsData);
        }

        /// <summary>
        /// Отправляет подключенным клиентам списка сообщений
        /// </summary>
        public override void RaiseEvents(Guid sessionId, Guid requestId, IEnumerable<BaseEventData> eventsData)
        {
            // After RaiseServiceStoped, every later batch, error messages included, is discarded
            // without notice.
            if (isServiceStoped)
                return;

            // The filtered set, not the input, is both audited and sent.
            var processedData = eventsData.FilterEventsDataSet();

            // Each block operation gets its own audit record before the batch is sent.
            if (processedData.Any(x => x is BlockOperationEventData))
            {
                LogBlockOperationData(processedData);
            }

            base.RaiseEvents(sessionId, requestId, processedData);
        }

        /// <summary>
        /// Отправляет подключенным клиентам одно сообщение
        /// </summary>
        public void RaiseEvents(Guid sessionId, Guid requestId, BaseEventData eventData)
        {
            RaiseEvents(sessionId, requestId, new[] { eventData });
        }

        /// <summary>
        /// Отправляет подключенным клиентам сообщение о том, что служба событий останавливается
        /// </summary>
        public void RaiseServiceStoped()
        {
            var eventsData = new List<BaseEventData>();

            var message = new ServiceStopedEventData();

            eventsData.Add(message);
            // The ids are empty because the stop notice belongs to no user session or request.
            Instance.RaiseEvents(Guid.Empty, Guid.Empty, eventsData);
            // The flag is set after sending, so the stop notice itself still passes the check in
            // RaiseEvents.
            isServiceStoped = true;
        }

        /// <summary> Отправляет подключенным клиентам сообщение о событии и сохраняет запись журнала аудита </summary>
        /// <param name="sessionId">Идентификатор сессии пользователя</param>
        /// <param name="requestId">Идентификатор запроса пользователя</param>
        /// <param name="eventsData">Данные для отправки и сохранения в журнал аудита</param>
        public void RaiseEventsWithDBLogging(Guid sessionId, Guid requestId, IEnumerable<EventsGroupData> eventsData)
        {
            // The identity filter audits every group. The returned Task is dropped, so callers of
            // this overload cannot await or observe the logging.
            RaiseEventsWithDBLogging(sessionId, requestId, eventsData, x => x);
        }

        /// <summary> Отправляет подключенным клиентам сообщение о событии и сохраняет запись журнала аудита </summary>
        /// <param name="sessionId">Идентификатор сессии пользователя</param>
        /// <param name="requestId">Идентификатор запроса пользователя</param>
        /// <param name="eventsData">Данные для отправки и сохранения в журнал аудита</param>
        /// <param name="logFilter">Фильтр, позволяющий установить, какие данные писать в журнал аудита</param>
        public Task RaiseEventsWithDBLogging(Guid sessionId, Guid requestId, IEnumerable<EventsGroupData> eventsData,
                Func<IEnumerable<EventsGroupData>, IEnumerable<EventsGroupData>> logFilter)
        {
            // Groups are flattened into one batch and sent synchronously before audit logging is
            // started.
            RaiseEvents(sessionId, requestId, eventsData.SelectMany(item => item.EventsList).ToArray());

            var logger = ServiceLocator.Current.Resolve<LoggingAsyncBehaviour>();
            // logFilter runs inside the deferred action, so eventsData is enumerated again at that
            // point. It must be safe to enumerate twice.
            return logger.DoLogging(() => LogAuditData(logFilter(eventsData), sessionId));
        }

        private void LogAuditData(IEnumerable<EventsGroupData> eventsData, Guid sessionId)
        {
            // One logger writes all groups and is disposed after the last record.
            using (var logger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                foreach (var eventData in eventsData)
                {
                    logger.CreateRecord(eventData.SourceId, eventData.SourceType, sessionId, eventData.EventsList);
                }
            }
        }

        private void LogBlockOperationData(IEnumerable<BaseEventData> processedData)
        {
            foreach (var blockOperationData in processedData.Where(x => x is BlockOperationEventData).Cast<BlockOperationEventData>())
            {
                // A separate logger is resolved and disposed for each block operation record.
                using (var logger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
                {
                    logger.CreateRecord(blockOperationData.BlockOperationType, blockOperationData.UpdateDateTime);
                }
            }
        }
    }
}
