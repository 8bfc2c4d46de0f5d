/*
 * Holds the signature data of an audit event as an Entity Framework complex type: two optional
 * byte-array signatures, a required event identifier and an optional participant identifier. As a
 * ComplexObject it has no key of its own and is stored as part of an owning entity. Each setter
 * reports the change before and after it writes the field, so the owner's change tracking sees
 * every assignment.
 */
using System;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;

#pragma warning disable 1591

namespace Lantevan.WinNcc.Edm.Journals
{
    #region ComplexTypes

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmComplexTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="AuditSignInfo")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class AuditSignInfo : global::System.Data.Entity.Core.Objects.DataClasses.ComplexObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new AuditSignInfo object.
        /// </summary>
        /// <param name="eventId">Initial value of the EventId property.</param>
        public static AuditSignInfo CreateAuditSignInfo(int eventId)
        {
            // EventId is the only non-nullable member, so it is the only one the factory sets, and
            // both signatures and ParticipantId stay null. The object initializer runs the EventId
            // setter, so creating an instance already raises change notifications.
            return new AuditSignInfo(){EventId=eventId};
        }

        #endregion

        #region Simple Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] EventSign
        {
            get
            {
                return global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.GetValidValue(_EventSign);
            }
            set
            {
                // The change is reported before the field is written and again after it, so the
                // tracker can capture the old value before it is replaced.
                this.ReportPropertyChanging("EventSign");
                // The true argument allows null, matching IsNullable=true on the attribute. There
                // is no equality check, so assigning the same array again still raises both
                // notifications.
                this._EventSign = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("EventSign");
            }
        }
        /// <summary>
        /// Backing store for EventSign. Write it only through the property so that the change
        /// notifications fire.
        /// </summary>
        private byte[] _EventSign;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] ParticipantSign
        {
            get
            {
                return global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.GetValidValue(_ParticipantSign);
            }
            set
            {
                this.ReportPropertyChanging("ParticipantSign");
                // Handled like EventSign: null is accepted, and every assignment is reported
                // whether or not the contents changed.
                this._ParticipantSign = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("ParticipantSign");
            }
        }
        private byte[] _ParticipantSign;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int EventId
        {
            get
            {
                return this._EventId;
            }
            set
            {
                this.ReportPropertyChanging("EventId");
                // There is no same-value guard here, unlike the key setters of the entity classes,
                // so assigning the current number still reports a change.
                this._EventId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EventId");
            }
        }
        private int _EventId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<int> ParticipantId
        {
            get
            {
                return this._ParticipantId;
            }
            set
            {
                this.ReportPropertyChanging("ParticipantId");
                // A null assignment is permitted, matching IsNullable=true on the attribute.
                this._ParticipantId = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("ParticipantId");
            }
        }
        private Nullable<int> _ParticipantId;

        #endregion

    }

    #endregion

    
}
