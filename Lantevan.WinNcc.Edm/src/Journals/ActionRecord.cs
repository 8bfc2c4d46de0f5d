/*
 * Defines the audit journal record entity that Entity Framework maps as "ActionRecord" in the
 * ViPNetJournalsModel, together with the sign that protects its text fields. The public
 * constructor fills the fields, cuts the event time down to whole seconds and then calls SetSign,
 * so a new record always leaves construction already signed. CalculateSign joins the signed fields
 * into one "~"-separated string and passes it to Core.HashProvider.CalculateImito, and CheckSign
 * later recomputes that value and compares it byte by byte with the stored Sign. The remaining
 * members are Entity Framework scalar and navigation properties that report changes to the change
 * tracker and link the record to EventType, EventState and its Participant rows.
 */
using System;
using System.ComponentModel;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using System.Linq;

namespace Lantevan.WinNcc.Edm.Journals
{
    [Serializable]
    [EdmEntityType(NamespaceName = "ViPNetJournalsModel", Name = "ActionRecord")]
    [DataContract(IsReference = true)]
    public class ActionRecord : EntityObject
    {
        /// <summary>
        /// Backing fields for the mapped scalar properties below; they are written only through
        /// those setters, so the change tracker sees every change.
        /// </summary>
        private int _Id;
        private string _AccountName;
        private int _EventTypeId;
        private DateTime _EventTime;
        private byte[] _Sign;
        private string _SourceName;
        private string _ObjectType;
        private int? _SourceIdentifier;
        private string _SourceIdentifierString;
        private int _EventStateId;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="accountName">Имя учетной записи</param>
        /// <param name="sourceName">Имя источника</param>
        /// <param name="sourceIdentifierString">Идентификатор источника в виде строки</param>
        /// <param name="sourceType">Тип источника</param>
        /// <param name="eventType">Тип события</param>
        /// <param name="eventState">Состояние события</param>
        /// <param name="eventTime">Время оперделия события</param>
        public ActionRecord(string accountName, string sourceName, string sourceIdentifierString,
            DomainModel? sourceType, AuditEventType eventType, AuditEventState eventState, DateTime? eventTime)
        {
            // All setters used here are private and raise property-changing and property-changed
            // notifications; AccountName is mapped non-nullable, so a null accountName is rejected
            // by SetValidValue.
            AccountName = accountName;
            SourceName = sourceName;
            // The numeric identifier is always left null here; the source is identified only by
            // SourceIdentifierString, which is the form the sign covers.
            SourceIdentifier = null;
            AuditEventType = eventType;
            AuditEventState = eventState;
            // A null eventTime falls back to the local current time.
            var et = eventTime ?? DateTime.Now;
            // Drops the sub-second ticks while keeping the Kind, so the stored time has no more
            // precision than the "s" text the sign is built from; for example 12,345,678 ticks
            // becomes 12,345,678 - (12,345,678 % 10,000,000) = 10,000,000.
            EventTime = new DateTime(et.Ticks - (et.Ticks % TimeSpan.TicksPerSecond), et.Kind);
            ObjectType = sourceType.ToString();
            SourceIdentifierString = sourceIdentifierString;
            // Must stay the last step: the sign reads AccountName, SourceName, EventTime,
            // ObjectType and SourceIdentifierString, so it must be computed only after all of them
            // are set.
            SetSign();
        }

        /// <summary>
        /// Used by Entity Framework materialization and by CreateActionRecord; it sets no sign.
        /// </summary>
        internal ActionRecord()
        {
        }

        /// <summary>
        /// Состояние события аудита
        /// </summary>
        public AuditEventState AuditEventState
        {
            // The enum is stored as the int EventStateId column, so reading it is a cast of that
            // column.
            get { return (AuditEventState) EventStateId; }
            private set { EventStateId = (int) value; }
        }

        /// <summary>
        /// Тип события аудита
        /// </summary>
        public AuditEventType AuditEventType
        {
            // Same pattern as AuditEventState: the enum lives in the EventTypeId column.
            get { return (AuditEventType) EventTypeId; }
            private set { EventTypeId = (int) value; }
        }

