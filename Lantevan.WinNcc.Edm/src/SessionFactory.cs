using System;
using System.Reflection;

using Lantevan.WinNcc.Edm.Connections;
using Lantevan.WinNcc.ServiceLocation;

using global::NHibernate;
using global::NHibernate.Cfg;
using global::NHibernate.Cfg.MappingSchema;
using global::NHibernate.Context;
using global::NHibernate.Event;
using global::NHibernate.Event.Default;
using global::NHibernate.Mapping.ByCode;

using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    ///     Фабрика сессий.
    /// </summary>
    public static class SessionFactory
    {
        #region Static Fields

        /// <summary>
        /// Built once per process by PrepareConfiguration and then reused. Mapping and listener
        /// set-up happen only on the first Initialize call.
        /// </summary>
        private static Configuration config;

        private static ISessionFactory factory;

        #endregion

        #region Public Properties

        /// <summary>
        ///     Возвращает текущую сессию.
        /// </summary>
        public static ISession Current
        {
            // Returns null instead of letting GetCurrentSession throw when this thread has no
            // bound session.
            get { return IsOpenedPerThreadSession() ? factory.GetCurrentSession() : null; }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        ///     Закрывает фабрику сессий.
        /// </summary>
        public static void Close()
        {
            // The factory is set to null after disposal, so GetCurrentFactory throws until
            // Initialize runs again.
            if (factory != null)
            {
                factory.Close();
                factory.Dispose();
                factory = null;
            }
        }

        /// <summary>
        ///     Инициализирует фабрику сессий:
        ///     - Устанавливает параметры подключения.
        /// </summary>
        /// <param name="connectionFactory">Информация о подключении к БД.</param>
        public static void Initialize(ConnectionFactory connectionFactory)
        {
            if (connectionFactory == null)
            {
                throw new ArgumentNullException("connectionFactory");
            }

            // Any previous factory is closed before a new one is built, so only one factory exists
            // at a time.
            Close();
            factory = CreateFactory(connectionFactory.ConnectionString);
        }

        /// <summary>
        /// Открывает сессию и помещает в контекст,
        /// чтобы в рамках одного потока не пришлось каждый раз указывать сессию.
        /// </summary>
        public static ISession OpenPerThreadSession()
        {
            if (IsOpenedPerThreadSession())
            {
                throw new InvalidOperationException("Session per thread is already opened.");
            }

            ISession session = OpenSession();
            // The thread_static context keeps this session bound to the calling thread only. It
            // stays bound until it is unbound, and a second call on the same thread throws.
            CurrentSessionContext.Bind(session);
            return session;
        }

        /// <summary>
        ///     Открывает новую сессию.
        /// </summary>
        public static ISession OpenSession()
        {
            ISession session = GetCurrentFactory().OpenSession();

            // With Commit mode there is no automatic flush before queries. Pending changes reach
            // the database only on transaction commit or an explicit Flush, so queries may not see
            // them.
            session.FlushMode = FlushMode.Commit;
            return session;
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Создает объект конфигурации NHibernate.
        ///     Устанавливает следующие параметры:
        ///     - Диалект.
        ///     - Строка подключения.
        ///     - Уровень изоляции транзакции.
        ///     - Область видимости контекста сессии.
        ///     - Размер пакетной вставки данных.
        ///     - Отображение сущностей (Маппинг).
        ///     - Перехватчик для глобального контроля за обновлением и вставкой данных.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        private static Configuration CreateConfiguration(string connectionString)
        {
            var configuration = new Configuration();
            configuration.SetProperty("dialect", "NHibernate.Dialect.MsSql2008Dialect");
            configuration.SetProperty("connection.driver_class", typeof(Stubs.SqlServer.SqlServerDriver).AssemblyQualifiedName);
            configuration.SetProperty("connection.connection_string", connectionString);
            configuration.SetProperty("connection.isolation", "ReadCommitted");
            // Must be thread_static for CurrentSessionContext.Bind and HasBind to work per thread.
            configuration.SetProperty("current_session_context_class", "thread_static");
            // Inserts and updates are sent in groups of up to 20 statements per round trip.
            configuration.SetProperty("adonet.batch_size", "20");
            // Command timeout is in seconds, so 300 means five minutes.
            configuration.SetProperty("command_timeout", "300");
            ModelMapper mapper = GetMapper();
            HbmMapping hbmMapping = mapper.CompileMappingForAllExplicitlyAddedEntities();
            configuration.AddMapping(hbmMapping);

            var mainEventListener = ServiceLocator.Current.Resolve<IMainEventListener>();
            // Assigning these arrays replaces NHibernate's defaults. Pre- and post-update and
            // pre-insert have no default to keep.
            configuration.EventListeners.PreUpdateEventListeners = new IPreUpdateEventListener[] { mainEventListener };
            configuration.EventListeners.PreInsertEventListeners = new IPreInsertEventListener[] { mainEventListener };
            // The default listener must stay first, because without it save, delete and flush
            // would do only what the main listener does.
            configuration.EventListeners.SaveOrUpdateEventListeners = new ISaveOrUpdateEventListener[] 
            { 
                new DefaultSaveOrUpdateEventListener(), 
                mainEventListener,
            };
            configuration.EventListeners.DeleteEventListeners = new IDeleteEventListener[] 
            { 
                new DefaultDeleteEventListener(), 
                mainEventListener,
            };
            configuration.EventListeners.PostUpdateEventListeners = new IPostUpdateEventListener[] { mainEventListener };
            configuration.EventListeners.FlushEntityEventListeners = new IFlushEntityEventListener[]
            {
                new DefaultFlushEntityEventListener(),
                mainEventListener,
            };

            return configuration;
        }

        /// <summary>
        ///     Создает фабрику сессий.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        private static ISessionFactory CreateFactory(string connectionString)
        {
            Configuration cfg = PrepareConfiguration(connectionString);
            return cfg.BuildSessionFactory();
        }

        /// <summary>
        /// Закрывает сессию в текущем контексте.
        /// </summary>
        private static void DisposeCurrentSession()
        {
            ISession session = CurrentSessionContext.Unbind(GetCurrentFactory());
            session.Flush();
            session.Dispose();
        }

        /// <summary>
        /// Возвращает фабрику сессий.
        /// </summary>
        private static ISessionFactory GetCurrentFactory()
        {
            if (factory == null)
            {
                throw new InvalidOperationException("SessionFactory not initialized");
            }

            return factory;
        }

        /// <summary>
        ///     Возвращает правила маппинга.
        /// </summary>
        private static ModelMapper GetMapper()
        {
            var mapper = new ModelMapper();
            mapper.AddMapping<NetworkObjectMap>();
            mapper.AddMapping<LinkableNetworkObjectMap>();
            mapper.AddMapping<NetworkNodeMap>();
            // Adds every exported class-mapping type. The three maps above are registered before
            // them.
            mapper.AddMappings(Assembly.GetExecutingAssembly().GetExportedTypes());

            // Handlers are attached before the mapping is compiled in CreateConfiguration, so they
            // apply to every class. They run before a class's own map, so that map can override
            // them.
            mapper.BeforeMapClass += OnBeforeMapClass;
            mapper.BeforeMapManyToOne += OnBeforeMapManyToOne;
            mapper.BeforeMapBag += OnBeforeMapBag;
            return mapper;
        }

        private static bool IsOpenedPerThreadSession()
        {
            return CurrentSessionContext.HasBind(factory);
        }

        /// <summary>
        /// Устанавливает правила маппинга коллекций.
        /// </summary>
        /// <param name="modelInspector">Интерфейс доступа к модели привязки.</param>
        /// <param name="member">Пусть к свойству.</param>
        /// <param name="propertyCustomizer">Интерфейс, позволяющий настроить правило маппинга коллекций.</param>
        private static void OnBeforeMapBag(IModelInspector modelInspector, PropertyPath member, IBagPropertiesMapper propertyCustomizer)
        {
            // Inverse means the child's many-to-one writes the foreign key. Adding to a bag alone
            // writes nothing. Only Persist cascades, never delete.
            propertyCustomizer.Lazy(CollectionLazy.Lazy);
            propertyCustomizer.Cascade(Cascade.Persist);
            propertyCustomizer.Inverse(true);
        }

        /// <summary>
        /// Устанавливает правила маппинга классов.
        /// </summary>
        /// <param name="modelInspector">Интерфейс доступа к модели привязки.</param>
        /// <param name="type">Тип класса.</param>
        /// <param name="classCustomizer">Интерфейс, позволяющий настроить правило маппинга классов.</param>
        private static void OnBeforeMapClass(IModelInspector modelInspector, Type type, IClassAttributesMapper classCustomizer)
        {
            classCustomizer.Id(map =>
            {
                // Native maps to an identity column on SQL Server. An id of 0 marks an entity as
                // not yet saved for SaveOrUpdate.
                map.Generator(Generators.Native);
                map.UnsavedValue(0);
            });
        }

        /// <summary>
        /// Устанавливает правила маппинга ссылок.
        /// </summary>
        /// <param name="modelInspector">Интерфейс доступа к модели привязки.</param>
        /// <param name="member">Пусть к свойству.</param>
        /// <param name="propertyCustomizer">Интерфейс, позволяющий настроить правило маппинга ссылок.</param>
        private static void OnBeforeMapManyToOne(IModelInspector modelInspector, PropertyPath member, IManyToOneMapper propertyCustomizer)
        {
            // References load as proxies and are never cascaded, so referenced entities must be
            // saved on their own. The column is not nullable.
            propertyCustomizer.Lazy(LazyRelation.Proxy);
            propertyCustomizer.Cascade(Cascade.None);
            propertyCustomizer.NotNullable(true);
        }

        /// <summary>
        /// Устанавливает параметры NHibernate.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        private static Configuration PrepareConfiguration(string connectionString)
        {
            if (config == null)
            {
                config = CreateConfiguration(connectionString);
                return config;
            }

            // On later calls only the connection string changes. Mapping and the resolved main
            // listener are kept from the first call.
            config.SetProperty("connection.connection_string", connectionString);

            return config;
        }

        #endregion
    }
}
