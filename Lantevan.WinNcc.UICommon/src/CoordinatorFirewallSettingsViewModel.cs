/*
 * Exposes a coordinator's firewall settings for binding: FirewallSettings reads and writes
 * CurrentCoordinator.CoordinatorFirewallSettings.Settings, and the other properties project from
 * it. Initialize runs from the constructor and after each context refresh; it creates default
 * static NAT settings when none exist, keeps the loaded settings in loadedSettings and subscribes
 * to their changes. Setting FirewallType swaps in either those loaded settings, when the type
 * matches, or freshly created ones that carry over the adapter address. OnSettingsPropertyChanged
 * records changes and keeps IsFixedIpIncorrect and HasError in step with the fixed IP fields.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Collections.ObjectModel;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon
{
	public class CoordinatorFirewallSettingsViewModel : FirewallSettingsViewModel
    {
		#region Fields

		private Enums.SelectedFirewall firewallType;
		private bool isFixedIpIncorrect;
		/// <summary>
		/// This text is the first item of IPAddresses and stands for
		/// AdapterIPAddressType.SetOnNode in SelectedIPAddress.
		/// </summary>
		private static readonly string SetOnNode = Resources.AccordingToParametersFromViPNetCoordinatorNetworkNode;
		/// <summary>
		/// Held so that switching FirewallType away and back restores this same object rather than
		/// creating a new one.
		/// </summary>
		private BaseFirewallSettings loadedSettings;

		#endregion

		#region Properties

		public AdapterIPAddressType AdapterIPAddressType 
		{
			get
			{
				return FirewallSettings.AdapterIPAddressType;
			}
			set
			{
				FirewallSettings.AdapterIPAddressType = value;
				Notify("AdapterIPAddressType");
				// SelectedIPAddress is derived from the adapter type, so it must be re-notified
				// too.
				Notify(() => SelectedIPAddress);
			}
		}
	
		public override int? CoordinatorId 
		{
			get 
			{
				int? result = null;
				// Only coordinator settings and DynamicNATCoordinatorSettings carry a coordinator
				// id; other settings types give null.
				if (FirewallSettings.FirewallType == Contracts.FirewallSettings.FirewallType.Coordinator)
					result = ((CoordinatorFirewallSettings)FirewallSettings).FirewallCoordinatorId;

				if (FirewallSettings.FirewallType == Contracts.FirewallSettings.FirewallType.DynamicNAT && FirewallSettings is DynamicNATCoordinatorSettings)
                    result = ((DynamicNATCoordinatorSettings)FirewallSettings).InputConnectionsCoordinatorId;

				return result;
			}
		}

		public override string CoordinatorName
		{
			get
			{
				var id = CoordinatorId;

				if (id == null)
					return string.Empty;
	
				// Looks up the network node with that id through the service; no id gives an empty
				// string, while an id with no matching node gives null.
				var query = new Contracts.QueryObjects.QueryObject(DomainModel.NetworkNode);
				
				query.Filters["ID"] = id.Value;
				
				var options = service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();

				return options == null ? null : options.Name;
			}
		}

		public override BaseFirewallSettings FirewallSettings
		{ 
			get
			{
				return CurrentCoordinator.CoordinatorFirewallSettings.Settings;
			}
			set
			{
				CurrentCoordinator.CoordinatorFirewallSettings.Settings = value;
			}
		}

		public Enums.SelectedFirewall FirewallType
		{
			get
			{
				return firewallType;
			}
			set
			{
				// The field must be set before CreateNewSettings, which reads FirewallType to pick
				// or create settings.
				firewallType = value;
				CreateNewSettings();
				SetChangetProperties();
				Notify("FirewallType");
				Notify(() => IPAddresses);
				Notify(() => OuterIpAddresses);
				Notify(() => CoordinatorName);
			}
		}
		
        public IEnumerable<string> IPAddresses 
		{ 
			get
			{
				// The first item is the SetOnNode text, which SelectedIPAddress maps to
				// AdapterIPAddressType.SetOnNode; the coordinator's own addresses follow.
				yield return SetOnNode;

				foreach (OwnIPAddressDto item in CurrentCoordinator.IPAddresses)
					yield return item.Value;
			}
		}

		public bool IsFixedIpIncorrect
		{
			get
			{
				return isFixedIpIncorrect;
			}
			set
			{
				isFixedIpIncorrect = value;
				Notify("IsFixedIpIncorrect");
			}
		}

		public ObservableCollection<string> OuterIpAddresses
		{
			get
			{
				var settings = FirewallSettings as IFirewallSettingsWithOuterIpAddresses;
				// Null when the current settings type has no outer addresses.
				return settings == null ? null : settings.IPAddresses;
			}
			set
			{
				var settings = FirewallSettings as IFirewallSettingsWithOuterIpAddresses;
				if (settings != null)
					settings.IPAddresses = value;
			}
		}

		public string SelectedIPAddress 
		{
			get
			{
				switch (AdapterIPAddressType)
				{
					case AdapterIPAddressType.SetOnNode:
						return SetOnNode;
					case AdapterIPAddressType.IPAddress:
						return FirewallSettings.FirewallAdapterIPAddress;
					default:
						return string.Empty;
				}
			}
			set
			{
				var newValue = string.Empty;

				// Choosing the SetOnNode text stores an empty address; any other text is stored as
				// a concrete IPAddress choice.
				if (value == SetOnNode)
					FirewallSettings.AdapterIPAddressType = AdapterIPAddressType.SetOnNode;
				else
				{
					newValue = value;
                    FirewallSettings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
				}

				FirewallSettings.FirewallAdapterIPAddress = newValue;

				Notify(() => AdapterIPAddressType);

				Notify("SelectedIPAddress");
			}
		}

		#endregion

		public CoordinatorFirewallSettingsViewModel(IModelContext<BaseDto> model) : base(model)
		{
			IsFixedIpIncorrect = false;
			Initialize();
			// IsDirty counts only changes to UseFixedIP or FixedIPAddress.
			CheckIsDirty = () => ChangedProperties.Any(s => (new[] { "UseFixedIP", "FixedIPAddress" }).Contains(s));
		}
		
		#region Public methods

		public override IEnumerable<string> GetValidationErrors()
		{
			// A single empty message is yielded, so callers see that an error exists without any
			// text.
			if (HasError)
				yield return string.Empty;
		}

		#endregion

		#region Protected methods

		protected override Contracts.QueryObjects.QueryObject GetQuery()
		{
			var query = new Contracts.QueryObjects.QueryObject(DomainModel.FirewallSettings);

			// With a linked coordinator, both its settings and the current coordinator's are
			// fetched with an In filter; otherwise only the current one.
			if (CoordinatorId != null)
				query.Filters.AddProperty("Id",
					new[] { CurrentCoordinator.Id, CoordinatorId.Value }, Contracts.Enumerations.FilterOperator.In);
			else
				query.Filters.AddProperty("Id", CurrentCoordinator.Id,
					Contracts.Enumerations.FilterOperator.Equals);

			return query;
		}

		protected override void OnContextRefreshed()
		{
			base.OnContextRefreshed();
			Initialize();
			Notify("OnContextRefreshed");
			Notify(() => IPAddresses);
			Notify(() => OuterIpAddresses);
		}

		protected override void SetChangetProperties()
		{
			ChangedProperties.Add("CoordinatorChildPropertyChanged");
		}

		protected override string ValidateProperty(string columnName)
		{
			// HasError itself is never validated. Every other column gets the selected coordinator
			// check once a settings DTO exists.
			if (columnName == "HasError")
				return null;

			if (FirewallSettingsDto == null)
				return null;

			var result = ValidateSelectedCoordinator();

			return result;
		}

		#endregion

		#region Private methods

		private void CreateNewSettings()
		{
			// Returning to the type that was loaded restores those settings unchanged.
			if (loadedSettings != null && FirewallType == loadedSettings.GetSelectedFirewall())
				FirewallSettings = loadedSettings;
			else
			{
				var settings = service.CreateFirewallSettings(FirewallType.GetFirewallType(), NodeType.Coordinator);
				SetFirewallType(settings, FirewallType);
				IPAddress value;
				// The current address is carried over only if it parses as an IP; the SetOnNode
				// text or an empty string gives null.
				settings.FirewallAdapterIPAddress = IPAddress.TryParse(SelectedIPAddress, out value) ? SelectedIPAddress : null;
			    // FirewallSettings still refers to the old settings here, so its adapter type
			    // carries over before the swap on the next lines.
			    settings.AdapterIPAddressType = FirewallSettings.AdapterIPAddressType;
				settings.PropertyChanged += OnSettingsPropertyChanged;
				FirewallSettings = settings;
			}

			// The error flag is recomputed for whatever settings are now current.
			HasError = ValidateSelectedCoordinator() != null;
		}

		private void Initialize()
		{
			if (CurrentCoordinator.CoordinatorFirewallSettings == null)
			{
				// With no settings, static NAT defaults are created and the firewallType field is
				// left at its default value.
				var settings = FirewallSettingsFactory.Create(NodeType.Coordinator, Contracts.FirewallSettings.FirewallType.StaticNAT, true);
				CurrentCoordinator.CoordinatorFirewallSettings = new FirewallSettingsDto { Settings = settings };
			}
			else
				firewallType = FirewallSettings.GetSelectedFirewall();

			loadedSettings = FirewallSettings;
			FirewallSettings.PropertyChanged += OnSettingsPropertyChanged;
			Notify(() => FirewallType);
		}

		private void OnSettingsPropertyChanged(object s, PropertyChangedEventArgs e)
		{
			SetChangetProperties();

			// Emptying the outer address list also clears the fixed IP and the error state.
			if (e.PropertyName == "IPAddresses")
			{
				var currentSettings = s as StaticNATSettings;

				if (currentSettings != null)
					if (!currentSettings.IPAddresses.Any())
					{
						currentSettings.FixedIPAddress = null;
						IsFixedIpIncorrect = false;
						HasError = false;
					}
			}

			if ((e.PropertyName == "UseFixedIP") || (e.PropertyName == "FixedIPAddress"))
			{
				var currentSettings = s as StaticNATSettings;

				// Error when UseFixedIP is on but FixedIPAddress is null or empty; for example,
				// ticking UseFixedIP with no address sets both flags to true.
				if (currentSettings != null && currentSettings.UseFixedIP &&
					((currentSettings.FixedIPAddress == null) || (!currentSettings.FixedIPAddress.Any())))
				{
					IsFixedIpIncorrect = true;
					HasError = true;
				}
				else
				{
					IsFixedIpIncorrect = false;
					HasError = false;
				}

				Notify(() => IsDirty);
			}

			// Toggling UseFirewall refreshes the properties that are derived from the settings.
			if (e.PropertyName == "UseFirewall")
			{
				Notify(() => AdapterIPAddressType);
				Notify(() => CoordinatorName);
				Notify(() => DtoProxy);
				Notify("OnSettingsPropertyChanged");
			}

		}

		#endregion
	}
}
