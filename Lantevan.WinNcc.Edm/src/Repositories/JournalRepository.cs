namespace Lantevan.WinNcc.Edm.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using Stubs.SqlServer;
    using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
    using EntityState = System.Data.Entity.EntityState;
    using System.Linq;
    using Contracts;
    using Contracts.Enumerations;
    using Contracts.Journal;
    using Core;
    using Dapper;
    using ExceptionHandling;
    using Helpers;
    using Journals;
    using Properties;
    using Unity;
    using NHibernate;

    /// <summary>
    /// Хранилище журнала
    /// </summary>
    public class JournalRepository : IJournalRepository, IDisposable
    {
        #region Private members
        private readonly IJournalDataContext context;
        private static readonly object createActionLock = new object();
        #endregion

        #region Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="JournalRepository"/> class. 
        /// </summary>
        /// <exception cref="ArgumentNullException"><paramref name="context"/> равен <see langword="null"/>.</exception>
        [InjectionConstructor]
        public JournalRepository(IJournalDataContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context", Resources.ContextIsNullExceptionMessage);
            }

            this.context = context;
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Строка подключения к БД журнала
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.ConnectionString"/>.
        /// </remarks>
        public string ConnectionString
        {
            get
            {
                // This returns the provider-level SQL string, not the entity string, and an empty
                // string when no connection exists.
                if (this.context != null && this.context.Connection != null)
                {
                    EntityConnectionStringBuilder entityConnectionStringBuilder = new EntityConnectionStringBuilder(this.context.Connection.ConnectionString);
                    return entityConnectionStringBuilder.ProviderConnectionString;
                }

                return string.Empty;
            }
        }
        #endregion

        #region Private properties

        /// <summary>
        /// Объект базы данных
        /// </summary>
        private JournalDataContext Context
        {
            get
            {
                // The cast fails at runtime if the injected context is some other implementation
                // of IJournalDataContext. Members that use Context require the concrete
                // JournalDataContext.
                return (JournalDataContext)this.context;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Добавление объекта в контекст.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.Add"/>.
        /// </remarks>
        public void Add(EntityObject instance)
        {
            if (instance == null)
            {
                return;
            }

            // An entity that is Unchanged, Modified or Deleted is ignored, so calling Add on one
            // already in the context has no effect. Added entities are passed to AddObject again.
            if (instance.EntityState == EntityState.Detached || instance.EntityState == EntityState.Added)
            {
                this.context.AddObject(this.context.GetQualifiedEntitySetName(instance.GetType()), instance);
            }
        }

        /// <summary>
        /// Подключение объекта к контексту.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.Attach"/>.
        /// </remarks>
        public void Attach(EntityObject instance)
        {
            if (instance == null)
            {
                return;
            }

            // Only detached entities are attached. Attaching an entity already tracked would
            // throw, so such calls are ignored.
            if (instance.EntityState == EntityState.Detached)
            {
                this.context.Attach(instance);
            }
        }

        /// <summary>
        /// Удаляет некорневые записи журнала действий
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.CleanAuditLogs"/>.
        /// </remarks>
        public void CleanAuditLogs(int countDaysStorage)
        {
            this.context.ClearActionRecords(countDaysStorage);
        }

        /// <summary>
        /// Удаляет записи журнала файлов-конвертов, старше заданной даты
        /// </summary>
        public void ClearEnvelopeJournal(DateTime date)
        {
            // The same 600-second value is used both as the connect timeout and as the command
            // timeout, because deleting old envelope rows may run far longer than the default 30
            // seconds.
            const int CommandTimeout = 600;
            // This opens a separate connection built from the "JournalDataContext" config entry,
            // independent of the context's own connection, so the procedure runs outside any
            // context transaction.
            using (var sqlConnection = GetConnection(CommandTimeout, "JournalDataContext"))
            {
                sqlConnection.Open();
                var sqlCommand = sqlConnection.CreateCommand();
                sqlCommand.CommandTimeout = CommandTimeout;
                sqlCommand.CommandType = CommandType.StoredProcedure;
                sqlCommand.CommandText = "[Journal].[usp_ClearEnvelopeRecords]";
                sqlCommand.Parameters.AddWithValue("@Date", date);
                sqlCommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Сброс ключа для подключения к БД.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.ClearKeys"/>.
        /// </remarks>
        public void ClearKeys()
        {
            // Each key is deleted and saved on its own, so a failure partway leaves the earlier
            // keys already removed. The RestoreDB markers are deleted only after every key is
            // gone. Because of this, IsNessesaryClearKeySet keeps returning true until a run
            // completes fully, and an interrupted clear is repeated.
            foreach (var key in this.Context.NetworkNodeKeysBinary.ToList())
            {
                context.DeleteObject(key);
                context.SaveChanges();
            }

            // Only RestoreDB markers are removed. Markers of other event types stay in the table.
            List<KcaToNcc> settings = this.Context.KcaToNcc.Where(i => i.EventTypeId == KcaEventType.RestoreDB).ToList();
            foreach (KcaToNcc setting in settings)
            {
                context.DeleteObject(setting);
            }

            context.SaveChanges();
        }

        /// <summary>
        /// Удаление ключа для конкретного узла.
        /// </summary>
        /// <param name="nodeId">
        /// Id узла, для которого необходимо удалить ключ.
        /// </param>
        public void ClearKeysForNode(int nodeId)
        {
            // SingleOrDefault throws if a node has more than one key row. It returns null when the
            // node has none, and in that case nothing is deleted.
            NetworkNodeKeysBinary key = this.Context.NetworkNodeKeysBinary.SingleOrDefault(i => i.NetworkNodeID == nodeId);
            if (key != null)
            {
                context.DeleteObject(key);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Создание объекта записи журнала действий.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.CreateActionRecord"/>
        /// </remarks>
        public ActionRecord CreateActionRecord(string accountName, string sourceName, string sourceIdentifier, DomainModel? sourceType, AuditEventType eventType, AuditEventState eventState, DateTime? eventTime,
            IEnumerable<ParticipantAuditData> participants = null)
        {
            var actionRecord = new ActionRecord(accountName, sourceName, sourceIdentifier, sourceType, eventType, eventState, eventTime);

            // The record is added before the participants and before the code is computed, so the
            // participants can reference it and the helper can see it among the pending Added
            // entries.
            this.Add(actionRecord);

            if (participants != null)
            {
                // The participant projection is lazy. The Participant objects are only constructed
                // while the loop below runs, once per enumeration.
                IEnumerable<Participant> actionParticipants = from participant in participants
                                                              select new Participant(actionRecord, string.Empty, participant.Name, participant.Identifier, participant.NetworkNumber, participant.ObjectType.ToString());
                foreach (Participant participant in actionParticipants)
                {
                    this.Add(participant);
                }
            }

            // The lock is static, so it serializes journal-code updates across every repository
            // instance in this process. Reading the counter row, computing the new code and saving
            // must happen as one step, or two concurrent records would both build on the same old
            // code and one update would be lost.
            lock (createActionLock)
            {
                var jsImito = new JournalImitoHelper(this);
                // This returns the first counter row or null. If the table is empty, null is
                // passed to Refresh and the Sign assignment below throws, so the table is expected
                // to hold a row before any record is created.
                var journalSign = this.GetTotalRecordCount();
                // StoreWins reloads the counter row from the database, discarding any cached
                // value. Without this, a long-lived context would compute the new code from a
                // value that another context or process has already moved past.
                this.Refresh(new[] { journalSign }); // получать каждый раз общее количество записей журнала
                var newImito = jsImito.CalculateImitoForNewRecords(actionRecord);
                journalSign.Sign = newImito;
                // This single Save persists the new record, its participants and the updated
                // counter together. A failure that the handler chooses not to rethrow leaves them
                // all unsaved in the context.
                this.Save();
            }

            return actionRecord;
        }

        /// <summary>
        /// Удаление объекта из контекста.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.Delete"/>.
        /// </remarks>
        public void Delete(EntityObject instance)
        {
            if (instance == null)
            {
                Core.WinNccLogger.WriteDebug("Не найден объект для удаления", "DomainLogic");
                return;
            }

            this.context.DeleteObject(instance);
        }

        /// <summary>
        /// Освобождает загруженные объекты и объекты, загружаемые из базы данных.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IDisposable.Dispose"/>.
        /// </remarks>
        public void Dispose()
        {
            this.context.Dispose();
        }

        /// <summary>
        /// Возвращает результаты запроса <paramref name="commandText"/> в виде проецируемых объектов <see cref="!:ObjectResult&lt;TElement&gt;"/>.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.ExecuteStoreQuery{TElement}(string,object[])"/>.
        /// </remarks>
        public ObjectResult<TElement> ExecuteStoreQuery<TElement>(string commandText, params object[] parameters)
        {
            return context.ExecuteStoreQuery<TElement>(commandText, parameters);
        }

        /// <summary>
        /// Возвращает журнал действий.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.GetActionJournals"/>.
        /// </remarks>
        public IEnumerable<ActionJournal> GetActionJournals()
        {
            return this.context.ActionJournal.ToArray();
        }

        /// <summary>
        /// Количество записей журнала действий
        /// </summary>
        /// <returns>Количество записей журнала действий</returns>
        public int GetActionRecordCount()
        {
            return this.context.ActionRecord.Count();
        }

        /// <summary>
        /// Возвращает записи журнала действий имеющих указанное состояние.
        /// </summary>
        public IEnumerable<ActionRecord> GetActionRecordsByState(EntityState state)
        {
            // This sees only entries tracked by this context, such as records added but not yet
            // saved, and does not query the database.
            return this.context.ObjectStateManager.GetObjectStateEntries(state).Select(e => e.Entity).OfType<ActionRecord>();
        }

        /// <summary>
        /// Возвращает записи журнала действий
        /// </summary>
        public IEnumerable<ActionRecord> GetAllActionRecords()
        {
            // This returns the uncached query, so each enumeration hits the database again.
            return this.context.ActionRecord;
        }

        /// <summary>
        /// Возвращает все имитовставки по записям журнала действий.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.GetAllActionRecordsImitos"/>
        /// </remarks>
        public IEnumerable<byte[]> GetAllActionRecordsImitos()
        {
            // The rows are grouped by event and ordered by event id, so the resulting sequence of
            // codes is stable between runs. Each group contributes the record's own code first,
            // then the non-null participant codes. For example, event 5 with participant codes
            // whose first four bytes read as 7 and 2 yields [event5Sign, sign2, sign7].
            var records = this.context.GetRecordsAndParticipantsSigns()
                .GroupBy(item => item.EventId)
                .OrderBy(item => item.Key)
                .ToArray();

            var signatures = new List<byte[]>();
            foreach (var item in records)
            {
                // Every row in a group carries the same event code, so the first row's value is
                // taken.
                signatures.Add(item.Select(x => x.EventSign).First());
                if (item.Any(x => x.ParticipantSign != null))
                {
                    // Participant codes are ordered by the integer read from their first four
                    // bytes. BitConverter throws if a code is shorter than four bytes. Codes with
                    // the same leading four bytes keep no defined relative order beyond that.
                    signatures.AddRange(item.Where(x => x.ParticipantSign != null).Select(x => x.ParticipantSign).OrderBy(x => BitConverter.ToInt32(x, 0)));
                }
            }
            return signatures;
        }

        /// <summary>
        /// Возвращает записи журнала файлов-конвертов
        /// </summary>
        public IEnumerable<EnvelopeRecord> GetAllEnvelopeRecords()
        {
            return this.Context.EnvelopeRecord;
        }

        /// <summary>
        /// Текущая культура журналирования
        /// </summary>
        public int GetCurrentCultureLCID()
        {
            const string Command =
                    @"SELECT [Value] FROM [Aux].[Settings] WHERE [Type] = N'Culture'";

            // First throws when there is no Culture setting, and Int32.Parse throws when its value
            // is not an integer LCID.
            var value = this.context.ExecuteStoreQuery<string>(Command).First();
            return Int32.Parse(value);
        }

        /// <summary>
        /// Возвращает запись журнала файла-конверта с указанным идентификатором или <see langword="null"/> , если запись с таким идентификатором не найдена.
        /// </summary>
        public EnvelopeJournal GetEnvelopeJournal(int id)
        {
            return this.Context.EnvelopeJournal.FirstOrDefault(x => x.Id == id);
        }

        public IEnumerable<EnvelopeJournal> GetEnvelopeJournals()
        {
            // The rows are loaded first and then sorted in memory, so DisplayName ordering follows
            // .NET string comparison rather than database collation.
            return this.Context.EnvelopeJournal.ToList().OrderBy(x => x.DisplayName).ToList();
        }

        /// <summary>
        /// Возвращает запись журнала файлов конвертов с указанными параметрами или <see langword="null"/> , если запись не найдена.
        /// </summary>
        public EnvelopeRecord GetEnvelopeRecord(string envelopeName)
        {
            return this.Context.EnvelopeRecord.FirstOrDefault(x => x.EnvelopeName == envelopeName);
        }

        /// <summary>
        /// Возвращает запись журнала файлов конвертов с указанным идентификатором или <see langword="null"/> , если запись не найден.
        /// </summary>
        public EnvelopeRecord GetEnvelopeRecord(int envelopeRecordId)
        {
            return this.Context.EnvelopeRecord.FirstOrDefault(x => x.Id == envelopeRecordId);
        }

        /// <summary>
        /// Возвращает запись журнала файлов конвертов с указанным транспортным именем или <see langword="null"/> , если запись не найден.
        /// </summary>
        public EnvelopeRecord GetEnvelopeRecordByTransportName(string transportName)
        {
            int recordId = this.GetEnvelopeRecordIdByTransportName(transportName);
            return this.Context.EnvelopeRecord.SingleOrDefault(x => x.Id == recordId);
        }

        /// <summary>
        /// Возвращает содержимое(вложенный конверт) по id
        /// </summary>
        public EnvelopeRecordContent GetEnvelopeRecordContent(int id)
        {
            return this.Context.EnvelopeRecordContent.FirstOrDefault(x => x.Id == id);
        }

        /// <summary>
        /// Возвращает содержимое(вложенный конверт) по id
        /// </summary>
        public IEnumerable<int> GetEnvelopeRecordContents(int envelopeRecordId)
        {
            return this.Context.EnvelopeRecordContent
                               .Where(x => x.EnvelopeRecordId == envelopeRecordId)
                               .Select(x => x.Id)
                               .ToList();
        }

        public int GetEnvelopeRecordIdByTransportName(string transportName)
        {
            const string Command = @"SELECT TOP 1 RequestEnvelopeRecordId FROM [Journal].[EnvelopeRecordEvent] WHERE TransportName = @TransportName";

            // This uses the context's store connection through Dapper, which opens and closes the
            // connection itself if it is closed.
            var query = this.GetDbConnection().Query<int>(Command, new { TransportName = transportName });
            // TOP 1 guarantees at most one row. When no event matches, this returns 0, and
            // GetEnvelopeRecordByTransportName then looks up record id 0.
            return query.SingleOrDefault();
        }

        public EnvelopeRecordType GetEnvelopeRecordType(int envelopeType)
        {
            return this.Context.EnvelopeRecordType.SingleOrDefault(x => x.Id == envelopeType);
        }

        /// <summary>
        /// Возвращает запись журнала действий по <see cref="ActionJournal.Id"/> id.
        /// </summary>
        public ActionJournal GetJournalById(int id)
        {
            object entity;
            // The result is null when no ActionJournal has this key. TryGetObjectByKey checks the
            // context cache before querying the store.
            this.context.TryGetObjectByKey(this.context.GetObjectKey(id, typeof(ActionJournal)), out entity);

            return entity as ActionJournal;
        }

        /// <summary>
        /// Запись ключа для узла в БД.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.GetKeyBinaryForNode"/>.
        /// </remarks>
        public NetworkNodeKeysBinary GetKeyBinaryForNode(int nodeId)
        {
            return this.Context.NetworkNodeKeysBinary.SingleOrDefault(i => i.NetworkNodeID == nodeId);
        }

        /// <summary>
        /// Возвращает запись журнала узлов сети по указанной информации об узле или <see langword="null"/> , если запись с таким идентификатором не найдена.
        /// </summary>
        public NetworkNodeRecord GetNetworkNodeRecord(NetworkNodeInfo networkNodeInfo)
        {
            // All five fields must match, and the Name comparison follows the database collation.
            return this.Context.NetworkNodeRecord.FirstOrDefault(x => x.InnerNetworkIdentifier == networkNodeInfo.InnerNetworkIdentifier &&
                                                                       x.NetworkNumber == networkNodeInfo.NetworkNumber &&
                                                                       x.CoordinatorNumber == networkNodeInfo.CoordinatorNumber &&
                                                                       x.NumberOnCoordinator == networkNodeInfo.NumberOnCoordinator &&
                                                                       x.Name == networkNodeInfo.Name);
        }

        /// <summary>
        /// Возвращает завкешированных участников.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.GetParticipants"/>.
        /// </remarks>
        public IEnumerable<Participant> GetParticipants(int actionRecordId)
        {
            // First throws when no record has this id.
            var action = this.context.ActionRecord.First(i => i.Id == actionRecordId);
            return action.Participant.ToArray();
        }

        /// <summary>
        /// Получает подключение БД журнала
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.GetSqlConnection"/>.
        /// </remarks>
        public SqlConnection GetSqlConnection()
        {
            return ((EntityConnection)this.context.Connection).StoreConnection as SqlConnection;
        }

        public CurrentRecordCount GetTotalRecordCount()
        {
            return this.context.CurrentRecordCount.FirstOrDefault();
        }

        /// <summary>
        /// Проверка, необходимо ли выполнить очистку ключа.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.IsNessesaryClearKeySet"/>.
        /// </remarks>
        public bool IsNessesaryClearKeySet()
        {
            // This returns true while any RestoreDB marker exists. ClearKeys removes those markers
            // as its last step.
            var any = this.Context.KcaToNcc.Any(i => i.EventTypeId == KcaEventType.RestoreDB);
            return any;
        }

        /// <summary>
        /// Перезагрузка моделей.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.Refresh"/>.
        /// </remarks>
        public void Refresh(IEnumerable<EntityObject> entities)
        {
            this.context.Refresh(RefreshMode.StoreWins, entities);
        }

        /// <summary>
        /// Сохранение изменений.
        /// </summary>
        /// <remarks>
        /// Подробнее <see cref="IJournalRepository.Save"/>.
        /// </remarks>
        public void Save()
        {
            try
            {
                this.context.SaveChanges();
            }
            catch (Exception ex)
            {
                // The exception is rethrown only if the handler says so. Otherwise the failure is
                // swallowed and the pending changes stay in the context.
                if (ExceptionHandlerHelper.HandleException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Метод получения DbConnection через механизм расширения Context
        /// </summary>
        private static SqlConnection GetConnection(int connectTimeout, string context)
        {
            var connstr = System.Configuration.ConfigurationManager.ConnectionStrings[context].ConnectionString;
            var cd = new EntityConnectionStringBuilder(connstr);
            // The entity connection string wraps the provider string, and only the inner SQL
            // string can open a SqlConnection.
            var sb = new SqlConnectionStringBuilder(cd.ProviderConnectionString) { ConnectTimeout = connectTimeout };
            var connectionString = sb.ToString();
            // Password is stripped from a copy of the connection string before it is logged. The
            // returned connection still uses the full string.
            var logBuilder = new SqlConnectionStringBuilder(connectionString);
            logBuilder.Remove("Password");
            Core.WinNccLogger.WriteDebug(string.Format("Connection : {0}", logBuilder), "Journal");
            return new SqlConnection(connectionString);
        }

        /// <summary>
        /// Метод получения IDbConnection через механизм расширения Context
        /// </summary>
        private IDbConnection GetDbConnection()
        {
            return ((EntityConnection)this.context.Connection).StoreConnection;
        }

        #endregion
    }
}
