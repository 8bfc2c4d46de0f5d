/*
 * Maps one envelope journal record to the EnvelopeRecord entity of the ViPNetJournalsModel Entity
 * Framework model. The entity holds scalar columns, a link to its record type, and collections of
 * content files and events. The public constructor checks its input and stamps the current local
 * time, while CreateEnvelopeRecord fills the columns from given values without checks. Extra
 * properties are kept as one XML string in the properties column. Properties deserializes that
 * string into a fresh EnvelopeProperties on every read, and AddProperty or AddProperties check
 * each pair against the record type, change that copy and write it back through SetProperties. The
 * navigation getters load related data on first access when EntityExtender.CanLoad permits.
 */
namespace Lantevan.WinNcc.Edm.Journals
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Core;

    using Edm.EF;

    using Contracts;

    using Properties;


    /// <summary>
    ///     Класс описывает сообщение журнала вертушки.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "EnvelopeRecord")]
    public class EnvelopeRecord : EntityObject
    {
        /// <summary>
        /// Backing fields for the mapped columns; in this class they are assigned only inside the
        /// property setters, so every change is reported to the entity's change tracking.
        /// </summary>
        private int _Id;
        private int _EnvelopeRecordTypeId;
        private string _EnvelopeName;
        private DateTime _RecordDate;
        /// <summary>
        /// Holds the serialized XML of the extra properties; null or empty means the record has
        /// none, and Properties then returns an empty container.
        /// </summary>
        private string _properties;

        #region Constructors

        /// <summary>
        /// Конструктор для создания инстанций(для регистрации событий).
        /// </summary>
        /// <param name="envelopeRecordType">
        /// Тип записи вертушки.
        /// </param>
        /// <param name="envelopeName">
        /// Имя ЭО.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Параметры не заданы.
        /// </exception>
        public EnvelopeRecord(EnvelopeRecordType envelopeRecordType, string envelopeName)
        {
            // Both arguments are required, and AddProperty and AddProperties later read the type
            // to check each property value.
            if (envelopeRecordType == null)
            {
                throw new ArgumentNullException(nameof(envelopeRecordType));
            }

            // Null, empty and whitespace-only names are all rejected, each with
            // ArgumentNullException rather than ArgumentException.
            if (string.IsNullOrEmpty(envelopeName) || string.IsNullOrWhiteSpace(envelopeName))
            {
                throw new ArgumentNullException(nameof(envelopeName));
            }

            // Links the type by object through the relationship property; EnvelopeRecordTypeId is
            // not assigned here.
            this.envelopeRecordType = envelopeRecordType;
            this.EnvelopeName = envelopeName;
            // The record is stamped with local time from DateTime.Now, not UTC.
            this.RecordDate = DateTime.Now;
        }

        /// <summary>
        ///     Конструктор для создания в дженерике
        /// </summary>
        internal EnvelopeRecord()
        {
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        ///     Gets the envelope record content.
        /// </summary>
        /// <value>
        ///     Папка ЭО.
        /// </value>
        public IEnumerable<EnvelopeRecordContent> EnvelopeRecordContent
        {
            get
            {
                // Loads the related content rows once, on first access, and only when
                // EntityExtender.CanLoad allows it; otherwise the collection is returned with
                // whatever it already holds.
                if (EntityExtender.CanLoad(this) && !this.envelopeRecordContents.IsLoaded)
                {
                    this.envelopeRecordContents.Load();
                }

                return this.envelopeRecordContents;
            }
        }

        /// <summary>
        ///     Gets the type of the envelope record.
        /// </summary>
        /// <value>
        ///     Тип регистрируемой операции с ЭО.
        /// </value>
        public EnvelopeRecordType EnvelopeRecordType
        {
            get
            {
                // Follows the same load-once rule; AddProperty and AddProperties read the type
                // through this getter, so they trigger the load before checking values.
                if (EntityExtender.CanLoad(this) && !this.envelopeRecordTypeReference.IsLoaded)
                {
                    this.envelopeRecordTypeReference.Load();
                }

                return this.envelopeRecordType;
            }
        }

        /// <summary>
        ///     Gets the properties.
        /// </summary>
        /// <value>
        ///     Список свойств данного события.
        /// </value>
        public IDictionary<string, object> Properties
        {
            get
            {
                // Builds a new dictionary on every read: an empty EnvelopeProperties when nothing
                // is stored, otherwise one deserialized from the XML. Edits to the returned object
                // are not saved on their own; they reach the column only when passed to
                // SetProperties, as the Add methods do.
                return string.IsNullOrEmpty(this.properties)
                           ? new EnvelopeProperties()
                           : SerializerHelper.XmlSerializer.Deserialize<EnvelopeProperties>(this.properties);
            }
        }

        /// <summary>
        ///     Gets the request envelope record events.
        ///     Производные от исходного события. Используются для связывания вертушек одного запроса
        ///     напрямую или через общий транспортный ЭО.
        /// </summary>
        /// <value>
        ///     Регистрируемые события над ЭО.
        /// </value>
        public IEnumerable<EnvelopeRecordEvent> RequestEnvelopeRecordEvents
        {
            get
            {
                // Request events are loaded once, when allowed, like the other navigation
                // collections.
                if (EntityExtender.CanLoad(this) && !this.requestEnvelopeRecordEvents.IsLoaded)
                {
                    this.requestEnvelopeRecordEvents.Load();
                }

                return this.requestEnvelopeRecordEvents;
            }
        }

        /// <summary>
        ///     Gets the transport envelope record events.
        ///     События над транспортным ЭО.
        /// </summary>
        /// <value>
        ///     Регистрируемые события над ЭО.
        /// </value>
        public IEnumerable<EnvelopeRecordEvent> TransportEnvelopeRecordEvents
        {
            get
            {
                // Transport events follow the same load-once rule.
                if (EntityExtender.CanLoad(this) && !this.transportEnvelopeRecordEvents.IsLoaded)
                {
                    this.transportEnvelopeRecordEvents.Load();
                }

                return this.transportEnvelopeRecordEvents;
            }
        }

        #endregion

        #region public Methods

        /// <summary>
        /// Добавление дополнительных свойств к вертушке
        /// </summary>
        /// <param name="properties"> Словарь свойств </param>
        /// <exception cref="System.AggregateException">
        /// В имя свойства или тип значения не удовлетворяет требованиям
        /// </exception>
        public void AddProperties(IDictionary<string, object> properties)
        {
            // Takes one deserialized copy up front. The cast holds because both branches of
            // Properties produce an EnvelopeProperties. A null argument makes the foreach below
            // throw NullReferenceException.
            var containerProperties = (EnvelopeProperties)this.Properties;
            foreach (var property in properties)
            {
                // Each pair is checked before it is stored. On the first rejection the method
                // throws and never reaches SetProperties, so the stored XML stays as it was. For
                // example, with pairs A (valid) and B (rejected), neither A nor B is saved.
                if (!this.EnvelopeRecordType.CheckProperty(property.Key, property.Value))
                {
                    throw new AggregateException(string.Format(Resources.FailedToSetProperty, property.Key));
                }

                // The indexer overwrites an existing key, so a repeated name keeps the latest
                // value.
                containerProperties[property.Key] = property.Value;
            }

            // Writes the whole merged set back once, as a single XML string, after every pair has
            // passed.
            this.SetProperties(containerProperties);
        }

        /// <summary>
        /// Добавление дополнительного свойства к вертушке
        /// </summary>
        /// <param name="propertyName"> Имя свойства </param>
        /// <param name="propertyValue"> Значение свойства </param>
        /// <exception cref="System.AggregateException">
        /// В имя свойства или тип значения не удовлетворяет требованиям
        /// </exception>
        public void AddProperty(string propertyName, object propertyValue)
        {
            // The check comes before the XML is read, so a rejected value leaves the record
            // unchanged.
            if (!this.EnvelopeRecordType.CheckProperty(propertyName, propertyValue))
            {
                throw new AggregateException(string.Format(Resources.FailedToSetProperty, propertyName));
            }

            // Read-modify-write: it takes a fresh copy, sets one key (replacing any old value) and
            // serializes the whole set back.
            var containerProperties = (EnvelopeProperties)this.Properties;
            containerProperties[propertyName] = propertyValue;
            this.SetProperties(containerProperties);
        }

        /// <summary>
        /// Возвращает значение свойства записи. Преобразует полученное значение к типу T.
        /// </summary>
        /// <param name="propertyName">Имя запрашиваемого свойства.</param>
        /// <returns>Значение свойства типа T либо null, если в записи указанное свойство отсутствует.</returns>
        /// <exception cref="System.InvalidCastException">Реальное значение свойства не может быть приведено к типу T.</exception>
        public T GetProperty<T>(string propertyName)
        {
            object value;
            // Each call deserializes the full XML again through Properties.
            if (this.Properties.TryGetValue(propertyName, out value))
            {
                // This is a plain cast, so a boxed value unboxes only to its exact type. For
                // example, a stored int read as long throws InvalidCastException.
                return (T)value;
            }

            // A missing name returns default(T), so for value types it looks the same as a stored
            // zero or false.
            return default(T);
        }

        /// <summary>
        /// Создает новую запись вертушки.
        /// </summary>
        /// <param name="id">Идентификатор записи.</param>
        /// <param name="envelopeRecordTypeId">Идентификатор типа записи.</param>
        /// <param name="envelopeName">Имя ЭО.</param>
        /// <param name="recordDate">Дата записи.</param>
        /// <param name="properties">Свойства записи в виде XML.</param>
        /// <returns>Запись вертушки.</returns>
        public static EnvelopeRecord CreateEnvelopeRecord(int id, int envelopeRecordTypeId, string envelopeName, DateTime recordDate, string properties)
        {
            // Uses the parameterless constructor, so none of the public constructor's checks run
            // and RecordDate is the caller's value, not the current time.
            var envelopeRecord = new EnvelopeRecord();
            envelopeRecord.Id = id;
            // Links the type by key only; the envelopeRecordType reference is not set here.
            envelopeRecord.EnvelopeRecordTypeId = envelopeRecordTypeId;
            envelopeRecord.EnvelopeName = envelopeName;
            envelopeRecord.RecordDate = recordDate;
            // Assigns the XML to the column as given; it is first parsed when Properties is read.
            envelopeRecord.properties = properties;
            return envelopeRecord;
        }

        #endregion

        #region Scalar Properties

        /// <summary>
        ///     Идентификатор записи.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
        public int Id
        {
            get
            {
                return this._Id;
            }

            set
            {
                // Id reports a change only when the value really differs; the other setters report
                // on every assignment.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        ///     Идентификатор типа записи.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int EnvelopeRecordTypeId
        {
            get
            {
                return this._EnvelopeRecordTypeId;
            }

            set
            {
                this.ReportPropertyChanging("EnvelopeRecordTypeId");
                this._EnvelopeRecordTypeId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EnvelopeRecordTypeId");
            }
        }

        /// <summary>
        ///     Имя ЭО.
        /// </summary>
        [DataMember]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public string EnvelopeName
        {
            get
            {
                return this._EnvelopeName;
            }

            set
            {
                this.ReportPropertyChanging("EnvelopeName");
                // Passing false makes SetValidValue refuse null, so the name column cannot be set
                // to null.
                this._EnvelopeName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("EnvelopeName");
            }
        }

        /// <summary>
        ///     Дата записи.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public DateTime RecordDate
        {
            get
            {
                return this._RecordDate;
            }

            set
            {
                this.ReportPropertyChanging("RecordDate");
                this._RecordDate = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("RecordDate");
            }
        }

        /// <summary>
        ///     Свойства записи в виде XML.
        /// </summary>
        [DataMember]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public string properties
        {
            get
            {
                return this._properties;
            }

            set
            {
                this.ReportPropertyChanging("properties");
                // This column is non-nullable too, so a null properties string passed to
                // CreateEnvelopeRecord is refused here.
                this._properties = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("properties");
            }
        }

        #endregion

        #region Relationships

        /// <summary>
        ///     Тип записи вертушки.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType")]
        [SoapIgnore]
        [XmlIgnore]
        [DataMember]
        public EnvelopeRecordType envelopeRecordType
        {
            get
            {
                // Reads the record type end of the FK_EnvelopeRecord_EnvelopRecordType association
                // through the relationship manager; the association and role names must match the
                // model exactly.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecordType>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType").Value;
            }

            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecordType>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType").Value = value;
            }
        }

        /// <summary>
        ///     Ссылка на тип записи вертушки.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<EnvelopeRecordType> envelopeRecordTypeReference
        {
            get
            {
                // Exposes the reference object itself so callers can check IsLoaded and call Load,
                // as the EnvelopeRecordType getter does.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecordType>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType");
            }

            set
            {
                // A null assignment is ignored rather than clearing the reference.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<EnvelopeRecordType>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecordType", value);
                }
            }
        }

        /// <summary>
        ///     Файлы ЭО.
        /// </summary>
        [XmlIgnore]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecordContent")]
        [SoapIgnore]
        [DataMember]
        public EntityCollection<EnvelopeRecordContent> envelopeRecordContents
        {
            get
            {
                // Returns the content files on the collection side of the association whose
                // reference end is EnvelopeRecordContent.envelopeRecord.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeRecordContent>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecordContent");
            }

            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeRecordContent>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecordContent", value);
                }
            }
        }

        /// <summary>
        ///     События запроса.
        /// </summary>
        [XmlIgnore]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecordEvent")]
        [DataMember]
        [SoapIgnore]
        public EntityCollection<EnvelopeRecordEvent> requestEnvelopeRecordEvents
        {
            get
            {
                // Request and transport events use two separate associations to the same
                // EnvelopeRecordEvent type, so the association name decides which foreign key
                // links an event to this record.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeRecordEvent>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecordEvent");
            }

            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeRecordEvent>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecordEvent", value);
                }
            }
        }

        /// <summary>
        ///     События над транспортным ЭО.
        /// </summary>
        [DataMember]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecordEvent")]
        [SoapIgnore]
        [XmlIgnore]
        public EntityCollection<EnvelopeRecordEvent> transportEnvelopeRecordEvents
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeRecordEvent>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecordEvent");
            }

            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeRecordEvent>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecordEvent", value);
                }
            }
        }

        #endregion

        private void SetProperties(EnvelopeProperties properties)
        {
            // Guards against a null container with an ArgumentException whose message is the
            // parameter name.
            if (properties == null)
            {
                throw new ArgumentException(nameof(properties));
            }

            // Replaces the entire XML column through the properties setter, so change tracking
            // sees the update.
            this.properties = SerializerHelper.XmlSerializer.Serialize(properties);
        }
    }
}
