/*
 * Maps one action-journal row of the ViPNetJournalsModel entity model as an Entity Framework
 * EntityObject. The row holds an integer key, a Name used as a resource key, and a serialized
 * string of property descriptions. DisplayName and Properties compute their values from the two
 * private stored strings. EventGroup reaches related event groups through the entity's
 * relationship manager.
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
    using Lantevan.WinNcc.Edm.Properties;

    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "ActionJournal")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class ActionJournal : EntityObject
    {
        #region Private Members

        private int _Id;

        private String _Name;

        private String _properties;
        #endregion

        #region Public Members

        public string DisplayName
        {
            get
            {
                // Looks Name up in the assembly's resource strings, so the text shown comes from
                // resources, not from the stored value; a name with no matching resource yields
                // null.
                return Resources.ResourceManager.GetString(this.Name);
            }
        }

        public IDictionary<string, JournalPropertyDescription> Properties
        {
            get
            {
                // Deserializes the stored string again on every read, with no caching and no
                // setter, so edits to the returned dictionary never reach the properties string.
                return SerializerHelper.DataContractSerializer.Deserialize<Dictionary<string, JournalPropertyDescription>>(this.properties);
            }
        }

        /// <summary>
        /// Only the key is set; Name and properties keep their default null values.
        /// </summary>
        public static ActionJournal CreateActionJournal(int id)
        {
            return new ActionJournal
            {
                Id = id,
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
                // Notifications are skipped when the key does not change; for example, assigning 0
                // to a new instance, whose _Id is already 0, reports nothing.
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
        private String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                // Unlike Id, every assignment reports a change, even an equal value; passing false
                // makes SetValidValue throw ConstraintException for null, matching IsNullable =
                // false.
                ReportPropertyChanging("Name");
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        private String properties
        {
            get
            {
                return _properties;
            }
            set
            {
                ReportPropertyChanging("properties");
                _properties = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("properties");
            }
        }

        #endregion

        #region Navigation Properties

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "ActionJournal_EventGroup", "EventGroup")]
        public EntityCollection<EventGroup> EventGroup
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<EventGroup>("ViPNetJournalsModel.ActionJournal_EventGroup", "EventGroup");
            }
            set
            {
                // A null assignment is ignored and the existing collection stays; only a non-null
                // collection is handed to InitializeRelatedCollection.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<EventGroup>("ViPNetJournalsModel.ActionJournal_EventGroup", "EventGroup", value);
                }
            }
        }

        #endregion
    }
}
