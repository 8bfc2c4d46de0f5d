/*
 * Top-level view model for a network node's terminal settings. It adds four child views (session,
 * connection to server, USB modem, proxy), all sharing this view model's context. Validation and
 * save preparation fan out to those children. On save, the TerminalWrapper is serialized to XML
 * and stored in the node's configuration entry of type ViPNetTerminal before the base save runs.
 * That entry is created when it doesn't exist yet.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Terminal;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.UICommon.Properties;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Настройки терминала
    /// </summary>
    public class TerminalSettingsViewModel : DtoObjectViewModel
    {
        #region Constructors
        /// <summary>
        /// Внешний интерфейс для настроек терминала
        /// </summary>
        /// <param name="context">Обертка для сохраняемого объекта</param>
        public TerminalSettingsViewModel(
            IModelContext<BaseDto> context)
            : base(context)
        {
            this.ViewModelTemplate = "TerminalSettingsMainTemplate";

            this.Initialize();
        }
        #endregion

        #region Private fields

        private ConfigurationSettingsForNetworkNodeDto terminalSettings;

        #endregion Private fields

        #region Public properties

        /// <summary>
        /// Список настроек конфигурации
        /// </summary>
        public List<ConfigurationSettingsForNetworkNodeDto> ConfigurationSettings
        {
            // The `as` cast yields null when the DTO's list is not a
            // List<ConfigurationSettingsForNetworkNodeDto>.
            get { return DtoProxy.ConfigurationSettings as List<ConfigurationSettingsForNetworkNodeDto>; }
        }
        
        /// <summary>
        /// Настройки терминала
        /// </summary>
        public ConfigurationSettingsForNetworkNodeDto TerminalSettings
        {
            get
            {
                var configSettings = this.ConfigurationSettings;
                if (configSettings != null)
                {
                    // Looked up again on every read, taking the first entry of the terminal type.
                    // When the list is null, the value cached from the last successful lookup is
                    // returned instead.
                    this.terminalSettings = configSettings.FirstOrDefault(
                        item => item.SettingsType == ConfigSettingsType.ViPNetTerminal);
                }
                return terminalSettings;
            }
        }

        /// <summary>
        /// Обертка для хранения данных терминала
        /// </summary>
        public TerminalWrapper TerminalWrapper
        {
            get { return DtoProxy.TerminalWrapper; }
        }

        #endregion Public properties

        #region Public methods
        /// <summary>
        /// Получить ошибки валидации
        /// </summary>
        /// <returns>Список ошибок валидации</returns>
        public override IEnumerable<string> GetValidationErrors()
        {
            // SelectMany is deferred, so Any and each later enumeration by the caller rerun every
            // child's validation. HasError reflects the result at the moment of this call.
            var validationErrors = this.Children.SelectMany(x => x.GetValidationErrors());

            this.HasError = validationErrors.Any();

            return validationErrors;
        }

        /// <summary>
        /// Подготовка перед сохранением данных
        /// </summary>
        public override void PrepareToSave()
        {
            // Children prepare their parts first, then the base class prepares the DTO.
            foreach (var viewmodel in Children.AsEnumerable())
            {
                viewmodel.PrepareToSave();
            }

            base.PrepareToSave();
        }

        /// <summary>
        /// Сохранить данные
        /// </summary>
        public override SaveDataResult SaveData()
        {
            // The XML must be written into the DTO before the base save, or the terminal changes
            // would not be part of what is saved.
            this.SetTerminalSettings();

            return base.SaveData();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Создать настройки терминала
        /// </summary>
        /// <param name="terminalSettings">Настройки терминала</param>
        private void CreateTerminalSettings(string terminalSettings)
        {
            var configSettings = this.ConfigurationSettings;
            var newTerminalSettings = new ConfigurationSettingsForNetworkNodeDto
            {
                NetworkNodeId = this.DtoProxy.Id,
                SettingsType = ConfigSettingsType.ViPNetTerminal,
                Settings = terminalSettings
            };
            // Appended to the DTO's own list, so the next TerminalSettings lookup finds this entry
            // instead of creating another.
            configSettings.Add(newTerminalSettings);
        }

        /// <summary>
        /// Инициализировать
        /// </summary>
        private void Initialize()
        {
            // Dirty state comes only from the wrapper, so the view counts as changed only when
            // TerminalWrapper reports IsDirty.
            this.CheckIsDirty = () => { return this.TerminalWrapper.IsDirty; };
            
            // Each child is handed this.Context, so all four edit the same DTO and wrapper.
            this.AddChildView(new TerminalSessionSettingsViewModel(this.Context) {Name = Resources.Session});
            this.AddChildView(new TerminalConnectionParametersViewModel(this.Context) {Name = Resources.ConnectionToServer });
            this.AddChildView(new TerminalUsbModemSettingsViewModel(this.Context) {Name = Resources.UsbModem});
            this.AddChildView(new TerminalWebProxySettingsViewModel(this.Context) {Name = Resources.Proxy});
        }

        /// <summary>
        /// Сохранить настройки терминала
        /// </summary>
        private void SetTerminalSettings()
        {
            var terminalSettings = this.TerminalWrapper.SaveToXml();
            // A missing terminal entry is created from the XML; an existing one has its Settings
            // text replaced.
            if (this.TerminalSettings == null)
            {
                this.CreateTerminalSettings(terminalSettings);
            }
            else
            {
                this.UpdateTerminalSettings(terminalSettings);
            }
        }

        /// <summary>
        /// Обновить настройки терминала
        /// </summary>
        /// <param name="terminalSettings">Настройки терминала</param>
        private void UpdateTerminalSettings(string terminalSettings)
        {
            // Goes through the TerminalSettings getter, which finds the first terminal entry again
            // before assigning.
            this.TerminalSettings.Settings = terminalSettings;
        }

        #endregion Private methods
    }
}
