namespace Lantevan.WinNcc.FileWatcher
{
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;

    using Utils;

    /// <summary>
    ///  Конфигурационная секция .config, описывающая работу модуля Parser
    /// </summary>
    public sealed class FileWatcherSettings : ConfigurationSection
    {
        /// <summary>
        /// The name of the section.
        /// </summary>
        public static readonly string ConfigurationSectionName;

        /// <summary>
        /// DefaultDestinationPath is required, so loading a config that lacks it throws a
        /// ConfigurationErrorsException.
        /// </summary>
        private static readonly ConfigurationProperty DefaultDestinationPathProperty =
            new ConfigurationProperty(
                "DefaultDestinationPath", typeof(string), null, ConfigurationPropertyOptions.IsRequired);

        private static readonly ConfigurationProperty DestinationPathsProperty =
            new ConfigurationProperty("DestinationPaths", typeof(KeyValueConfigurationCollection));

        private static readonly ConfigurationProperty OutputWorkDirectoryProperty;

        private static readonly ConfigurationPropertyCollection SectionProperties;

        /// <summary>
        /// UseTransportCatalog defaults to false when the attribute is absent.
        /// </summary>
        private static readonly ConfigurationProperty UseTransportCatalogProperty =
            new ConfigurationProperty("UseTransportCatalog", typeof(bool), false);

        private static readonly ConfigurationProperty WatchDirectoryProperty;

        /// <summary>
        /// Initializes static members of the <see cref="FileWatcherSettings"/> class.
        /// </summary>
        static FileWatcherSettings()
        {
            ConfigurationSectionName = "watcherSettings";

            WatchDirectoryProperty = new ConfigurationProperty("WatchDirectory", typeof(string), null);
            OutputWorkDirectoryProperty = new ConfigurationProperty("OutputWorkDirectory", typeof(string), null);

            // Properties returns this collection, so only the attributes listed here are
            // recognised in the section.
            SectionProperties = new ConfigurationPropertyCollection()
            {
                WatchDirectoryProperty, 
                DefaultDestinationPathProperty, 
                UseTransportCatalogProperty,
                DestinationPathsProperty,
                OutputWorkDirectoryProperty
            };
        }

        /// <summary>
        /// Gets or sets имя каталога в импортном шаблоне, куда будет осуществляться распаковка уничтожаемых документов
        /// </summary>
        [ConfigurationProperty("DefaultDestinationPath", IsRequired = true)]
        public string DefaultDestinationPath
        {
            get
            {
                return (string)this[DefaultDestinationPathProperty];
            }

            set
            {
                this[DefaultDestinationPathProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets инициализирует разборщик параметрами сгруппированными в элементы 
        /// "add" секции DestinationPaths  конфигурационного файла - внутренняя часть конфигурации
        /// </summary>
        [ConfigurationProperty("DestinationPaths", IsRequired = false)]
        public KeyValuePair<string, string>[] DestinationPaths
        {
            get
            {
                var collection = (KeyValueConfigurationCollection)this[DestinationPathsProperty];
                // The key/value collection is flattened into pairs, keeping the config order; an
                // absent element gives an empty array.
                return collection.AllKeys.Select(key => new KeyValuePair<string, string>(key, collection[key].Value)).ToArray();
            }

            set
            {
                var collection = new KeyValueConfigurationCollection();
                // A null value throws here, so pass an empty array to clear the destination paths.
                foreach (var item in value)
                {
                    collection.Add(new KeyValueConfigurationElement(item.Key, item.Value));
                }

                this[DestinationPathsProperty] = collection;
            }
        }

        /// <summary>
        /// Gets or sets OutputWorkDirectory
        /// </summary>
        [ConfigurationProperty("OutputWorkDirectory")]
        public string OutputWorkDirectory
        {
            get
            {
                return (string)this[OutputWorkDirectoryProperty];
            }

            set
            {
                this[OutputWorkDirectoryProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets определяет - следует ли использовать значения из таблицы транспортных каталогов,
        /// расположенной в документе Netbox Incoming (если true), иначе - из файла конфигурации (если false)
        /// </summary>
        [ConfigurationProperty("UseTransportCatalog", IsRequired = false)]
        public bool UseTransportCatalog
        {
            get
            {
                return (bool)this[UseTransportCatalogProperty];
            }

            set
            {
                this[UseTransportCatalogProperty] = value;
            }
        }

        /// <summary>
        /// Gets or sets имя каталога, в котором производится поиск файлов уничтожаемых документов
        /// </summary>
        [ConfigurationProperty("WatchDirectory", IsRequired = false)]
        public string WatchDirectory
        {
            get
            {
                return (string)this[WatchDirectoryProperty];
            }

            set
            {
                this[WatchDirectoryProperty] = value;
            }
        }

        /// <summary>
        /// To support backing, extensible configuration properties collection.
        /// </summary>
        protected override ConfigurationPropertyCollection Properties
        {
            get
            {
                return SectionProperties;
            }
        }
    }
}
