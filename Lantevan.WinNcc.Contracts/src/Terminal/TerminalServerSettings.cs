using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts.ConfigSettings.Terminal;

namespace Lantevan.WinNcc.Contracts.Terminal
{
    /// <summary>
    /// Класс, описывающий поведения обертки для профиля подключения
    /// </summary>
    [XmlRoot("server")]
    public class TerminalServerSettings : TerminalSettingsBase
    {
        /// <summary>
        /// These are gathered once per type, from every public instance property. They are not used
        /// by the code shown here.
        /// </summary>
        private static List<TerminalDictionaryRecordAttribute> terminalDictionaryRecords;

        static TerminalServerSettings()
        {
            var terminalProperties = typeof(TerminalServerSettings).GetProperties(BindingFlags.Instance | BindingFlags.Public).ToList();
            terminalDictionaryRecords = terminalProperties.SelectMany(prop => prop.GetCustomAttributes(typeof(TerminalDictionaryRecordAttribute), false)).OfType<TerminalDictionaryRecordAttribute>().ToList();
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="TerminalServerSettings"/>
        /// </summary>
        public TerminalServerSettings()
        {
            // Any other parameter name counts as a user parameter. SetValue appends those names
            // instead of replacing them.
            restrictedParameterNames = new[]
            {
                "name", "protocol", "address_type", "address", "default", "rdp_client", "application", "autoconnect", "window_geometry", "title",
                "path", "port", "user", "domain", "password", "citrix_type"
            };

            // These lists live outside TerminalParameters, so SetValue does not track them.
            // Changing them never sets IsDirty.
            UsbClasses = new List<string>();
            UsbIdentifiers = new List<string>();
        }

        /// <summary>
        /// Адрес хоста
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("address", "^[^\\s]+$", true)]
        public string Address
        {
            get { return GetValue("address"); }
            set { SetValue("address", value); }
        }

        /// <summary>
        /// Тип адреса
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("address_type", "^(ip|id|dns)$", true)]
        public string AddressType
        {
            get { return GetValue("address_type"); }
            set
            {
                // The address is cleared only when the type really changes. Setting the same type
                // again returns early, before this action runs.
                SetValue("address_type", value, () =>
                {
                    // При смене типа адреса очистим адрес
                    SetValue("address", null);
                });
            }
        }

