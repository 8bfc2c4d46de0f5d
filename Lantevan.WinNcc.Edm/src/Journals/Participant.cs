/*
 * Defines a participant of an audit action record, an Entity Framework entity in the
 * ViPNetJournalsModel linked to its ActionRecord through FK_Participant_ActionRecord. The public
 * constructor attaches the participant to its record first, then fills its own fields and calls
 * SetSign. CalculateSign chains the parent's Sign into the participant's signed text, so a
 * participant's sign depends on its record's sign as well as on its own fields. CheckSign
 * recomputes that value and compares it with the stored Sign, which is why the related
 * ActionRecord must be loaded when either method runs.
 */
using System;
using System.ComponentModel;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace Lantevan.WinNcc.Edm.Journals
{
    /// <summary>
    /// Участник события
    /// </summary>
    [Serializable]
    [EdmEntityType(NamespaceName = "ViPNetJournalsModel", Name = "Participant")]
    [DataContract(IsReference = true)]
    public class Participant : EntityObject
    {
        /// <summary>
        /// Backing fields for the mapped properties; every setter goes through change notification.
        /// </summary>
        private int _Id;
        private int _ActionRecordId;
        private string _AdditionalProperties;
        private string _Name;
        private int? _SourceIdentifier;
        private byte[] _Sign;
        private int? _NetworkNumber;
        private string _ObjectType;
        private string _SourceIdentifierString;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="actionRecord">Событие</param>
        /// <param name="additionalProperties">Дополнительные параметры</param>
        /// <param name="name">Имя</param>
        /// <param name="sourceIdentifier">Идентификатор источника в виде строки</param>
        /// <param name="networkNumber">Сетевой номер</param>
        /// <param name="objectType">Тип объекта</param>
        public Participant(ActionRecord actionRecord, string additionalProperties, string name, string sourceIdentifier, int? networkNumber, string objectType)
        {
            // Must come first: SetSign reads ActionRecord.Sign, so the record has to be set and
            // already signed before the sign is computed.
            ActionRecord = actionRecord;
            AdditionalProperties = additionalProperties;
            Name = name;
            // The numeric identifier is always null here, and the string form is stored instead;
            // both are part of the signed text.
            SourceIdentifier = null;
            SourceIdentifierString = sourceIdentifier;
            NetworkNumber = networkNumber;
            ObjectType = objectType;
            // Last step, after every signed field has been filled.
            SetSign();
        }

        /// <summary>
        /// Used by materialization and CreateParticipant; no sign is computed.
        /// </summary>
        internal Participant()
        {
        }

        /// <summary>
        /// Reads the first four bytes of Sign as an Int32 in machine byte order, so Sign needs at
        /// least four bytes.
        /// </summary>
        public int SignRepresentation {
            get
            {
                return BitConverter.ToInt32(Sign, 0);
            }
        }

        /// <summary>
        /// Проверяет контрольную сумму доп. свойства Sign
        /// </summary>
        /// <returns>true - если, доп. свойство Sign в норме, в противно случае false</returns>
        public bool CheckSign()
        {
            // Needs the related ActionRecord loaded, since CalculateSign reads its Sign; editing
            // either that record's signed fields or this participant's fields changes the result.
            var hashLocal = CalculateSign();
            var hashBd = Sign;

            // True only when both arrays have the same length and bytes.
            return hashLocal.SequenceEqual(hashBd);
        }

        /// <summary>
        /// Заполняет только дополнительное свойство Sign
        /// </summary>
        public void SetSign()
        {
            // Recomputes from the current state, including the parent's current Sign.
            Sign = CalculateSign();
        }

        public override string ToString()
        {
            // Puts the record's own text, produced by ActionRecord.ToString, on a new line after
            // the participant fields.
            return String.Format("imito: '{6}', name: '{2}', Identifier: '{3}', networkNumber: '{4}', objectType: '{5}' {1} -> actionRecord: '{0}'",
                ActionRecord, Environment.NewLine, Name, SourceIdentifier, NetworkNumber, ObjectType, BitConverter.ToString(Sign));
        }

        /// <summary>
        /// Private, unlike ActionRecord.CalculateSign; callers use SetSign and CheckSign.
        /// </summary>
        private byte[] CalculateSign()
        {
            var contentBuilder = new StringBuilder();

            // The parent's sign bytes are decoded as UTF-8 text, so the participant's sign changes
            // whenever the record's sign changes.
            contentBuilder.Append(Encoding.UTF8.GetString(ActionRecord.Sign));
            contentBuilder.Append("~");
            contentBuilder.Append(AdditionalProperties);
            contentBuilder.Append("~");
            contentBuilder.Append(Name);
            contentBuilder.Append("~");
            // A null int? adds nothing, so a participant with NetworkNumber 5 and no
            // SourceIdentifier contributes "~~5~" around those fields; ObjectType, Id and
            // ActionRecordId are not signed.
            contentBuilder.Append(SourceIdentifier);
            contentBuilder.Append("~");
            contentBuilder.Append(NetworkNumber);
            contentBuilder.Append("~");
            contentBuilder.Append(SourceIdentifierString);

            return Core.HashProvider.CalculateImito(contentBuilder.ToString());
        }

        /// <summary>
        /// Создать объект Lantevan.WinNcc.Edm.Journals.Participant.
        /// </summary>
        /// <param name="id">Начальное значение свойства Id.</param>
        /// <param name="actionRecordId">Начальное значение свойства ActionRecordId.</param>
        public static Participant CreateParticipant(int id, int actionRecordId)
        {
            // Sets only the key and the foreign key; no sign is calculated.
            return new Participant
            {
                Id = id,
                ActionRecordId = actionRecordId,
            };
        }

        /// <summary>
        /// Entity key; a change is reported only when the value differs.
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
        /// Foreign-key column for the parent record, kept alongside the ActionRecord navigation
        /// property.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public int ActionRecordId
        {
            get { return _ActionRecordId; }
            private set
            {
                ReportPropertyChanging("ActionRecordId");
                _ActionRecordId = SetValidValue(value);
                ReportPropertyChanged("ActionRecordId");
            }
        }

        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string AdditionalProperties
        {
            get { return _AdditionalProperties; }
            private set
            {
                ReportPropertyChanging("AdditionalProperties");
                _AdditionalProperties = SetValidValue(value, true);
                ReportPropertyChanged("AdditionalProperties");
            }
        }

        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public string Name
        {
            get { return _Name; }
            private set
            {
                ReportPropertyChanging("Name");
                _Name = SetValidValue(value, true);
                ReportPropertyChanged("Name");
            }
        }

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
        /// Mapped nullable here, unlike ActionRecord.Sign.
        /// </summary>
        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public byte[] Sign
        {
            get { return GetValidValue(_Sign); }
            private set
            {
                ReportPropertyChanging("Sign");
                _Sign = SetValidValue(value, true);
                ReportPropertyChanged("Sign");
            }
        }

        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = true)]
        public int? NetworkNumber
        {
            get { return _NetworkNumber; }
            private set
            {
                ReportPropertyChanging("NetworkNumber");
                _NetworkNumber = SetValidValue(value);
                ReportPropertyChanged("NetworkNumber");
            }
        }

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
        /// Navigation to the parent record; setting it also adds this participant to that record's
        /// Participant collection through the shared relationship.
        /// </summary>
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        [EdmRelationshipNavigationProperty("ViPNetJournalsModel", "FK_Participant_ActionRecord", "ActionRecord")]
        public ActionRecord ActionRecord
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<ActionRecord>("ViPNetJournalsModel.FK_Participant_ActionRecord", "ActionRecord").Value;
            }
            set
            {
                ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<ActionRecord>("ViPNetJournalsModel.FK_Participant_ActionRecord", "ActionRecord").Value = value;
            }
        }

        /// <summary>
        /// Setting null is ignored; a non-null reference is attached through
        /// InitializeRelatedReference.
        /// </summary>
        [Browsable(false)]
        [DataMember]
        public EntityReference<ActionRecord> ActionRecordReference
        {
            get
            {
                return ((IEntityWithRelationships) this).RelationshipManager
                    .GetRelatedReference<ActionRecord>("ViPNetJournalsModel.FK_Participant_ActionRecord", "ActionRecord");
            }
            set
            {
                if (value != null)
                {
                    ((IEntityWithRelationships) this).RelationshipManager
                        .InitializeRelatedReference<ActionRecord>("ViPNetJournalsModel.FK_Participant_ActionRecord", "ActionRecord", value);
                }
            }
        }
    }
}
