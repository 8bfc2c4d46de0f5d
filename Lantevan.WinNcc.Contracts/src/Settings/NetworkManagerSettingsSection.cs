/*
 * Groups directories, file masks, filters, flags and nested policy objects into one settings
 * section that travels as a data contract. It has no constructor and no logic: each member is an
 * auto property that holds its type's default until set in code or read from the stream. Nothing
 * checks that paths exist or strings are well formed. These auto properties raise no
 * notifications, so assigning them does not set the base class's IsDirty.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Settings {
    [SettingsType(SettingsType.NetworkManager)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class NetworkManagerSettingsSection : SettingsSection {
        /// <summary>
        /// No member here sets a Name, so each property name is also its serialized element name,
        /// and renaming a property stops values stored under the old name from being read. Members
        /// without Order are written in alphabetical order by the data contract serializer.
        /// </summary>
        [DataMember]
        public string ArchiveName {
            get;
            set;
        }

        [DataMember]
        public string ArmApplicationPackageName {
            get;
            set;
        }

        [DataMember]
        public bool AutoDeleteAllowed {
            get;
            set;
        }

        /// <summary>
        /// Maps free-form string keys to BaseMetadata, with no fixed key set, so readers must
        /// expect absent keys and a null dictionary.
        /// </summary>
        [DataMember]
        public Dictionary<string, BaseMetadata> Bridges {
            get;
            set;
        }

        /// <summary>
        /// CommunicationFilters and LoggableServices are concrete List&lt;string&gt;, while
        /// CoordinatorRegisterNames and EmailDistributionFilters are typed as IList&lt;string&gt;.
        /// All four start null.
        /// </summary>
        [DataMember]
        public List<string> CommunicationFilters {
            get;
            set;
        }

        [DataMember]
        public string CommunicationSettingDirectory {
            get;
            set;
        }

        [DataMember]
        public string ConfigurationSettingDirectory {
            get;
            set;
        }

        [DataMember]
        public IList<string> CoordinatorRegisterNames {
            get;
            set;
        }

        [DataMember]
        public IList<string> EmailDistributionFilters {
            get;
            set;
        }

        /// <summary>
        /// Eight string members end in 3GnnXmlFilters. Each is a single string rather than a list,
        /// and this class gives none of them a value.
        /// </summary>
        [DataMember]
        public string Enum3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public ErrorPriorities ErrorPriorities {
            get;
            set;
        }

        [DataMember]
        public ICollection<ForbiddenExtensionMetadata> ForbiddenExtensions {
            get;
            set;
        }

        [DataMember]
        public string ForeignFileMask {
            get;
            set;
        }

        [DataMember]
        public string ForeignPublicKeyChatAndFile {
            get;
            set;
        }

        [DataMember]
        public ForeignPublicKeyDir ForeignPublicKeyDir {
            get;
            set;
        }

        [DataMember]
        public string ForeignPublicKeyEml {
            get;
            set;
        }

        [DataMember]
        public string GroupTable3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public string IpConfigSettingsDirectory {
            get;
            set;
        }

        [DataMember]
        public string LicenseDirectory {
            get;
            set;
        }

        [DataMember]
        public List<string> LoggableServices {
            get;
            set;
        }

        /// <summary>
        /// LogMessage and MessageLogPath are independent members: nothing here requires a path when
        /// the flag is true.
        /// </summary>
        [DataMember]
        public bool LogMessage {
            get;
            set;
        }

        [DataMember]
        public string MessageLogPath {
            get;
            set;
        }

        [DataMember]
        public string MonitoringState3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public AuditPolicy NetworkAuditPolicy {
            get;
            set;
        }

        [DataMember]
        public string NetworkConfigDirectory {
            get;
            set;
        }

        [DataMember]
        public string NetworkKeys3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public string NetworkMap3GnnXmlFilters {
            get;
            set;
        }

        /// <summary>
        /// Has the same type as ConnectionManagerSettingsSection.DefaultSnmpParameters, but nothing
        /// here copies that default in, so it stays unset until assigned or read.
        /// </summary>
        [DataMember]
        public ModuleSnmpParameters NodeConnectSnmpParameters {
            get;
            set;
        }

        [DataMember]
        public bool ObligatoryDecodeMessageOnServer {
            get;
            set;
        }

        [DataMember]
        public string OutNodeFileMask {
            get;
            set;
        }

        [DataMember]
        public string OutUpdateCoordinatorServiceFilter {
            get;
            set;
        }

        [DataMember]
        public bool QuitFileTransferAllowed {
            get;
            set;
        }

        [DataMember]
        public string RcuPacketName {
            get;
            set;
        }

        [DataMember]
        public string ReportTemplatesDirectory {
            get;
            set;
        }

        [DataMember]
        public string TempDirectory {
            get;
            set;
        }

        [DataMember]
        public string TimeServerIdentifier {
            get;
            set;
        }

        [DataMember]
        public string TrustedConfig3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public string UserGate3GnnXmlFilters {
            get;
            set;
        }

        [DataMember]
        public string VipNetDirectory {
            get;
            set;
        }

        [DataMember]
        public string XsemGroupTable3GnnXmlFilters {
            get;
            set;
        }
    }
}
