/*
 * Edits the firewall settings of an endpoint, which live on
 * `CurrentEndpoint.CoordinatorFirewallSettings.Settings` rather than in this view model.
 * `Initialize` makes sure that settings object exists, remembers it as the loaded settings and
 * subscribes to its property changes. Choosing another firewall type either restores the loaded
 * settings or asks the service for a new object, carrying over the adapter IP data. Change events
 * from the settings drive the fixed-IP validation, the change markers and the binding
 * notifications. The coordinator id comes from the concrete settings type, and the coordinator
 * name is looked up through the service.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.UICommon.Enums;
using Lantevan.WinNcc.UICommon.Extensions;
using Lantevan.WinNcc.UICommon.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using BaseFirewallSettingsDto = Lantevan.WinNcc.Contracts.Dto.FirewallSettingsDto;
using ContractsFirewallType = Lantevan.WinNcc.Contracts.FirewallSettings.FirewallType;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Класс содержит особенные настройки конечного узла
    /// </summary>
    public class EndpointFirewallSettingsViewModel : ViewModels.FirewallSettingsViewModel
    {
        /// <summary>
        /// Shown as the first entry of `IPAddresses` and also used as a sentinel: when
        /// `SelectedIPAddress` receives it, the type becomes `AdapterIPAddressType.SetOnNode`
        /// instead of the string being stored as an address.
        /// </summary>
        private static readonly string SetOnNode = Properties.Resources.AccordingToParametersFromViPNetCoordinatorNetworkNode;
        /// <summary>
        /// `Initialize` writes this field directly, not through `FirewallType`, so loading never
        /// runs `CreateNewSettings`.
        /// </summary>
        private SelectedFirewall firewallType;
        private bool isFixedIpIncorrect;
        /// <summary>
        /// The settings object found at load time. `CreateNewSettings` puts it back when the user
        /// returns to its firewall type, so its edits survive switching types back and forth.
        /// </summary>
        private BaseFirewallSettings loadedSettings;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="model">Модель.</param>
        public EndpointFirewallSettingsViewModel(IModelContext<BaseDto> model)
            : base(model)
        {
            IsFixedIpIncorrect = false;
            Initialize();
            // The view counts as dirty only when `ChangedProperties` contains "UseFixedIP" or
            // "FixedIPAddress". The "EndpointChildPropertyChanged" marker from
            // `SetChangetProperties` does not satisfy this check.
            CheckIsDirty = () => ChangedProperties.Any(s => new List<string> { "UseFixedIP", "FixedIPAddress" }.Contains(s));
        }

        /// <summary>
        /// Используемый тип IP адреса, назначенный сетевому адаптеру.
        /// </summary>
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
                // `SelectedIPAddress` is derived from this type, so its bindings must refresh as
                // well.
                this.Notify(() => SelectedIPAddress);
            }
        }

        /// <summary>
        /// Идентификатор координатора к которому подключен узел.
        /// </summary>
        public override int? CoordinatorId
        {
            get
            {
                int? coordinatorId = null;
                // Static NAT settings are cast without a type check, so a
                // non-`CoordinatorFirewallSettings` object here would throw
                // `InvalidCastException`. Dynamic NAT is checked with `is` first. Every other
                // firewall type gives null.
                if (FirewallSettings.FirewallType == ContractsFirewallType.StaticNAT)
                {
                    coordinatorId = ((CoordinatorFirewallSettings)FirewallSettings).FirewallCoordinatorId;
                }

                if (FirewallSettings.FirewallType == ContractsFirewallType.DynamicNAT
                    && FirewallSettings is DynamicNATCoordinatorSettings)
                {
                    coordinatorId = ((DynamicNATCoordinatorSettings)FirewallSettings).InputConnectionsCoordinatorId;
                }

                return coordinatorId;
            }
        }

        /// <summary>
        /// Имя координатора к которому подключен узел для межсетевого экрана.
        /// </summary>
        public override string CoordinatorName
        {
            get
            {
                int? id = CoordinatorId;
                if (!id.HasValue)
                {
                    return string.Empty;
                }

                // Searches both coordinators and endpoints by ID and takes the first
                // `NetworkNodeDto`. It returns an empty string when there is no id and null when
                // nothing matches. Each read runs a service query, including every notification of
                // this property.
                var query = new QueryObject(DomainModel.Coordinator | DomainModel.Endpoint);
                query.Filters["ID"] = id.Value;
                var coordinator = service.GetEntityObjectsByQuery(query).OfType<NetworkNodeDto>().FirstOrDefault();
                return coordinator != null ? coordinator.Name : null;
            }
        }

        /// <summary>
        /// Свойство, содержащее загруженные настройки межсетевого экрана.
        /// </summary>
        public override BaseFirewallSettings FirewallSettings
        {
            get
            {
                // The view model holds no copy. The setter replaces the object on the endpoint
                // DTO, and `Initialize` guarantees the wrapper is not null.
                return CurrentEndpoint.CoordinatorFirewallSettings.Settings;
            }

            set
            {
                CurrentEndpoint.CoordinatorFirewallSettings.Settings = value;
            }
        }

        /// <summary>
        /// Тип межсетевого экрана.
        /// </summary>
        public SelectedFirewall FirewallType
        {
            get
            {
                return firewallType;
            }

            set
            {
                // The field is set first because `CreateNewSettings` reads the new type. The
                // dependent lists and the name are notified afterwards, because they read the
                // replaced settings object.
                firewallType = value;
                CreateNewSettings();
                SetChangetProperties();
                Notify("FirewallType");
                this.Notify(() => IPAddresses);
                this.Notify(() => OuterIpAddresses);
                this.Notify(() => CoordinatorName);
            }
        }

        /// <summary>
        /// Перечень IP-адреса транзитного списка.
        /// </summary>
        public IEnumerable<string> IPAddresses
        {
            get
            {
                // Built lazily on every enumeration, so it always reflects the endpoint's current
                // address list.
                yield return SetOnNode;
                foreach (var ip in CurrentEndpoint.IPAddresses)
                {
                    yield return ip.Value;
                }
            }
        }

        /// <summary>
        /// True, если FixedIpAddress неправильный.
        /// </summary>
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

        /// <summary>
        /// Перечень IP-адресов внешних интерфейсов ЦУС.
        /// </summary>
        public ObservableCollection<string> OuterIpAddresses
        {
            get
            {
                // Gives null when the current settings type has no outer address list. The setter
                // ignores writes in that case.
                var settings = FirewallSettings as IFirewallSettingsWithOuterIpAddresses;
                return (settings != null) ? settings.IPAddresses : null;
            }

            set
            {
                var settings = FirewallSettings as IFirewallSettingsWithOuterIpAddresses;
                if (settings != null)
                {
                    settings.IPAddresses = value;
                }
            }
        }

        /// <summary>
        /// Выбранный IP-адрес сетевого адаптера.
        /// </summary>
        public string SelectedIPAddress
        {
            get
            {
                // Any other adapter type value gives an empty string.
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
                string SelectedIpAddress = string.Empty;
                if (value == SetOnNode)
                {
                    FirewallSettings.AdapterIPAddressType = AdapterIPAddressType.SetOnNode;
                }
                else
                {
                    SelectedIpAddress = value;
                    FirewallSettings.AdapterIPAddressType = AdapterIPAddressType.IPAddress;
                }

                FirewallSettings.FirewallAdapterIPAddress = SelectedIpAddress;
                this.Notify(() => AdapterIPAddressType);
                Notify("SelectedIPAddress");
            }
        }

        /// <summary>
        /// Получить ошибки валидации.
        /// </summary>
        /// <returns>Ошибки валидации.</returns>
        public override IEnumerable<string> GetValidationErrors()
        {
            // A single unnamed error is enough to mark the view invalid. Nothing is yielded
            // otherwise.
            if (HasError)
            {
                yield return string.Empty;
            }
        }

        /// <summary>
        /// Обработчик обновления DTO-объекта.
        /// </summary>
        protected override void OnContextRefreshed()
        {
            // A refresh can bring a new DTO, so `Initialize` reattaches to the current settings
            // and resets `loadedSettings`.
            base.OnContextRefreshed();
            Initialize();
            Notify("OnContextRefreshed");
            this.Notify(() => IPAddresses);
            this.Notify(() => OuterIpAddresses);
        }

        /// <summary>
        /// Метод добавления списка измененных свойств специфичных для участника сети.
        /// </summary>
        protected override void SetChangetProperties()
        {
            ChangedProperties.Add("EndpointChildPropertyChanged");
        }

        /// <summary>
        /// Валидация свойства.
        /// </summary>
        /// <param name="columnName">Название свойства.</param>
        /// <returns>Ошибка валидации или null, если ошибки нет.</returns>
        protected override string ValidateProperty(string columnName)
        {
            // `HasError` itself is not validated. Every other property gets the same coordinator
            // check, which is skipped while `FirewallSettingsDto` is null.
            if (columnName == "HasError")
            {
                return null;
            }

            if (FirewallSettingsDto == null)
            {
                return null;
            }

            return ValidateSelectedCoordinator();
        }

        /// <summary>
        /// Создать новые настройки.
        /// </summary>
        private void CreateNewSettings()
        {
            // For example, settings loaded as static NAT: switching to dynamic NAT creates a fresh
            // object, and switching back restores the loaded one. That object already carries the
            // handler attached in `Initialize`.
            if (loadedSettings != null && FirewallType == loadedSettings.GetSelectedFirewall())
            {
                FirewallSettings = loadedSettings;
            }
            else
            {
                var newFirewallSettings = service.CreateFirewallSettings(FirewallType.GetFirewallType(), NodeType.Endpoint);
                SetFirewallType(newFirewallSettings, FirewallType);
                IPAddress result;
                // `SelectedIPAddress` still reads the previous settings here, because the
                // replacement is assigned later. Only text that parses as an IP address is kept,
                // so the sentinel or an empty string becomes null.
                newFirewallSettings.FirewallAdapterIPAddress = IPAddress.TryParse(SelectedIPAddress, out result) ? SelectedIPAddress : null;

                // данный параметр должен был быть взят из настроек межсетевого экрана, но т.к. в DomainModel его нет, инциализируем взятым из модели
                newFirewallSettings.AdapterIPAddressType = FirewallSettings.AdapterIPAddressType;
                // The new object needs the same handler as the loaded one, so its edits update
                // validation and markers.
                newFirewallSettings.PropertyChanged += OnSettingsPropertyChanged;

                FirewallSettings = newFirewallSettings;
            }

            // After every switch, the error flag is recomputed from the coordinator check for the
            // new settings.
            HasError = ValidateSelectedCoordinator() != null;
        }

        /// <summary>
        /// Инициализировать межсетевой экран.
        /// </summary>
        private void Initialize()
        {
            // An endpoint without settings gets a static NAT default. In that branch
            // `firewallType` keeps its current value instead of being read from the settings.
            if (CurrentEndpoint.CoordinatorFirewallSettings == null)
            {
                var settings = FirewallSettingsFactory.Create(NodeType.Endpoint, ContractsFirewallType.StaticNAT, true);
                CurrentEndpoint.CoordinatorFirewallSettings = new BaseFirewallSettingsDto { Settings = settings };
            }
            else
            {
                firewallType = FirewallSettings.GetSelectedFirewall();
            }

            loadedSettings = FirewallSettings;
            // Routes edits of the loaded settings into `OnSettingsPropertyChanged`.
            // `loadedSettings` is captured after the null case is handled, so it is never null
            // here.
            FirewallSettings.PropertyChanged += OnSettingsPropertyChanged;
            this.Notify(() => FirewallType);
        }

        /// <summary>
        /// Обработчик события изменения свойства настроек.
        /// </summary>
        /// <param name="s">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnSettingsPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            SetChangetProperties();

            // Emptying a static NAT address list clears the fixed address and any fixed-IP error,
            // because there is nothing left to choose from.
            if (e.PropertyName == "IPAddresses")
            {
                // если IP-адреса пустой сбрасываем фиксированный IP на null
                var staticNatSettings = s as StaticNATSettings;
                if (staticNatSettings != null)
                {
                    if (!staticNatSettings.IPAddresses.Any())
                    {
                        staticNatSettings.FixedIPAddress = null;
                        IsFixedIpIncorrect = false;
                        HasError = false;
                    }
                }
            }

            // The fixed IP is invalid when `UseFixedIP` is on and `FixedIPAddress` is null or has
            // no characters. For example, `UseFixedIP` true with "" sets both error flags, and
            // turning `UseFixedIP` off clears them. Non-static-NAT senders always clear the flags.
            if (e.PropertyName == "UseFixedIP" || e.PropertyName == "FixedIPAddress")
            {
                var staticNatSettings = s as StaticNATSettings;
                if (staticNatSettings != null
                    && staticNatSettings.UseFixedIP
                    && (staticNatSettings.FixedIPAddress == null
                        || !staticNatSettings.FixedIPAddress.Any()))
                {
                    IsFixedIpIncorrect = true;
                    HasError = true;
                }
                else
                {
                    IsFixedIpIncorrect = false;
                    HasError = false;
                }

                // `CheckIsDirty` depends on exactly these two property names, so `IsDirty` is
                // re-evaluated here.
                this.Notify(() => IsDirty);
            }

            // Turning the firewall on or off changes what the adapter type, coordinator name and
            // DTO proxy bindings should show, so all of them are refreshed.
            if (e.PropertyName == "UseFirewall")
            {
                this.Notify(() => AdapterIPAddressType);
                this.Notify(() => CoordinatorName);
                this.Notify(() => DtoProxy);
                Notify("OnSettingsPropertyChanged");
            }
        }
    }
}
