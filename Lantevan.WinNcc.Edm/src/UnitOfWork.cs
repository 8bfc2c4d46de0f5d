using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;

using global::NHibernate;
using global::NHibernate.Engine;
using global::NHibernate.Linq;
using global::NHibernate.Persister.Entity;
using global::NHibernate.Proxy;

using Unity;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Представляет паттерн "Единица работы".
    /// </summary>
    public sealed class UnitOfWork : IDisposable, IUnitOfWork
    {
        #region Fields

        private readonly IEventsCache eventsCache;

        /// <summary>
        /// Resolved once per unit of work. They run in resolution order on every Flush.
        /// </summary>
        private readonly List<IStateManager2> stateManagers;

        /// <summary>
        /// Replaced by CreateWithoutEvents through an object initializer after the constructor has
        /// run.
        /// </summary>
        private IEventDataManager eventDataManager = new ContextEventDataManager();

        /// <summary>
        /// True only when this unit of work opened the session itself. It decides both Dispose and
        /// whether TransactionalFlush opens a transaction.
        /// </summary>
        private bool isOwnSession;

        private ISession session;

        #endregion

        #region Constructor and Destructor

        /// <summary>
        /// Инициализирует объект <see cref="UnitOfWork"/>.
        /// </summary>
        /// <param name="eventsCache">Кэш событий.</param>
        [InjectionConstructor]
        public UnitOfWork(IEventsCache eventsCache = null)
        {
            // Uses the thread's bound session when there is one, otherwise opens a session it
            // owns.
            AttachToSessionOrCreateNew();
            this.eventsCache = eventsCache ?? ServiceLocator.Current.Resolve<IEventsCache>();
            this.stateManagers = CreateStateManagers();
        }

        /// <summary>
        /// Инициализирует объект <see cref="UnitOfWork"/>.
        /// </summary>
        /// <param name="session">Сессия NHibernate.</param>
        public UnitOfWork(ISession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            this.AttachToSessionOrCreateNew(session);

            this.eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
            this.stateManagers = CreateStateManagers();
            this.eventDataManager = new ContextEventDataManager();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Сессия NHibernate, связанная с текущим объектом.
        /// </summary>
        internal ISession Session
        {
            get
            {
                return this.session;
            }
        }

        #endregion

        #region Properties

        private IPersistenceContext PersistenceContext
        {
            get
            {
                var sessionImplementor = this.session.GetSessionImplementation();
                var persistenceContext = sessionImplementor.PersistenceContext;

                return persistenceContext;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Создает единицу работы без событий.
        /// </summary>
        /// <returns>Созданный объект <see cref="UnitOfWork"/>.</returns>
        public static UnitOfWork CreateWithoutEvents()
        {
            // The constructor still resolves the events cache. Only the event data manager is
            // swapped afterwards.
            return new UnitOfWork(eventsCache: null) { eventDataManager = new FakeEventDataManager() };
        }

        /// <summary>
        /// Открывает сессию.
        /// </summary>
        public static NHibernate.Utils.SessionScope Open()
        {
            ISession session = SessionFactory.OpenPerThreadSession();
            return new SessionScope(session);
        }

        /// <summary>
        /// Открывает сессию в области транзакции.
        /// </summary>
        public static TransactionalSessionScope OpenInTransaction(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            ISession session = SessionFactory.OpenPerThreadSession();
            return new TransactionalSessionScope(session, isolationLevel);
        }

        public void AddEventsToCache(IEnumerable<BaseEventData> eventData)
        {
            this.eventsCache.Add(eventData);
        }

        /// <summary>
        /// Присоединяет объект к сессии.
        /// </summary>
        /// <param name="entity">Объект, который необходимо присоединить к текущей сессии.</param>
        public void Attach(EntityKeyObject entity)
        {
            // Registers the entity as Loaded with its current values as the loaded state, without
            // reading the database. A flush therefore sees no change until the entity is modified
            // again.
            IEntityPersister persister = this.session.GetSessionImplementation().GetEntityPersister(NHibernateProxyHelper.GuessClass(entity).FullName, entity);
            object[] propertyValues = persister.GetPropertyValues(entity);
            object identifier = persister.GetIdentifier(entity);
            this.session.GetSessionImplementation().PersistenceContext.AddEntry(entity, Status.Loaded, propertyValues, null, identifier, null, LockMode.None, true, persister, true, false);
        }

        public List<INccEntity2> GetChangedObjects()
        {
            // Keeps only entities whose state entry is added, modified or critically modified.
            // Other entries and non-INccEntity2 objects are dropped.
            return
                this.PersistenceContext.EntityEntries.Values.OfType<EntityEntry>()
                    .ToList()
                    .Select(x => this.PersistenceContext.GetEntity(x.EntityKey))
                    .OfType<INccEntity2>()
                    .Where(IsEntityAddedOrModified)
                    .ToList();
        }

        /// <summary>
        /// Получает ссылку на соединение.
        /// </summary>
        public IDbConnection GetConnection()
        {
            return this.session.Connection;
        }

        #endregion

        #region Implemented Interfaces

        #region IDisposable

        /// <summary>
        /// Закрывает сессию NHibernate.
        /// </summary>
        public void Dispose()
        {
            // A borrowed session, whether bound to the thread or passed in, is left open for its
            // owner to close.
            if (this.isOwnSession)
            {
                this.session.Dispose();
            }
        }

        #endregion

        #region IUnitOfWork

        /// <summary>
        /// Сбрасывает изменения во внутренние объекты БД. 
        /// <remarks>Использовать внутри открытой транзакции.</remarks>
        /// </summary>
        public void Commit()
        {
            Flush();
        }

        #endregion

        #endregion

        #region Methods

        /// <summary>
        /// Чистит сессию.
        /// </summary>
        internal void Clear()
        {
            this.eventDataManager.ClearContext();
            this.session.Clear();
        }

        /// <summary>
        /// Создает экземпляр <see cref="ICriteria" /> для заданного типа.
        /// </summary>
        /// <param name="persistentClass">Тип сущности.</param>
        /// <returns>Объект <see cref="ICriteria" />.</returns>
        internal ICriteria CreateCriteria(Type persistentClass)
        {
            return this.session.CreateCriteria(persistentClass);
        }

        /// <summary>
        /// Создает экземпляр <see cref="ICriteria" /> для заданного типа.
        /// </summary>
        /// <param name="persistentClass">Тип сущности.</param>
        /// <param name="alias">Псевдоним.</param>
        /// <returns>Объект <see cref="ICriteria" />.</returns>
        internal ICriteria CreateCriteria(Type persistentClass, string alias)
        {
            return this.session.CreateCriteria(persistentClass, alias);
        }

        /// <summary>
        /// Создает экземпляр <see cref="ICriteria" /> для заданного класса.
        /// </summary>
        /// <typeparam name="T">Тип сущности.</typeparam>
        /// <returns>Объект <see cref="ICriteria" />.</returns>
        internal ICriteria CreateCriteria<T>()
            where T : EntityKeyObject
        {
            return this.session.CreateCriteria<T>();
        }

        /// <summary>
        /// Создает экземпляр <see cref="ICriteria" /> для заданного класса.
        /// </summary>
        /// <typeparam name="T">Тип сущности.</typeparam>
        /// <param name="alias">Псевдоним.</param>
        /// <returns>Объект <see cref="ICriteria" />.</returns>
        internal ICriteria CreateCriteria<T>(string alias)
            where T : EntityKeyObject
        {
            return this.session.CreateCriteria<T>(alias);
        }

        /// <summary>
        /// Создает экземпляр SQL-запроса.
        /// </summary>
        /// <param name="query">Строка запроса.</param>
        /// <returns>Экземпляр <see cref="ISQLQuery" />.</returns>
        internal ISQLQuery CreateSqlQuery(string query)
        {
            return this.session.CreateSQLQuery(query);
        }

        /// <summary>
        /// Удаляет объект из текущей сессии. При последующей синхронизации после выполнения опреации делает строку в базе удаленной.
        /// <remarks>Указанная сущность должна присутствовать в текущей сессии, иначе выбросит сообщение об ошибке.
        /// Метод изначально задумывался только для операции удаления, но может быть использован для других целей.
        /// После выполнения сохранения вернет id объекта в значение по умолчанию.
        /// Данный метод генерирует событие в загрузчике.</remarks>
        /// </summary>
        /// <param name="entity">Объект, который необходимо удалить из сессии.</param>
        internal void Delete<T>(T entity) where T : EntityKeyObject
        {
            this.session.Delete(entity);
        }

        /// <summary>
        /// Открепляет объект от сессии.
        /// </summary>
        /// <param name="obj">Откреляемый объект.</param>
        internal void Evict(object obj)
        {
            if (this.session.Contains(obj))
            {
                this.session.Evict(obj);
            }
        }

        /// <summary>
        /// Выполняет сохранение изменений связанных с используемой сессией в БД.
        /// <remarks>Генерирует также и события при добавлении объекта.</remarks>
        /// </summary>
        internal void Flush()
        {
            // The Guid must change before the first flush so that it is written in the same update
            // as the other changes.
            this.ChangeGuidForNetworkObjects();
            this.InternalFlush();
            // State managers see the flushed state and may change entities further. The second
            // flush writes those changes.
            this.CallStateManagers();
            this.CallStateManagersPostProcessing();
            this.InternalFlush();
            // Events are handed to the cache only after both flushes succeed. If an exception is
            // thrown earlier, nothing is cached and the context is not cleared.
            this.eventsCache.Add(this.eventDataManager.GetEventsData());
            this.eventDataManager.ClearContext();
        }

        /// <summary>
        /// Возвращает объект из БД по его идентификатору.
        /// </summary>
        /// <typeparam name="T">Тип объекта для возвращения.</typeparam>
        /// <param name="entityName">Имя объекта.</param>
        /// <param name="id">Идентификатор объекта в БД.</param>
        /// <returns>Объект заданного по его идентификатору.</returns>
        internal T Get<T>(string entityName, int id)
        {
            var entity = this.session.Get(entityName, id);
            // The cast throws when the loaded entity is not a T.
            return (T)entity;
        }

        /// <summary>
        ///     Возвращает объект из БД.
        /// </summary>
        /// <typeparam name="T">Тип объекта для возвращения.</typeparam>
        /// <param name="id">Идентификатор объекта в БД.</param>
        /// <returns>Объект по заданному <see name="id" />.</returns>
        internal T Get<T>(int id)
        {
            return this.session.Get<T>(id);
        }

        /// <summary>
        /// Возвращает объект по переданному id.
        /// </summary>
        /// <param name="id">Id объекта.</param>
        /// <param name="type">Тип объекта.</param>
        /// <returns>Объект с данным id.</returns>
        internal object GetById(int id, Type type)
        {
            return this.session.Get(type, id);
        }

        /// <summary>
        /// Возвращает объект из БД в загрузочном виде.
        /// </summary>
        /// <typeparam name="T">Тип объекта для возвращения.</typeparam>
        /// <param name="id">Идентификатор объекта в БД.</param>
        /// <returns>Объект заданного типа с указанным идентификатором.</returns>
        internal T Load<T>(int id)
        {
            // Returns a proxy without querying. A missing row surfaces only when the proxy is
            // first used.
            return this.session.Load<T>(id);
        }

        /// <summary>
        ///     Выполняет запрос к базе данных используя DML.
        /// </summary>
        /// <typeparam name="T">Тип объекта для возвращения.</typeparam>
        /// <returns>Полученный объект.</returns>
        internal IQueryable<T> Query<T>()
        {
            return this.session.Query<T>();
        }

        /// <summary>
        ///     Перезагружает данные объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="entity">Объект, данные которого необходимо перезагрузить.</param>
        internal void Refresh<T>(T entity)
        {
            this.session.Refresh(entity);
        }

        /// <summary>
        /// Перезагружает данные переданной коллекции объекта.
        /// </summary>
        /// <typeparam name="T">Тип объекта.</typeparam>
        /// <param name="entityList">Коллекция объекта, данные которого необходимо перезагрузить.</param>
        internal void Refresh<T>(IEnumerable<T> entityList)
        {
            foreach (T entity in entityList)
            {
                this.session.Refresh(entity);
            }
        }

        /// <summary>
        /// Открепляет списки объектов от сессии.
        /// </summary>
        /// <param name="entities">Объекты, которые необходимо открепить от сессии.</param>
        internal void Evict<T>(params T[] entities) where T : EntityKeyObject
        {
            foreach (T entity in entities)
            {
                this.session.Evict(entity);
            }
        }

        /// <summary>
        /// Сохраняет объект в БД.
        /// </summary>
        /// <param name="entity">Сущность для сохранения.</param>
        /// <remarks>В некоторых случаях генерирует событие.</remarks>
        internal void Save<T>(T entity) where T : EntityKeyObject
        {
            this.session.Save(entity);
        }

        /// <summary>
        /// Сохраняет или обновляет сущность.
        /// </summary>
        /// <typeparam name="T">Тип сущности для обновления/сохранения.</typeparam>
        /// <param name="entity">Сущность для сохранения.</param>
        internal void SaveOrUpdate<T>(T entity)
            where T : EntityKeyObject
        {
            this.session.SaveOrUpdate(entity);
        }

        /// <summary>
        ///     Выполняет транзакционное сохранение внесенных в сессию изменений.
        /// </summary>
        /// <param name="isolationLevel">Уровень изоляции сессии.</param>
        internal void TransactionalFlush(IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
        {
            // Если сессия была создана извне, то транзакцию мы не трогаем.
            if (!this.isOwnSession || System.Transactions.Transaction.Current != null)
            {
                this.Flush();
            }
            else
            {
                // If Flush throws, the transaction is disposed without Commit and rolled back.
                using (ITransaction transaction = this.session.BeginTransaction(isolationLevel))
                {
                    this.Flush();
                    transaction.Commit();
                }
            }
        }

        private static List<IStateManager2> CreateStateManagers()
        {
            // Every registered IStateManager2 is used. An empty registration simply skips both
            // state-manager steps.
            return ServiceLocator.Current.Resolve<IEnumerable<IStateManager2>>().ToList();
        }

        private static bool IsEntityAddedOrModified(INccEntity2 x)
        {
            return x.EntityStateEntry.EventType == DomainEventType.Added || x.EntityStateEntry.EventType == DomainEventType.Modified || x.EntityStateEntry.EventType == DomainEventType.Modified;
        }

        private void AttachToSessionOrCreateNew(ISession externalSession = null)
        {
            if (externalSession != null)
            {
                this.session = externalSession;
                this.isOwnSession = false;
                return;
            }

            ISession currentSession = SessionFactory.Current;

            if (currentSession != null)
            {
                this.session = currentSession;
                this.isOwnSession = false;
            }
            else
            {
                this.session = SessionFactory.OpenSession();
                this.isOwnSession = true;
            }
        }

        private void CallStateManagers()
        {
            foreach (IStateManager2 stateManager in this.stateManagers)
            {
                stateManager.ProcessChanges(this);
            }
        }

        private void CallStateManagersPostProcessing()
        {
            foreach (IStateManager2 stateManager in this.stateManagers.Where(sm => sm.HasPostSaveHandlers))
            {
                stateManager.ProcessPostSaveHandlers(this);
            }
        }

        private void ChangeGuidForNetworkObjects()
        {
            var sessionImpl = this.session.GetSessionImplementation();
            foreach (object key in sessionImpl.PersistenceContext.EntityEntries.Keys)
            {
                var networkObject = key as NetworkObject;
                if (networkObject != null)
                {
                    var entityEntry = (EntityEntry)sessionImpl.PersistenceContext.EntityEntries[key];
                    // Deleted, gone, newly added and never-loaded entries are skipped. Only loaded
                    // objects that changed get a new Guid.
                    if (entityEntry.Status != Status.Deleted && entityEntry.Status != Status.Gone
                        && entityEntry.LoadedState != null
                        && networkObject.EntityStateEntry.EventType != DomainEventType.Added)
                    {
                        object[] oldState = entityEntry.LoadedState;
                        object[] currentState = entityEntry.Persister.GetPropertyValues(key);
                        // NHibernate returns null here when no property differs, so unchanged
                        // objects are left alone.
                        int[] dirtyProperties = entityEntry.Persister.FindDirty(currentState, oldState, key, sessionImpl);
                        // This is -1 when the persister has no Guid property. The single-Guid
                        // check then never matches, and any change renews the Guid.
                        int guidPropertyIndex = Array.IndexOf(entityEntry.Persister.PropertyNames, "Guid");
                        // A change to Guid alone is logged as unexpected but not renewed.
                        if (dirtyProperties != null && dirtyProperties.Count() == 1
                            && dirtyProperties.Single() == guidPropertyIndex)
                        {
                            string logMessage = string.Format(
                                CultureInfo.InvariantCulture,
                                "В объекте {0} с id={1} изменилось только свойство Guid.",
                                networkObject.GetRealType(),
                                networkObject.Id.ToString(CultureInfo.InvariantCulture));
                            WinNccLogger.WriteError(logMessage, "UnexpectedError");
                        }

                        // If the Guid was already changed in this session, it is kept. Otherwise
                        // any other change gets a fresh Guid.
                        if (dirtyProperties != null && !dirtyProperties.Contains(guidPropertyIndex))
                        {
                            networkObject.Guid = Guid.NewGuid();
                        }
                    }
                }
            }
        }

        private void InternalFlush()
        {
            // Entities are passed in both before and after the session flush, so entries that
            // appear during the flush are also reported. AddEvent may see the same entity twice.
            this.PushEntitiesToEventDataManager();
            this.session.Flush();
            this.PushEntitiesToEventDataManager();
        }

        private void PushEntitiesToEventDataManager()
        {
            // Only INccEntity2 entries produce events. Other mapped objects are ignored.
            var newEntities = this.PersistenceContext.EntityEntries.Keys.OfType<INccEntity2>();

            foreach (INccEntity2 entity in newEntities)
            {
                this.eventDataManager.AddEvent(entity);
            }
        }

        #endregion
    }
}
