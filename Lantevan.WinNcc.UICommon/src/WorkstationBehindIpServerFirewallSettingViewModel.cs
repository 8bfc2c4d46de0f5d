/*
 * Edits the firewall settings of workstations behind a coordinator's IP server; these settings are
 * stored in the current coordinator's WorkstationFirewallSettings. The chosen firewall kind lives
 * in FirewallType. When it changes, the model either restores the settings captured as a baseline,
 * if the kind matches them, or asks the service for new settings of that kind and replaces the
 * DTO. The baseline is captured in the constructor and again after each context refresh. A
 * property change on the active settings object adds a marker to ChangedProperties.
 */
using System.ComponentModel;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.ViewModels;

namespace Lantevan.WinNcc.UICommon
{
    public class WorkstationBehindIpServerFirewallSettingViewModel : FirewallSettingsViewModel
    {
        private SelectedFirewall firewallType;

        /// <summary>
        /// Baseline settings that CreateNewSettings restores when the user returns to their
        /// firewall kind.
        /// </summary>
        private BaseFirewallSettings loadedSettings;

        public WorkstationBehindIpServerFirewallSettingViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            // With no workstation settings yet, the value is assigned through the property, so its
            // setter creates new coordinator-kind settings. Otherwise only the field is set from
            // the existing settings, and nothing new is created.
            if (CurrentCoordinator.WorkstationFirewallSettings == null)
            {
                FirewallType = SelectedFirewall.Coordinator;
            }
            else
            {
                this.firewallType = this.FirewallSettings.GetSelectedFirewall();
            }

            // Raised here because the else branch writes the field directly and so skips the
            // setter's notification.
            this.Notify(() => this.FirewallType);
            this.loadedSettings = this.FirewallSettings;
            // Any property change on these settings marks the workstation part as changed; the
            // empty property name subscribes to all properties.
            PropertyChangedEventManager.AddHandler(this.loadedSettings, (s, e) =>
            {
                ChangedProperties.Add("WorkstationChildPropertyChanged");
            }, string.Empty);
        }

        /// <summary>
        /// Gets or sets the firewall type.
        /// </summary>
        /// <value>
        /// The firewall type.
        /// </value>
        public SelectedFirewall FirewallType
        {
            get
            {
                return this.firewallType;
            }

            set
            {
                // Only a real change rebuilds the settings. They are replaced before the
                // notification, so FirewallType change handlers already see the matching
                // FirewallSettings.
                if (this.firewallType != value)
                {
                    this.firewallType = value;
                    this.CreateNewSettings();
                    this.Notify("FirewallType");
                    ChangedProperties.Add("WorkstationChildPropertyChanged");
                }
            }
        }

        /// <summary>
        /// Gets or sets the firewall settings.
        /// </summary>
        /// <value>
        /// The firewall settings.
        /// </value>
        public override BaseFirewallSettings FirewallSettings
        {
            // Reads and writes the Settings of the current coordinator's
            // WorkstationFirewallSettings DTO, which has to exist before either accessor is used.
            get
            {
                return CurrentCoordinator.WorkstationFirewallSettings.Settings;
            }

            set
            {
                CurrentCoordinator.WorkstationFirewallSettings.Settings = value;
            }
        }

        protected override QueryObject GetQuery()
        {
            var query = new QueryObject(DomainModel.Coordinator, false, false);

            // Without a CoordinatorId the query loads coordinators with no Id filter; with one it
            // narrows to that coordinator.
            if (this.CoordinatorId != null)
            {
                query.Filters.AddProperty("Id", this.CoordinatorId.Value, FilterOperator.Equals);
            }

            return query;
        }

        /// <summary>
        /// Called when [context refreshed].
        /// </summary>
        protected override void OnContextRefreshed()
        {
            base.OnContextRefreshed();
            // After the base refresh the settings object may be a different instance, so the
            // baseline is taken again and gets its own change handler. CurrentCoordinator is then
            // announced so that bindings to it update.
            this.loadedSettings = this.FirewallSettings;
            PropertyChangedEventManager.AddHandler(this.loadedSettings, (s, e) =>
            {
                ChangedProperties.Add("WorkstationChildPropertyChanged");
            }, string.Empty);
            this.Notify("CurrentCoordinator");
        }

        /// <summary>
        /// Creates the new settings.
        /// </summary>
        private void CreateNewSettings()
        {
            // Example: the baseline is of the Coordinator kind, and the user picks another kind
            // and then Coordinator again. The second change lands here and puts the baseline
            // object back with its values, instead of creating new settings.
            if (this.loadedSettings != null && this.FirewallType == this.loadedSettings.GetSelectedFirewall())
            {
                this.FirewallSettings = this.loadedSettings;
                return;
            }

            BaseFirewallSettings settings = service.CreateFirewallSettings(this.FirewallType.GetFirewallType(), NodeType.Workstation);
            // Captured before the DTO is replaced below, because after that only the new settings
            // can be reached.
            BaseFirewallSettings previousSettings = CurrentCoordinator.WorkstationFirewallSettings != null ? CurrentCoordinator.WorkstationFirewallSettings.Settings : null;

            this.SetFirewallType(settings, this.FirewallType);
            CurrentCoordinator.WorkstationFirewallSettings = new FirewallSettingsDto { Settings = settings };
            // For the Coordinator kind, the new settings point to the current coordinator by its
            // Id.
            if (this.FirewallType == SelectedFirewall.Coordinator)
            {
                var coordinatorFirewallSettings = settings as CoordinatorFirewallSettings;
                if (coordinatorFirewallSettings != null)
                {
                    coordinatorFirewallSettings.FirewallCoordinatorId = CurrentCoordinator.Id;
                }
            }

            // The adapter IP type is carried over from the settings held before the replacement
            // above.
            if (previousSettings != null)
            {
                settings.AdapterIPAddressType = previousSettings.AdapterIPAddressType;
            }
            // The new settings get the same change handler as the baseline, so edits to them also
            // mark the model as changed.
            PropertyChangedEventManager.AddHandler(settings, (s, e) =>
            {
                ChangedProperties.Add("WorkstationChildPropertyChanged");
            }, string.Empty);
        }
    }
}
