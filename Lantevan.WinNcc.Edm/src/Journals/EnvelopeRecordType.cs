/*
 * Maps an envelope record type whose Id doubles as an EnvelopeType value. propetiesScheme holds a
 * serialized map from property name to the .NET type name that property's value must have.
 * PropetiesScheme parses that string once and caches the dictionary in a private field, and
 * CheckProperty validates a name and value pair against it. The type links to many EnvelopeRecord
 * rows through envelopeRecords and to many EnvelopeJournal rows through journals. EnvelopeRecords
 * and EnvelopeJournals load each collection on first read when EntityExtender.CanLoad permits.
 */
namespace Lantevan.WinNcc.Edm.Journals
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.EF;
    using Lantevan.WinNcc.Edm.Properties;

    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "EnvelopeRecordType")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class EnvelopeRecordType : EntityObject
    {
        #region Private Members

        /// <summary>
        /// Cache behind PropetiesScheme; null until the first read, and never cleared when
        /// propetiesScheme is reassigned, so an instance already read keeps the old scheme.
        /// </summary>
        private Dictionary<string, string> properties = null;

        private int _Id;

        private String _Name;

        private String _propetiesScheme;

        #endregion

        #region Public Members

        /// <summary>
        /// Список журналов события конвертов, куда попадают события
        /// </summary>
        public IEnumerable<EnvelopeJournal> EnvelopeJournals
        {
            get
            {
                // Loads the journals only when the collection is not yet loaded and
                // EntityExtender.CanLoad allows it.
                if (EntityExtender.CanLoad(this) && !journals.IsLoaded)
                {
                    journals.Load();
                }

                return journals;
            }
        }

        public IEnumerable<EnvelopeRecord> EnvelopeRecords
        {
            get
            {
                if (EntityExtender.CanLoad(this) && !envelopeRecords.IsLoaded)
                {
                    // Same on-demand load as EnvelopeJournals, for the records of this type.
                    envelopeRecords.Load();
                }

                return envelopeRecords;
            }
        }

        public EnvelopeType EnvelopeType
        {
            get
            {
                // Reinterprets the key as the enum: the row with Id 2 yields (EnvelopeType)2,
                // whether or not the enum defines such a member.
                return (EnvelopeType)Id;
            }
        }

        /// <summary>
        /// Свойства журнала, в виде словаря [Имя свойства] [Тип данных]
        /// </summary>
        public IDictionary<string, string> PropetiesScheme
        {
            get
            {
                // The ?? fills the cache on the first call; if deserialization returns null, the
                // cache stays null and the next read deserializes again.
                return this.properties ?? (this.properties = SerializerHelper.DataContractSerializer.Deserialize<Dictionary<string,string>>(this.propetiesScheme));
            }
        }

        /// <summary>
        /// Проверка свойства и его типа
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        /// <param name="propertyValue">Значение свойства</param>
        /// <returns>true, если формат правильный</returns>
        public bool CheckProperty(string propertyName, object propertyValue)
        {
            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            if (propertyValue == null)
            {
                throw new ArgumentNullException("propertyValue");
            }

            string type;
            // An unknown property name gives false rather than an exception; only the two null
            // arguments throw.
            if (!this.PropetiesScheme.TryGetValue(propertyName, out type))
            {
                return false;
            }

            // ToString gives the full type name: an int value yields "System.Int32" and a
            // List<string> yields "System.Collections.Generic.List`1[System.String]".
            // string.Equals compares ordinally and case-sensitively, so a scheme entry of "int" or
            // "system.int32" fails. A value of a derived type also fails against an entry naming
            // its base type.
            var tp = propertyValue.GetType().ToString();
            return string.Equals(type, tp);
        }

        public static EnvelopeRecordType CreateEnvelopeRecordType(int id, String name, String propetiesScheme)
        {
            // A null name or propetiesScheme makes the setters throw ConstraintException; the
            // cache is untouched, since it is filled only on read.
            return new EnvelopeRecordType
                    {
                        Id = id,
                        Name = name,
                        propetiesScheme = propetiesScheme,
                    };
        }

        #endregion

        #region Primitive Properties

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = true, IsNullable = false)]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // With _Id starting at 0, assigning 0 raises no notifications.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public String propetiesScheme
        {
            get
            {
                return _propetiesScheme;
            }
            set
            {
                ReportPropertyChanging("propetiesScheme");
                _propetiesScheme = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("propetiesScheme");
            }
        }

        #endregion

        #region Navigation Properties

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecord")]
        public EntityCollection<EnvelopeRecord> envelopeRecords
        {
            get
            {
                // The association string, including its spelling, must match the
                // EdmRelationshipNavigationPropertyAttribute above for the relationship manager to
                // resolve it.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecord");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecord_EnvelopRecordType", "EnvelopeRecord", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "EnvelopeJournal_EnvelopeRecordType", "EnvelopeJournal")]
        public EntityCollection<EnvelopeJournal> journals
        {
            get
            {
                // This is the same association string as EnvelopeJournal.envelopeRecordTypes, seen
                // from the opposite end, so both collections describe one many-to-many link.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeJournal>("ViPNetJournalsModel.EnvelopeJournal_EnvelopeRecordType", "EnvelopeJournal");
            }
            set
            {
                // A null assignment is ignored; only a non-null collection is handed to
                // InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeJournal>("ViPNetJournalsModel.EnvelopeJournal_EnvelopeRecordType", "EnvelopeJournal", value);
                }
            }
        }

        #endregion
    }
}
