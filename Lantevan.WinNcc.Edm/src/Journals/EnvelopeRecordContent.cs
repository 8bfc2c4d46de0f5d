/*
 * Maps one file stored with an envelope journal record to the EnvelopeRecordContent entity of the
 * ViPNetJournalsModel model, holding the file name, its bytes, a GUID and the byte count. The
 * public constructor checks its inputs, links the file to its parent EnvelopeRecord by object,
 * generates a new GUID and records the length. CreateEnvelopeRecordContent instead fills the
 * columns from given values and links the parent only by key. The parent is reached through the
 * EnvelopeRecord getter, which loads it on first access when EntityExtender.CanLoad permits.
 */
namespace Lantevan.WinNcc.Edm.Journals
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Edm.EF;


    /// <summary>
    /// Класс описывает карточку ЭО вертушки.
    /// </summary>
    [Serializable]
    [DataContract(IsReference = true)]
    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "EnvelopeRecordContent")]
    public class EnvelopeRecordContent : EntityObject
    {
        /// <summary>
        /// Backing fields for the mapped columns; _ContentLength is nullable because its column
        /// allows null.
        /// </summary>
        private int _Id;
        private int _EnvelopeRecordId;
        private string _FileName;
        private byte[] _Content;
        private Guid _GuidValue;
        private int? _ContentLength;

        #region Constructors

        /// <summary>
        /// Конструктор для создания инстанций
        /// </summary>
        /// <param name="envelopeRecord">
        /// Вертушечная запись.
        /// </param>
        /// <param name="fileName">
        /// Имя внутреннего файла.
        /// </param>
        /// <param name="content">
        /// Содержимое.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Некорректные входные данные.
        /// </exception>
        public EnvelopeRecordContent(EnvelopeRecord envelopeRecord, string fileName, byte[] content)
        {
            // All three inputs are required; a missing one throws ArgumentNullException before any
            // property is set.
            if (envelopeRecord == null)
            {
                throw new ArgumentNullException(nameof(envelopeRecord));
            }

            // Only null and empty names are rejected here, so a whitespace-only name passes.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            // An empty array is accepted and gives a ContentLength of 0; only null is refused.
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            // Links the parent by object through the reference end of the association behind
            // EnvelopeRecord.envelopeRecordContents; EnvelopeRecordId is not assigned here.
            this.envelopeRecord = envelopeRecord;
            this.FileName = fileName;
            this.Content = content;
            // Each new file gets a freshly generated GUID, so two files with the same name and
            // bytes still differ in GuidValue.
            this.GuidValue = Guid.NewGuid();
            // Stores the byte count taken at construction; assigning Content later does not update
            // it.
            this.ContentLength = content.Length;
        }

        /// <summary>
        ///     Конструктор для создания в дженерике
        /// </summary>
        internal EnvelopeRecordContent()
        {
        }

        #endregion

        #region Navigation Properties

        /// <summary>
        /// Gets the envelope record.
        /// </summary>
        /// <value>
        /// Родительский ЭО.
        /// </value>
        public EnvelopeRecord EnvelopeRecord
        {
            get
            {
                // Loads the parent once, on first access and only when EntityExtender.CanLoad
                // allows it; otherwise the current reference value is returned, which may be null.
                if (EntityExtender.CanLoad(this) && !this.envelopeRecordReference.IsLoaded)
                {
                    this.envelopeRecordReference.Load();
                }

                return this.envelopeRecord;
            }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Создает новую карточку ЭО вертушки.
        /// </summary>
        /// <param name="id">Идентификатор карточки.</param>
        /// <param name="envelopeRecordId">Идентификатор вертушечной записи.</param>
        /// <param name="fileName">Имя внутреннего файла.</param>
        /// <param name="content">Содержимое.</param>
        /// <param name="guidValue">Уникальный идентификатор.</param>
        /// <returns>Карточка ЭО вертушки.</returns>
        public static EnvelopeRecordContent CreateEnvelopeRecordContent(int id, int envelopeRecordId, string fileName, byte[] content, Guid guidValue)
        {
            // Uses the internal constructor, so no argument checks run and ContentLength is not
            // set, staying null unless assigned later.
            var envelopeRecordContent = new EnvelopeRecordContent();
            envelopeRecordContent.Id = id;
            // The parent is given by key only; the envelopeRecord reference stays unset.
            envelopeRecordContent.EnvelopeRecordId = envelopeRecordId;
            envelopeRecordContent.FileName = fileName;
            envelopeRecordContent.Content = content;
            // The GUID is taken as given rather than generated, so stored values are restored
            // exactly.
            envelopeRecordContent.GuidValue = guidValue;
            return envelopeRecordContent;
        }

        #endregion

        #region Scalar Properties

        /// <summary>
        ///     Идентификатор карточки.
        /// </summary>
        [DataMember]
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        public int Id
        {
            get
            {
                return this._Id;
            }

            set
            {
                // Id reports a change only when the value differs; the other setters report on
                // every assignment.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        ///     Идентификатор вертушечной записи.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public int EnvelopeRecordId
        {
            get
            {
                return this._EnvelopeRecordId;
            }

            set
            {
                this.ReportPropertyChanging("EnvelopeRecordId");
                this._EnvelopeRecordId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EnvelopeRecordId");
            }
        }

        /// <summary>
        ///     Имя внутреннего файла.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        [DataMember]
        public string FileName
        {
            get
            {
                return this._FileName;
            }

            set
            {
                this.ReportPropertyChanging("FileName");
                // The false flag makes SetValidValue refuse null for the required name column.
                this._FileName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("FileName");
            }
        }

        /// <summary>
        ///     Содержимое.
        /// </summary>
        [DataMember]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public byte[] Content
        {
            get
            {
                // Reads go through StructuralObject.GetValidValue and writes through SetValidValue
                // with null refused, matching the non-nullable content column.
                return StructuralObject.GetValidValue(this._Content);
            }

            set
            {
                this.ReportPropertyChanging("Content");
                this._Content = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Content");
            }
        }

        /// <summary>
        ///     Уникальный идентификатор.
        /// </summary>
        [DataMember]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public Guid GuidValue
        {
            get
            {
                return this._GuidValue;
            }

            set
            {
                this.ReportPropertyChanging("GuidValue");
                this._GuidValue = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("GuidValue");
            }
        }

        /// <summary>
        ///     Длина содержимого.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        [DataMember]
        public int? ContentLength
        {
            get
            {
                return this._ContentLength;
            }

            set
            {
                this.ReportPropertyChanging("ContentLength");
                // The nullable overload is used here, so null is allowed, matching IsNullable =
                // true.
                this._ContentLength = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ContentLength");
            }
        }

        #endregion

        #region Relationships

        /// <summary>
        ///     Вертушечная запись.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord")]
        [XmlIgnore]
        [SoapIgnore]
        [DataMember]
        public EnvelopeRecord envelopeRecord
        {
            get
            {
                // Reads the parent end of FK_EnvelopeRecordContent_EnvelopeRecord through the
                // relationship manager; the association and role names must match the model.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord").Value;
            }

            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord").Value = value;
            }
        }

        /// <summary>
        ///     Ссылка на вертушечную запись.
        /// </summary>
        [DataMember]
        [Browsable(false)]
        public EntityReference<EnvelopeRecord> envelopeRecordReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord");
            }

            set
            {
                // A null assignment is ignored rather than clearing the reference.
                if (value != null)
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordContent_EnvelopeRecord", "EnvelopeRecord", value);
                }
            }
        }

        #endregion
    }
}
