using System;
using System.ComponentModel;
using System.Windows;

using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.UICommon.Enums;

namespace Lantevan.WinNcc.UICommon.ViewModels.WorkstationViewModels
{
    /// <summary>
    /// Представление модели сетевого экрана для рабочих станций в интерфейсе взаимодействия через контракты данных
    /// </summary>
    public class FirewallSettingsObjectViewModel : DtoObjectViewModel
    {
        #region Fields

        /// <summary>
        /// Флаг необходимости создать настройки сетевого экрана
        /// </summary>
        private bool shouldCreateNewSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Lantevan.WinNcc.UICommon.ViewModels.WorkstationViewModels.FirewallSettingsObjectViewModel"/>.
        /// </summary>
        /// <param name="dto">Контракт данных.</param>
        public FirewallSettingsObjectViewModel(Contracts.Dto.FirewallSettingsDto dto)
            : base(ViewModels.ContextFactory.GetCopyContext(dto))
        {
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(dto.Settings, "PropertyChanged", OnSettingsPropertyChanged);
        }

        #endregion

        #region Other Properties

        /// <summary>
        ///     Возвращает и задает тип межсетевого экрана
        /// </summary>
        /// <value>
        ///     Тип межсетевого экрана
        /// </value>
        public SelectedFirewall FirewallType
        {
            get
            {
                var firewalltype = SettingsFromDto == null ? SelectedFirewall.None : ConvertFirewallType(SettingsFromDto);
                return firewalltype;
            }
            set
            {
                // Any change of firewall type, or absent settings, marks the settings for
                // replacement; the next read of Settings builds a fresh object for the new type.
                if (SettingsFromDto == null || ConvertFirewallType(SettingsFromDto) != value)
                {
                    shouldCreateNewSettings = true;
                }
                // The type is still written into the current settings so the FirewallType getter
                // reflects the choice before Settings is read again.
                SetFirewallType(SettingsFromDto ?? Settings, value);
                Notify("FirewallType");
                Notify("ChildPropertyChanged");
            }
        }

        /// <summary>
        ///     Возвращает и задает тип узла
        /// </summary>
        /// <value>
        ///     Тип узла
        /// </value>
        public NodeType NodeType
        {
            get
            {
                return SettingsFromDto == null ? default(NodeType) : SettingsFromDto.NodeType;
            }
            set
            {
                // A differing node type also forces new settings, since the service builds
                // settings from both firewall type and node type.
                if (SettingsFromDto == null || SettingsFromDto.NodeType != value)
                {
                    shouldCreateNewSettings = true;
                }
                (SettingsFromDto ?? Settings).NodeType = value;
                Notify("NodeType");
            }
        }

        /// <summary>
        ///     Возвращает и задает настройки сетевого экрана
        /// </summary>
        /// <value>
        ///     Настройки сетевого экрана
        /// </value>
        public BaseFirewallSettings Settings
        {
            get
            {
                // Replacement is deferred to this getter, so changing FirewallType or NodeType
                // alone does not swap the settings object until a binding reads Settings.
                if (shouldCreateNewSettings || SettingsFromDto == null)
                {
                    CreateNewSettings();
                }
                return SettingsFromDto;
            }
            set
            {
                // The handler is moved from the old settings to the new ones so change events from
                // a discarded settings object stop reaching this view model.
                if (SettingsFromDto != null)
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(SettingsFromDto, "PropertyChanged", OnSettingsPropertyChanged);
                }
                DtoProxy.Settings = value;
                if (value != null)
                {
                    WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(SettingsFromDto, "PropertyChanged", OnSettingsPropertyChanged);
                }
                // An explicitly assigned settings object cancels any pending replacement.
                shouldCreateNewSettings = false;
                Notify("Settings");
                Notify("ChildPropertyChanged");
            }
        }

        #endregion

        #region Common Private Members

        /// <summary>
        /// Метод, создающий настройки для межсетевого экрана выбранного типа
        /// </summary>
        private void CreateNewSettings()
        {
            // The old settings are detached before the proxy is pointed at the new object,
            // otherwise both would raise ChildPropertyChanged here.
            if (SettingsFromDto != null)
            {
                WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.RemoveHandler(SettingsFromDto, "PropertyChanged", OnSettingsPropertyChanged);
            }
            // FirewallType is read from the current settings, so with None the service receives
            // StaticNatAddress and UseFirewall is set afterwards.
            var settings = service.CreateFirewallSettings(ConvertFirewallType(FirewallType), NodeType);
            WeakEventManager<INotifyPropertyChanged, PropertyChangedEventArgs>.AddHandler(settings, "PropertyChanged", OnSettingsPropertyChanged);
            if (SettingsFromDto != null)
            {
                // Configuration type and the chosen firewall type, including UseFirewall, carry
                // over from the replaced settings; only the rest starts from the service defaults.
                settings.ConfigurationType = SettingsFromDto.ConfigurationType;
                SetFirewallType(settings, FirewallType);
            }
            DtoProxy.Settings = settings;
            shouldCreateNewSettings = false;
        }

