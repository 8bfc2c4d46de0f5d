/*
 * Presents one network node, or a network group, as a row in a list grid, turning fields of the
 * node DTO and its network proxy into display columns that the Column attributes describe. Most
 * getters read DtoProxy on each call and return an empty string, null or a neutral value for
 * network groups, which lack those fields. A coordinator's network address is built once and
 * cached in networkAddress. An endpoint's or workstation's address is rebuilt on each call from
 * its coordinator, and the coordinator DTO is fetched when its number is not on the node. Both
 * constructors create a command that opens a modal dialog listing the members of a group.
 */
using Lantevan.WinNcc.Communication.Client;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Helpers;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.ModelContracts.Enumerations;
using Lantevan.WinNcc.UICommon.Attributes;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;
using System;
using System.Collections.Generic;

namespace Lantevan.WinNcc.UICommon.ViewModels
{    
    /// <summary>
    /// Applies this view model to coordinators, endpoints and workstations, and also to generic
    /// network objects.
    /// </summary>
    [DefaultViewForType(ModelType = DomainModel.Coordinator | DomainModel.Endpoint | DomainModel.Workstation)]
    [DefaultViewForType(ModelType = DomainModel.NetworkObject)]
    public class NetworkNodeInListViewModelBase : NetworkObjectInListViewModel
    {
        /// <summary>    
        /// Сетевой адрес.    
        /// </summary>
        protected NetworkNodeAddress networkAddress;

        /// <summary>
        /// Maps each key/dictionary state to its localized display text, shared by all instances;
        /// CannotBeAccepted and NotAccepted deliberately show the same NotAcceptedState text.
        /// </summary>
        private static readonly IDictionary<SummaryKeyInfoState, string> summaryKeyInfoStateStringPresentation;

        /// <summary>
        /// Инициализация статический данных.
        /// </summary>
        static NetworkNodeInListViewModelBase()
        {
            // Built once in the static constructor; any SummaryKeyInfoState value missing from
            // this table makes ReadableSummaryKeyInfoState throw KeyNotFoundException.
            summaryKeyInfoStateStringPresentation = new Dictionary<SummaryKeyInfoState, string>
            {
                { SummaryKeyInfoState.NotFormed, Resources.NotFormedState},
                { SummaryKeyInfoState.ReadyToSend, Resources.ReadyToSendState},
                { SummaryKeyInfoState.Sent, Resources.SentState},
                { SummaryKeyInfoState.WaitingForKeys, Resources.WaitingForKeysState},
                { SummaryKeyInfoState.Delivered, Resources.DeliveredState},
                { SummaryKeyInfoState.Accepted, Resources.AcceptedState},
                { SummaryKeyInfoState.CannotBeAccepted, Resources.NotAcceptedState},
                { SummaryKeyInfoState.NotAccepted, Resources.NotAcceptedState},
            };
        }

        /// <summary>
        /// Инициализация экземпляра класса   <see cref="NetworkNodeInListViewModelBase"/>.
        /// </summary>
        /// <param name="dto">Мапнутая модель.</param>
        public NetworkNodeInListViewModelBase(NetworkNodeDto dto)
            : base(dto)
        {
            // Both constructors call Initialize, so the command exists whichever way the row is
            // created.
            Initialize();
        }
        /// <summary>
        /// Инициализация экземпляра класса   <see cref="NetworkNodeInListViewModelBase"/>.
        /// </summary>
        /// <param name="context">Контекст.</param>
        public NetworkNodeInListViewModelBase(IModelContext<BaseDto> context)
            : base(context)
        {
            // Same set-up as the DTO constructor, for rows built from a model context.
            Initialize();
        }

        #region свойства                     

        /// <summary>
        /// Идентификатор сетевого узла внутри сети.
        /// </summary>
        [Column("Identifier", DisplayIndex = 20, IsVisible = false)]
        public string InnerNetworkId
        {
            get
            {
                // Both numbers are printed as at least four uppercase hex digits, e.g. network 26
                // and identifier 5 give "001A 0005"; larger values simply widen.
                return String.Format("{0:X4} {1:X4}", Network.Proxy.Number, this.DtoProxy.InnerNetworkIdentifier);
            }
        }

