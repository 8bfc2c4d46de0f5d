/*
 * Wraps one settings section as a request. Settings is typed as the abstract SettingsSection, so
 * the KnownType attributes and the known-types provider on that class decide which concrete
 * sections the data contract serializer accepts.
 */
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.Settings;

namespace Lantevan.WinNcc.Contracts.Requests {
    [DataContract(Namespace = XmlNamespaces.WinNcc)]
    public class UpdateSettingsRequest : BaseRequest {
        public UpdateSettingsRequest(SettingsSection settings) {
            Settings = settings;
        }

        [DataMember]
        public SettingsSection Settings { get; set; }
    }
}
