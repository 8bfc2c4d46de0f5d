using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.WeakEvents;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Представление "Рабочая станция" в списке представлений
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.Workstation)]
    public class WorkstationInListViewModel : NetworkNodeInListViewModelBase
    {
        /// <summary>
        /// Контекст координатора
        /// </summary>
        private IModelContext<BaseDto> coordinatorContext;

        /// <summary>Служит для создания экземпляра представления</summary>
        /// <param name="dto">Объект из БД</param>
        public WorkstationInListViewModel(WorkstationDto dto) : base(dto)
        {
            ViewModelTemplate = "WorkstationNameTemplate";
            coordinatorContext = null;
        }

        /// <summary>Служит для создания экземпляра представления</summary>
        /// <param name="context">Контекст по работе с объектом</param>
        public WorkstationInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            ViewModelTemplate = "WorkstationNameTemplate";
            coordinatorContext = null;
        }

        /// <summary>Текущий Координатор (или ноль)</summary>
        public CoordinatorDto Coordinator => CoordinatorContext?.Value as CoordinatorDto;

        /// <summary>Возвращает контекст или создаёт его, если его ещё нет</summary>
        public IModelContext<BaseDto> CoordinatorContext
        {
            get
            {
                // The context is created lazily, only once a positive CoordinatorId exists. With
                // no coordinator it stays null, and Coordinator then yields null while
                // CoordinatorName yields an empty name.
                if (coordinatorContext == null && DtoProxy.CoordinatorId > 0)
                {
                    coordinatorContext = ContextFactory.GetContext(
                        DtoProxy.CoordinatorId,
                        DomainModel.Coordinator);
                    // The view model subscribes to the coordinator context so its events reach
                    // this view model; the weak event manager is meant to keep the subscription
                    // from holding the row alive.
                    ModelContextEventManager.AddListener(coordinatorContext,
                        this);
                }

                return coordinatorContext;
            }
        }


        /// <summary>Название Координатора</summary>
        [Column("Coordinator", IsVisible = true,
            TemplateName = "CoordinatorNameTemplate",
            CanChangeVisibility = true, ShowInContextMenu = true,
            DisplayIndex = 40)]
        public string CoordinatorName => Coordinator?.Name ?? string.Empty;

        /// <summary>Возвращает адрес, полученный от Координатора</summary>
        protected override NetworkNodeAddress GetNetworkAddress()
        {
            // The workstation's network address is resolved through its coordinator rather than
            // taken from the workstation itself.
            return GetNetworkAddressBehindCoordinator();
        }

        protected override void OnContextRefreshed()
        {
            base.OnContextRefreshed();

            // If the stored coordinator's Id no longer matches the workstation's CoordinatorId,
            // the workstation has moved to another coordinator and the cached context is stale.
            var coord = CoordinatorContext?.Value as CoordinatorDto;
            if (coord != null && coord.Id != DtoProxy.CoordinatorId)
            {
                RefreshCoordinator();
            }
        }

        protected override void ProcessAdditionalActions(
            IEnumerable<BaseEventData> eventsData)
        {
            // Only modem association events that name this workstation's Id affect
            // RegisteredInNcc; other events are ignored here.
            var hasAssociationEvent =
                eventsData.OfType<CompositeAssociationEventData>().Any(arg =>
                    {
                        var contains =
                            arg.ObjectIdentifiers.Contains(DtoProxy.Id);
                        return contains && arg.AssociationType ==
                            AssociationType.CoordinatorWithWorkstation;
                    });

            if (hasAssociationEvent)
            {
                this.Notify(() => RegisteredInNcc);
            }

            // Base handling runs after the registration notice whether or not a matching event was
            // found.
            base.ProcessAdditionalActions(eventsData);
        }

        /// <summary>Отрабатывает события для одного объекта</summary>
        /// <param name="eventsData">Список событий для обработки</param>
        protected override void ProcessEventsForSingleObject(
            IEnumerable<BaseEventData> eventsData)
        {
            // Until the coordinator context has been created nothing is bound to it, so there is
            // nothing to refresh.
            if (coordinatorContext != null)
            {
                var compType = AssociationType.WorkstationIPCoordinator;
                int[] objIds = { DtoProxy.Id };
                if (HasAssociationEvent(compType, objIds, eventsData))
                {
                    RefreshCoordinator();
                }
            }
        }

        /// <summary>Обновляет информацию о координаторе</summary>
        private void RefreshCoordinator()
        {
            // Clearing the cached context makes the next CoordinatorContext read fetch the
            // coordinator again by the current CoordinatorId. The old context is dropped without
            // removing this view model as its listener.
            coordinatorContext = null;
            // Both bindings are notified so the column re-reads the name through the newly created
            // context.
            this.Notify(() => CoordinatorName);
            this.Notify(() => Coordinator);
        }
    }
}