        /// <summary>
        /// Заполняет только дополнительное свойство Sign
        /// </summary>
        /// <returns>Рассчитанную контрольную сумму</returns>
        public byte[] CalculateSign()
        {
            // Builds "AccountName~SourceName~EventTime~ObjectType~SourceIdentifierString"; a null
            // field adds nothing, so account "a" with no source name starts as "a~~". Event type,
            // event state, Id and SourceIdentifier are not part of the signed text, so changing
            // them leaves the sign unchanged.
            var contentBuilder = new StringBuilder();

            contentBuilder.Append(AccountName);
            contentBuilder.Append("~");
            contentBuilder.Append(SourceName);
            contentBuilder.Append("~");
            contentBuilder.Append(EventTime.ToString("s")); // если формат данных изменится, то изменится и контрольная сумма, созданная ранее
            contentBuilder.Append("~");
            contentBuilder.Append(ObjectType);
            contentBuilder.Append("~");
            contentBuilder.Append(SourceIdentifierString);

            // Any change to the field list, its order or the separator changes the result for
            // every existing record, so stored signs would stop matching.
            return Core.HashProvider.CalculateImito(contentBuilder.ToString());
        }

        /// <summary>
        /// Проверяет контрольную сумму доп. свойства Sign
        /// </summary>
        /// <returns>true - если, доп. свойство Sign в норме, в противно случае false</returns>
        public bool CheckSign()
        {
            // Recomputes from the current field values; a record that was edited or loaded with
            // altered text fields gives a different byte sequence.
            var hashLocal = CalculateSign();
            var hashBd = Sign;

            // Compares element by element, so the arrays must have the same length and content to
            // return true.
            return hashLocal.SequenceEqual(hashBd);
        }

        /// <summary>
        /// Заполняет только дополнительное свойство Sign
        /// </summary>
        public void SetSign()
        {
            // Overwrites any stored sign; on a loaded record this would make CheckSign pass
            // whatever the fields now contain.
            Sign = CalculateSign();
        }

        public override string ToString()
        {
            // Placeholder indexes do not follow argument order; Sign is rendered as
            // hyphen-separated hex by BitConverter.ToString, and Participant.ToString embeds this
            // text.
            return string.Format(
                "imito: '{8}', " +
                "id: '{5}', accountName: '{0}', sourceName: '{1}', Identifier: '{2}', sourceType: '{3}', eventType: '{4}', eventTime: '{6:s}', eventState: '{7}'",
                AccountName,
                SourceName,
                SourceIdentifier,
                ObjectType,
                AuditEventType,
                Id,
                EventTime,
                AuditEventState,
                BitConverter.ToString(Sign)
                );
        }

        /// <summary>
        /// Создать объект Lantevan.WinNcc.Edm.Journals.ActionRecord.
        /// </summary>
        /// <param name="id">Начальное значение свойства Id.</param>
        /// <param name="accountName">Начальное значение свойства AccountName.</param>
        /// <param name="eventTypeId">Начальное значение свойства EventTypeId.</param>
        /// <param name="eventTime">Начальное значение свойства EventTime.</param>
        /// <param name="sign">Начальное значение свойства Sign.</param>
        /// <param name="eventStateId">Начальное значение свойства EventStateId.</param>
        public static ActionRecord CreateActionRecord(int id, string accountName, int eventTypeId, global::System.DateTime eventTime, byte[] sign, int eventStateId)
        {
            // Uses the parameterless constructor and private setters directly, so the given sign
            // is stored as is and not recomputed; SourceName, ObjectType and the identifiers stay
            // unset.
            return new ActionRecord
            {
                Id = id,
                AccountName = accountName,
                EventTypeId = eventTypeId,
                EventTime = eventTime,
                Sign = sign,
                EventStateId = eventStateId,
            };
        }

        /// <summary>
        /// Entity key; unlike the other setters, it reports a change only when the value actually
        /// differs.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        public int Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Signed field, mapped non-nullable.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public string AccountName
        {
            get { return _AccountName; }
            private set
            {
                ReportPropertyChanging("AccountName");
                _AccountName = SetValidValue(value, false);
                ReportPropertyChanged("AccountName");
            }
        }

        /// <summary>
        /// Foreign-key column behind AuditEventType and the EventType navigation property.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public int EventTypeId
        {
            get { return _EventTypeId; }
            private set
            {
                ReportPropertyChanging("EventTypeId");
                _EventTypeId = SetValidValue(value);
                ReportPropertyChanged("EventTypeId");
            }
        }

        /// <summary>
        /// Signed field; rendered with the "s" pattern in CalculateSign.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public DateTime EventTime
        {
            get { return _EventTime; }
            private set
            {
                ReportPropertyChanging("EventTime");
                _EventTime = SetValidValue(value);
                ReportPropertyChanged("EventTime");
            }
        }

