/*
 * Holds four path strings as data members, with no defaults or checks. Each is null until set or
 * read from the stream, and assigning one raises no change notification.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Settings {
    [SettingsType(SettingsType.ConnectionType)]
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class ConnectionTypeSettingsSection : SettingsSection {
        [DataMember]
        public string ConfigurationFilePath { get; set; }

        [DataMember]
        public string InfoDskPath { get; set; }

        [DataMember]
        public string SetupDirectoryPath { get; set; }

        [DataMember]
        public string SetupFilePath { get; set; }
    }
}
