/*
 * Defines an Entity Framework entity for a network node entry in the journals model. It holds the
 * node's network number, inner network identifier, coordinator number, number on coordinator, name
 * and an optional link to the node's Id. The constructors fill these fields from raw values, from
 * a NetworkNodeInfo or from a NetworkNode, while the factory method also sets the key Id. Each
 * property setter brackets its assignment with ReportPropertyChanging and ReportPropertyChanged so
 * EntityObject change tracking sees the change.
 */
using System;
using System.Data.Entity.Core;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Edm.Journals
{
    /// <summary>
    /// IsReference keeps object identity when the data contract serializer meets the same record
    /// twice. The EDM attribute binds this class to the NetworkNodeRecord type in the journals
    /// model namespace.
    /// </summary>
    [DataContract(IsReference=true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="ViPNetJournalsModel", Name="NetworkNodeRecord")]
    public class NetworkNodeRecord : EntityObject
    {
        /// <summary>
        /// Конструктор для создания объекта.
        /// </summary>
        public NetworkNodeRecord()
        {
        }

        /// <summary>
        /// Конструктор для создания объекта.
        /// </summary>
        public NetworkNodeRecord(Int32 networkNumber, Int32 innerNetworkIdentifier, Int32 coordinatorNumber, Int32 numberOnCoordinator, String name, Int32 networkNodeId = 0)
        {
            // Id is not set here and stays 0.
            this.NetworkNumber = networkNumber;
            this.InnerNetworkIdentifier = innerNetworkIdentifier;
            this.CoordinatorNumber = coordinatorNumber;
            this.NumberOnCoordinator = numberOnCoordinator;
            this.Name = name;
            // The default networkNodeId of 0 is stored as 0, not null, because the int converts to
            // a Nullable<int> that has a value.
            this.NetworkNodeId = networkNodeId;
        }

        /// <summary>
        /// Конструктор объекта NetworkNodeRecord.
        /// </summary>
        /// <param name="networkNodeInfo">Информация об узле сети.</param>
        public NetworkNodeRecord(Lantevan.WinNcc.Edm.NHibernate.NetworkNodeInfo networkNodeInfo)
        {
            // The guard runs before any field is read, so a null argument fails with the
            // parameter's name instead of a NullReferenceException.
            if (networkNodeInfo == null)
            {
                throw new ArgumentNullException("networkNodeInfo");
            }

            this.NetworkNumber = networkNodeInfo.NetworkNumber;
            this.InnerNetworkIdentifier = networkNodeInfo.InnerNetworkIdentifier;
            this.CoordinatorNumber = networkNodeInfo.CoordinatorNumber;
            this.NumberOnCoordinator = networkNodeInfo.NumberOnCoordinator;
            this.Name = networkNodeInfo.Name;
            this.NetworkNodeId = networkNodeInfo.NetworkNodeId;
        }

        /// <summary>
        /// Конструктор объекта NetworkNodeRecord.
        /// </summary>
        /// <param name="networkNodeParameter">Сущность EF Generic, представляющая узел.</param>
        public NetworkNodeRecord(NetworkNode networkNodeParameter)
        {
            if (networkNodeParameter == null)
            {
                throw new ArgumentNullException("networkNodeParameter");
            }

            // Fields are read from the object returned by Self, cast to NetworkNode. The cast
            // throws InvalidCastException if that object is some other type.
            var nn = (NetworkNode)networkNodeParameter.Self;
            this.NetworkNumber = nn.NetworkNumber;
            this.InnerNetworkIdentifier = nn.InnerNetworkIdentifier;
            // Coordinator number and number on coordinator come from method calls on the node, not
            // from its properties.
            this.CoordinatorNumber = nn.GetCoordinatorNumber();
            this.NumberOnCoordinator = nn.GetNumberOnCoordinator();
            this.Name = nn.Name;
            // The node's own Id becomes NetworkNodeId, which links the record back to its node;
            // this record's Id stays 0.
            this.NetworkNodeId = nn.Id;
        }

        #region Factory Method
        
        /// <summary>
        /// Создать новый объект NetworkNodeRecord.
        /// </summary>
        public static NetworkNodeRecord CreateNetworkNodeRecord(Int32 id, Int32 networkNumber, Int32 innerNetworkIdentifier, Int32 coordinatorNumber, Int32 numberOnCoordinator, String name)
        {
            // Unlike the constructors, the factory sets the key Id and leaves NetworkNodeId null.
            NetworkNodeRecord networkNodeRecord = new NetworkNodeRecord();
            networkNodeRecord.Id = id;
            networkNodeRecord.NetworkNumber = networkNumber;
            networkNodeRecord.InnerNetworkIdentifier = innerNetworkIdentifier;
            networkNodeRecord.CoordinatorNumber = coordinatorNumber;
            networkNodeRecord.NumberOnCoordinator = numberOnCoordinator;
            networkNodeRecord.Name = name;
            return networkNodeRecord;
        }
        #endregion

        #region Simple Properties
        
        /// <summary>
        /// Id is the entity key and cannot be null.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Only Id skips reporting when the value is unchanged. The other setters report a
                // change even when the same value is assigned again.
                if (_Id != value)
                {
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }
        private Int32 _Id;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 NetworkNumber
        {
            get
            {
                return _NetworkNumber;
            }
            set
            {
                // Changing is reported before the field is written and Changed after it, so
                // listeners see the old value first and the new value second.
                ReportPropertyChanging("NetworkNumber");
                _NetworkNumber = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NetworkNumber");
            }
        }
        private Int32 _NetworkNumber;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 InnerNetworkIdentifier
        {
            get
            {
                return _InnerNetworkIdentifier;
            }
            set
            {
                ReportPropertyChanging("InnerNetworkIdentifier");
                _InnerNetworkIdentifier = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("InnerNetworkIdentifier");
            }
        }
        private Int32 _InnerNetworkIdentifier;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 CoordinatorNumber
        {
            get
            {
                return _CoordinatorNumber;
            }
            set
            {
                ReportPropertyChanging("CoordinatorNumber");
                _CoordinatorNumber = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("CoordinatorNumber");
            }
        }
        private Int32 _CoordinatorNumber;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public Int32 NumberOnCoordinator
        {
            get
            {
                return _NumberOnCoordinator;
            }
            set
            {
                ReportPropertyChanging("NumberOnCoordinator");
                _NumberOnCoordinator = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NumberOnCoordinator");
            }
        }
        private Int32 _NumberOnCoordinator;
        
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public String Name
        {
            get
            {
                return _Name;
            }
            set
            {
                ReportPropertyChanging("Name");
                // Passing false for isNullable makes SetValidValue reject a null name with an
                // exception, which matches IsNullable=false.
                _Name = StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
            }
        }
        private String _Name;
        
        /// <summary>
        /// This is the only nullable column. The factory never sets it, so records made there have
        /// no node link.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public Nullable<Int32> NetworkNodeId
        {
            get
            {
                return _NetworkNodeId;
            }
            set
            {
                ReportPropertyChanging("NetworkNodeId");
                _NetworkNodeId = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("NetworkNodeId");
            }
        }
        private Nullable<Int32> _NetworkNodeId;

        #endregion

    }
}
