/*
 * Edits a workstation's firewall settings, either as one shared configuration (Any) or as two
 * independent ones (K0 and K1). The constructor and OnContextRefreshed wrap each firewall settings
 * DTO from the proxy in a FirewallSettingsObjectViewModel, and CurrentSettings picks the one whose
 * configuration type matches SelectedConfigurationType. Toggling UseIndependentConfigurations
 * replaces both the workstation's DTO list and the view model set. The coordinator context is
 * cached lazily and cleared whenever the selection or the chosen coordinator changes, so
 * CoordinatorName and IsGateway reload. Child edits are reported by adding
 * "WorkstationChildPropertyChanged" to ChangedProperties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.UICommon.Actions;
using Lantevan.WinNcc.UICommon.Commands;
using Lantevan.WinNcc.UICommon.Dialogs;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.ViewModels.Dialogs;
using Lantevan.WinNcc.UICommon.ViewModels.WorkstationViewModels;
using Lantevan.WinNcc.UICommon.Properties;

using Unity;

using Resources = Lantevan.WinNcc.UICommon.Properties.Resources;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
	public class WorkstationFirewallsSettingsViewModel : DtoObjectViewModel
	{
		private IModelContext<BaseDto> coordinatorContext;
		private NetworkDto network;

		private ConfigurationType selectedConfigurationType;

		private readonly HashSet<FirewallSettingsObjectViewModel> firewallSettingsObjectViewModels =
			new HashSet<FirewallSettingsObjectViewModel>();

		public WorkstationFirewallsSettingsViewModel(IModelContext<Lantevan.WinNcc.Contracts.Dto.BaseDto> model) : base(model)
		{
			ViewModelTemplate = "WorkstationFirewallsSettingsTemplate";
			ShowLinkedCoordinatorsCommand = new DelegateCommand
			{
				ExecuteDelegate = ShowLinkedCoordinatorsCommandExecute
			};
			Children.Clear();
			var workstation = model.Value as WorkstationDto;

			// With no settings the selected type is left at its default value; otherwise K0 is
			// preferred, e.g. settings [K0, K1] give K0 and settings [Any] give Any.
			if (workstation.FirewallSettings.Any())
			{
				var settingsDto =
					workstation.FirewallSettings.FirstOrDefault(
						s => s.Settings.ConfigurationType == ConfigurationType.K0);
				SelectedConfigurationType = settingsDto != null
					? settingsDto.Settings.ConfigurationType
					: ConfigurationType.Any;
			}

			// The setter above has already raised its notifications, but CurrentSettings reads the
			// set only when asked, so it finds the view models built here.
			UpdateSettingsViewModels();
		}

		public DelegateCommand ClearCommand { get; private set; }

		/// <summary>
		/// Offers both K0 and K1 in independent mode, otherwise only Any.
		/// </summary>
		public IEnumerable<ConfigurationType> ConfigurationList
		{
			get
			{
				if (UseIndependentConfigurations)
				{
					yield return ConfigurationType.K0;
					yield return ConfigurationType.K1;
				}
				else
				{
					yield return ConfigurationType.Any;
				}
			}
		}

		/// <summary>
		/// Loaded once and cached: a new context is fetched only if none is cached, the workstation
		/// has a coordinator id above zero, and the current settings are coordinator settings with
		/// a nonzero coordinator id. Otherwise the cached value, possibly null, is returned.
		/// </summary>
		public IModelContext<BaseDto> CoordinatorContext
		{
			get
			{
				var coordinatorFirewallSettings = CurrentSettings != null ? CurrentSettings.Settings as CoordinatorFirewallSettings : null;

				if (coordinatorContext == null && DtoProxy.CoordinatorId > 0 && coordinatorFirewallSettings != null && coordinatorFirewallSettings.FirewallCoordinatorId != 0)
				{
					coordinatorContext = ContextFactory.GetContext(coordinatorFirewallSettings.FirewallCoordinatorId, DomainModel.Coordinator);
				}

				return coordinatorContext;
			}
		}

		public string CoordinatorName
		{
			get { return CoordinatorContext != null && CoordinatorContext.Value != null ? CoordinatorContext.Proxy.Name : null; }
		}

		/// <summary>
		/// Null when no view model matches the selected type, for example when the workstation has
		/// no firewall settings.
		/// </summary>
		public FirewallSettingsObjectViewModel CurrentSettings
		{
			get
			{
				return firewallSettingsObjectViewModels.FirstOrDefault(i => i.Settings.ConfigurationType == selectedConfigurationType);
			}
		}

		public ICollection<FirewallSettingsViewModel> FirewallSettingsViewModelList { get; set; }

		public bool IsGateway
		{
			get { return CoordinatorContext != null && CoordinatorContext.Proxy.IsGateway; }
		}

		public ConfigurationType SelectedConfigurationType
		{
			get { return selectedConfigurationType; }
			set
			{
				selectedConfigurationType = value;
				// Clearing the cache makes the next read of CoordinatorContext use the newly
				// selected settings' coordinator.
				coordinatorContext = null;
				Notify("SelectedConfigurationType");
				Notify(() => CurrentSettings);
				Notify(() => CoordinatorName);
				Notify(() => IsGateway);
			}
		}

		public DelegateCommand ShowLinkedCoordinatorsCommand { get; private set; }

		public bool UseIndependentConfigurations
		{
			// Independent mode is inferred only from there being exactly two settings entries.
			get { return CurrentWorkstation.FirewallSettings.Count == 2; }
			set
			{
				// Turning the mode on discards the existing settings and creates fresh K0 and K1
				// entries, so earlier values are lost; the count check skips the rebuild when the
				// mode is already on.
				if (value && CurrentWorkstation.FirewallSettings.Count != 2)
				{
					firewallSettingsObjectViewModels.Clear();
					CurrentWorkstation.FirewallSettings.Clear();
					CreateSettings(ConfigurationType.K0);
					CreateSettings(ConfigurationType.K1);
					SelectedConfigurationType = ConfigurationType.K0;
					Notify(() => ConfigurationList);
				}
									
				// Turning it off replaces both entries with a single new Any entry.
				if (!value && CurrentWorkstation.FirewallSettings.Count == 2)
				{
					firewallSettingsObjectViewModels.Clear();
					CurrentWorkstation.FirewallSettings.Clear();
					CreateSettings(ConfigurationType.Any);
					SelectedConfigurationType = ConfigurationType.Any;
					Notify(() => ConfigurationList);
				}

				// Recorded on every set, even when neither branch changed anything.
				ChangedProperties.Add("WorkstationChildPropertyChanged");
			}
		}

		private WorkstationDto CurrentWorkstation
		{
			get { return Context.Value as WorkstationDto; }
		}

		private NetworkDto Network
		{
			// Loaded on first access and reused afterwards.
			get { return network ?? (network = GetObject<NetworkDto>(CurrentWorkstation.NetworkId)); }
		}

		protected override void OnContextRefreshed()
		{
			UpdateSettingsViewModels();
			Notify(() => CurrentSettings);
		}

		protected override string ValidateProperty(string columnName)
		{
			// Only CoordinatorName is validated; every other column reports no error.
			if (columnName != "CoordinatorName")
			{
				return null;
			}

			if (CurrentSettings == null)
			{
				return null;
			}

			var settings = CurrentSettings.Settings;
			// An error is reported only when the firewall is enabled, its type is Coordinator and
			// no coordinator name could be resolved.
			if (settings.UseFirewall && settings.FirewallType == FirewallType.Coordinator &&
				string.IsNullOrWhiteSpace(CoordinatorName))
			{
				return Resources.SpecifyClientFirewallCoordinator;
			}

			return null;
		}

		/// <summary>
		/// Builds a StaticNAT workstation setting of the given type and adds it both to the
		/// workstation DTO and to the view model set.
		/// </summary>
		private void CreateSettings(ConfigurationType configurationType)
		{
			var firewallSettingsDto = ModelsFactory.Container.Resolve<FirewallSettingsDto>();
			firewallSettingsDto.Settings = service.CreateFirewallSettings(FirewallType.StaticNAT, NodeType.Workstation);
			firewallSettingsDto.Settings.ConfigurationType = configurationType;
			// Only the shared Any configuration starts enabled; new K0 and K1 entries start with
			// the firewall off.
			firewallSettingsDto.Settings.UseFirewall = configurationType == ConfigurationType.Any;
			CurrentWorkstation.FirewallSettings.Add(firewallSettingsDto);
			var newSettingsViewModel = new FirewallSettingsObjectViewModel(firewallSettingsDto);
			var coordFirewallSettings = firewallSettingsDto.Settings as CoordinatorFirewallSettings;
			// HasError is set only when the created settings are coordinator settings; it is true
			// if the Coordinator type is chosen and no coordinator id above zero is set.
			if (coordFirewallSettings != null) newSettingsViewModel.HasError = newSettingsViewModel.FirewallType == SelectedFirewall.Coordinator && !(coordFirewallSettings.FirewallCoordinatorId > 0);

			// Forwards child edits so the workstation is marked as changed.
			newSettingsViewModel.PropertyChanged += (s, e) =>
			{
				if (e.PropertyName == "ChildPropertyChanged")
				{
					ChangedProperties.Add("WorkstationChildPropertyChanged");
				}
			};
			firewallSettingsObjectViewModels.Add(newSettingsViewModel);
		}

		/// <summary>
		/// Opens a single-selection coordinator chooser. Enter and double click both invoke OK,
		/// which is enabled only while an item is selected.
		/// </summary>
		private void ShowLinkedCoordinatorsCommandExecute(object o)
		{
			var coordQuery = new QueryObject { TargetType = DomainModel.Coordinator };
			var view = new ChooseObjectsViewModel<CoordinatorDto, QueryObject>(Context, null)
			{
				QueryOfDefaultDataLoader = coordQuery,
				OperationDescription = Resources.SelectCoordinator,
				ViewModelTemplate = "ChooseObjectTemplateWithoutSelector"
			};
			view.Refresh();
			view.SetColumnsDelegate = CollectionViewModelColumnExtensions.SetChooseCoordinatorsColumnsDelegate;
			view.SelectionMode = DataGridSelectionMode.Single;
			var viewModel = new DialogPageViewModel { ContextView = view };
			viewModel.OkCommand.Name = Resources.Choose;
			viewModel.StatusView = view.StatusView;
			viewModel.OkCommand.CanExecuteDelegate = e => view.SelectedItemsCount > 0;
			view.Actions.Add(
				ActionManager.CreateAction(new KeyGesture(Key.Enter), viewModel.OkCommand, null,
					string.Empty));
			view.Actions.Add(
				ActionManager.CreateAction(
					new MouseGesture(MouseAction.LeftDoubleClick),
					viewModel.OkCommand, null,
					string.Empty));
			var dialogService = ModelsFactory.Container.Resolve<IDialogService>();
			// On confirmation the chosen coordinator's id is stored only if the current settings
			// are coordinator settings; otherwise the choice is ignored.
			if (dialogService.ShowDialog(viewModel) == true)
			{
				var cooordinator = (CoordinatorDto) view.SelectedItem.GetContext<BaseDto>().Value;
				var coordFirewallSettings = CurrentSettings.Settings as CoordinatorFirewallSettings;
				if (coordFirewallSettings != null)
				{
					coordFirewallSettings.FirewallCoordinatorId = cooordinator.Id;
					// Clears the cache so CoordinatorName and IsGateway are resolved again for the
					// new coordinator.
					coordinatorContext = null;
					ChangedProperties.Add("WorkstationChildPropertyChanged");
					Notify(() => CoordinatorName);
					Notify(() => IsGateway);
				}
			}
		}

		/// <summary>
		/// Rebuilds the set from the proxy's settings; clearing first keeps repeated refreshes from
		/// adding duplicates.
		/// </summary>
		private void UpdateSettingsViewModels()
		{
			firewallSettingsObjectViewModels.Clear();
			foreach (var dtoFirewall in DtoProxy.FirewallSettings)
			{
				FirewallSettingsObjectViewModel newSettingsViewModel = new FirewallSettingsObjectViewModel(dtoFirewall);
				newSettingsViewModel.PropertyChanged += (s, e) =>
				{
					if (e.PropertyName == "ChildPropertyChanged")
					{
						ChangedProperties.Add("WorkstationChildPropertyChanged");
					}
				};
				firewallSettingsObjectViewModels.Add(
					newSettingsViewModel);
			}
		}
	}
}
