namespace Lantevan.WinNcc.UICommon.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Lantevan.WinNcc.Contracts.Terminal;
    using Lantevan.WinNcc.UICommon.ViewModels.Terminal;

    /// <summary>
    ///     View Model параметров терминалов.
    /// </summary>
    public class TerminalPropertiesMainViewModel : BaseViewModel<TerminalServerSettings>
    {
        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="TerminalPropertiesMainViewModel" /> class.
        /// </summary>
        /// <param name="settingsDelegate">Параметры.</param>
        /// <param name="networkNodeId">Идентификатор рабочей станции или группы рабочих станий.</param>
        public TerminalPropertiesMainViewModel(Func<TerminalServerSettings> settingsDelegate, int networkNodeId)
            : base(new ModelContextBase<TerminalServerSettings>(null))
        {
            this.ViewModelTemplate = "TerminalServerMainProperties";
            this.SettingsDelegate = settingsDelegate;
            this.AddChildView(new TerminalGeneralServerSettingsViewModel(this.SettingsDelegate, networkNodeId));
            this.AddChildView(new TerminalUsbDevicesServerSettingsViewModel(this.SettingsDelegate));
            this.AddChildView(new TerminalAdditionalServerSettingsViewModel(this.SettingsDelegate));
            this.AddChildView(new TerminalUserParametersViewModel(this.SettingsDelegate));
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets or sets the settings delegate.
        /// </summary>
        /// <returns>Настройки.</returns>
        public Func<TerminalServerSettings> SettingsDelegate { get; private set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Возвращает список ошибок валидации.
        /// </summary>
        /// <returns>Список ошибок.</returns>
        public override IEnumerable<string> GetValidationErrors()
        {
            // Only the general and additional tabs add to validation errors. The USB and
            // user-parameter tabs are ignored here.
            var errors = this.Children.Where(x => x is TerminalAdditionalServerSettingsViewModel || x is TerminalGeneralServerSettingsViewModel)
                             .SelectMany(x => x.GetValidationErrors());
            return errors;
        }

        /// <summary>
        ///     Есть ли ошибки валидации.
        /// </summary>
        /// <returns>Есть ли ошибки.</returns>
        public bool HasValidationErrors()
        {
            return this.IsTerminalSettingsInvalid() || this.GetValidationErrors().Any();
        }

        /// <summary>
        ///     Заполнен ли пользователь.
        /// </summary>
        /// <returns>Задано ли имя пользователя, если задан пароль.</returns>
        public bool IsUserValid()
        {
            var settings = this.SettingsDelegate();
            // This is valid when a user name is given, or when no password is given. For example,
            // a password with an empty user name is invalid.
            return !string.IsNullOrWhiteSpace(settings.UserName) || string.IsNullOrWhiteSpace(settings.Password);
        }

        private bool IsTerminalSettingsInvalid()
        {
            var settings = this.SettingsDelegate();

            // The settings indexer is queried for every public property name. Any non-blank text
            // it returns counts as a validation error on the model itself.
            var isInvalid = settings.GetType()
                                  .GetProperties()
                                  .Any(prop => !string.IsNullOrWhiteSpace(settings[prop.Name]));
            return isInvalid;
        }

        #endregion
    }
}
