using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.WeakEvents;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// List row for an endpoint, showing its coordinator's name and its tunnel count.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.Endpoint)]
    public class EndpointInListViewModel : NetworkNodeInListViewModelBase
    {
        /// <summary>
        /// Координатор.
        /// </summary>
        private IModelContext<BaseDto> coordinatorContext;

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="EndpointInListViewModel" />.
        /// </summary>
        /// <param name="dto"><see cref="EndpointDto" />.</param>
        public EndpointInListViewModel(EndpointDto dto)
            : base(dto)
        {
            // Both constructors set the same row template and start with no coordinator context.
            ViewModelTemplate = "EndpointNameTemplate";
            coordinatorContext = null;
        }

        /// <summary>
        /// Инициализирует новый экземпляр <see cref="EndpointInListViewModel" />. 
        /// </summary>
        /// <param name="context"><see cref="IModelContext{BaseDto}" />.</param>
        public EndpointInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "EndpointNameTemplate";
            coordinatorContext = null;
        }

        /// <summary>
        /// Gets the координатор.
        /// </summary>
        /// <value>
        /// Координатор.
        /// </value>
        public CoordinatorDto Coordinator
        {
            // Gives null when there is no context, no context value or the value is not a
            // CoordinatorDto.
            get
            {
                var context = CoordinatorContext;
                return context != null ? context.Value as CoordinatorDto : null;
            }
        }

        /// <summary>
        /// Gets the coordinator context.
        /// </summary>
        /// <value>
        /// Контекст координатора.
        /// </value>
        public IModelContext<BaseDto> CoordinatorContext
        {
            get
            {
                // The coordinator context is created lazily, and only for a positive
                // CoordinatorId; the listener is added once for each context created, so the row
                // hears changes to that coordinator.
                if (coordinatorContext == null && DtoProxy.CoordinatorId > 0)
                {
                    coordinatorContext = ContextFactory.GetContext(DtoProxy.CoordinatorId, DomainModel.Coordinator);
                    ModelContextEventManager.AddListener(coordinatorContext, this);
                }

                return coordinatorContext;
            }
        }

        /// <summary>
        /// Gets the name of the coordinator.
        /// </summary>
        /// <value>
        /// Имя координатора.
        /// </value>
        [Column("Coordinator", IsVisible = true, TemplateName = "CoordinatorNameTemplate", CanChangeVisibility = true, ShowInContextMenu = true, DisplayIndex = 40)]
        public string CoordinatorName
        {
            get
            {
                var coordinator = Coordinator;
                return coordinator != null ? coordinator.Name : null;
            }
        }

        /// <summary>
        /// Gets количество туннелей.
        /// </summary>
        /// <value>
        /// Количество туннелей.
        /// </value>
        [Column("Tunnels", IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true, DisplayIndex = 40)]
        public int TunnelsCount
        {
            get { return DtoProxy.TunnelsCount; }
        }

        /// <summary>
        /// Gets the network address.
        /// </summary>
        protected override ModelContracts.NetworkNodeAddress GetNetworkAddress()
        {
            return GetEndpointNetworkAddress();
        }

        /// <summary>
        /// Additionals the action.
        /// </summary>
        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // RegisteredInNcc is re-read whenever an EndpointConnection association event lists
            // this endpoint's id.
            bool updated = eventsData
                .OfType<CompositeAssociationEventData>()
                .Any(arg => (bool)(arg.ObjectIdentifiers.Contains(DtoProxy.Id) && arg.AssociationType == AssociationType.CoordinatorWithEndpoint));
                
            if (updated)
                Notify(() => RegisteredInNcc);

            // Base processing runs after the registration check, so both happen for the same
            // batch.
            base.ProcessAdditionalActions(eventsData);
        }

        /// <summary>
        /// Processes the events for single object.
        /// </summary>
        /// <param name="eventsData">The events data.</param>
        protected override void ProcessEventsForSingleObject(IEnumerable<BaseEventData> eventsData)
        {
            // Only a context that has already been created needs switching; if none exists yet,
            // the next read of CoordinatorContext builds one from the current CoordinatorId
            // anyway.
            if (coordinatorContext != null)
            {
                const AssociationType coordinatorAssociationType = AssociationType.CoordinatorWithEndpoint;
                if (HasAssociationEvent(coordinatorAssociationType, new int[] { DtoProxy.CoordinatorId }, eventsData))
                {
                    // The new coordinator id is the first identifier of the first Coordinator
                    // association event in the batch.
                    int newCoordinatorId = eventsData
                        .OfType<CompositeAssociationEventData>()
                        .Where(arg => arg.AssociationType == AssociationType.CoordinatorWithEndpoint)
                        .SelectMany(x => x.ObjectIdentifiers)
                        .ToArray()[0];

                    DtoProxy.CoordinatorId = newCoordinatorId;
                    // Clearing the field makes CoordinatorContext fetch the new coordinator's
                    // context, and register this view model as its listener, on the next read.
                    coordinatorContext = null;
                    Notify(() => CoordinatorName);
                }
            }
        }
    }
}