        /// <summary>
        /// Автоматическое подключение
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("autoconnect")]
        [ValidationPattern("autoconnect", "^(on|off)$", false)]
        public string Autoconnect
        {
            get { return GetValue("autoconnect"); }
            set { SetValue("autoconnect", value); }
        }

        /// <summary>
        /// Только для протокола ICA.
        /// Название приложения, которое требуется запустить при подключении.
        /// Является обязательным для protocol='ica', при citrix-type='farm'.
        /// Параметр определяет первое приложение из доступных в наборе приложений (как правило рабочий стол),
        /// которое будет запущено при входе пользователя в систему. Для того что бы посмотреть названия удаленных
        /// приложений необходимо перейти по ссылке http(s)://адрес/serverdata.ica,
        /// в полученном от фарма файле будут перечислены все доступные приложения. Выбренное через данный параметр приложение
        /// будет запущено первым и другие приложения из этого набора будут доступны только с рабочего стола (в сеансе с названием этого приложения).
        /// </summary>
        [TerminalDictionaryRecord("application")]
        [XmlIgnore]
        public string CitrixApplicationName
        {
            get { return GetValue("application"); }
            set { SetValue("application", value); }
        }

        /// <summary>
        /// Является обязательным для protocol='ica' (default: server)
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("citrix-type")]
        [ValidationPattern("citrix_type", "^(farm|server)$", false)]
        public string CitrixServerType
        {
            get { return GetValue("citrix_type"); }
            set { SetValue("citrix_type", value); }
        }

        /// <summary>
        /// Отображаемое имя подключения
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("title")]
        public string DisplayName
        {
            get { return GetValue("title"); }
            set { SetValue("title", value); }
        }

        /// <summary>
        /// Домен подключения
        /// </summary>
        [TerminalDictionaryRecord("domain")]
        [XmlIgnore]
        public string Domain
        {
            get { return GetValue("domain"); }
            set { SetValue("domain", value); }
        }

        /// <summary>
        /// Является ли это подключением по умолчанию
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("default")]
        [ValidationPattern("default", "^(on|off)$", false)]
        public string IsDefaultServer
        {
            get
            {
                // An absent parameter reads as "off", but no "default" parameter is written.
                return GetValue("default", "off");
            }
            set { SetValue("default", value); }
        }

        /// <summary>
        /// Список запрещенных к подключению классов USB-устройств.
        /// </summary>
        public List<string> UsbClasses { get; set; }

        /// <summary>
        /// Список запрещенных к подключению идентификаторов USB-устройств.
        /// </summary>
        public List<string> UsbIdentifiers { get; set; }

        /// <summary>
        /// Имя подключения
        /// </summary>
        [XmlAttribute("name")]
        public string Name { get; set; }

        /// <summary>
        /// Пароль подключения
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("password", "^[^А-Яа-яЁё\\s%]+$", false)]
        [TerminalDictionaryRecord("password")]
        public string Password
        {
            get { return GetValue("password"); }
            set { SetValue("password", value); }
        }

        /// <summary>
        /// Порт подключения
        /// </summary>
        [TerminalDictionaryRecord("port")]
        [XmlIgnore]
        public string Port
        {
            get { return GetValue("port"); }
            set { SetValue("port", value); }
        }

        /// <summary>
        /// Протокол подключения
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("protocol", "^(rdp|ica|http|https|ibs-vdi)$", true)]
        public string Protocol
        {
            get { return GetValue("protocol"); }
            set { SetValue("protocol", value, ResetUniqueProtocolSettings); }
        }

        /// <summary>
        /// Только для протокола RDP.
        /// Какую версию приложения "Подключение к удаленному узлу" использовать для подключения — 
        /// "мышиное" (freerdp) или "тачевое" (rdesktop). По умолчанию: Выбирается согласно параметру tuning.ini
        /// [System] fullscreen_tablet_mode
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("rdp-client")]
        [ValidationPattern("rdp_client", "^(freerdp|rdesktop)$", false)]
        public string RdpApplicationName
        {
            get { return GetValue("rdp_client"); }
            set { SetValue("rdp_client", value); }
        }

        /// <summary>
        /// Относительный путь до страницы на узле.
        /// При открытии URL будет добавлено к Hostname, трафик в это адреса пойдет через Веб-прокси-шлюз. 
        /// Можно указать URI, если нужно подключиться к другому узлу. 
        /// В этом случае http и https — исходящий трафик. 
        /// Если не указан, то инициация только по запросу страницы.
        /// </summary>
        [XmlIgnore]
        [TerminalDictionaryRecord("path")]
        [ValidationPattern("path", "^[^А-Яа-яЁё\\s%]+$", false)]
        public string UrlPath
        {
            get { return GetValue("path"); }
            set { SetValue("path", value); }
        }

        /// <summary>
        /// Логин для входа на узел
        /// </summary>
        [TerminalDictionaryRecord("user")]
        [XmlIgnore]
        public string UserName
        {
            get { return GetValue("user"); }
            set { SetValue("user", value); }
        }

        /// <summary>
        /// Размер окна при открытии в виде процентов или пар ширина-высота
        /// </summary>
        [XmlIgnore]
        [ValidationPattern("window_geometry", "^(([1-9]|[1-9][0-9]|100)%|([0-9]+x[0-9]+))$", false)]
        [TerminalDictionaryRecord("window-geometry")]
        public string WindowGeometry
        {
            // Accepts 1% to 100% or WIDTHxHEIGHT. For example, "75%" and "1024x768" pass, while
            // "0%", "101%" and "1024X768" fail.
            get { return GetValue("window_geometry"); }
            set { SetValue("window_geometry", value); }
        }

        /// <summary>
        /// Возвращает копию данного экземпляра
        /// </summary>
        public override TerminalSettingsBase GetCopy()
        {
            var settings = (TerminalServerSettings)base.GetCopy();

            // копируем ссылки
            settings.UsbClasses = UsbClasses.ToList();
            // New lists are created, so changes to the copy do not affect the original lists.
            settings.UsbIdentifiers = UsbIdentifiers.ToList();

            return settings;
        }

        protected override TerminalSettingsBase GetNewInstance(Guid id)
        {
            return new TerminalServerSettings { Id = id };
        }

        protected override bool ProcessAdditionalMatch(string propertyName)
        {
            if (propertyName == "address")
            {
                // Type "id" and unknown types get no extra check beyond the non-whitespace
                // pattern.
                if (AddressType == "ip")
                    return Validation.IpAddressValidator.Validate(Address);

                if (AddressType == "dns")
                    return Core.Validation.DnsNameValidator.Validate(Address);
            }

            return true;
        }

        /// <summary>
        /// Сбрасывает уникальные настройки протокола, если протокол был изменен на несовместимый
        /// </summary>
        private void ResetUniqueProtocolSettings()
        {
            // This runs after the new protocol is stored. For example, "http" clears the Citrix,
            // RDP client and domain values but keeps the path. Each clear that actually removes a
            // value also marks the object dirty.
            if (Protocol != "ica")
            {
                CitrixServerType = null;
                CitrixApplicationName = null;
            }

            if (Protocol != "rdp")
                RdpApplicationName = null;

            if (!new[] { "rdp", "ica" }.Contains(Protocol))
                Domain = null;

            if (!new[] { "http", "https" }.Contains(Protocol))
                UrlPath = null;
        }
    }
}
