/*
 * Holds four on/off object-operation options and one integer delay as a DataContract settings
 * section tagged with the ObjectOperations settings type. Each property is backed by a private
 * field, and every setter first stores the value and then calls Notify with the property's name,
 * so a listener reading the property sees the new value. The constructor sets defaults through
 * those same setters, and the three delete flags keep their false field default.
 */
namespace Lantevan.WinNcc.Contracts.Settings
{
    using System.Runtime.Serialization;

    [SettingsType(SettingsType.ObjectOperations)]
    [DataContract(Namespace = "http://settings.example")]
    public class ObjectOptionsSection : SettingsSection
    {
        private bool createUserOnNetworkNode;

        private bool deleteNetworkNodeOnUser;

        private bool deleteUserDivisionLink;

        private bool deleteUserOnNetworkNode;

        private int updatingCoordinatorDelay;

        /// <summary>
        /// Defaults go through the setters, so Notify runs for CreateUserOnNetworkNode and
        /// UpdatingCoordinatorDelay during construction, before any caller can have subscribed.
        /// </summary>
        public ObjectOptionsSection()
        {
            this.CreateUserOnNetworkNode = true;
            this.UpdatingCoordinatorDelay = 24;
        }

        [DataMember]
        public bool CreateUserOnNetworkNode
        {
            get
            {
                return this.createUserOnNetworkNode;
            }

            set
            {
                this.createUserOnNetworkNode = value;
                this.Notify("CreateUserOnNetworkNode");
            }
        }

        [DataMember]
        public bool DeleteNetworkNodeOnUser
        {
            get
            {
                return this.deleteNetworkNodeOnUser;
            }

            set
            {
                this.deleteNetworkNodeOnUser = value;
                this.Notify("DeleteNetworkNodeOnUser");
            }
        }

        [DataMember]
        public bool DeleteUserDivisionLink
        {
            get
            {
                return this.deleteUserDivisionLink;
            }

            set
            {
                this.deleteUserDivisionLink = value;
                this.Notify("DeleteUserDivisionLink");
            }
        }

        [DataMember]
        public bool DeleteUserOnNetworkNode
        {
            get
            {
                return this.deleteUserOnNetworkNode;
            }

            set
            {
                this.deleteUserOnNetworkNode = value;
                this.Notify("DeleteUserOnNetworkNode");
            }
        }

        [DataMember]
        public int UpdatingCoordinatorDelay
        {
            get
            {
                return this.updatingCoordinatorDelay;
            }

            // No range check is made: any int, including zero or a negative value, is stored and
            // announced as given.
            set
            {
                this.updatingCoordinatorDelay = value;
                this.Notify("UpdatingCoordinatorDelay");
            }
        }
    }
}
