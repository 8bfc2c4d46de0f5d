/*
 * Represents the root "terminal" element of a profile, grouping the session settings, a list of
 * server connections, and the USB modem and web proxy settings, each created non-null in the
 * constructor. IsDirty combines the wrapper's own flag with the flags of the session settings and
 * of every server. CreateFromXml and SaveToXml hand the whole object to TerminalSerializer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.ConfigSettings;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    [Serializable]
    [XmlRoot("terminal")]
    public class TerminalWrapper : IConfigSettingsWrapper
    {
        private readonly List<TerminalServerSettings> serverSettings;
        private bool isDirty;

        public TerminalWrapper()
        {
            TerminalSettings = new TerminalSettings();
            serverSettings = new List<TerminalServerSettings>();
            UsbModemSettings = new TerminalUsbModemSettings();
            WebProxySettings = new TerminalWebProxySettings();
        }

        public ConfigSettingsType ConfigSettingsType
        {
            get { return ConfigSettingsType.ViPNetTerminal; }
        }

        [XmlIgnore]
        public bool IsDirty
        {
            // The USB modem and web proxy settings are not consulted, so edits to them alone leave
            // this false. A new wrapper reports false until something changes.
            get { return isDirty || TerminalSettings.IsDirty || ServerSettings.Any(item => item.IsDirty); }
            private set { isDirty = value; }
        }

        [XmlArrayItem("server")]
        [XmlArray("servers")]
        public List<TerminalServerSettings> ServerSettings
        {
            // There is no setter: XmlSerializer fills a get-only list by adding items to the
            // existing one. Adding or removing servers sets no flag by itself.
            get { return serverSettings; }
        }

        /// <summary>
        /// Содержит параметры BRS
        /// </summary>
        [XmlElement("settings")]
        public TerminalSettings TerminalSettings { get; set; }

        /// <summary>
        /// Настройки USB-модема терминала
        /// </summary>
        [XmlElement("usbmodem")]
        public TerminalUsbModemSettings UsbModemSettings { get; set; }

        /// <summary>
        /// Настройки веб-прокси терминала
        /// </summary>
        [XmlElement("webproxy")]
        public TerminalWebProxySettings WebProxySettings { get; set; }

        /// <summary>
        /// Создает обертку из XML фалйа профиля BRS
        /// </summary>
        /// <param name="xml">Содержимое профиля</param>
        /// <returns>Обертка профиля</returns>
        public static TerminalWrapper CreateFromXml(string xml)
        {
            return TerminalSerializer.Deserialize(xml);
        }

        /// <summary>
        /// Создает объект обертки профиля BRS
        /// </summary>
        /// <returns>Обертка профиля</returns>
        public static TerminalWrapper CreateNewWrapper()
        {
            return new TerminalWrapper();
        }

        /// <summary>
        /// Преобразует профиль BRS в XML файл
        /// </summary>
        /// <returns>Содержимое профиля</returns>
        public string SaveToXml()
        {
            return TerminalSerializer.Serialize(this);
        }

        public void SetDirty()
        {
            // Sets only the wrapper's own flag, which no member here resets.
            isDirty = true;
        }
    }
}
