/*
 * Holds serializable security options: whether passwords may be saved, and saved by default, for
 * clients and for coordinators, plus a client password flag, a Windows firewall flag, an
 * encryption algorithm and the KC2 flag. Each setter calls the base class's Notify with the
 * property name, and most skip the call when the value is unchanged. Two setters cascade: clearing
 * an allow flag also clears its matching save-by-default flag, and setting KC2 to true switches
 * the algorithm to Gost. Equality compares all eight stored fields, while the change-check helpers
 * sort differences into password and non-password groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts.Settings
{
    [DataContract(Namespace = "http://winncc.lantevan.ru")]
    [SettingsType(SettingsType.Security)]
    public class SecuritySettingsSection : SettingsSection
    {
        private bool allowSavePasswordsForClients;

        /// <summary>
        /// Coordinators may save passwords by default in a new instance, while clients may not.
        /// </summary>
        private bool allowSavePasswordsForCoordinator = true;

        private EncryptionAlgorithm encryptionAlgorithm;

        private bool clientPasswordSettings = true;

        private bool disableWindowsFirewall = true;

        /// <summary>
        /// Backing field for KC2; it takes part in Equals and the change checks but not in
        /// GetHashCode.
        /// </summary>
        private bool kc2;

        private bool savePasswordsByDefaultForClients;
        private bool savePasswordsByDefaultForCoordinators;

        [DataMember]
        public bool AllowSavePasswordsForClients
        {
            get { return allowSavePasswordsForClients; }
            set
            {
                if (allowSavePasswordsForClients == value)
                {
                    return;
                }
                allowSavePasswordsForClients = value;
                // Going through the property raises the save-by-default notification before this
                // setter's own, so a default is never left on while saving is disallowed.
                if ( !allowSavePasswordsForClients )
                {
                    SavePasswordsByDefaultForClients = false;
                }
                Notify("AllowSavePasswordsForClients");
            }
        }

        [DataMember]
        public bool AllowSavePasswordsForCoordinator
        {
            get { return allowSavePasswordsForCoordinator; }
            set
            {
                if ( allowSavePasswordsForCoordinator == value )
                {
                    return;
                }
                allowSavePasswordsForCoordinator = value;
                // Same cascade as for clients: disallowing coordinator saving turns off its
                // save-by-default flag.
                if ( !allowSavePasswordsForCoordinator ) 
                {
                    SavePasswordsByDefaultForCoordinators = false;
                }
                Notify("AllowSavePasswordsForCoordinator");
            }
        }

        /// <summary>
        /// Not a DataMember, so it is not serialized; it lists every EncryptionAlgorithm value on
        /// each read.
        /// </summary>
        public IEnumerable<EncryptionAlgorithm> AvailableEncryptionAlgorithms
        {
            get { return Enum.GetValues(typeof(EncryptionAlgorithm)).Cast<EncryptionAlgorithm>(); }
        }

        [DataMember]
        public bool ClientPasswordSettings 
        {
            get { return clientPasswordSettings; }
            set 
            {
                if ( clientPasswordSettings == value )
                {
                    return;
                }
                clientPasswordSettings = value;
                Notify("ClientPasswordSettings");
            }
        }

        [DataMember]
        public bool DisableWindowsFirewall
        {
            get { return disableWindowsFirewall; }
            set
            {
                if (disableWindowsFirewall == value)
                {
                    return;
                }
                disableWindowsFirewall = value;
                Notify("DisableWindowsFirewall");
            }
        }

        [DataMember]
        public EncryptionAlgorithm EncryptionAlgorithm
        {
            get { return encryptionAlgorithm; }
            set
            {
                if (encryptionAlgorithm == value)
                {
                    return;
                }
                encryptionAlgorithm = value;
                Notify("EncryptionAlgorithm");
            }
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality guard, so it assigns and notifies
        /// even when the value is unchanged.
        /// </summary>
        [DataMember]
        public bool KC2
        {
            get { return kc2; }
            set
            {
                kc2 = value;
                // Setting true forces Gost through the EncryptionAlgorithm property, which
                // notifies only if the algorithm actually changes; setting false leaves the
                // algorithm as it was.
                if ( value )
                {
                    EncryptionAlgorithm = EncryptionAlgorithm.Gost;
                }
                Notify("KC2");
            }
        }

        [DataMember]
        public bool SavePasswordsByDefaultForClients
        {
            get { return savePasswordsByDefaultForClients; }
            set
            {
                if (savePasswordsByDefaultForClients == value)
                {
                    return;
                }
                savePasswordsByDefaultForClients = value;
                Notify("SavePasswordsByDefaultForClients");
            }
        }

        [DataMember]
        public bool SavePasswordsByDefaultForCoordinators
        {
            get { return savePasswordsByDefaultForCoordinators; }
            set
            {
                if (savePasswordsByDefaultForCoordinators == value)
                {
                    return;
                }
                savePasswordsByDefaultForCoordinators = value;
                Notify("SavePasswordsByDefaultForCoordinators");
            }
        }

        public static bool operator ==(SecuritySettingsSection a, SecuritySettingsSection b)
        {
            // Two null references are equal here; a single null makes the result false before
            // Equals is reached.
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool operator !=(SecuritySettingsSection a, SecuritySettingsSection b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact runtime type match is required, so an instance of a derived type never
            // equals a plain SecuritySettingsSection.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            return Equals((SecuritySettingsSection) obj);
        }

        public override int GetHashCode()
        {
            // Combines the fields by multiplying by 397 and XOR-ing; unchecked lets the
            // multiplication wrap on overflow. Instances that differ only in kc2 get the same
            // hash, which is allowed because they compare unequal.
            unchecked
            {
                int result = allowSavePasswordsForClients.GetHashCode();
                result = (result*397) ^ disableWindowsFirewall.GetHashCode();
                result = (result*397) ^ savePasswordsByDefaultForClients.GetHashCode();
                result = (result*397) ^ savePasswordsByDefaultForCoordinators.GetHashCode();
                result = (result*397) ^ allowSavePasswordsForCoordinator.GetHashCode();
                result = (result*397) ^ (int) encryptionAlgorithm;
                result = (result*397) ^ clientPasswordSettings.GetHashCode();
                return result;
            }
        }

        /// <summary>
        /// True when a coordinator password field differs and every non-password field matches.
        /// Client password fields are not required to match: if both
        /// allowSavePasswordsForCoordinator and allowSavePasswordsForClients differ, the first
        /// clause is true, IsOnlyPasswordSettingsChanged is true, and the result is true.
        /// </summary>
        public bool IsOnlyCoordinatorChanged(SecuritySettingsSection other)
        {
            return (
                (allowSavePasswordsForCoordinator != other.allowSavePasswordsForCoordinator)
                || (savePasswordsByDefaultForCoordinators != other.savePasswordsByDefaultForCoordinators)
            ) && IsOnlyPasswordSettingsChanged( other );
        }

        /// <summary>
        /// Needs at least one of the five password fields to differ, with the firewall flag,
        /// algorithm and kc2 all equal; it returns false for identical sections.
        /// </summary>
        public bool IsOnlyPasswordSettingsChanged( SecuritySettingsSection other )
        {
            return
                IsPasswordSettingsChanged( other )
                && disableWindowsFirewall == other.disableWindowsFirewall
                && encryptionAlgorithm == other.encryptionAlgorithm
                && kc2 == other.kc2;
        }

        /// <summary>
        /// Mirror of IsOnlyCoordinatorChanged for the two client fields; coordinator fields may
        /// differ as well.
        /// </summary>
        public bool IsOnlyWorkstationChanged(SecuritySettingsSection other)
        {
            return (
                (allowSavePasswordsForClients != other.allowSavePasswordsForClients)
                || (savePasswordsByDefaultForClients != other.savePasswordsByDefaultForClients)
            ) && IsOnlyPasswordSettingsChanged(other);
        }

        /// <summary>
        /// Covers the five password fields, including clientPasswordSettings, which neither of the
        /// Only helpers checks on its own.
        /// </summary>
        public bool IsPasswordSettingsChanged(SecuritySettingsSection other)
        {
            return (allowSavePasswordsForClients != other.allowSavePasswordsForClients)
                   || (savePasswordsByDefaultForClients != other.savePasswordsByDefaultForClients)
                   || (savePasswordsByDefaultForCoordinators != other.savePasswordsByDefaultForCoordinators)
                   || (allowSavePasswordsForCoordinator != other.allowSavePasswordsForCoordinator)
                   || (clientPasswordSettings != other.clientPasswordSettings);
        }

        /// <summary>
        /// Writes the backing fields directly, so Notify is not called and the allow and default
        /// cascades do not run. The firewall flag, algorithm and kc2 keep their current values.
        /// </summary>
        public void ResetPasswordSettings(SecuritySettingsSection initialSettings)
        {
            allowSavePasswordsForClients = initialSettings.allowSavePasswordsForClients;
            savePasswordsByDefaultForClients = initialSettings.savePasswordsByDefaultForClients;
            savePasswordsByDefaultForCoordinators = initialSettings.savePasswordsByDefaultForCoordinators;
            allowSavePasswordsForCoordinator = initialSettings.allowSavePasswordsForCoordinator;
            clientPasswordSettings = initialSettings.clientPasswordSettings;
        }

        /// <summary>
        /// Reached from Equals(object) only after the null, reference and type checks, so other is
        /// never null here.
        /// </summary>
        private bool Equals(SecuritySettingsSection other)
        {
            return allowSavePasswordsForClients == other.allowSavePasswordsForClients
                   && disableWindowsFirewall == other.disableWindowsFirewall
                   && savePasswordsByDefaultForClients == other.savePasswordsByDefaultForClients
                   && savePasswordsByDefaultForCoordinators == other.savePasswordsByDefaultForCoordinators
                   && allowSavePasswordsForCoordinator == other.allowSavePasswordsForCoordinator
                   && encryptionAlgorithm == other.encryptionAlgorithm
                   && kc2 == other.kc2
                   && clientPasswordSettings == other.clientPasswordSettings;
        }
    }
}