        /// <summary>
        /// Non-nullable, so SetSign fails if CalculateImito returns null.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public byte[] Sign
        {
            get { return GetValidValue(_Sign); }
            private set
            {
                ReportPropertyChanging("Sign");
                _Sign = SetValidValue(value, false);
                ReportPropertyChanged("Sign");
            }
        }

        /// <summary>
        /// Signed field, nullable.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string SourceName
        {
            get { return _SourceName; }
            private set
            {
                ReportPropertyChanging("SourceName");
                _SourceName = SetValidValue(value, true);
                ReportPropertyChanged("SourceName");
            }
        }

        /// <summary>
        /// Signed field holding the text of the DomainModel value passed to the constructor.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string ObjectType
        {
            get { return _ObjectType; }
            private set
            {
                ReportPropertyChanging("ObjectType");
                _ObjectType = SetValidValue(value, true);
                ReportPropertyChanged("ObjectType");
            }
        }

        /// <summary>
        /// Not signed; the constructor sets it to null.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public int? SourceIdentifier
        {
            get { return _SourceIdentifier; }
            private set
            {
                ReportPropertyChanging("SourceIdentifier");
                _SourceIdentifier = SetValidValue(value);
                ReportPropertyChanged("SourceIdentifier");
            }
        }

        /// <summary>
        /// Signed field identifying the source as text.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string SourceIdentifierString
        {
            get { return _SourceIdentifierString; }
            private set
            {
                ReportPropertyChanging("SourceIdentifierString");
                _SourceIdentifierString = SetValidValue(value, true);
                ReportPropertyChanged("SourceIdentifierString");
            }
        }

        /// <summary>
        /// Foreign-key column behind AuditEventState and the EventState navigation property.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public int EventStateId
        {
            get { return _EventStateId; }
            private set
            {
                ReportPropertyChanging("EventStateId");
                _EventStateId = SetValidValue(value);
                ReportPropertyChanged("EventStateId");
            }
        }

        /// <summary>
        /// Navigation to the related EventType through the FK_ActionRecord_EventType relationship;
        /// setting it goes through the relationship manager rather than through EventTypeId.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("ViPNetJournalsModel", "FK_ActionRecord_EventType", "EventType")]
        public EventType EventType
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventType>("ViPNetJournalsModel.FK_ActionRecord_EventType", "EventType").Value;
            }
            set
            {
                ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventType>("ViPNetJournalsModel.FK_ActionRecord_EventType", "EventType").Value = value;
            }
        }

        /// <summary>
        /// Setting null is ignored; a non-null reference is attached through
        /// InitializeRelatedReference.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<EventType> EventTypeReference
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventType>("ViPNetJournalsModel.FK_ActionRecord_EventType", "EventType");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships) this).RelationshipManager
                        .InitializeRelatedReference<EventType>("ViPNetJournalsModel.FK_ActionRecord_EventType", "EventType", value);
                }
            }
        }

        /// <summary>
        /// Participants whose FK_Participant_ActionRecord relationship points at this record; the
        /// Participant constructor adds itself here by setting its own ActionRecord.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("ViPNetJournalsModel", "FK_Participant_ActionRecord", "Participant")]
        public EntityCollection<Participant> Participant
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedCollection<Participant>("ViPNetJournalsModel.FK_Participant_ActionRecord", "Participant");
            }
            // A null collection is ignored, as with the reference setters.
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships) this).RelationshipManager
                        .InitializeRelatedCollection<Participant>("ViPNetJournalsModel.FK_Participant_ActionRecord", "Participant", value);
                }
            }
        }

        /// <summary>
        /// Navigation to the related EventState, resolved the same way as EventType.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("ViPNetJournalsModel", "FK_ActionRecord_EventState", "EventState")]
        public EventState EventState
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventState>("ViPNetJournalsModel.FK_ActionRecord_EventState", "EventState").Value;
            }
            set
            {
                ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventState>("ViPNetJournalsModel.FK_ActionRecord_EventState", "EventState").Value = value;
            }
        }

        /// <summary>
        /// Same null-ignoring rule as EventTypeReference.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<EventState> EventStateReference
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<EventState>("ViPNetJournalsModel.FK_ActionRecord_EventState", "EventState");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships) this).RelationshipManager
                        .InitializeRelatedReference<EventState>("ViPNetJournalsModel.FK_ActionRecord_EventState", "EventState", value);
                }
            }
        }
    }
}