        /// <summary>
        /// Метод возвращает вид сетевого экрана в зависимости от обратной модели
        /// </summary>
        /// <param name="firewall">Выбранный тип межсетевого экрана</param>
        /// <returns>Тип сетевого экрана</returns>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        private Contracts.FirewallSettings.FirewallType ConvertFirewallType(SelectedFirewall firewall)
        {
            switch (firewall)
            {
                case SelectedFirewall.StaticNAT:
                    return Contracts.FirewallSettings.FirewallType.StaticNAT;
                case SelectedFirewall.DynamicNAT:
                    return Contracts.FirewallSettings.FirewallType.DynamicNAT;
                case SelectedFirewall.Coordinator:
                    return Contracts.FirewallSettings.FirewallType.Coordinator;
                case SelectedFirewall.RequestOnIPServer:
                    return Contracts.FirewallSettings.FirewallType.RequestOnIPServer;
                // None maps to StaticNatAddress so a concrete type always exists; the off state is
                // kept separately in UseFirewall.
                case SelectedFirewall.None:
                    return Contracts.FirewallSettings.FirewallType.StaticNAT;
                default:
                    throw new ArgumentOutOfRangeException("firewall", firewall, null);
            }
        }

        /// <summary>
        /// Определяет, установлен ли межсетевой экран
        /// </summary>
        /// <param name="firewallType">Тип межсетевого экрана</param>
        private static bool IsFirewallOn(SelectedFirewall firewallType)
        {
            return firewallType != SelectedFirewall.None;
        }

        /// <summary>
        /// Метод возвращает свойство "Тип межсетевого экрана" для данного представления
        /// </summary>
        /// <param name="firewallsettings">настройки сетевого экрана</param>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        private SelectedFirewall ConvertFirewallType(BaseFirewallSettings firewallsettings)
        {
            // UseFirewall takes precedence: a disabled firewall reads as None whatever
            // FirewallType holds.
            if (!firewallsettings.UseFirewall)
            {
                return SelectedFirewall.None;
            }
            switch (firewallsettings.FirewallType)
            {
                case Contracts.FirewallSettings.FirewallType.StaticNAT:
                    return SelectedFirewall.StaticNAT;
                case Contracts.FirewallSettings.FirewallType.DynamicNAT:
                    return SelectedFirewall.DynamicNAT;
                case Contracts.FirewallSettings.FirewallType.Coordinator:
                    return SelectedFirewall.Coordinator;
                case Contracts.FirewallSettings.FirewallType.RequestOnIPServer:
                    return SelectedFirewall.RequestOnIPServer;
                default:
                    throw new ArgumentOutOfRangeException("firewall", firewallsettings, null);
            }
        }

        /// <summary>
        ///     Обрабатывает событие из модели настроек межсетевого экрана.
        /// </summary>
        /// <param name="sender">Модель настроек межсетевого экрана.</param>
        /// <param name="e">Аргументы события.</param>
        private void OnSettingsPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A FirewallType change inside the settings is raised under its own name, any other
            // change as ChildPropertyChanged; ChildPropertyChanged is then raised in every case.
            Notify(e.PropertyName == "FirewallType" ? e.PropertyName : "ChildPropertyChanged");
            Notify("ChildPropertyChanged");
        }

        /// <summary>
        /// Метод, устанавливающий тип межсетевого экрана для обратной модели данных
        /// </summary>
        /// <param name="settings">Настройки сетевого экрана, в которых будет устанавливаться тип межсетевого экрана</param>
        /// <param name="firewallType">vis-модель типа межсетевого экрана</param>
        private void SetFirewallType(Contracts.FirewallSettings.BaseFirewallSettings settings, SelectedFirewall firewallType)
        {
            settings.FirewallType = ConvertFirewallType(firewallType);
            // Both fields are written together so the round trip through the two
            // ConvertFirewallType overloads returns the same SelectedFirewall.
            settings.UseFirewall = firewallType != SelectedFirewall.None;
        }

        /// <summary>
        /// Возвращает настройки межсетевого экрана из прокси контракта данных 
        /// </summary>
        private Contracts.FirewallSettings.BaseFirewallSettings SettingsFromDto
        {
            get
            {
                return DtoProxy.Settings;
            }
        }

        #endregion
    }
}
