using System.Configuration;

namespace Lantevan.WinNcc.Client
{
    /// <summary>
    /// Настройки клиентского кэша (секция applicationSettings конфигурации клиента).
    /// </summary>
    internal sealed class ClientCacheSettings : ApplicationSettingsBase
    {
        private static readonly ClientCacheSettings defaultInstance = (ClientCacheSettings)Synchronized(new ClientCacheSettings());

        /// <summary>
        /// Настройки по умолчанию.
        /// </summary>
        public static ClientCacheSettings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Скользящее время жизни выборок в кэше верхнего уровня, секунд.
        /// </summary>
        [ApplicationScopedSetting]
        [DefaultSettingValue("300")]
        public uint TopCacheSlidingTime
        {
            get { return (uint)this["TopCacheSlidingTime"]; }
        }
    }
}