        /// <summary>
        /// Определяет является ли узел шлюзом.
        /// </summary>
        public bool IsGateway
        {
            get
            {
                // Only coordinator DTOs are asked for the gateway flag; every other node type
                // reports false.
                return this.Context.Value is CoordinatorDto ? this.DtoProxy.IsGateway : false;
            }
        }

        /// <summary>
        /// Сетевой адрес.
        /// </summary>
        [Column("NetworkNodeAddress", DisplayIndex = 30, IsVisible = true)]
        public NetworkNodeAddress NetworkNodeAddress
        {
            get
            {
                // Goes through the virtual GetNetworkAddress so derived view models can change how
                // the address is resolved.
                return GetNetworkAddress();
            }
        }

        /// <summary>
        /// Тип узла
        /// </summary>
        [Column(
             "NetworkNodeType",
             IsVisible = false,
             DisplayIndex = 0,
             CanChangeVisibility = false,
             CanFilter = false,
             TemplateName = "DtoTypeTemplate")]
        public DomainModel NodeType
        {
            get { return this.DtoProxy.DomainType; }
        }

        /// <summary>
        /// Значение типа узла для сортировки в таблице.
        /// Возвращает "CoordinatorGateway", если узел имеет тип "Координатор-шлюз", во всех остальных случаях 
        /// вызывается стандартный метод ToString()
        /// </summary>
        public string NodeTypeSortValue
        {
            get
            {
                // Splits coordinators into "CoordinatorGateway" and "Coordinator" so gateways sort
                // as their own group; e.g. a gateway coordinator sorts after a plain one by string
                // order.
                if (NodeType == DomainModel.Coordinator)
                {
                    return IsGateway ? "CoordinatorGateway" : "Coordinator";
                }
                // All other types sort by the enum name.
                return NodeType.ToString();
            }
        }

        /// <summary>
        /// Название объекта.
        /// </summary>
        [Column(
             "name",
             DisplayIndex = 10,
             MappedColumnName = "Name",
             CanFilter = true,
             CanChangeVisibility = false,
             SortDirection = ColumnSortDirection.Ascending,
             TemplateName = "DtoNameTemplate")]
        public override string ObjectName
        {
            get
            {
                // Overridden only to attach the name column settings, including default ascending
                // sort; the value is unchanged.
                return base.ObjectName;
            }
        }

        /// <summary>
        /// Дата последнего изменения состояния сетевого узла.
        /// </summary>
        [Column("DateOfChangeStatus", DisplayIndex = 60, IsVisible = true, CanChangeVisibility = true, DateTimeFormatRequired = true)]
        public DateTime? ReadableLastStateChange
        {
            // Groups have no state change date and show an empty cell; for nodes the stored value
            // is cast to DateTime.
            get { return this.DtoProxy.DomainType == DomainModel.NetworkGroup ? null : (DateTime)this.DtoProxy.LastStateChange; }
        }

        /// <summary>
        /// Сводная информация состояния по словарям и ключам.
        /// </summary>
        [Column(
             "DisctionariesAndKeys",
             DisplayIndex = 50,
             TemplateName = "SummaryKeyInfoStateTemplate",
             CanChangeVisibility = true,
             IsVisible = true)]
        [ContextDependentProperty]
        public string ReadableSummaryKeyInfoState
        {
            get
            {
                // Groups have no key state, so the column cell stays blank.
                if (this.DtoProxy.DomainType == DomainModel.NetworkGroup)
                {
                    return String.Empty;
                }

                // The raw DTO value is cast to the enum and looked up in the static table.
                return summaryKeyInfoStateStringPresentation[(SummaryKeyInfoState)this.DtoProxy.SummaryKeyInfoState];
            }
        }

        /// <summary>
        /// Состояние регистрации в ЦУ
        /// </summary>
        public bool RegisteredInNcc
        {
            get
            {
                // A node counts as registered when its own Id equals the network's NccId.
                return this.DtoProxy.Id == Network.Proxy.NccId;
            }
        }

        /// <summary>
        /// Gets or sets set column delegate.
        /// </summary>
        public Action<ColumnModelCollection> SetColumnDelegate { get; set; }

        /// <summary>
        /// Команда отображения состава группы узлов.
        /// </summary>
        public DelegateCommand ShowNetworkGroupCompositionCommand { get; private set; }

