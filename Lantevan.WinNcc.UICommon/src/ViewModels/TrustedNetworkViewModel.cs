/*
 * Shows a partner network read-only and lets the user pick which coordinator of the own network
 * serves as its gateway. Both constructors end in the context-based one, which creates the
 * coordinator list and the link statistics, sets up dirty tracking, and then fills the list.
 * InteractionStatus and CheckShouldGetUserAttention test the same import and export states.
 * Incoming event batches can refresh the statistics binding or reload the context when this
 * network's gateway coordinator link changes.
 */
namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.QueryObjects;
    using EventHandling.Common;
    using Helpers;
    using ModelContracts;

    /// <summary>
    /// Репрезентация доверенной сети
    /// </summary>
    public class TrustedNetworkViewModel : NetworkViewModel
    {
        /// <summary>
        /// Статистика по связям
        /// </summary>
        private readonly NetworkLinksInformationViewModel _networkStatistic;

        #region Constructors

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="model">Модель</param>
        public TrustedNetworkViewModel(NetworkDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
            HelpTopicIdentifier = "Partner_Networks_View.htm";
        }

        /// <summary>
        /// Конструктор 
        /// </summary>
        /// <param name="context">Контекст</param>
        public TrustedNetworkViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            HelpTopicIdentifier = "Partner_Networks_View.htm";
            ReadOnly = true;
            Coordinators = new ObservableCollection<CoordinatorDto>();
            // The context value must be a NetworkDto; otherwise dto.Id throws here.
            var dto = context.Value as NetworkDto;
            _networkStatistic = new NetworkLinksInformationViewModel(dto.Id);
            // The view model counts as dirty only when the selected coordinator, name or
            // description changed. For example, a change to "Description" alone makes it dirty,
            // while changes only to other properties do not.
            CheckIsDirty = () => ChangedProperties.Any(prop => new[] { "SelectedCoordinatorId", "Name", "Description" }.Contains(prop));
            InitCollections();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Координаторы
        /// </summary>
        public ObservableCollection<CoordinatorDto> Coordinators { get; private set; }

        /// <summary>
        /// Статус взаимодействия сетей.
        /// </summary>
        [ContextDependentProperty]
        public NetworkInteractionStatus InteractionStatus
        {
            get
            {
                // Checks run in priority order, so import wins. If ImportStatus is
                // RequireProcessing and ExportStatus is RequireSending, the result is HasImport.
                if (ImportStatus == ImportStatus.RequireProcessing)
                {
                    return NetworkInteractionStatus.HasImport;
                }
                if (ExportStatus == ExportStatus.RequireSending)
                {
                    return NetworkInteractionStatus.HasExport;
                }
                if (ExportStatus == ExportStatus.RequireCreating)
                {
                    return NetworkInteractionStatus.HasToCreateExport;
                }
                return NetworkInteractionStatus.None;
            }
        }

        /// <summary>
        /// Свойство, отображающее статистику по связям в сети. 
        /// </summary>
        public NetworkLinksInformationViewModel NetworkStatistic
        {
            get
            {
                return _networkStatistic;
            }
        }

        /// <summary>
        /// Идентификатор выбранного координатора
        /// </summary>
        public int? SelectedCoordinatorId
        {
            // Reads and writes go straight to the OwnGateCoordinator of the underlying DTO, and
            // null means no coordinator is chosen.
            get { return (Context.Value as NetworkDto).OwnGateCoordinator; }
            set
            {
                (Context.Value as NetworkDto).OwnGateCoordinator = value;
                // Setting the value repeatedly records the property name only once, which is what
                // CheckIsDirty looks for.
                if (!ChangedProperties.Contains("SelectedCoordinatorId"))
                {
                    ChangedProperties.Add("SelectedCoordinatorId");
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Определяет выполнены ли условия для привлечения внимания пользователя.
        /// В доверенной сети - это выполнение импорта или экспорта.
        /// </summary>
        protected override bool CheckShouldGetUserAttention()
        {
            // Matches exactly the cases where InteractionStatus is not None.
            return this.ImportStatus == ImportStatus.RequireProcessing
                || this.ExportStatus == ExportStatus.RequireSending
                || this.ExportStatus == ExportStatus.RequireCreating;
        }

        #endregion

        /// <summary>
        /// Обрабатывает произошедшие события
        /// </summary>
        /// <param name="sender"> объект, в котором произошло изменение</param>
        /// <param name="args"> аргументы события</param>
        protected override void OnEventsOccured(object sender, VipNetEventArgs args)
        {
            // The base handling runs first, before this class adds its own reactions.
            base.OnEventsOccured(sender, args);
            // A completed progress event anywhere in the batch raises a change notification for
            // NetworkStatistic, so bindings re-read the same statistics instance.
            if (args.EventsData.Any((item) => 
                item is ProgressChangedEventData && (item as ProgressChangedEventData).WorkState == WorkState.WorkCompleted))
            {
                Notify(() => NetworkStatistic);
            }

            // The rest applies only to batches that carry an association change on a network.
            if (args.EventsData.OfType<CompositeAssociationEventData>().Any((arg) =>
                arg.EntityType == DomainModel.Network))
            {
                // If the same batch also reports this network as modified, the explicit refresh
                // below is skipped.
                if (args.EventsData.OfType<CompositeObjectEventData>().Any(
                    arg => arg.EntityType == DomainModel.Network && arg.EventType == DomainEventType.Modified && arg.ObjectIdentifiers.Contains(this.DtoProxy.Id)))
                {
                    return;
                }
                if (args.EventsData.OfType<CompositeAssociationEventData>().Any(
                    arg => arg.AssociationType == AssociationType.GatewayOwnCoordinator && arg.ObjectIdentifiers.Contains(this.DtoProxy.Id)))
                {
                    // Reloads the context when the gateway own coordinator association involves
                    // this network's id.
                    this.Context.Refresh();
                }
             }
        }

        #region Private methods

        /// <summary>
        /// Инициализирует коллекции
        /// </summary>
        private void InitCollections()
        {
            var queryCoordinators = new QueryObject(DomainModel.Coordinator, false, false);
            // The filter uses the own network's id, not this partner network's, so the list holds
            // own coordinators that can be chosen as gateway.
            queryCoordinators.Filters["Network.Id"] = ViewModel.service.GetOwnNetwork().Id;
            queryCoordinators.IsDeepLoad = false;
            // Runs once from the constructor, so the collection starts empty. Results that are not
            // CoordinatorDto are dropped.
            Coordinators.AddRange(ViewModel.service.GetEntityObjectsByQuery(queryCoordinators).OfType<CoordinatorDto>());
        }

        #endregion
    }
}
