namespace Lantevan.WinNcc.Edm.Repositories
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Entity;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using Stubs.SqlServer;
    using EntityState = System.Data.Entity.EntityState;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Edm.Journals;

    /// <summary>
    /// Journal repository; it holds a connection and must be disposed.
    /// </summary>
    public interface IJournalRepository : IDisposable
    {
        #region Свойства

        /// <summary>
        /// Строка подключения
        /// </summary>
        string ConnectionString { get; }

        #endregion

        #region Методы

        void Add(EntityObject instance);

        /// <summary>
        /// Attaches an existing record without marking it as new.
        /// </summary>
        void Attach(EntityObject instance);

        /// <summary>
        /// Методы проверяют журналы на наличие единиц, время создания которых превышает срок хранения, и очищает их, если таковые найдены.
        /// Все операции оборачивается в транзакцию
        /// </summary>
        /// <param name="countDaysStorage">Количество дней хранения записей журнала аудита в базе данных.</param>
        void CleanAuditLogs(int countDaysStorage);

        /// <summary>
        /// Метод на сервере БД выполняет очистку журнала неотправленных конвертов.
        /// Операция обернута в транзакцию
        /// </summary>
        /// <param name="date">Дата, по которой будет удаление,
        /// в БД будут удаляться записи с датой меньшей указанной.
        /// Параметр соответствует времениСоздания Журнала неотправленных конвертов</param>
        void ClearEnvelopeJournal(DateTime date);

        /// <summary>
        /// Метод на сервере БД выполняет очистку журнала неотправленных ключей.
        /// Операция обернута в транзакцию
        /// </summary>
        void ClearKeys();

        /// <summary>
        /// Метод на сервере БД выполняет очистку журнала неотправленных ключей для указанного узла.
        /// Операция обернута в транзакцию
        /// </summary>
        void ClearKeysForNode(int nodeId);

        /// <summary>
        /// participants defaults to null, meaning the record has no participants.
        /// </summary>
        ActionRecord CreateActionRecord(
            string accountName,
            string sourceName,
            string sourceIdentifier,
            DomainModel? sourceType,
            AuditEventType eventType,
            AuditEventState eventState,
            DateTime? eventTime,
            IEnumerable<ParticipantAuditData> participants = null);

        /// <summary>
        /// Removal is registered only; Save writes it.
        /// </summary>
        void Delete(EntityObject instance);
        ObjectResult<TElement> ExecuteStoreQuery<TElement>(string commandText, params object[] parameters);

        IEnumerable<ActionJournal> GetActionJournals();

        int GetActionRecordCount();

        IEnumerable<ActionRecord> GetActionRecordsByState(EntityState state);

        IEnumerable<ActionRecord> GetAllActionRecords();

        /// <summary>
        /// Returns the integrity values of all action records, for checking that the journal is
        /// intact.
        /// </summary>
        IEnumerable<byte[]> GetAllActionRecordsImitos();

        IEnumerable<EnvelopeRecord> GetAllEnvelopeRecords();

        /// <summary>
        /// LCID of the culture, used for localised journal data.
        /// </summary>
        int GetCurrentCultureLCID();

        EnvelopeJournal GetEnvelopeJournal(int id);

        IEnumerable<EnvelopeJournal> GetEnvelopeJournals();

        /// <summary>
        /// Envelope names and transport names are separate keys; use the lookup that matches the
        /// name you hold.
        /// </summary>
        EnvelopeRecord GetEnvelopeRecord(string envelopeName);
        
        EnvelopeRecord GetEnvelopeRecord(int envelopeRecordId);

        EnvelopeRecord GetEnvelopeRecordByTransportName(string transportName);

        EnvelopeRecordContent GetEnvelopeRecordContent(int id);

        /// <summary>
        /// Returns only content identifiers; load each content with GetEnvelopeRecordContent.
        /// </summary>
        IEnumerable<int> GetEnvelopeRecordContents(int envelopeRecordId);

        /// <summary>
        /// Lookup by transport name that returns the Id without loading the record.
        /// </summary>
        int GetEnvelopeRecordIdByTransportName(string transportName);

        EnvelopeRecordType GetEnvelopeRecordType(int envelopeType);

        ActionJournal GetJournalById(int id);

        NetworkNodeKeysBinary GetKeyBinaryForNode(int nodeId);

        NetworkNodeRecord GetNetworkNodeRecord(NHibernate.NetworkNodeInfo networkNodeInfo);

        IEnumerable<Participant> GetParticipants(int actionRecordId);

        /// <summary>
        /// The caller must close the connection returned here.
        /// </summary>
        SqlConnection GetSqlConnection();

        CurrentRecordCount GetTotalRecordCount();

        /// <summary>
        /// True when the unsent-keys journal needs clearing, for example by ClearKeys.
        /// </summary>
        bool IsNessesaryClearKeySet();

        void Refresh(IEnumerable<EntityObject> entities);

        /// <summary>
        /// Writes all changes added, attached or deleted since the last save.
        /// </summary>
        void Save();

        #endregion
    }
}
