namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System.Linq;
    using Collections;
    using Contracts;
    using Contracts.Dto;
    using Contracts.QueryObjects;
    using EventHandling.Common;
    using ModelContracts;

    /// <summary>
    /// Данный объект представляет модель представления коллекции координаторов с общим их числом.
    /// </summary>
    /// <typeparam name="TQuery">
    /// Тип объекта запроса, используемого для получения коллекции координаторов.
    /// </typeparam>
    public class CountedCoordinatorCollectionViewModel<TQuery> : CountedCollectionViewModel<NetworkNodeDto, TQuery>
        where TQuery : QueryObject
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CountedCoordinatorCollectionViewModel&lt;TQuery&gt;"/>.
        /// </summary>
        /// <param name="model">
        /// Объект модели.
        /// </param>
        public CountedCoordinatorCollectionViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            this.HelpTopicIdentifier = "Configuring_Coordinator.htm";
        }

        /// <inheritdoc/>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // The base handler runs first, so the total count is reset before the refresh flag is
            // set.
            base.OnEventsOccured(sender, args);

            // A change in the link between a node and its DNS servers changes the coordinator
            // rows, so the list is reloaded even though the count may stay the same.
            if (args.EventsData.OfType<CompositeAssociationEventData>().Any(
                x => x.AssociationType == AssociationType.NetworkNodeDnsServer))
            {
                this.NeedsRefresh = true;
            }
        }
    }
}
