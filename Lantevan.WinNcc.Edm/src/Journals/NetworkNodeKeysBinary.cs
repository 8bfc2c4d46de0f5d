/*
 * Represents per-node binary data in the journal model as an Entity Framework entity keyed by the
 * network node ID. It holds two optional byte arrays, a required GUID and two optional boolean
 * flags. Instances are made through the factory, which fills the two non-nullable members, and
 * every later write goes through a setter that brackets the field update with change
 * notifications. The flags are separate columns that nothing here links to the arrays, so callers
 * set each one explicitly.
 */
#pragma warning disable 1591

namespace Lantevan.WinNcc.Edm.Journals
{
    #region Entities
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Entity.Core.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="NetworkNodeKeysBinary")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    public class NetworkNodeKeysBinary : global::System.Data.Entity.Core.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new NetworkNodeKeysBinary object.
        /// </summary>
        /// <param name="networkNodeID">Initial value of the NetworkNodeID property.</param>
        /// <param name="guidValue">Initial value of the GuidValue property.</param>
        public static NetworkNodeKeysBinary CreateNetworkNodeKeysBinary(int networkNodeID, global::System.Guid guidValue)
        {
            // Keys, CADataUpdates and both flags are left null. Example:
            // CreateNetworkNodeKeysBinary(12, g) sets NetworkNodeID to 12, and the guard passes
            // because the field starts at 0. It then sets GuidValue to g, reporting both changes.
            return new NetworkNodeKeysBinary(){NetworkNodeID=networkNodeID, GuidValue=guidValue};
        }

        #endregion

        #region Primitive Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int NetworkNodeID
        {
            get
            {
                return _NetworkNodeID;
            }
            set
            {
                // Only a different value is reported, because Entity Framework rejects edits to
                // the key of an attached entity. Re-setting the current ID does nothing.
                if (_NetworkNodeID != value)
                {
                    ReportPropertyChanging("NetworkNodeID");
                    _NetworkNodeID = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("NetworkNodeID");
                }
            }

        }

        /// <summary>
        /// Entity key backing field. Outside this class, go through NetworkNodeID so the guard and
        /// the notifications apply.
        /// </summary>
        private int _NetworkNodeID;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] Keys
        {
            get
            {
                return global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.GetValidValue(_Keys);
            }
            set
            {
                ReportPropertyChanging("Keys");
                // Passing true lets the value be null. This setter has no guard, so assigning the
                // same array again is still reported as a change.
                _Keys = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("Keys");
            }
        }

        private byte[] _Keys;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] CADataUpdates
        {
            get
            {
                return global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.GetValidValue(_CADataUpdates);
            }
            set
            {
                ReportPropertyChanging("CADataUpdates");
                // Handled like Keys: null is allowed, and every write raises both notifications.
                _CADataUpdates = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                ReportPropertyChanged("CADataUpdates");
            }
        }

        private byte[] _CADataUpdates;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid GuidValue
        {
            get
            {
                return _GuidValue;
            }
            set
            {
                ReportPropertyChanging("GuidValue");
                // Unlike the key, this setter has no equality check, so re-assigning the same GUID
                // still raises both notifications.
                _GuidValue = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("GuidValue");
            }
        }

        private global::System.Guid _GuidValue;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsKeySetNull
        {
            get
            {
                return _IsKeySetNull;
            }
            set
            {
                ReportPropertyChanging("IsKeySetNull");
                // All three states (true, false and null) are accepted. Setting Keys does not
                // change this flag, and this flag does not change Keys.
                _IsKeySetNull = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsKeySetNull");
            }
        }

        private global::System.Nullable<bool> _IsKeySetNull;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Entity.Core.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Nullable<bool> IsCADataUpdatesSetNull
        {
            get
            {
                return _IsCADataUpdatesSetNull;
            }
            set
            {
                ReportPropertyChanging("IsCADataUpdatesSetNull");
                // Set independently of CADataUpdates. Nothing here derives this flag from whether
                // that array is null.
                _IsCADataUpdatesSetNull = global::System.Data.Entity.Core.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("IsCADataUpdatesSetNull");
            }
        }


        private global::System.Nullable<bool> _IsCADataUpdatesSetNull;

        #endregion

    }

    #endregion
    
}
