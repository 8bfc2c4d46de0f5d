/*
 * Maps an envelope journal: an integer key, a resource-keyed Name, a serialized properties string,
 * and the envelope record types linked to it. The EnvelopeJournal_EnvelopeRecordType association
 * is a collection on both this class and EnvelopeRecordType, so the link is many-to-many.
 * EnvelopeRecordTypes loads that collection on first read when EntityExtender.CanLoad permits.
 * DisplayName and Properties work their values out from the stored strings on each read, and
 * ChangeStamp, required by INccEntity, is always an empty array.
 */
namespace Lantevan.WinNcc.Edm.Journals
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm.EF;
    using Lantevan.WinNcc.Edm.Properties;

    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "EnvelopeJournal")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class EnvelopeJournal : EntityObject, INccEntity
    {
        #region Private Members

        private int _Id;

        private String _Name;

        private String _properties;

        #endregion

        #region Public Properties

        public byte[] ChangeStamp
        {
            get
            {
                // A fresh zero-length array is allocated on each read, so two reads never return
                // the same instance.
                return new byte[0];
            }
        }

        public string DisplayName
        {
            get
            {
                // Name serves as a resource key; a name with no matching resource string gives
                // null.
                return Resources.ResourceManager.GetString(this.Name);
            }
        }

        public IEnumerable<EnvelopeRecordType> EnvelopeRecordTypes
        {
            get
            {
                // The related types are loaded only when the collection is not yet loaded and
                // EntityExtender.CanLoad allows loading for this entity; otherwise the collection
                // is returned as it stands.
                if (EntityExtender.CanLoad(this) && !envelopeRecordTypes.IsLoaded)
                {
                    envelopeRecordTypes.Load();
                }

                return envelopeRecordTypes;
            }
        }

        public IDictionary<string, JournalPropertyDescription> Properties
        {
            get
            {
                // Parsed anew from the properties string on each read, so the returned dictionary
                // is a separate object and changes to it are not stored.
                return SerializerHelper.DataContractSerializer.Deserialize<Dictionary<string, JournalPropertyDescription>>(this.properties);
            }
        }

        #endregion

        #region Public methods

        public static EnvelopeJournal CreateEnvelopeJournal(int id, String name, String properties)
        {
            // Name and properties go through setters that pass false to SetValidValue, so a null
            // name or properties string makes this factory throw ConstraintException.
            return new EnvelopeJournal
                       {
                           Id = id,
                           Name = name,
                           properties = properties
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
                // A new instance already has _Id 0, so CreateEnvelopeJournal(0, ...) raises no Id
                // notifications, while any other id raises both.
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
        public String properties
        {
            get
            {
                return _properties;
            }
            set
            {
                ReportPropertyChanging("properties");
                // A new value changes what Properties returns on its next read, since that getter
                // parses this string each time.
                _properties = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("properties");
            }
        }

        #endregion

        #region Navigation Properties

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "EnvelopeJournal_EnvelopeRecordType", "EnvelopeRecordType")]
        public EntityCollection<EnvelopeRecordType> envelopeRecordTypes
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EnvelopeRecordType>("ViPNetJournalsModel.EnvelopeJournal_EnvelopeRecordType", "EnvelopeRecordType");
            }
            set
            {
                // Null is ignored and the current collection kept; a non-null collection goes to
                // InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EnvelopeRecordType>("ViPNetJournalsModel.EnvelopeJournal_EnvelopeRecordType", "EnvelopeRecordType", value);
                }
            }
        }

        #endregion
    }
}
