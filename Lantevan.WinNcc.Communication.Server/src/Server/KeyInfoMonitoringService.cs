using System;
using System.Linq;
using System.Collections.Generic;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Server;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Server
{
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.KcaInteraction;
    using Lantevan.WinNcc.KcaNotification;
    using Lantevan.WinNcc.ServiceLocation;
    using Lantevan.WinNcc.Communication.Server;
    using Unity;

    using ServiceLocator = ServiceLocation.ServiceLocator;
    
    /// <summary>
    /// Сервис обработки уведомлений от КЦ, о возможном изменении данных.
    /// </summary>
    public sealed class KeyInfoMonitoringService : MonitoringService
    {
        /// <summary>
        /// Период опроса об изменении ключевой информации.
        /// </summary>
        private const int KeyInfoDefaultPollPeriod = 500;
        /// <summary>
        /// Максимальное время между публикациями.
        /// </summary>
        private const int PublishMaxInterval = 5000;
        /// <summary>
        /// Максимальное время ожидания останова по умолчанию.
        /// </summary>
        private const int DefaultTerminationTimeout = 10000;

        /// <summary>
        /// Публикатор событий.
        /// </summary>
        private readonly IEventPublisher eventPublisher;
        /// <summary>
        /// Кэш публикуемых событий.
        /// </summary>
        private readonly List<BaseEventData> eventsToPublish = new List<BaseEventData>();
        /// <summary>
        /// Фабрика процессоров событий от КЦ.
        /// </summary>
        private readonly IKcaEventProcessorFactory kcaEventProcessorFactory = new KcaEventProcessorFactory(ServiceLocator.Current);
        /// <summary>
        /// Время последней публикации.
        /// </summary>
        private DateTime lastPublish = new DateTime(0);

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="KeyInfoMonitoringService"/>.
        /// </summary>
        /// <param name="eventPublisher">
        /// Публикатор событий.
        /// </param>
        /// <param name="pollPeriod">
        /// Интервал опроса об изменении ключевой информации.
        /// </param>
        /// <param name="terminationTimeout">
        /// Максимальное время ожидания останова функции завершения потока.
        /// </param>
        public KeyInfoMonitoringService(IEventPublisher eventPublisher, int pollPeriod = KeyInfoDefaultPollPeriod, int terminationTimeout = DefaultTerminationTimeout)
            : base(pollPeriod, terminationTimeout)
        {
            // Times are in milliseconds: by default the service polls every 500 and waits up to
            // 10000 to stop.
            this.eventPublisher = eventPublisher;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="KeyInfoMonitoringService"/>.
        /// </summary>
        public KeyInfoMonitoringService()
            : this(SingletonEventPublisher.Instance, KeyInfoDefaultPollPeriod, DefaultTerminationTimeout)
        {
        }

        /// <summary>
        /// Запуск сервиса.
        /// </summary>
        public override void Run()
        {
            // Subscribes the shared publisher to messages before polling starts, so output from
            // the first cycle is already delivered.
            MessageWriter.Subscribe(SingletonEventPublisher.Instance);
            base.Run();
        }

        /// <summary>
        /// Выполняет обработку сообщений от КЦ, о возможном изменении ключевой информации.
        /// </summary>
        protected override void OnMonitoring()
        {
            try
            {
                // The ids are read in a repository scope of their own; each event is then loaded
                // in a fresh scope so one failure does not spoil the others.
                var eventIds = GetKcaToNccEventIds();
                if (!eventIds.Any())
                {
                    // With nothing new the buffer is still flushed, so events held back by the
                    // publish interval go out on an idle cycle.
                    PublishEvents();
                    return;
                }

                // If the complex block cannot be taken within PublishMaxInterval, the cycle is
                // skipped and the events wait for the next poll.
                if (!TryEnableComplexBlock())
                {
                    return;
                }

                try
                {
                    foreach (var eventId in eventIds)
                    {
                        KcaToNcc infoEvent = null;
                        try
                        {
                            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
                            {
                                infoEvent = repository.GetById<KcaToNcc>(eventId);

                                if (infoEvent == null)
                                {
                                    // A record that no longer exists is logged and skipped, and
                                    // the rest of the batch carries on.
                                    WinNccLogger.WriteWarning(string.Format("Не удалось загрузить информацию о событии из БД : {0}", eventId), WinNccCategory.KcaInteraction);
                                    continue;
                                }
                                ProcessInfoEvent(repository, infoEvent);
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failing event is logged and skipped so the rest of the batch still
                            // runs; infoEvent is null if the load itself failed.
                            if (infoEvent == null)
                            {
                                WinNccLogger.WriteError(ex, "Ошибка при обработке события, пришедшего из УКЦ", WinNccCategory.KcaInteraction);
                            }
                            else
                            {
                                WinNccLogger.WriteError(ex, string.Format("Ошибка при обработке события {0} пришедшего для объекта {1} из УКЦ", infoEvent.InformationType, infoEvent.ObjectID), WinNccCategory.KcaInteraction);
                            }
                        }
                    }

                    var cache = ServiceLocator.Current.Resolve<IEventsCache>();
                    eventsToPublish.AddRange(cache.PopEventsData());
                    // Events are buffered and published at most once per 5000 ms; for example, a
                    // cycle ending 3000 ms after the last publish keeps its events for a later
                    // one.
                    if (DateTime.Now - lastPublish > TimeSpan.FromMilliseconds(PublishMaxInterval))
                    {
                        PublishEvents();
                    }
                }
                finally
                {
                   // The block is cleared even when handling fails, otherwise other complex
                   // operations would stay locked.
                   ServerStateService.ClearComplexBlock();
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, WinNccCategory.KcaInteraction);
                // After logging, the exception is passed up to the monitoring base class.
                throw;
            }
        }

        /// <summary>
        /// Возвращает идентификаторы событий от КЦ.
        /// </summary>
        /// <returns>
        /// Коллекция идентификаторов событий от КЦ.
        /// </returns>
        private List<int> GetKcaToNccEventIds()
        {
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var queryObject = new QueryObject(DomainModel.KcaToNcc);
                return repository.GetObjectIdsByQuery(queryObject).ToList();
            }
        }

        /// <summary>
        /// Обработка события от КЦ, о возможном изменении данных.
        /// </summary>
        /// <param name="repository">
        /// Репозиторий для работы со справочниками.
        /// </param>
        /// <param name="infoEvent">Событие от КЦ.
        /// </param>
        private void ProcessInfoEvent(IEntityRepository repository, KcaToNcc infoEvent)
        {
            // Event types with no processor are only logged; the event is not handled.
            var processor = kcaEventProcessorFactory.Create(infoEvent.InformationType);

            if (processor != null)
            {
                processor.ProcessEvent(infoEvent, repository);
                return;
            }

            WinNccLogger.WriteWarning(string.Format("Не найден обработчик для события '{0}'", infoEvent.InformationType), WinNccCategory.KcaInteraction);
        }

        /// <summary>
        /// Публикует события.
        /// </summary>
        private void PublishEvents()
        {
            // The time is reset even when nothing is sent, so the interval counts from the last
            // flush attempt.
            lastPublish = DateTime.Now;
            if (!eventsToPublish.Any())
            {
                return;
            }
            
            // A new request id is made for each batch; the session id is empty because these
            // events are for all clients.
            eventPublisher.RaiseEvents(Guid.Empty, Guid.NewGuid(), eventsToPublish);
            eventsToPublish.Clear();
        }

        /// <summary>
        /// Пытается установить комплексную блокировку.
        /// </summary>
        /// <returns>
        /// Значение, указывающее, была ли установлена комплексная блокировка.
        /// </returns>
        private bool TryEnableComplexBlock()
        {
            // A false argument and a wait capped at PublishMaxInterval (5000 ms) keep a busy
            // server from holding up the polling cycle for long.
            return ServerStateService.EnableComplexBlock(
                Communication.Server.Properties.Resources.OperationTimeoutExceedOperationWillBeCanceled,
                Guid.Empty,
                Guid.Empty,
                InternalLockState.KcaModifyData,
                false,
                PublishMaxInterval);
        }
    }
}
