/*
 * Records one event in the handling of an envelope. It stores which request envelope record the
 * event concerns, on which network node record, with what status and when, and optionally the
 * transport envelope record and transport name. The public constructor builds an event from
 * related entities and stamps the current local time. CreateEnvelopeRecordEvent instead builds one
 * from raw key values through the internal parameterless constructor. Each related record appears
 * as a foreign-key id scalar, a lower-case navigation property returning the entity, and an
 * EntityReference wrapper; RequestEnvelopeRecord and TransportEnvelopeRecord load that reference
 * on demand before returning it.
 */
namespace Lantevan.WinNcc.Edm.Journals
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity.Core.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.EF;

    [EdmEntityTypeAttribute(NamespaceName = "ViPNetJournalsModel", Name = "EnvelopeRecordEvent")]
    [Serializable()]
    [DataContractAttribute(IsReference = true)]
    public class EnvelopeRecordEvent : EntityObject
    {
        #region Private Members

        private int _Id;

        private int _RequestEnvelopeRecordId;

        /// <summary>
        /// Nullable because the transport link is optional; an event with no transport envelope
        /// keeps this null.
        /// </summary>
        private Nullable<int> _TransportEnvelopeRecordId;

        private String _TransportName;

        private int _NetworkNodeRecordId;

        private int _StatusId;

        private DateTime _RecordDate;

        #endregion

        #region Public Members

        public EnvelopeRecordEvent(
            EnvelopeRecord requestEnvelopeRecord,
            NetworkNodeRecord networkNodeRecord,
            EnvelopeEventStatus envelopeEventStatus,
            EnvelopeRecord transportEnvelopeRecord,
            String transportName)
        {
            // Both null checks run before any assignment, so a rejected call sets no relationship.
            // The transport record is not checked and may be null.
            if (requestEnvelopeRecord == null)
            {
                throw new ArgumentNullException("requestEnvelopeRecord");
            }

            if (networkNodeRecord == null)
            {
                throw new ArgumentNullException("networkNodeRecord");
            }

            // Only navigation properties are assigned here; RequestEnvelopeRecordId,
            // NetworkNodeRecordId and TransportEnvelopeRecordId are never written by this
            // constructor, and Id stays 0.
            this.transportEnvelopeRecord = transportEnvelopeRecord;
            this.networkNodeRecord = networkNodeRecord;
            this.requestEnvelopeRecord = requestEnvelopeRecord;
            // The enum is stored as its underlying int, so StatusId holds the member's numeric
            // value and the EnvelopeEventStatus getter casts it back.
            this.StatusId = (int)envelopeEventStatus;
            // DateTime.Now is the local time of the machine creating the event, not UTC.
            this.RecordDate = DateTime.Now;
            // Null is accepted here, because the TransportName setter passes true to
            // SetValidValue.
            this.TransportName = transportName;
        }

        /// <summary>
        /// Used by the object initializer in CreateEnvelopeRecordEvent; being internal, code
        /// outside the assembly must use the public constructor or the factory.
        /// </summary>
        internal EnvelopeRecordEvent()
        {
        }

        public EnvelopeEventStatus EnvelopeEventStatus
        {
            get
            {
                // The cast does no validation: a StatusId that matches no member still converts,
                // giving an enum value that holds that number instead of throwing.
                return (EnvelopeEventStatus)this.StatusId;
            }
        }

        public EnvelopeRecord RequestEnvelopeRecord
        {
            get
            {
                // A load is issued only when the reference is not yet loaded and
                // EntityExtender.CanLoad allows it; after Load, IsLoaded is true, so later reads
                // skip the load.
                if (EntityExtender.CanLoad(this) && !requestEnvelopeRecordReference.IsLoaded)
                {
                    requestEnvelopeRecordReference.Load();
                }

                return requestEnvelopeRecord;
            }
        }

        public EnvelopeRecord TransportEnvelopeRecord
        {
            get
            {
                // Same on-demand pattern as RequestEnvelopeRecord; the result can still be null
                // after loading, since TransportEnvelopeRecordId is nullable.
                if (EntityExtender.CanLoad(this) && !transportEnvelopeRecordReference.IsLoaded)
                {
                    transportEnvelopeRecordReference.Load();
                }

                return transportEnvelopeRecord;
            }
        }

        /// <summary>
        /// Takes key values rather than entities and leaves TransportEnvelopeRecordId and
        /// TransportName null; unlike the public constructor it stores the given recordDate rather
        /// than the current time.
        /// </summary>
        public static EnvelopeRecordEvent CreateEnvelopeRecordEvent(int id, int requestEnvelopeRecordId, int networkNodeRecordId, int statusId, DateTime recordDate)
        {
            return new EnvelopeRecordEvent
                    {
                        Id = id,
                        RequestEnvelopeRecordId = requestEnvelopeRecordId,
                        NetworkNodeRecordId = networkNodeRecordId,
                        StatusId = statusId,
                        RecordDate = recordDate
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
                // Notifications fire only on a real change; with _Id starting at 0, assigning 0
                // reports nothing.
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
        public int RequestEnvelopeRecordId
        {
            get
            {
                return _RequestEnvelopeRecordId;
            }
            set
            {
                // Every assignment reports a change, even when the value is equal.
                ReportPropertyChanging("RequestEnvelopeRecordId");
                _RequestEnvelopeRecordId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RequestEnvelopeRecordId");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        public Nullable<int> TransportEnvelopeRecordId
        {
            get
            {
                return _TransportEnvelopeRecordId;
            }
            set
            {
                // SetValidValue for a Nullable<int> passes null through, matching IsNullable =
                // true.
                ReportPropertyChanging("TransportEnvelopeRecordId");
                _TransportEnvelopeRecordId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("TransportEnvelopeRecordId");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = true)]
        public String TransportName
        {
            get
            {
                return _TransportName;
            }
            set
            {
                ReportPropertyChanging("TransportName");
                // true allows null for this string, matching the optional transport name.
                _TransportName = StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("TransportName");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public int NetworkNodeRecordId
        {
            get
            {
                return _NetworkNodeRecordId;
            }
            set
            {
                ReportPropertyChanging("NetworkNodeRecordId");
                _NetworkNodeRecordId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NetworkNodeRecordId");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public int StatusId
        {
            get
            {
                return _StatusId;
            }
            set
            {
                ReportPropertyChanging("StatusId");
                // Any int is accepted with no range check; its meaning is left to the
                // EnvelopeEventStatus cast.
                _StatusId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("StatusId");
            }
        }

        [DataMemberAttribute()]
        [EdmScalarPropertyAttribute(EntityKeyProperty = false, IsNullable = false)]
        public DateTime RecordDate
        {
            get
            {
                return _RecordDate;
            }
            set
            {
                ReportPropertyChanging("RecordDate");
                _RecordDate = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("RecordDate");
            }
        }

        #endregion

        #region Navigation Properties

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord")]
        public EnvelopeRecord requestEnvelopeRecord
        {
            get
            {
                // Reads the Value of the request reference directly; unlike RequestEnvelopeRecord,
                // this getter makes no explicit Load call.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord").Value = value;
            }
        }

        /// <summary>
        /// Exposes the EntityReference itself so IsLoaded and Load are reachable, as
        /// RequestEnvelopeRecord uses them; Browsable(false) hides it from property grids.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<EnvelopeRecord> requestEnvelopeRecordReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord");
            }
            set
            {
                // A null assignment is ignored; only a non-null reference is handed to
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_RequestEnvelopeRecord", "EnvelopeRecord", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord")]
        public EnvelopeRecord transportEnvelopeRecord
        {
            get
            {
                // Uses the separate FK_EnvelopeRecordEvent_TransportEnvelopeRecord association, so
                // one event can point at two different EnvelopeRecord rows, request and transport.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord").Value = value;
            }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<EnvelopeRecord> transportEnvelopeRecordReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord");
            }
            set
            {
                // A null assignment is ignored; only a non-null reference is handed to
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<EnvelopeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_TransportEnvelopeRecord", "EnvelopeRecord", value);
                }
            }
        }

        [XmlIgnore]
        [SoapIgnore]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("ViPNetJournalsModel", "FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord")]
        public NetworkNodeRecord networkNodeRecord
        {
            get
            {
                // No public getter wraps this link with the EntityExtender.CanLoad check, unlike
                // the two envelope record links.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<NetworkNodeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<NetworkNodeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord").Value = value;
            }
        }

        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<NetworkNodeRecord> networkNodeRecordReference
        {
            get
            {
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<NetworkNodeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord");
            }
            set
            {
                // A null assignment is ignored; only a non-null reference is handed to
                // InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<NetworkNodeRecord>("ViPNetJournalsModel.FK_EnvelopeRecordEvent_NetworkNodeRecord", "NetworkNodeRecord", value);
                }
            }
        }

        #endregion
    }
}
