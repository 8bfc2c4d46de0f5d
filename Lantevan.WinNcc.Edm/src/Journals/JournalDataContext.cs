namespace Lantevan.WinNcc.Edm.Journals {
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.EntityClient;
    using System.Data.Entity.Core.Objects;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.ExceptionHandling;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.KcaIntegration;

    public class JournalDataContext : ObjectContext, IJournalDataContext {

        /// <summary>
        /// Версия EDM необходимая для правильной работы.
        /// </summary>
        private const int MajorEdmVersion = 9;

        /// <summary>
        /// Используется для синхронизации определения версии БД журналов.
        /// </summary>
        private static readonly object Locker = new object();

        /// <summary>
        /// Определяет совпадение версии БД журналов с EDM. True, если версии БД журналов и EDM совпадают.
        /// </summary>
        private static bool isContextConsistenceWithDataBase = false;
        
        #region Явные реализации свойств

        /// <summary>
        /// Событие, возникающее при сохранении изменений контекста.
        /// </summary>
        event EventHandler IObjectContext.SavingChanges
        {
            // This explicit implementation forwards IObjectContext subscribers to the
            // ObjectContext event, so handlers added through the interface see the same saves as
            // handlers added directly.
            add
            {
                base.SavingChanges += value;
            }
            remove
            {
                // Removing a handler works only with the same delegate instance that was added, as
                // with any event.
                base.SavingChanges -= value;
            }
        }

        #endregion

        #region Связанные с контекстом методы

        /// <summary>
        /// Проверяет соответствие версии базы данных журналов с используемой версией EDM.
        /// </summary>
        private void CheckDataBaseVersion()
        {
            // Получение версии БД из таблицы Internals
            var internalVersionInfo = Internals
                .OrderByDescending(i => i.Id)
                .FirstOrDefault();

            if (internalVersionInfo == null)
            {
                // The flag is reset before throwing so that a later context retries the check
                // instead of trusting an earlier success.
                isContextConsistenceWithDataBase = false;
                throw new DataStorageException(Properties.Resources.DatabaseVersionNotExists);
            }

            // Both versions are written to the log before the comparison, so the values are
            // recorded even when the check throws.
            WinNccLogger.WriteInformation(String.Format("Версия базы данных журналов: {0}.{1}",
                internalVersionInfo.MajorDbVersion, internalVersionInfo.MinorDbVersion),
                "Information about Versions");

            WinNccLogger.WriteInformation(String.Format("Версия EDM: {0}", MajorEdmVersion),
                "Information about Versions");

            // Only the major version is compared; the minor part is just logged. For example, with
            // MajorEdmVersion 9, a database at 9.3 is accepted and one at 10.0 or 8.5 is rejected,
            // whatever the minor number.
            if (internalVersionInfo.MajorDbVersion != MajorEdmVersion)
            {
                // This reset is for the same reason: a mismatch must never leave the shared flag
                // set to true.
                isContextConsistenceWithDataBase = false;
                throw new DataStorageException(String.Format(Properties.Resources.WrongJournalDBVersion,
                    MajorEdmVersion, internalVersionInfo.MajorDbVersion, internalVersionInfo.MinorDbVersion));
            }

            // This is reached only when a version row exists and its major version equals
            // MajorEdmVersion.
            isContextConsistenceWithDataBase = true;
        }

        /// <summary>
        /// Определяет действия 
        /// выполняющиеся после создания контекста.
        /// </summary>
        private void OnContextCreated()
        {
            try
            {
                // The lock keeps concurrent constructors from running the version query at the
                // same time and from reading the shared flag while another thread is writing it.
                lock (Locker)
                {
                    // увеличение таймаута выполнения запросов
                    this.CommandTimeout = 120;

                    // The flag is static, so the version check runs only until one context in the
                    // process passes it. After that, every new context skips the query for the
                    // rest of the process lifetime. A failed check leaves the flag false, so the
                    // next context checks again.
                    if (!isContextConsistenceWithDataBase)
                    {
                        CheckDataBaseVersion();
                    }
                }
            }
            catch (Exception e)
            {
                // A version failure is thrown again only when the handler asks for it. Otherwise
                // the constructor finishes normally, and the caller gets a context whose database
                // version was not confirmed.
                if (ExceptionHandlerHelper.HandleException(e))
                    throw;
            }
        }

        #endregion

        #region Constructors
    
        /// <summary>
        /// Uses the connection string named JournalDataContext from the configuration file. Every
        /// constructor also runs the version check, so creating a context can query the database
        /// and can throw.
        /// </summary>
        public JournalDataContext() : 
                base("name=JournalDataContext", "JournalDataContext")
        {
            // Lazy loading lets navigation properties such as EventGroup.EventType load related
            // rows on first access, as long as the context is still alive.
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// connectionString must be an Entity Framework connection string that carries the model
        /// metadata as well as the provider connection.
        /// </summary>
        public JournalDataContext(string connectionString) : 
                base(connectionString, "JournalDataContext")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }
    
        /// <summary>
        /// The context is built on the given connection. Construction still runs the version query
        /// over that connection.
        /// </summary>
        public JournalDataContext(EntityConnection connection) : 
                base(connection, "JournalDataContext")
        {
            this.ContextOptions.LazyLoadingEnabled = true;
            OnContextCreated();
        }

        #endregion

        #region ObjectSet Properties
    
        public ObjectSet<Internals> Internals
        {
            get
            {
                // Each set is created on first access and then reused for the lifetime of this
                // context. The string must match the entity set name in the model, or the call
                // fails at run time.
                if ((_Internals == null))
                {
                    _Internals = base.CreateObjectSet<Internals>("Internals");
                }
                return _Internals;
            }
        }
        private ObjectSet<Internals> _Internals;
    
        public ObjectSet<ActionJournal> ActionJournal
        {
            get
            {
                if ((_ActionJournal == null))
                {
                    _ActionJournal = base.CreateObjectSet<ActionJournal>("ActionJournal");
                }
                return _ActionJournal;
            }
        }
        private ObjectSet<ActionJournal> _ActionJournal;
    
        public ObjectSet<ActionRecord> ActionRecord
        {
            get
            {
                if ((_ActionRecord == null))
                {
                    _ActionRecord = base.CreateObjectSet<ActionRecord>("ActionRecord");
                }
                return _ActionRecord;
            }
        }
        private ObjectSet<ActionRecord> _ActionRecord;
    
        public ObjectSet<CurrentRecordCount> CurrentRecordCount
        {
            get
            {
                if ((_CurrentRecordCount == null))
                {
                    _CurrentRecordCount = base.CreateObjectSet<CurrentRecordCount>("CurrentRecordCount");
                }
                return _CurrentRecordCount;
            }
        }
        private ObjectSet<CurrentRecordCount> _CurrentRecordCount;
    
        public ObjectSet<EventGroup> EventGroup
        {
            get
            {
                if ((_EventGroup == null))
                {
                    _EventGroup = base.CreateObjectSet<EventGroup>("EventGroup");
                }
                return _EventGroup;
            }
        }
        private ObjectSet<EventGroup> _EventGroup;
    
        public ObjectSet<EventType> EventType
        {
            get
            {
                if ((_EventType == null))
                {
                    _EventType = base.CreateObjectSet<EventType>("EventType");
                }
                return _EventType;
            }
        }
        private ObjectSet<EventType> _EventType;
    
        public ObjectSet<Participant> Participant
        {
            get
            {
                if ((_Participant == null))
                {
                    _Participant = base.CreateObjectSet<Participant>("Participant");
                }
                return _Participant;
            }
        }
        private ObjectSet<Participant> _Participant;
    
        public ObjectSet<EventState> EventState
        {
            get
            {
                if ((_EventState == null))
                {
                    _EventState = base.CreateObjectSet<EventState>("EventState");
                }
                return _EventState;
            }
        }
        private ObjectSet<EventState> _EventState;
    
        public ObjectSet<KcaToNcc> KcaToNcc
        {
            get
            {
                if ((_KcaToNcc == null))
                {
                    _KcaToNcc = base.CreateObjectSet<KcaToNcc>("KcaToNcc");
                }
                return _KcaToNcc;
            }
        }
        private ObjectSet<KcaToNcc> _KcaToNcc;
    
        public ObjectSet<EnvelopeJournal> EnvelopeJournal
        {
            get
            {
                if ((_EnvelopeJournal == null))
                {
                    _EnvelopeJournal = base.CreateObjectSet<EnvelopeJournal>("EnvelopeJournal");
                }
                return _EnvelopeJournal;
            }
        }
        private ObjectSet<EnvelopeJournal> _EnvelopeJournal;
    
        public ObjectSet<EnvelopeRecord> EnvelopeRecord
        {
            get
            {
                if ((_EnvelopeRecord == null))
                {
                    _EnvelopeRecord = base.CreateObjectSet<EnvelopeRecord>("EnvelopeRecord");
                }
                return _EnvelopeRecord;
            }
        }
        private ObjectSet<EnvelopeRecord> _EnvelopeRecord;
    
        public ObjectSet<EnvelopeRecordContent> EnvelopeRecordContent
        {
            get
            {
                if ((_EnvelopeRecordContent == null))
                {
                    _EnvelopeRecordContent = base.CreateObjectSet<EnvelopeRecordContent>("EnvelopeRecordContent");
                }
                return _EnvelopeRecordContent;
            }
        }
        private ObjectSet<EnvelopeRecordContent> _EnvelopeRecordContent;
    
        public ObjectSet<EnvelopeRecordEvent> EnvelopeRecordEvent
        {
            get
            {
                if ((_EnvelopeRecordEvent == null))
                {
                    _EnvelopeRecordEvent = base.CreateObjectSet<EnvelopeRecordEvent>("EnvelopeRecordEvent");
                }
                return _EnvelopeRecordEvent;
            }
        }
        private ObjectSet<EnvelopeRecordEvent> _EnvelopeRecordEvent;
    
        public ObjectSet<EnvelopeRecordEventStatus> EnvelopeRecordEventStatus
        {
            get
            {
                if ((_EnvelopeRecordEventStatus == null))
                {
                    _EnvelopeRecordEventStatus = base.CreateObjectSet<EnvelopeRecordEventStatus>("EnvelopeRecordEventStatus");
                }
                return _EnvelopeRecordEventStatus;
            }
        }
        private ObjectSet<EnvelopeRecordEventStatus> _EnvelopeRecordEventStatus;
    
        public ObjectSet<EnvelopeRecordType> EnvelopeRecordType
        {
            get
            {
                if ((_EnvelopeRecordType == null))
                {
                    _EnvelopeRecordType = base.CreateObjectSet<EnvelopeRecordType>("EnvelopeRecordType");
                }
                return _EnvelopeRecordType;
            }
        }
        private ObjectSet<EnvelopeRecordType> _EnvelopeRecordType;
    
        public ObjectSet<NetworkNodeRecord> NetworkNodeRecord
        {
            get
            {
                if ((_NetworkNodeRecord == null))
                {
                    _NetworkNodeRecord = base.CreateObjectSet<NetworkNodeRecord>("NetworkNodeRecord");
                }
                return _NetworkNodeRecord;
            }
        }
        private ObjectSet<NetworkNodeRecord> _NetworkNodeRecord;
    
        public ObjectSet<NetworkNodeKeysBinary> NetworkNodeKeysBinary
        {
            get
            {
                if ((_NetworkNodeKeysBinary == null))
                {
                    _NetworkNodeKeysBinary = base.CreateObjectSet<NetworkNodeKeysBinary>("NetworkNodeKeysBinary");
                }
                return _NetworkNodeKeysBinary;
            }
        }
        private ObjectSet<NetworkNodeKeysBinary> _NetworkNodeKeysBinary;

        #endregion

        #region AddTo Methods
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Internals EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToInternals(Internals internals)
        {
            // Passing the entity set name adds the object to this context in the Added state. It
            // is inserted on the next SaveChanges.
            base.AddObject("Internals", internals);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ActionJournal EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToActionJournal(ActionJournal actionJournal)
        {
            base.AddObject("ActionJournal", actionJournal);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the ActionRecord EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToActionRecord(ActionRecord actionRecord)
        {
            base.AddObject("ActionRecord", actionRecord);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the CurrentRecordCount EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToCurrentRecordCount(CurrentRecordCount currentRecordCount)
        {
            base.AddObject("CurrentRecordCount", currentRecordCount);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the EventGroup EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventGroup(EventGroup eventGroup)
        {
            base.AddObject("EventGroup", eventGroup);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EventType EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventType(EventType eventType)
        {
            base.AddObject("EventType", eventType);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the Participant EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToParticipant(Participant participant)
        {
            base.AddObject("Participant", participant);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EventState EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEventState(EventState eventState)
        {
            base.AddObject("EventState", eventState);
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the KcaToNcc EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToKcaToNcc(KcaToNcc kcaToNcc)
        {
            base.AddObject("KcaToNcc", kcaToNcc);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeJournal EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeJournal(EnvelopeJournal envelopeJournal)
        {
            base.AddObject("EnvelopeJournal", envelopeJournal);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeRecord EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeRecord(EnvelopeRecord envelopeRecord)
        {
            base.AddObject("EnvelopeRecord", envelopeRecord);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeRecordContent EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeRecordContent(EnvelopeRecordContent envelopeRecordContent)
        {
            base.AddObject("EnvelopeRecordContent", envelopeRecordContent);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeRecordEvent EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeRecordEvent(EnvelopeRecordEvent envelopeRecordEvent)
        {
            base.AddObject("EnvelopeRecordEvent", envelopeRecordEvent);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeRecordEventStatus EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeRecordEventStatus(EnvelopeRecordEventStatus envelopeRecordEventStatus)
        {
            base.AddObject("EnvelopeRecordEventStatus", envelopeRecordEventStatus);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the EnvelopeRecordType EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToEnvelopeRecordType(EnvelopeRecordType envelopeRecordType)
        {
            base.AddObject("EnvelopeRecordType", envelopeRecordType);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the NetworkNodeRecord EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToNetworkNodeRecord(NetworkNodeRecord networkNodeRecord)
        {
            base.AddObject("NetworkNodeRecord", networkNodeRecord);
        }
    
        /// <summary>
        /// Deprecated Method for adding a new object to the NetworkNodeKeysBinary EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
        /// </summary>
        public void AddToNetworkNodeKeysBinary(NetworkNodeKeysBinary networkNodeKeysBinary)
        {
            base.AddObject("NetworkNodeKeysBinary", networkNodeKeysBinary);
        }

        #endregion

        #region Function Imports

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="countDays">No Metadata Documentation available.</param>
        public int ClearActionRecords(Nullable<int> countDays)
        {
            ObjectParameter countDaysParameter;
            // A null countDays is still sent, as a typed int parameter with no value, so the
            // stored procedure receives a database NULL rather than a missing argument.
            if (countDays.HasValue)
            {
                countDaysParameter = new ObjectParameter("CountDays", countDays);
            }
            else
            {
                countDaysParameter = new ObjectParameter("CountDays", typeof(int));
            }

            // The int returned by this non-generic ExecuteFunction is the number of rows affected
            // as reported by the procedure, not a result set.
            return base.ExecuteFunction("ClearActionRecords", countDaysParameter);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="sign">No Metadata Documentation available.</param>
        public int CreateCurrentRecordCount(byte[] sign)
        {
            ObjectParameter signParameter;
            // A null sign is sent as a typed byte[] parameter with no value, so the procedure gets
            // NULL for Sign.
            if (sign != null)
            {
                signParameter = new ObjectParameter("Sign", sign);
            }
            else
            {
                signParameter = new ObjectParameter("Sign", typeof(byte[]));
            }

            // Returns the affected-row count of the procedure. Whether a row is inserted or
            // replaced is decided by the procedure.
            return base.ExecuteFunction("CreateCurrentRecordCount", signParameter);
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        /// <param name="sign">No Metadata Documentation available.</param>
        public int UpdateCurrentRecordCount(byte[] sign)
        {
            ObjectParameter signParameter;
            // Null handling matches CreateCurrentRecordCount, so both procedures receive Sign in
            // the same form.
            if (sign != null)
            {
                signParameter = new ObjectParameter("Sign", sign);
            }
            else
            {
                signParameter = new ObjectParameter("Sign", typeof(byte[]));
            }

            return base.ExecuteFunction("UpdateCurrentRecordCount", signParameter);
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        public ObjectResult<AuditSignInfo> GetRecordsAndParticipantsSigns()
        {
            // The ObjectResult can be enumerated only once, so callers that need the rows more
            // than once must copy them into a list.
            return base.ExecuteFunction<AuditSignInfo>("GetRecordsAndParticipantsSigns");
        }

        /// <summary>
        /// Выполняет скалярную функцию хранилища и возвращает ее результат.
        /// </summary>
        /// <param name="functionName">Имя функции в хранилище, например [Journal].[fn_Name].</param>
        /// <param name="parameters">Параметры функции в порядке ее аргументов.</param>
        public int ExecuteScalarFunction(string functionName, System.Data.Common.DbParameter[] parameters)
        {
            var arguments = string.Join(", ", parameters.Select(p => "@" + p.ParameterName.TrimStart('@')));
            return ExecuteStoreQuery<int>(string.Format("SELECT {0}({1})", functionName, arguments), parameters).Single();
        }

        #endregion
    }
    

    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="CurrentRecordCount")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class CurrentRecordCount : EntityObject
    {

        private byte[] _Sign;
        private int _Id;

        #region Factory Method
    
        /// <summary>
        /// Create a new CurrentRecordCount object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static CurrentRecordCount CreateCurrentRecordCount(byte[] sign, int id)
        {
            CurrentRecordCount currentRecordCount = new CurrentRecordCount();
            // Setting Sign to null through the factory fails the same way as the property, because
            // it goes through the same setter.
            currentRecordCount.Sign = sign;
            currentRecordCount.Id = id;
            return currentRecordCount;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Sign
        {
            get
            {
                return StructuralObject.GetValidValue(this._Sign);
            }
            set
            {
                this.ReportPropertyChanging("Sign");
                // Sign is declared non-nullable, so assigning null throws here. The Changing and
                // Changed reports surround the assignment so that change tracking sees both the
                // old and the new value.
                this._Sign = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Sign");
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Assigning an equal key value is a no-op, so it raises no change notifications.
                // Entity Framework does not allow a key to be changed on an entity it already
                // tracks.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
   
        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="EnvelopeRecordEventStatus")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class EnvelopeRecordEventStatus : EntityObject
    {

        private int _Id;
        private string _Name;

        #region Factory Method
    
        /// <summary>
        /// Create a new EnvelopeRecordEventStatus object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        public static EnvelopeRecordEventStatus CreateEnvelopeRecordEventStatus(int id, string name)
        {
            EnvelopeRecordEventStatus envelopeRecordEventStatus = new EnvelopeRecordEventStatus();
            envelopeRecordEventStatus.Id = id;
            envelopeRecordEventStatus.Name = name;
            return envelopeRecordEventStatus;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                this.ReportPropertyChanging("Name");
                // Name is non-nullable in the model, so a null value throws on assignment.
                this._Name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="EventGroup")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class EventGroup : EntityObject
    {

        private int _Id;
        private string _Description;

        #region Factory Method
    
        /// <summary>
        /// Create a new EventGroup object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static EventGroup CreateEventGroup(int id)
        {
            EventGroup eventGroup = new EventGroup();
            eventGroup.Id = id;
            return eventGroup;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this.ReportPropertyChanging("Description");
                // Description allows null, so null is stored as given.
                this._Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [SoapIgnore()]
        [XmlIgnore()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EventType_EventGroup", "EventType")]
        public EntityCollection<EventType> EventType
        {
            get
            {
                // The relationship and role names must match the model's association, or the call
                // throws at run time.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventType>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventType");
            }
            set
            {
                // A null assignment is ignored, so this setter cannot detach or clear the related
                // collection. Use the collection's own methods for that.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventType>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventType", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [SoapIgnore()]
        [XmlIgnore()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "ActionJournal_EventGroup", "ActionJournal")]
        public EntityCollection<ActionJournal> ActionJournal
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ActionJournal>("ViPNetJournalsModel.ActionJournal_EventGroup", "ActionJournal");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ActionJournal>("ViPNetJournalsModel.ActionJournal_EventGroup", "ActionJournal", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="EventState")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class EventState : EntityObject
    {

        private int _ID;
        private string _Description;

        #region Factory Method
    
        /// <summary>
        /// Create a new EventState object.
        /// </summary>
        /// <param name="id">Initial value of the ID property.</param>
        public static EventState CreateEventState(int id)
        {
            EventState eventState = new EventState();
            eventState.ID = id;
            return eventState;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int ID
        {
            get
            {
                return this._ID;
            }
            set
            {
                if (this._ID != value)
                {
                    this.ReportPropertyChanging("ID");
                    this._ID = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("ID");
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this.ReportPropertyChanging("Description");
                this._Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [SoapIgnore()]
        [XmlIgnore()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_ActionRecord_EventState", "ActionRecord")]
        public EntityCollection<ActionRecord> ActionRecord
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ActionRecord>("ViPNetJournalsModel.FK_ActionRecord_EventState", "ActionRecord");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ActionRecord>("ViPNetJournalsModel.FK_ActionRecord_EventState", "ActionRecord", value);
                }
            }
        }

        #endregion
    }
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [Serializable]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="EventType")]
    [System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    public class EventType : EntityObject
    {

        private int _Id;
        private int _GroupId;
        private string _Description;

        #region Factory Method
    
        /// <summary>
        /// Create a new EventType object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="groupId">Initial value of the GroupId property.</param>
        public static EventType CreateEventType(int id, int groupId)
        {
            EventType eventType = new EventType();
            eventType.Id = id;
            eventType.GroupId = groupId;
            return eventType;
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int GroupId
        {
            get
            {
                return this._GroupId;
            }
            set
            {
                this.ReportPropertyChanging("GroupId");
                // Unlike the key, GroupId reports a change even when the value is the same.
                this._GroupId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("GroupId");
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                this.ReportPropertyChanging("Description");
                this._Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [SoapIgnore()]
        [XmlIgnore()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_ActionRecord_EventType", "ActionRecord")]
        public EntityCollection<ActionRecord> ActionRecord
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<ActionRecord>("ViPNetJournalsModel.FK_ActionRecord_EventType", "ActionRecord");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<ActionRecord>("ViPNetJournalsModel.FK_ActionRecord_EventType", "ActionRecord", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [SoapIgnore()]
        [XmlIgnore()]
        [System.Runtime.Serialization.DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EventType_EventGroup", "EventGroup")]
        public EventGroup EventGroup
        {
            get
            {
                // This reads the loaded reference. With lazy loading on and the entity attached,
                // the related EventGroup is loaded on first read. Otherwise it can be null.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EventGroup>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventGroup").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EventGroup>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventGroup").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [System.Runtime.Serialization.DataMemberAttribute()]
        [Browsable(false)]
        public EntityReference<EventGroup> EventGroupReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EventGroup>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventGroup");
            }
            set
            {
                // A null reference object is ignored, and the existing reference is kept.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<EventGroup>("ViPNetJournalsModel.FK_EventType_EventGroup", "EventGroup", value);
                }
            }
        }

        #endregion
    }

    #endregion
}
