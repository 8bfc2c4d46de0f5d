using System;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Runtime.ImplicitInclusion;

namespace Lantevan.WinNcc.Contracts.Settings {
    /// <summary>
    /// Описывает секцию настроек.
    /// </summary>
    /// <remarks>
    /// Для каждой уникальной секции настроек необходимо задать атрибут <see cref="SettingsTypeAttribute"/>, который инкапсулирует тип соотв. секции настроек.
    /// </remarks>
    [KnownTypesProvider(typeof(SettingsSectionKnownTypeProvider))]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    [Serializable]
    [KnownType(typeof(AppliedTasksSettingsSection))]
    [KnownType(typeof(JournalOptionsSection))]
    [KnownType(typeof(ConnectionManagerSettingsSection))]
    [KnownType(typeof(ConnectionTypeSettingsSection))]
    [KnownType(typeof(TransportCalculatorSettingsSection))]
    [KnownType(typeof(NetworkManagerSettingsSection))]
    public abstract class SettingsSection : Notifier, IDeserializationCallback {
        /// <summary>
        /// NonSerialized keeps IsDirty out of binary serialization, and it is not a DataMember
        /// either, so it is always false after deserialization.
        /// </summary>
        [NonSerialized]
        private bool isDirty;

        public bool IsDirty {
            get {
                return isDirty;
            }
            // Notifies even when the value does not change.
            set {
                isDirty = value;
                Notify("IsDirty");
            }
        }

        #region Constructors

        /// <summary>
        /// Derived sections must be registered in the KnownType list and carry a
        /// SettingsTypeAttribute, or they cannot be sent as SettingsSection.
        /// </summary>
        protected SettingsSection() {
        }

        #endregion

        #region IDeserializationCallback Members

        /// <summary>
        /// IDeserializationCallback passes the call to the virtual hook, so derived sections can
        /// override it without implementing the interface.
        /// </summary>
        public void OnDeserialization(object sender) {
            OnDeserialization();
        }

        protected virtual void OnDeserialization() {
        }

        #endregion
    }
}
