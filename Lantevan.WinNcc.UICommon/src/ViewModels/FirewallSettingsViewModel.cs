/*
 * Presents and edits a node's firewall settings for a WPF view. Subclasses supply the concrete
 * settings through the abstract FirewallSettings property. The coordinator properties read an id
 * from those settings, then resolve its name, domain type and gateway flag through the service or
 * the context factory. Two commands open a single-selection chooser dialog, one for coordinators
 * and one for coordinators plus endpoints. A confirmed choice flows into SetSelectedCoordinator,
 * which stores the id, recomputes HasError and raises notifications for the dependent properties.
 * FirewallTypesList stays null until InitializeFirewallTypeListByNode is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Collections;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Unity;
using Lantevan.WinNcc.UICommon.Properties;
using System.Windows.Input;
using System.Windows.Controls;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	/// <summary>
	/// Модель представления настроек маршрутизации.
	/// </summary>
	public abstract class FirewallSettingsViewModel : DtoObjectViewModel
	{
		/// <summary>
		/// Функция, возвращающая контейнер с настройками маршрутизации.
		/// </summary>
		public Func<FirewallSettingsDto> GetSettingsModel;

		/// <summary>
		/// Контейнер настроек маршрутизации, меняемый моделью представления.
		/// </summary>
		private FirewallSettingsDto firewallSettingsDto;

		/// <summary>
		/// Список типов межсетевых экранов.
		/// </summary>
		private IEnumerable firewallTypesList;

		/// <summary>
		/// Сеть текущего узла.
		/// </summary>
		private NetworkDto network;

		/// <summary>
		/// Настройки маршрутизации.
		/// </summary>
		public abstract Contracts.FirewallSettings.BaseFirewallSettings FirewallSettings { get; set; }

		/// <summary>
		/// Тип домена координатора.
		/// </summary>
		public DomainModel CoordinatorDomainType
		{
			// Looks up the node whose id is InputConnectionsCoordinatorId and returns its
			// DomainType. The settings must be DynamicNATCoordinatorSettings, since any other
			// runtime type makes the cast below throw InvalidCastException.
			get
			{			
                var settings = this.FirewallSettings;
                var option = ((Contracts.FirewallSettings.DynamicNATCoordinatorSettings) settings).InputConnectionsCoordinatorId;

				var query = new QueryObject(DomainModel.NetworkNode| DomainModel.NetworkNode);
				query.Filters["ID"] = option;

				var coordinator = service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();
				// When no node matches the id, the result is the enum value 0 rather than a null.
				return coordinator == null? 0: coordinator.DomainType;
			}
		}

		/// <summary>
		/// Идентификатор координатора.
		/// </summary>
		public virtual int? CoordinatorId
		{
			// Chooses which settings field holds the coordinator according to FirewallType. For
			// Coordinator it reads FirewallCoordinatorId, and for DynamicNAT it reads
			// InputConnectionsCoordinatorId, but only when the settings are
			// DynamicNATCoordinatorSettings. Every other combination yields null.
			get
			{
				var settings = this.FirewallSettings;

				int? coordinatorId = null;
				// In Coordinator mode the settings must be CoordinatorFirewallSettings, because
				// the cast is not guarded by a type check.
				if (settings.FirewallType == FirewallType.Coordinator)
				{
					coordinatorId = ((Contracts.FirewallSettings.CoordinatorFirewallSettings)settings).FirewallCoordinatorId;
				}
				else if (settings.FirewallType == FirewallType.DynamicNAT && settings is DynamicNATCoordinatorSettings)
				{
					coordinatorId = ((DynamicNATCoordinatorSettings)settings).InputConnectionsCoordinatorId;
				}

				return coordinatorId;
			}
		}

		/// <summary>
		/// Имя координатора.
		/// </summary>
		public virtual string CoordinatorName
		{
			get
			{
				// CoordinatorId is non-null only in the coordinator-as-firewall mode and the dynamic
				// NAT mode of a coordinator, so in every other mode the name is empty and no query runs.
				if (CoordinatorId == null)
				{
					return string.Empty;
				}

                var query = new QueryObject(DomainModel.NetworkNode | DomainModel.NetworkNode);
                query.Filters["ID"] = CoordinatorId;

				// An id that matches no node gives null here, whereas a missing id gives an empty
				// string. ValidateSelectedCoordinator treats both as no coordinator through
				// IsNullOrWhiteSpace.
				var coordinator = service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();

				return (coordinator == null? null: coordinator.Name);
			}
		}

		/// <summary>
		/// Текущий координатор.
		/// </summary>
		public CoordinatorDto CurrentCoordinator
		{
			get
			{
				// The as-cast yields null whenever the context holds a DTO of another type, such
				// as an endpoint.
				return Context.Value as CoordinatorDto;
			}
		}

		/// <summary>
		/// Текущий узел.
		/// </summary>
		public EndpointDto CurrentEndpoint
		{
			get
			{
				// Null when the context value is not an EndpointDto.
				return Context.Value as EndpointDto;
			}
		}

		/// <summary>
		/// Список типов межсетевых экранов.
		/// </summary>
		public IEnumerable FirewallTypesList
		{
			get
			{
				// Null until InitializeFirewallTypeListByNode has been called for one of the three
				// handled node types.
				return this.firewallTypesList;
			}
		}

		/// <summary>
		/// Указывает является ли координатор шлюзом.
		/// </summary>
		public bool IsGateway
		{
			get
			{
				// Only a positive coordinator id is looked up, so a null, zero or negative id
				// gives false without touching the context factory.
				if (CoordinatorId != null && CoordinatorId > 0)
				{
					var context = ContextFactory.GetContext(CoordinatorId.Value, DomainModel.NetworkNode | DomainModel.NetworkNode);

					// A false result from GetMemberValueMaybe returns false before the proxy's
					// IsGateway member is read directly.
					bool hasGatewayProperty = context.Proxy.GetMemberValueMaybe<bool>("IsGateway");
					if (!hasGatewayProperty)
					{
						return false;
					}

					bool isGateway = context.Proxy.IsGateway;
					return isGateway;
				}

				return false;
			}
		}

		/// <summary>
		/// Команда выбора координатора из списка всех.
		/// </summary>
		public DelegateCommand ShowCoordinators { get; protected set; }

		/// <summary>
		/// Команда выбора координатора или узла из списка всех.
		/// </summary>
		public DelegateCommand ShowCoordinatorsAndEndpoints { get; protected set; }

		/// <summary>
		/// Конструктор модели представления настроек маршрутизации.
		/// </summary>
		/// <param name="model">Контейнер маршрутизации.</param>
		public FirewallSettingsViewModel(IModelContext<BaseDto> model)
			: base(model)
		{
			// Only ExecuteDelegate is assigned, so both commands rely on DelegateCommand's default
			// for whether they can execute.
			ShowCoordinators = new DelegateCommand() { ExecuteDelegate = ExecuteSetCoordinator };
			ShowCoordinatorsAndEndpoints = new DelegateCommand() { ExecuteDelegate = ExecuteSetCoordinatorOrEndpoint };

			// The model value must be a NetworkNodeDto. The network loaded here lets
			// ValidateSelectedCoordinator skip its checks for networks that are not the own
			// network.
			network = GetObject<NetworkDto>(((NetworkNodeDto)model.Value).NetworkId);
		}

		/// <summary>
		/// ДТО-объект настроек маршрутизации.
		/// </summary>
		protected FirewallSettingsDto FirewallSettingsDto
		{
			get
			{
				// Without GetSettingsModel, the cached field is returned as is, and it may be
				// null.
				if (GetSettingsModel != null)
				{
					if (firewallSettingsDto == null)
					{
						firewallSettingsDto = GetSettingsModel(); //контейнера полученные с сервера
					}
					else
					{
						var currentFirewallSettingsDto = GetSettingsModel(); //контейнер полученные с сервера (меняется после обновления)
						// A refresh that keeps FirewallType and NodeType leaves the locally edited
						// container in place. For example, a switch from Coordinator to DynamicNAT
						// replaces the container and drops any unsaved edits.
						if (currentFirewallSettingsDto.Settings.FirewallType != firewallSettingsDto.Settings.FirewallType ||
							currentFirewallSettingsDto.Settings.NodeType != firewallSettingsDto.Settings.NodeType)
						{
							firewallSettingsDto = currentFirewallSettingsDto;
						}
					}
				}

				return firewallSettingsDto; //контейнер, меняемый моделью представления (не меняется при обновлнении)
			}
		}

		/// <summary>
		/// Инициализация списка типов межсетевых экранов в соответствии с типом узла.
		/// </summary>
		/// <param name="nodeType">Тип узла.</param>
		public void InitializeFirewallTypeListByNode(NodeType nodeType)
		{
			// Each of the three node types gets the same four entries, each pairing a localized
			// label with a SelectedFirewall value. Any other node type leaves the previous list
			// unchanged.
			switch (nodeType)
			{
				case NodeType.Endpoint:
					this.firewallTypesList = new ArrayList
										{
											new KeyValuePair<string, SelectedFirewall>(Resources.DoNotUse, SelectedFirewall.None),
											new KeyValuePair<string, SelectedFirewall>(Resources.CoordinatorAsFirewall, SelectedFirewall.Coordinator),
											new KeyValuePair<string, SelectedFirewall>(Resources.WithDinamicNAT, SelectedFirewall.DynamicNAT),
											new KeyValuePair<string, SelectedFirewall>(Resources.WithStaticNAT, SelectedFirewall.StaticNAT)
										};
					break;
				case NodeType.Workstation:
					this.firewallTypesList = new ArrayList
					                         	{						
															new KeyValuePair<string, SelectedFirewall>(Resources.DoNotUse, SelectedFirewall.None),
															new KeyValuePair<string, SelectedFirewall>(Resources.CoordinatorAsFirewall, SelectedFirewall.Coordinator),
															new KeyValuePair<string, SelectedFirewall>(Resources.WithDinamicNAT, SelectedFirewall.DynamicNAT),
															new KeyValuePair<string, SelectedFirewall>(Resources.WithStaticNAT, SelectedFirewall.StaticNAT)
					                         	};
					break;
				case NodeType.Coordinator:
					this.firewallTypesList = new ArrayList
					                         	{
					                         		new KeyValuePair<string, SelectedFirewall>(Resources.DoNotUse, SelectedFirewall.None),
					                         		new KeyValuePair<string, SelectedFirewall>(Resources.CoordinatorAsFirewall, SelectedFirewall.Coordinator),
					                         		new KeyValuePair<string, SelectedFirewall>(Resources.WithDinamicNAT, SelectedFirewall.DynamicNAT),
					                         		new KeyValuePair<string, SelectedFirewall>(Resources.WithStaticNAT, SelectedFirewall.StaticNAT)
					                         	};
					break;
			}
		}

		/// <summary>
		/// Выполнение команды ShowCoordinators.
		/// </summary>
		/// <param name="param">Параметр команды.</param>
		protected void ExecuteSetCoordinator(object param)
		{
			var query = GetQuery();
			ConstructDialog(query);
		}

		/// <summary>
		/// Выполнение команды ShowCoordinatorsAndEndpoints.
		/// </summary>
		/// <param name="param">Параметр команды.</param>
		protected void ExecuteSetCoordinatorOrEndpoint(object param)
		{
			CreateCoordinatorAndEndpointDialog();
		}

		/// <summary>
		/// Excludes the currently set coordinator, so the dialog never offers the same coordinator
		/// again. With no coordinator set, the query lists every coordinator.
		/// </summary>
		protected virtual QueryObject GetQuery()
		{
			var query = new QueryObject(DomainModel.Coordinator);

			if (CoordinatorId != null)
			{
				query.Filters.AddProperty("Id", new[] { CoordinatorId.Value }, FilterOperator.NotIn);
			}
			return query;
		}



		/// <summary>
		/// After the base handling, the view model raises a property name specific to the node
		/// type, so bindings for that kind of node refresh. Nothing extra is raised while
		/// FirewallSettingsDto is null.
		/// </summary>
		protected override void OnContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			base.OnContextPropertyChanged(sender, e);
			if (FirewallSettingsDto != null)
			{
				switch (FirewallSettingsDto.Settings.NodeType)
				{
					case NodeType.Workstation:
						Notify("WorkstationChildPropertyChanged");
						break;

					case NodeType.Coordinator:
						Notify("CoordinatorChildPropertyChanged");
						break;

					case NodeType.Endpoint:
						Notify("EndpointChildPropertyChanged");
						break;
				}
			}
		}

		/// <summary>
		/// Records the workstation change name in ChangedProperties. Subclasses can override this
		/// to record their own name.
		/// </summary>
		protected virtual void SetChangetProperties()
		{
			this.ChangedProperties.Add("WorkstationChildPropertyChanged");
		}

		/// <summary>
		/// Установка параметров настроек маршрутизации в соответствии с типом межсетевого экрана.
		/// </summary>
		/// <param name="settings">Настройки маршрутизации.</param>
		/// <param name="firewallType">Тип межсетевого экрана.</param>
		protected void SetFirewallType(BaseFirewallSettings settings, SelectedFirewall firewallType)
		{
			// UseFirewall is false only for SelectedFirewall.None. The stored FirewallType and the
			// default TCP tunnel flag both come from the same selected value.
			settings.FirewallType = FirewallTypeExtensions.GetFirewallType(firewallType);
			settings.UseFirewall = firewallType != SelectedFirewall.None;
			settings.UseTcpTunnel = FirewallTypeExtensions.GetDefaultUseTcpTunnel(firewallType);
		}

		/// <summary>
		/// Выбор координатора.
		/// </summary>
		/// <param name="coordinatorId">Идентификатор координатора.</param>
		protected void SetSelectedCoordinator(int coordinatorId)
		{
			// The id is written to the field that CoordinatorId later reads for the current
			// FirewallType. In any other mode the id is not stored anywhere.
			var firewallSettings = this.FirewallSettings;
			if (firewallSettings.FirewallType == FirewallType.Coordinator)
			{
				((Contracts.FirewallSettings.CoordinatorFirewallSettings)firewallSettings).FirewallCoordinatorId = coordinatorId;
			}
			else if (firewallSettings.FirewallType == FirewallType.DynamicNAT)
			{
				// DynamicNAT settings of another runtime type ignore the id.
				if (this.FirewallSettings is DynamicNATCoordinatorSettings)
				{
					((DynamicNATCoordinatorSettings)this.FirewallSettings).InputConnectionsCoordinatorId = coordinatorId;
				}
			}

			// Validation runs only after the id is stored, because CoordinatorName resolves the
			// name from that id.
			HasError = (ValidateSelectedCoordinator() != null);

			SetChangetProperties();

			// These notifications refresh bindings that depend on the new id.
			Notify(() => IsDirty);
			Notify(() => CoordinatorName);
			Notify(() => IsGateway);
			Notify(() => this.CoordinatorDomainType);
		}

		/// <summary>
		/// Проверка валидности выбора координатора.
		/// </summary>
		protected string ValidateSelectedCoordinator()
		{
			// Nodes of a network that is not the own network always pass, so no coordinator is
			// required for them.
			if (!this.network.IsOwnNetwork)
			{
				return null;
			}

			// The flags come from the container's Settings, while the name comes from
			// FirewallSettings through CoordinatorName. For example, with UseFirewall true, type
			// Coordinator and no id set, the name is empty and the first message is returned.
			var firewallSettings = FirewallSettingsDto.Settings;
			if (firewallSettings.UseFirewall && firewallSettings.FirewallType == FirewallType.Coordinator && string.IsNullOrWhiteSpace(this.CoordinatorName))
			{
				return Resources.SpecifyCoordinatorFirewallCoordinator;
			}

			if (firewallSettings.UseFirewall && firewallSettings.FirewallType == FirewallType.DynamicNAT && string.IsNullOrWhiteSpace(this.CoordinatorName))
			{
				return Resources.SpecifyCoordinatorForOrganizingConnectionsWithExternalNodes;
			}

			return null;
		}

		/// <summary>
		/// Создание окна диалога для столбцов типа координатора.
		/// </summary>
		/// <param name="view">Модель представления для выбора отображаемых объектов.</param>
		/// <returns>Данные представления для отображения.</returns>
		private static DialogPageViewModel CreatePage<T>(ChooseObjectsViewModel<T, QueryObject> view)
			where T : NetworkNodeDto
		{
			// The page wraps the chooser view and relabels its OK command.
			var dialogModel = new DialogPageViewModel { ContextView = view };
			dialogModel.OkCommand.Name = Resources.Choose;
			dialogModel.StatusView = view.StatusView;

			// OK is enabled only while something is selected. Both Enter and a left double-click
			// are routed to that same OK command.
			dialogModel.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;
			view.Actions.Add(ActionManager.CreateAction(new KeyGesture(Key.Return), dialogModel.OkCommand, null, String.Empty));
			view.Actions.Add(ActionManager.CreateAction(new MouseGesture(MouseAction.LeftDoubleClick), dialogModel.OkCommand, null, String.Empty));

			return dialogModel;
		}

		/// <summary>
		/// Создание окна выбора координатора.
		/// </summary>
		/// <param name="query">Запрос.</param>
		private void ConstructDialog(QueryObject query)
		{
			// Lists coordinators, using the caller's query and the coordinator column layout.
			var view = CreateView<CoordinatorDto>(CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate,
																	query);
			var dialogModel = CreatePage(view);
			// The view is given a fixed string, distinct from the one used by the
			// coordinator-and-endpoint dialog.
			view.GetHashStringDelegate = () => "6F1CC139-C7B1-4558-AB12-4D071471D360";

			var dialogService = ModelsFactory.Container.Resolve<IDialogService>();

			var result = dialogService.ShowDialog(dialogModel);
			if (result == true && result != null)
			{
				// The chosen row's context value is read as a NetworkNodeDto, and its Id becomes
				// the new coordinator.
				var selectedCoordinator = (view.SelectedItem.GetContext<BaseDto>().Value)
					as NetworkNodeDto;

				this.SetSelectedCoordinator(selectedCoordinator.Id);
				Notify(() => IsGateway);
			}
		}

		private void CreateCoordinatorAndEndpointDialog()
		{
			// The two queries become two data loaders in one view, so coordinators and endpoints
			// appear in a single list.
			var queries = this.GetCoordinatorsAndEndpoints();

			var view = this.CreateView<NetworkNodeDto>(CollectionViewModelColumnExtensions.SetChooseNetworkNodesColumnsDelegate,
				queries.ToArray());

			var dialogModel = CreatePage(view);
			// Another fixed string, distinct from the one used by ConstructDialog.
			view.GetHashStringDelegate = () => "A6E6019B-DBB2-47E0-8452-6CD820D284E8";

			var dialogService = ModelsFactory.Container.Resolve<IDialogService>();

			var result = dialogService.ShowDialog(dialogModel);
			if (result == true && result != null)
			{
				var selectedCoordinator = (view.SelectedItem.GetContext<BaseDto>().Value)
					as NetworkNodeDto;

				this.SetSelectedCoordinator(selectedCoordinator.Id);
				Notify(() => IsGateway);
			}
		}

		private ChooseObjectsViewModel<T, QueryObject> CreateView<T>(Action<ColumnModelCollection> setColumDelegateAction,
							params QueryObject[] queries) where T : NetworkNodeDto
		{
			// The chooser is built on the current context value and allows a single selection
			// only.
			var view = new ChooseObjectsViewModel<T, QueryObject>(Context.Value)
			           	{
			           		OperationDescription = Resources.SelectCoordinator,
			           		ViewModelTemplate = "ChooseObjectTemplateWithoutSelector",
			           		SelectionMode = DataGridSelectionMode.Single
			           	};
			// One loader is added per query. Columns are set before Refresh, so the first load
			// already uses them.
			queries.ToList().ForEach(x=>view.AddDataLoader(new QueryObjectDataLoader<T, QueryObject>(){Query = x}));
			view.SetColumnsDelegate = setColumDelegateAction;		
			view.Refresh();
			return view;
		}

		private List<QueryObject> GetCoordinatorsAndEndpoints()
		{
			// The context value's own id is excluded, so the node being edited never appears among
			// the candidates.
			int networkId = this.Context.Value.Id;

			var coordinatorsQuery = new QueryObject
			                        	{
			                        		TargetType = DomainModel.Coordinator,
											IsDeepLoad = false
			                        	};

			var endPointQuery = new QueryObject
			                    	{
			                    		TargetType = DomainModel.Endpoint,
			                    		IsDeepLoad = false
			                    	};

			// For example, with a context id of 10 and a CoordinatorId of 5, both queries exclude
			// ids 10 and 5. With no coordinator set, only id 10 is excluded.
			if (CoordinatorId != null)
			{
				coordinatorsQuery.Filters.AddProperty("Id", new[] { networkId, CoordinatorId.Value }, FilterOperator.NotIn);
				endPointQuery.Filters.AddProperty("Id", new[] { networkId, CoordinatorId.Value }, FilterOperator.NotIn);
			}
			else
			{
				coordinatorsQuery.Filters.AddProperty("Id", networkId, FilterOperator.NotEquals);
				endPointQuery.Filters.AddProperty("Id", networkId, FilterOperator.NotEquals);
			}

			return new List<QueryObject>{coordinatorsQuery, endPointQuery};
		}
	}
}