        /// <summary>
        /// Статус обновления ПО.
        /// </summary>
        [Column("SoftwareUpdateStatus", DisplayIndex = 63, IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true)]
        public string SoftwareUpdateStatus
        {
            get   
            {   
                // Groups get a null status; for nodes the DTO value is cast to a nullable enum.
                var status = this.DtoProxy.DomainType == DomainModel.NetworkGroup ? null : (Contracts.Enumerations.SoftwareUpdateStatus?)DtoProxy.SoftwareUpdateStatus;
                // A null status yields an empty string; otherwise the enum's resource description
                // is shown.
                if(status!=null)
                    return EnumHelper.GetResourceDescription(status.Value);
                return String.Empty;
            }
        }

        /// <summary>
        /// Дата обновления статуса обновления ПО.
        /// </summary>
        [Column("SoftwareUpdateStatusDate", DisplayIndex = 64, IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true, DateTimeFormatRequired = true)]
        public DateTime? SoftwareUpdateStatusDate
        {
            get { return this.DtoProxy.DomainType == DomainModel.NetworkGroup ? null : (DateTime?)DtoProxy.SoftwareStatusDateUpdated; }
        }

        /// <summary>
        /// Устанавливаемая версия.
        /// </summary>
        [Column("SoftwareUpdateTypeWithoutFormat", DisplayIndex = 61, IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true)]
        public string SoftwareUpdateType
        {
            get
            {
                // Same group handling as SoftwareUpdateStatus.
                var softwareUpdateType = this.DtoProxy.DomainType == DomainModel.NetworkGroup ? null : (Contracts.SoftwareUpdateType?)DtoProxy.SoftwareUpdateType;
                // None is shown as an empty cell, like a missing value.
                return (softwareUpdateType != null && softwareUpdateType != Contracts.SoftwareUpdateType.None) ? EnumHelper.GetResourceDescription(softwareUpdateType.Value) : String.Empty;
            }
        }

        /// <summary>
        /// Номер версии ПО.
        /// </summary>
        [Column("SoftwareUpdateVersionWithoutFormat", DisplayIndex = 62, IsVisible = false, CanChangeVisibility = true, ShowInContextMenu = true)]
        public string SoftwareUpdateVersion
        {   
            get
            {
                // Groups show no version; nodes show the DTO value as is.
                return this.DtoProxy.DomainType == DomainModel.NetworkGroup ? String.Empty : DtoProxy.SoftwareUpdateVersion;
            }
        }      
        
        /// <summary>    
        /// Состояние узла по ключам и справочникам.    
        /// </summary>
        [ContextDependentProperty]
        public SummaryKeyInfoState SummaryKeyInfoState
        {
            get 
            {
                // Groups report NotFormed instead of reading the DTO, which keeps them consistent
                // with the blank text column.
                return this.DtoProxy.DomainType == DomainModel.NetworkGroup
                           ? SummaryKeyInfoState.NotFormed
                           : (SummaryKeyInfoState)this.DtoProxy.SummaryKeyInfoState;
            }
        }     

        #endregion

        #region методы

        /// <summary>    
        /// Получить сетевой адрес узла.   
        /// </summary>
        /// <returns>    
        /// Сетевой адрес узла. 
        /// </returns>
        protected NetworkNodeAddress GetCoordinatorNetworkAddress()
        {
            // Computed only on first use; later calls return the same instance even if the DTO's
            // numbers change afterwards.
            if (networkAddress == null)
            {                
                // снаружи к координатору всегда обращаться как к узлу с номером 0    
                networkAddress = new NetworkNodeAddress(Network.Proxy.Number, (int)DtoProxy.NumberInsideNetwork, 0);
            }            

            return networkAddress;
        }

        /// <summary>    
        /// Получить сетевой адрес элемента конечной точки.   
        /// </summary>    
        /// <returns>    
        /// Сетевой адрес элемента конечной точки.    
        /// </returns>
        protected NetworkNodeAddress GetEndpointNetworkAddress()
        {            
            // Endpoints are addressed through their coordinator, exactly as nodes behind a
            // coordinator.
            return GetNetworkAddressBehindCoordinator();
        }

