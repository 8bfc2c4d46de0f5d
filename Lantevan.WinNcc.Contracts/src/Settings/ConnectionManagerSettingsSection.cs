/*
 * Holds per-section dictionaries of SSH and SNMP-agent connection parameters, with static defaults
 * kept alongside them. Nothing in the class copies the defaults into the instance properties, so
 * the dictionaries are null unless assigned or present in the stream. These auto properties raise
 * no notifications, so assigning them does not set IsDirty.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Metadata;
using Lantevan.WinNcc.Contracts.Properties;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Settings {
    [SettingsType(SettingsType.ConnectionManager)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ConnectionManagerSettingsSection : SettingsSection {
        /// <summary>
        /// Public, static and mutable: the dictionary and its metadata objects are shared across
        /// the process, so changing an entry changes this default everywhere. The port comes from
        /// Constants.DefaultSnmpPort, the same constant DefaultSnmpParameters uses, so the two stay
        /// equal.
        /// </summary>
        public static readonly Dictionary<GroupActionParameterName, BaseMetadata> DefaultSnmpAgentConnectionRequestParameters =
            new Dictionary<GroupActionParameterName, BaseMetadata> {
                {GroupActionParameterName.Port, new IntegerMetadata {Value = Constants.DefaultSnmpPort}},
                {GroupActionParameterName.Timeout, new IntegerMetadata {Value = 10000}}
            };

        /// <summary>
        /// Has two keys the SNMP-agent set lacks, the WinCe retry interval and retry timeout. Code
        /// that reads either dictionary must handle keys that are present only in the other kind.
        /// </summary>
        public static readonly Dictionary<GroupActionParameterName, BaseMetadata> DefaultSshConnectionRequestParameters =
            new Dictionary<GroupActionParameterName, BaseMetadata> {
                {GroupActionParameterName.Port, new IntegerMetadata {Value = 55000}},
                {GroupActionParameterName.Timeout, new IntegerMetadata {Value = 10000}},
                {GroupActionParameterName.RetryConnectIntervalForWinCe, new IntegerMetadata {Value = 3000}},
                {GroupActionParameterName.RetryConnectTimeoutForWinCe, new IntegerMetadata {Value = 180000}}
            };

        /// <summary>
        /// Not a data member and not tied to any instance.
        /// NetworkManagerSettingsSection.NodeConnectSnmpParameters has the same type but is not
        /// filled from this default by any code here.
        /// </summary>
        public static readonly ModuleSnmpParameters DefaultSnmpParameters = new ModuleSnmpParameters {
            SnmpCommunityPass = "<snmp-community-password>",
            SnmpPort = Constants.DefaultSnmpPort,
            SnmpReadCommunityString = "current",
            SnmpRetries = 1,
            SnmpTimeout = 10000
        };

        /// <summary>
        /// DataMember carries no Name here, so the property name is the serialized element name,
        /// and renaming the property stops values stored under the old name from being read.
        /// </summary>
        [DataMember]
        public Dictionary<GroupActionParameterName, BaseMetadata> SnmpAgentConnectionRequestParameters {
            get;
            set;
        }

        [DataMember]
        public Dictionary<GroupActionParameterName, BaseMetadata> SshConnectionRequestParameters {
            get;
            set;
        }
    }
}
