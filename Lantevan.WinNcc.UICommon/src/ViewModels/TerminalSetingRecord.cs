using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Terminal;

namespace Lantevan.WinNcc.UICommon.ViewModels
{
    /// <summary>
    /// Строка настройки терминальной сессии: включено, выключено или как задано на терминале.
    /// </summary>
    public class TerminalSetingRecord
    {
        private readonly TerminalSettings settings;

        private readonly TerminalSessionSettingsAttribute attribute;

        /// <summary>
        /// Задает экземпляр строки настройки.
        /// </summary>
        /// <param name="settings">Настройки терминала.</param>
        /// <param name="attribute">Описание параметра сессии.</param>
        public TerminalSetingRecord(TerminalSettings settings, TerminalSessionSettingsAttribute attribute)
        {
            this.settings = settings;
            this.attribute = attribute;
        }

        /// <summary>
        /// Отображаемое название параметра.
        /// </summary>
        public string DisplayName
        {
            get { return attribute.DisplayName; }
        }

        /// <summary>
        /// Отображаемые значения параметра.
        /// </summary>
        public IList<string> Values
        {
            get { return new[] { attribute.SwitchOnDisplayValue, attribute.SwitchOffDisplayValue, attribute.SetOnTerminalDisplayValue }; }
        }

        /// <summary>
        /// Выбранное значение (отображаемое); записывается в настройки как значение параметра.
        /// </summary>
        public string SelectedValue
        {
            get
            {
                var value = settings.GetPropertyValue(attribute.PropertyName);
                return value == attribute.SwitchOnValue
                    ? attribute.SwitchOnDisplayValue
                    : value == attribute.SwitchOffValue ? attribute.SwitchOffDisplayValue : attribute.SetOnTerminalDisplayValue;
            }

            set
            {
                settings.SetPropertyValue(
                    attribute.PropertyName,
                    value == attribute.SwitchOnDisplayValue
                        ? attribute.SwitchOnValue
                        : value == attribute.SwitchOffDisplayValue ? attribute.SwitchOffValue : attribute.SetOnTerminalValue);
            }
        }
    }
}
