using System;
using System.ComponentModel.DataAnnotations;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Contracts.ConfigSettings.Terminal
{
    /// <summary>
    /// Класс-аттрибут для задания параметров сеансов ТП
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = false)]
    public sealed class TerminalSessionSettingsAttribute : ResourceAttribute
    {
        /// <summary>
        /// Конструктор с использованием значений On/Off, отображаемых в ТП, как описанных на ТП.
        /// </summary>
        /// <param name="propertyName">Название свойства в NccTerminalSessionSettings.</param>
        /// <param name="displayNameResourceKey">Название свойства для отображения.</param>
        /// <param name="switchOnValue">Значение включения настройки.</param>
        /// <param name="switchOffValue">Значение отключения настройки.</param>
        /// <exception cref="ArgumentNullException"/>
        public TerminalSessionSettingsAttribute(string propertyName, string displayNameResourceKey, string switchOnValue, string switchOffValue)
        {
            // The built-in "OnDescription" and "OffDescription" keys are resolved through
            // GetResourceString like any other key. So the text shown for on and off comes from
            // resources, not from the raw switch values.
            Initialization(propertyName, displayNameResourceKey, switchOnValue, switchOffValue, "OnDescription",
                "OffDescription");
        }

        /// <summary>
        /// Конструктор с отображением переданных значений On/Off.
        /// </summary>
        /// <param name="propertyName">Название свойства в NccTerminalSessionSettings.</param>
        /// <param name="displayNameResourceKey">Название свойства для отображения.</param>
        /// <param name="switchOnValue">Значение включения настройки.</param>
        /// <param name="switchOffValue">Значение отключения настройки.</param>
        /// <param name="switchOnDisplayValue">Строка отображения значения включения настройки.</param>
        /// <param name="switchOffDisplayValue">Строка отображения значения отключения настройки.</param>
        /// <exception cref="ArgumentNullException"/>
        public TerminalSessionSettingsAttribute(string propertyName, string displayNameResourceKey,
            string switchOnValue, string switchOffValue, string switchOnDisplayValue, string switchOffDisplayValue)
        {
            // Both display strings are treated as resource keys and resolved once, here, at
            // construction. The properties then hold the resolved text, not the keys.
            Initialization(propertyName, displayNameResourceKey, switchOnValue, switchOffValue, switchOnDisplayValue,
                switchOffDisplayValue);
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>The display name.</value>
        public string DisplayName { get; private set; }
        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; private set; }
        /// <summary>
        /// Gets the switch on for terminal display value.
        /// </summary>
        /// <value>The switch on for terminal display value.</value>
        public string SetOnTerminalDisplayValue { get; private set; }
        /// <summary>
        /// Gets the switch on for terminal value.
        /// </summary>
        /// <value>The switch on for terminal value.</value>
        public string SetOnTerminalValue { get; private set; }
        /// <summary>
        /// Gets the switch off display value.
        /// </summary>
        /// <value>The switch off display value.</value>
        public string SwitchOffDisplayValue { get; private set; }
        /// <summary>
        /// Gets the switch off value.
        /// </summary>
        /// <value>The switch off value.</value>
        public string SwitchOffValue { get; private set; }
        /// <summary>
        /// Gets the switch on display value.
        /// </summary>
        /// <value>The switch on display value.</value>
        public string SwitchOnDisplayValue { get; private set; }
        /// <summary>
        /// Gets the switch on value.
        /// </summary>
        /// <value>The switch on value.</value>
        public string SwitchOnValue { get; private set; }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="displayName">Display name.</param>
        /// <param name="switchOnValue">The switch on value.</param>
        /// <param name="switchOffValue">The switch off value.</param>
        /// <param name="switchOnDisplayValue">The switch on display value.</param>
        /// <param name="switchOffDisplayValue">The switch off display value.</param>
        /// <exception cref="System.ArgumentNullException">switchOffValue/switchOnValue/propertyName</exception>
        private void Initialization(string propertyName, string displayName, string switchOnValue, string switchOffValue, string switchOnDisplayValue, string switchOffDisplayValue)
        {
            // Only the property name and the two switch values are required; the display name and
            // display keys are not checked. An empty string is rejected just like null, and both
            // raise ArgumentNullException.
            if (string.IsNullOrEmpty(propertyName) || string.IsNullOrEmpty(switchOnValue)
                || string.IsNullOrEmpty(switchOffValue))
            {
                // One combined parameter name covers all three checks, so the exception does not
                // say which argument was missing.
                throw new ArgumentNullException("switchOffValue/switchOnValue/propertyName");
            }

            PropertyName = propertyName;
            // The display name is stored already resolved. Changing the resources after the
            // attribute is read will not update it.
            DisplayName = GetResourceString(displayName);
            SwitchOnValue = switchOnValue;
            SwitchOnDisplayValue = GetResourceString(switchOnDisplayValue);
            SwitchOffValue = switchOffValue;
            SwitchOffDisplayValue = GetResourceString(switchOffDisplayValue);
            // The third state, "as described on the terminal", always has an empty value. Every
            // instance gets the same resource text, whatever arguments were passed.
            SetOnTerminalValue = string.Empty;
            SetOnTerminalDisplayValue = Resources.AsDescribedOnTerminal;
        }
    }
}
