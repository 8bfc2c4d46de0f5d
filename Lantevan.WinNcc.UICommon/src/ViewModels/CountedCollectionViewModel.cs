namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using Collections;
    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.QueryObjects;
    using EventHandling.Common;
    using ModelContracts;

    /// <summary>
    /// Объект представляет собой модель представления коллекцию объектов, с отображением общего количества объектов.
    /// </summary>
    /// <typeparam name="TModel">
    /// Тип объекта модели.
    /// </typeparam>
    /// <typeparam name="TQuery">
    /// Тип объекта запроса. 
    /// </typeparam>
    public class CountedCollectionViewModel<TModel, TQuery> : QueryCollectionViewModel<TModel, TQuery>
        where TModel : BaseDto
        where TQuery : QueryObject
    {
        /// <summary>
        /// Общее количество объектов в коллекции.
        /// </summary>
        private int totalCount;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CountedCollectionViewModel{TModel,TQuery}"/>.
        /// </summary>
        /// <param name="model">
        /// Контекст модели.
        /// </param>
        public CountedCollectionViewModel(IModelContext<BaseDto> model) : base(model)
        {
        }

        /// <summary>
        /// Возвращает или задает объект запроса на получение общего количества.
        /// </summary>
        /// <returns>
        /// Объект запроса на получение общего количества.
        /// </returns>
        public TQuery QueryForCount { get; set; }

        /// <summary>
        /// Возвращает общее количество записей в модели представления.
        /// </summary>
        public int TotalCount
        {
            get
            {
                // Zero acts as "not computed", so a genuinely empty collection is queried again on
                // every read.
                if (this.totalCount == 0)
                {
                    if (this.TotalCounter != null)
                    {
                        // A custom counter, when set, takes priority over the service query.
                        this.totalCount = this.TotalCounter.Invoke();
                    }
                    else
                    {
                        this.totalCount =
                            this.Service.GetUncommittedObjectsCountByQuery(this.QueryForCount ?? this.QueryOfDefaultDataLoader);
                    }
                }

                return this.totalCount;
            }
            
        }

        /// <summary>
        /// Возвращает или задает делегат вычисления общего числа элементов. Если не establish то вычисления через сервис и базу.
        /// </summary>
        public Func<int> TotalCounter { get; set; }

        /// <summary>
        /// Making all needed things on events.
        /// </summary>
        /// <param name="sender">.</param>
        /// <param name="args">Event Args.</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // Events from a foreign network are ignored entirely, and the base handler is not
            // called for them.
            if (!this.IsOwnNetworkContext())
            {
                return;
            }

            // The cached count is reset for a non-delete change to a loaded type, for any
            // composite event on IP resource records, or for a bulk delete of uncommitted objects.
            if (args.EventsData.OfType<CompositeObjectEventData>().Any(
                    arg => arg.EventType != DomainEventType.Deleted && this.IsLoadersContainDomainModelType(arg.EntityType)) ||
                args.EventsData.OfType<BaseCompositeEvent>().Any(
                    compositeEvent => compositeEvent.EntityType == DomainModel.OwnIPAddress) ||
                args.EventsData.OfType<BlockOperationEventData>().Any(
                    blockOperationData => blockOperationData.BlockOperationType == BlockOperationType.DeleteUncommitted))
            {
                // Resetting to zero makes the next TotalCount read recompute; Notify triggers that
                // read.
                this.totalCount = 0;
                this.Notify(() => this.TotalCount);
            }

            base.OnEventsOccured(sender, args);
        }

        /// <summary>
        /// Обработчик события с помощью которого он узнаёт, что значение свойства WorkState в ProgressChangedEventArgs поменялось.
        /// </summary>
        /// <param name="sender">
        /// источник, вызвавший событие.
        /// </param>
        /// <param name="args">
        /// Параметр содержит данные о событии.
        /// </param>
        protected override void OnProgressChanged(object sender, Lantevan.WinNcc.EventHandling.Common.WorkProgressChangedEventArgs args)
        {
            base.OnProgressChanged(sender, args);
            // The count is refreshed only when the long operation completes, and not on
            // intermediate progress.
            var isDsmsCountChanged = args.WorkState == WorkState.WorkCompleted &&
                                     args.OperationType == LongRunningOperationType.DsmsUpdate;
            var isDnsTablesChanged = args.WorkState == WorkState.WorkCompleted &&
                                     args.OperationType == LongRunningOperationType.DnsSegmentApplying;
            if (isDsmsCountChanged || isDnsTablesChanged)
            {
                this.totalCount = 0;
                this.Notify(() => this.TotalCount);
            }
        }

        /// <summary>
        /// Определяет, выполняется ли обработка поступившего события в пределах контекста (локальное событие).
        /// </summary>
        /// <returns>
        /// <c>true</c> - если событие локальное; иначе - <c>false</c>.
        /// </returns>
        private bool IsOwnNetworkContext()
        {
            var network = this.DtoProxy as NetworkDto;
            // A proxy that is not a network is treated as local, so events are processed.
            return network == null || network.IsOwnNetwork;
        }
    }
}