        /// <summary>    
        /// Получить сетевой адрес.
        /// </summary>    
        /// <returns>    
        /// Сетевой адрес.    
        /// </returns>
        protected virtual NetworkNodeAddress GetNetworkAddress()
        {
            // Chooses the address scheme from the context's domain type, not from NodeType.
            switch (Context.Value.DomainType)
            {
                case DomainModel.Coordinator:
                    return GetCoordinatorNetworkAddress();                
                case DomainModel.Endpoint:
                case DomainModel.Workstation:
                    return GetNetworkAddressBehindCoordinator();
            }

            // Any other type falls back to the cached field, which is null unless something set it
            // earlier.
            return networkAddress;
        }

        /// <summary>
        /// Получить адрес за координатором.
        /// </summary>
        /// <returns>
        /// Адрес за координатором.
        /// </returns>
        protected NetworkNodeAddress GetNetworkAddressBehindCoordinator()
        {
            // When the node already carries its coordinator's number, the address is built
            // directly with no lookup; a new address object is created on every call.
            if (DtoProxy.CoordinatorNumber > 0)
            {
                return new NetworkNodeAddress(Network.Proxy.Number, (int)DtoProxy.CoordinatorNumber, (int)DtoProxy.NumberOnCoordinator);
            }

            // Otherwise the coordinator DTO is loaded by CoordinatorId to read its number inside
            // the network.
            var coordinator = this.GetObject<CoordinatorDto>((int)DtoProxy.CoordinatorId);

            // A coordinator with no number contributes 0, e.g. network 3, unnumbered coordinator,
            // node 7 gives address (3, 0, 7).
            return new NetworkNodeAddress(Network.Proxy.Number, coordinator.NumberInsideNetwork.GetValueOrDefault(), (int)DtoProxy.NumberOnCoordinator);
        }

        /// <summary>
        /// Показать состав группы.
        /// </summary>
        protected void ShowNetworkGroupComposition()
        {
            // Lists the nodes linked to this group inside the same DtoContext as this row.
            var viewModel = new QueryCollectionViewModel<NetworkNodeDto, QueryLinkObject>(Context as DtoContext);
            // Asks for coordinators, endpoints and workstations linked from this group, identified
            // by the group's DTO Id.
            viewModel.QueryOfDefaultDataLoader = new QueryLinkObject { SourceType = DomainModel.NetworkGroup, TargetType = DomainModel.Coordinator | DomainModel.Endpoint | DomainModel.Workstation, IsLinked = true, SourceId = this.DtoProxy.Id };
            // Restricts the members to the own network; the filter is set before Refresh so the
            // first load already uses it.
            viewModel.QueryOfDefaultDataLoader.Filters["Network.Id"] = ViewModel.service.GetOwnNetwork().Id;
            // Loads the data only after the query and filter are complete.
            viewModel.Refresh();
            // The list is read only: no selection, no search panel.
            viewModel.IsSelectionEnabled = false;
            viewModel.SelectionMode = System.Windows.Controls.DataGridSelectionMode.Single;
            viewModel.IsSearchPanelEnabled = false;
            // Reuses the column setup assigned to this row, if any; saving of column settings is
            // switched off for this one-off list.
            viewModel.SetColumnsDelegate = this.SetColumnDelegate;
            viewModel.ForbidSavingSettings = true;
            // Wraps the list in a dialog page titled with the group's name.
            DialogPageViewModel dpvm = new DialogPageViewModel { ContextView = viewModel };
            dpvm.DialogTitle = string.Format(Resources.NetworkGroupComposition, this.ObjectName);
            // Only a close button is left, since the dialog returns no choice.
            dpvm.OkCommand.IsVisible = false;
            dpvm.CancelCommand.Name = Resources.close;
            // The dialog service comes from the shared Unity container, and ShowDialog opens the
            // dialog modally.
            var d = ModelsFactory.Container
                .Resolve<IDialogService>()
                .CreateDialog(dpvm);
            d.ShowDialog(dpvm);
        }      

        #endregion        

        private void Initialize()
        {
            // The command ignores its parameter and always shows this row's group composition.
            this.ShowNetworkGroupCompositionCommand = new DelegateCommand { ExecuteDelegate = (o) => this.ShowNetworkGroupComposition() };
        }             
    }    
}
