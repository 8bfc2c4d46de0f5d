/*
 * Maps one journal-model record to an Entity Framework entity with three non-nullable members: an
 * integer key, an event type enum and an event timestamp. Instances are built through the factory,
 * which assigns every required member. Each setter wraps its write in changing and changed
 * notifications so the ObjectContext tracks modifications. The key setter skips those
 * notifications when the value is unchanged.
 */
#pragma warning disable 1591

namespace Lantevan.WinNcc.Edm.Journals
{
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="KcaToNcc")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class KcaToNcc : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new KcaToNcc object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="eventTypeId">Initial value of the EventTypeId property.</param>
        /// <param name="eventDateTime">Initial value of the EventDateTime property.</param>
        public static KcaToNcc CreateKcaToNcc(int id, global::Lantevan.WinNcc.Edm.Journals.KcaEventType eventTypeId, global::System.DateTime eventDateTime)
        {
            // Example: CreateKcaToNcc(7, t, d) runs the Id setter with 7 against the default 0, so
            // the guard passes and notifications fire. With id 0 the guard skips them, and Id
            // stays 0.
            return new KcaToNcc(){Id=id, EventTypeId=eventTypeId, EventDateTime=eventDateTime};
        }

        #endregion
        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Entity Framework rejects changes to the key of an attached entity, so this guard
                // keeps a re-assignment of the current value from counting as a change.
                if (this._Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    this._Id = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::Lantevan.WinNcc.Edm.Journals.KcaEventType EventTypeId
        {
            get
            {
                return this._EventTypeId;
            }
            set
            {
                this.ReportPropertyChanging("EventTypeId");
                // The enum is cast to int for SetValidValue and the result is cast back, so the
                // stored value keeps the same underlying number. No check against the defined enum
                // members happens here.
                this._EventTypeId = (global::Lantevan.WinNcc.Edm.Journals.KcaEventType)global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue((int)value);
                this.ReportPropertyChanged("EventTypeId");
            }
        }
        private global::Lantevan.WinNcc.Edm.Journals.KcaEventType _EventTypeId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.DateTime EventDateTime
        {
            get
            {
                return this._EventDateTime;
            }
            set
            {
                this.ReportPropertyChanging("EventDateTime");
                // DateTime is a non-nullable value type, so any assignment, including
                // default(DateTime), is accepted and reported. Its Kind is left as given.
                this._EventDateTime = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("EventDateTime");
            }
        }
        private global::System.DateTime _EventDateTime;

        #endregion

    }

    #endregion

    
}
