/*
 * Holds the session-wide terminal options as named parameters in the inherited parameter
 * collection, with each typed property reading and writing one fixed parameter name through
 * GetValue and SetValue. Attributes on the properties supply a validation regex, an optional
 * dictionary record name and an optional session settings mapping. The static constructor gathers
 * this type's session settings attributes once into SessionSettingsAttributes. GetPropertyValue
 * and SetPropertyValue give the same access by parameter name, and GetNewInstance lets the
 * inherited GetCopy build a copy with the same Id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Класс, описывающий поведения обертки для параметров
    /// </summary>
    public class TerminalSettings : TerminalSettingsBase
    {
        static TerminalSettings()
        {
            var terminalProperties = typeof(TerminalSettings).GetProperties(BindingFlags.Instance | BindingFlags.Public).ToList();
            // Only TerminalSessionSettings attributes are kept, flattened across all properties.
            // Properties without one, such as Resolution and IbsVdiConnectionType, add nothing to
            // the list, and the property each attribute came from is not recorded.
            SessionSettingsAttributes = terminalProperties.SelectMany(prop => prop.GetCustomAttributes(typeof(TerminalSessionSettingsAttribute), false)).OfType<TerminalSessionSettingsAttribute>().ToList();

        }
        /// <summary>
        /// Инициализирует экземпляр класса <see cref="TerminalSettings"/>
        /// </summary>
        public TerminalSettings()
        {
            // SetValue treats these names as reserved, so writing one replaces its existing entry
            // instead of adding another, and UserParameters leaves them out. The list is set here,
            // after the base constructor has already run.
            restrictedParameterNames = new[]
            {
                "redirection_printer", "multiwindow_mode", "redirection_sound", "webaccess", "dpms_mode", "resolution", "redirection_token",
                "redirection_drive", "redirection_comport", "ibs_vdi_conn_type", "ibs_vdi_ms_easy_print"
            };
        }

        public static List<TerminalSessionSettingsAttribute> SessionSettingsAttributes { get; private set; }

        // Настройки терминальной сессии

        /// <summary>
        /// Соответствует параметру в JSon
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("redirection_printer", "^(on|off)$", false)]
        [TerminalDictionaryRecord("PrinterRedirect")]
        [TerminalSessionSettings("redirection_printer", "LocalPrintingEnabled", "on", "off")]
        public string AllowLocalPrinting
        {
            // Returns null when no redirection_printer parameter is stored; every getter here
            // behaves the same way.
            get { return GetValue("redirection_printer"); }
            // Assigning null or whitespace removes the parameter, and assigning the value already
            // stored returns early without setting IsDirty.
            set { SetValue("redirection_printer", value); }
        }

        /// <summary>
        /// В tuning.ini [fullscreen] multiwindow
        /// </summary>
        [XmlIgnore]
        [TerminalSessionSettings("multiwindow_mode", "MultiwindowMode", "on", "off")]
        [ValidationPattern("multiwindow_mode", "^(on|off)$", false)]
        public string AllowMultiWindow
        {
            get { return GetValue("multiwindow_mode"); }
            set { SetValue("multiwindow_mode", value); }
        }

        /// <summary>
        /// Соответствует параметру в JSon
        /// </summary>
        [TerminalSessionSettings("redirection_sound", "SoundPlayBackEnable", "on", "off")]
        [TerminalDictionaryRecord("SoundRedirect")]
        [XmlIgnore]
        [ValidationPattern("redirection_sound", "^(on|off)$", false)]
        public string AllowSound
        {
            get { return GetValue("redirection_sound"); }
            set { SetValue("redirection_sound", value); }
        }

        /// <summary>
        /// Соответствует параметру в JSon
        /// </summary>
        [XmlIgnore]
        [TerminalSessionSettings("webaccess", "WebAccessPermissions", "admin", "user", "Administrator", "User")]
        [ValidationPattern("webaccess", "^(user|admin)$", false)]
        [TerminalDictionaryRecord("WebAccessAdmin", PropertyValueToOverride = "user", PropertyValueToOverrideWith = "off")]
        [TerminalDictionaryRecord("WebAccessAdmin", PropertyValueToOverride = "admin", PropertyValueToOverrideWith = "on")]
        public string AllowWebAccess
        {
            // The two dictionary record attributes share one record name and differ by stored
            // value: "user" is paired with "off" and "admin" with "on".
            get { return GetValue("webaccess"); }
            set { SetValue("webaccess", value); }
        }

        [ValidationPattern("dpms_mode", "^(on|off)$", false)]
        [TerminalSessionSettings("dpms_mode", "PowerSavingMode", "on", "off")]
        [XmlIgnore]
        public string PowerSaving
        {
            get { return GetValue("dpms_mode"); }
            set { SetValue("dpms_mode", value); }
        }

        [XmlIgnore]
        [TerminalSessionSettings("redirection_comport", "RedirectionComport", "on", "off")]
        [ValidationPattern("redirection_comport", "^(on|off)$", false)]
        public string RedirectionComport
        {
            get { return GetValue("redirection_comport"); }
            set { SetValue("redirection_comport", value); }
        }

        [ValidationPattern("ibs_vdi_ms_easy_print", "^(on|off)$", false)]
        [XmlIgnore]
        [TerminalSessionSettings("ibs_vdi_ms_easy_print", "IbsVdiMicrosoftEasyPrint", "on", "off")]
        public string IbsVdiMicrosoftEasyPrint
        {
            get { return GetValue("ibs_vdi_ms_easy_print"); }
            set { SetValue("ibs_vdi_ms_easy_print", value); }
        }

        /// <summary>
        /// Valid values are "auto" or a width-by-height pair such as "1280x1024"; "1280x" fails the
        /// pattern.
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("resolution", "^(auto|([0-9]+x[0-9]+))$", false)]
        public string Resolution
        {
            get { return GetValue("resolution"); }
            set { SetValue("resolution", value); }
        }

        /// <summary>
        /// Соответствует параметру в JSon (ibs-vdi-conn-type)
        /// </summary>
        [ValidationPattern("ibs_vdi_conn_type", "^(default|modem|low-speed|satellite|high-speed|wan|lan)$", false)]
        [XmlIgnore]
        public string IbsVdiConnectionType
        {
            get { return GetValue("ibs_vdi_conn_type"); }
            set { SetValue("ibs_vdi_conn_type", value); }
        }

        [XmlIgnore]
        [TerminalSessionSettings("redirection_token", "CanUseToken", "on", "off")]
        [ValidationPattern("redirection_token", "^(on|off)$", false)]
        [TerminalDictionaryRecord("SmartCardRedirect")]
        public string UseToken
        {
            get { return GetValue("redirection_token"); }
            set { SetValue("redirection_token", value); }
        }

        [TerminalSessionSettings("redirection_drive", "CanUseUSBFlashDrive", "on", "off")]
        [TerminalDictionaryRecord("USBRedirect")]
        [XmlIgnore]
        [ValidationPattern("redirection_drive", "^(on|off)$", false)]
        public string UseUsb
        {
            get { return GetValue("redirection_drive"); }
            set { SetValue("redirection_drive", value); }
        }

        public string GetPropertyValue(string propertyName)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            // Takes the stored parameter name, for example "dpms_mode", not the property name, and
            // returns an empty string rather than null when the parameter is absent.
            return GetValue(propertyName, string.Empty);
        }

        public void SetPropertyValue(string propertyName, string propertyValue)
        {
            if (propertyName == null)
                throw new ArgumentNullException("propertyName");

            // An empty string is turned into null so that it clears the parameter, mirroring
            // GetPropertyValue, which reports an absent parameter as an empty string.
            if (propertyValue == string.Empty)
                propertyValue = null;

            SetValue(propertyName, propertyValue);
        }

        protected override TerminalSettingsBase GetNewInstance(Guid id)
        {
            // Only the Id is carried over here; the inherited GetCopy then copies each parameter
            // into the new instance.
            return new TerminalSettings { Id = id };
        }
    }
}
