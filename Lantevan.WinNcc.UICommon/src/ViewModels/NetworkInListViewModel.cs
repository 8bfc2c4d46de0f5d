/*
 * Represents one network as a row in a list. Each column property carries a Column attribute that
 * sets its position, visibility, filtering and cell template. Plain values are read from the DTO
 * proxy, while gateway names and import and export statuses come from a wrapped network view
 * model. That wrapped view model is rebuilt when events arrive for either gateway coordinator, and
 * the gateway cells are then notified so they redraw.
 */
using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// The attribute marks this as the default list view for objects of the Network domain model.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.Network)]
    public class NetworkInListViewModel : ItemInListViewModel
    {
        /// <summary>
        /// The DTO is turned into a model context by the factory, and construction continues in the
        /// context constructor.
        /// </summary>
        public NetworkInListViewModel(NetworkDto model)
            : this(ContextFactory.GetContextForDto(model))
        {
        }

        public NetworkInListViewModel(IModelContext<BaseDto> context)
            : base(context)
        {
            // The wrapped view model shares this row's context and supplies the derived gateway
            // and status texts.
            ViewModel = new NetworkViewModelBase(context);
        }

        /// <summary>
        /// Columns appear in DisplayIndex order, which does not follow the order of the properties
        /// here. Export status sits at 7, its change date at 8 and import status at 9.
        /// </summary>
        [Column("OutcomingImport", DisplayIndex = 7, TemplateName = "ExportStatusTemplate")]
        public string DisplayExportStatus
        {
            get { return ViewModel.DisplayExportStatus; }
        }

        [Column("IncomingImport", DisplayIndex = 9, TemplateName = "ImportStatusTemplate")]
        public string DisplayImportStatus
        {
            get { return ViewModel.DisplayImportStatus; }
        }

        [Column("OutcomingStatusDateChange", DisplayIndex = 8, IsVisible = false)]
        public string ExportStatusDateChange
        {
            get { return ViewModel.ExportStatusDateChange; }
        }

        [Column("OwnNetworkGateway", DisplayIndex = 5, TemplateName = "OwnGateCoordinatorNameTemplate")]
        public string GateCoordinatorName
        {
            get { return ViewModel.OwnGateCoordinatorName; }
        }

        [Column("IncomingStatusDateChange", DisplayIndex = 10, IsVisible = false)]
        public string ImportStatusDateChange
        {
            get { return ViewModel.ImportStatusDateChange; }
        }

        [Column("MultiNetworkInfoVersion", DisplayIndex = 4, CanChangeVisibility = true, CanFilter = false, IsVisible = false)]
        public int MaxVer
        {
            get { return DtoProxy.MaxVer; }
        }

        [Column("Description", DisplayIndex = 11, IsVisible = false)]
        public string NetworkDescription
        {
            get { return DtoProxy.Description; }
        }

        /// <summary>
        /// This is the only column with a sort direction, so lists sort by name ascending by
        /// default. Filtering on it maps to the "Name" column.
        /// </summary>
        [Column("name", DisplayIndex = 1, CanFilter = true, MappedColumnName = "Name", CanChangeVisibility = false, SortDirection = ColumnSortDirection.Ascending)]
        public string NetworkName
        {
            get { return DtoProxy.Name; }
        }

        [Column("NetworkType", DisplayIndex = 0, CanChangeVisibility = false, CanFilter = false, TemplateName = "NetworkTypeInListTemplate")]
        public NetworkType NetworkType
        {
            get { return DtoProxy.NetworkType; }
        }

        [Column("NetworkNumber2", DisplayIndex = 2)]
        public int Number
        {
            get { return DtoProxy.Number; }
        }

        [Column("VipnetNetworkType", DisplayIndex = 3, CanChangeVisibility = true, CanFilter = false, IsVisible = false)]
        public string SoftwareType
        {
            get { return DtoProxy.SoftwareType; }
        }

        [Column("TrustedNetworkGateway", DisplayIndex = 6, TemplateName = "TrustedGateCoordinatorNameTemplate")]
        public string TrustedGateCoordinatorName
        {
            get { return ViewModel.TrustedGateCoordinatorName; }
        }

        public NetworkViewModelBase ViewModel { get; private set; }

        /// <summary>
        /// A model context update triggers OnContextRefreshed. Every event, updates included, is
        /// still passed to the base handler, and the base result is returned.
        /// </summary>
        public override bool ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            var contextRefreshedEventArgs = e as ModelContextUpdatedEventArgs;
            if (contextRefreshedEventArgs != null)
            {
                OnContextRefreshed();
            }

            return base.ReceiveWeakEvent(managerType, sender, e);
        }

        protected override void ProcessAdditionalActions(IEnumerable<BaseEventData> eventsData)
        {
            // A missing gateway id becomes 0 before it is matched. The check looks for coordinator
            // events about either the trusted gateway or this network's own gateway.
            if (HasObjectEvent(DomainModel.Coordinator, new[] { ((int?)DtoProxy.TrustedGateCoordinator).GetValueOrDefault(), ((int?)DtoProxy.OwnGateCoordinator).GetValueOrDefault() }, eventsData))
            {
                // The view model is rebuilt rather than refreshed, so the gateway names are worked
                // out again from the current context.
                ViewModel = new NetworkViewModelBase(Context);
                Notify(() => TrustedGateCoordinatorName);
                // This row exposes the own gateway as GateCoordinatorName.
                Notify(() => GateCoordinatorName);
            }
        }
    }
}
