using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Настройки для сервисов на НУ.
    /// </summary>
    public class ConfigSettings : DomainObject<ConfigSettings>, INccEntity2
    {
        private int configSettingsType;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ConfigSettings"/>.
        /// </summary>
        /// <param name="networkNode">НУ.</param>
        /// <param name="configSettingsType">Тип настроек.</param>
        /// <param name="settings">Строка настроек в формате XML, которые будут использованы на стороне сервиса для его настройки.</param>
        /// <param name="additionalSettings">Дополнительные настройки.</param>
        /// <exception cref="ArgumentNullException"><paramref name="networkNode"/> имеет значение <b>null</b>.</exception>
        /// <exception cref="BusinessRuleException"><paramref name="settings"/> имеет значение <b>null</b>.</exception>
        public ConfigSettings(NetworkNode networkNode, ConfigSettingsType configSettingsType, string settings, SerializableDictionary<string, object> additionalSettings = null)
            : this()
        {
            if (networkNode == null)
            {
                throw new ArgumentNullException("networkNode");
            }
            this.NetworkNode = networkNode;
            this.ConfigSettingsType = configSettingsType;
            // A null settings string throws BusinessRuleException, not ArgumentNullException.
            this.SetSettings(settings);
            if (additionalSettings != null)
            {
                this.SetAdditionalSettings(additionalSettings);
            }
        }
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="ConfigSettings" />
        /// для создания прокси.
        /// </summary>
        protected ConfigSettings()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }
        /// <summary>
        /// НУ, на котором настраивается сервис.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; set; }
        /// <summary>
        /// Тип настроек.
        /// </summary>
        public virtual ConfigSettingsType ConfigSettingsType
        {
            get { return (ConfigSettingsType)this.configSettingsType; }
            set { this.configSettingsType = (int)value; }
        }
        /// <summary>
        /// Настройки конфигурации.
        /// </summary>
        public virtual string Settings { get; set; }
        /// <summary>
        /// Дополнительные настройки.
        /// </summary>
        public virtual string AdditionalSettings { get; set; }
        /// <summary>
        /// Состояние объекта.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Устанавливает значение настроек сервиса.
        /// </summary>
        /// <param name="settings">Строка настроек.</param>
        /// <exception cref="BusinessRuleException"><paramref name="settings"/> имеет значение <b>null</b>.</exception>
        public virtual void SetSettings(string settings)
        {
            if (settings == null)
            {
                throw new BusinessRuleException(Properties.Resources.SettingsCannotBeNull);
            }
            this.Settings = settings;
        }

        /// <summary>
        /// Заполняет дополнительные настройки.
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="propertyValue">Значение</param>
        public virtual void SetAdditionalProperty(string propertyName, Object propertyValue)
        {
            SerializableDictionary<string, object> additionalSettings = GetAdditionalSettings();

            // Adding a new name inserts it, and an existing name is overwritten, so names never
            // repeat.
            if (additionalSettings.ContainsKey(propertyName))
            {
                additionalSettings[propertyName] = propertyValue;
            }
            else
            {
                additionalSettings.Add(propertyName, propertyValue);
            }

            // The whole dictionary is serialized back after each change, so every call rewrites
            // all the extra settings as XML.
            SetAdditionalSettings(additionalSettings);
        }

        /// <summary>
        /// Возвращает значение дополнительных настроек.
        /// </summary>
        /// <typeparam name="T">Тип создаваемого значения.</typeparam>
        /// <param name="propertyName">Имя свойства</param>
        /// <returns>Значение свойства</returns>
        public virtual T GetAdditionaltProperty<T>(string propertyName)
        {
            var additionalSettings = GetAdditionalSettings();

            object propertyValue;

            // Returns default(T) for a missing name; a value stored as a different type throws
            // InvalidCastException.
            return (additionalSettings.TryGetValue(propertyName, out propertyValue) ? (T)propertyValue : default(T));
        }

        /// <summary>
        /// Возвращает дополнительные настройки в виде <see cref="SerializableDictionary{TKey,TValue}"/>.
        /// </summary>
        public virtual SerializableDictionary<string, object> GetAdditionalSettings()
        {
            var listImpliments = AdditionalSettings;

            // A null or empty string means there are no extras, so an empty dictionary is returned
            // instead of deserializing.
            if (String.IsNullOrEmpty(listImpliments))
            {
                return new SerializableDictionary<string, object>();
            }
            // Each call deserializes a new dictionary, so callers must change the extras through
            // SetAdditionalProperty to keep them.
            return Core.SerializerHelper.XmlSerializer.Deserialize<SerializableDictionary<string, object>>(AdditionalSettings);
        }

        /// <summary>
        /// Очищает список AdditionalSettings.
        /// </summary>
        public virtual void ClearAdditionalSettings()
        {
            if (!String.IsNullOrEmpty(AdditionalSettings))
            {
                AdditionalSettings = null;
            }
        }

        private void SetAdditionalSettings(SerializableDictionary<string, object> settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException("settings");
            }
            AdditionalSettings = Core.SerializerHelper.XmlSerializer.Serialize(settings);
        }
    }
}
