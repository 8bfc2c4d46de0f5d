/*
 * Reads licenses stored in the Drametec2 XML layout into LicenseInfo objects. FromXml deserializes
 * the text into the private LicenseInfo data contract, whose six section contracts mirror the XML
 * elements. GetLicenseFromContract then copies each section onto a new LicenseInfo and routes the
 * state-watcher date and the per-role rows through LicenseSerializer helpers. Writing is refused:
 * ToXml hands any non-null license to CopyDataToContract, which throws InvalidOperationException.
 * ClearLicenseContent only normalizes self-closing tag spacing and uses none of the contract
 * types.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts.Helpers
{
    /// <summary>
    /// Класс для сериализации/десериализации лицензии в формате Drametec2 файла
    /// </summary>
    public class Drametec2LicenseSerializer : LicenseSerializer
    {
        #region Data Contracts

        /// <summary>
        /// Section of per-role rows. Each row carries its own dates and version limit, unlike the
        /// plain role-to-count map read by the Drametec1 serializer.
        /// </summary>
        [DataContract(Name = "ApplicationTaskRegistrationSection", Namespace = "http://winncc.lantevan.ru")]
        private class ApplicationTaskRegistrationContract
        {
            /// <summary>
            /// Starts with an empty row list, so a contract built with new has a usable list. Rows
            /// read from XML arrive through the DataMember property, whose private setter data
            /// contract serialization can still use.
            /// </summary>
            public ApplicationTaskRegistrationContract()
            {
                RoleLicenseCount = new List<RoleLicenseInfoContract>();
            }

            [DataMember]
            public IList<RoleLicenseInfoContract> RoleLicenseCount { get; private set; }
        }

        /// <summary>
        /// One row of the role section. GetLicenseFromContract turns MaxInstallations into the
        /// role's license value, and MaxVersion, ActivationDate and ExpirationDate into its
        /// LicenseObjectAttributes; for the StateWatcher role the row's ExpirationDate is replaced
        /// by the section-level watcher date.
        /// </summary>
        [DataContract(Name = "RoleLicenseInfo", Namespace = "http://winncc.lantevan.ru")]
        private class RoleLicenseInfoContract
        {
            [DataMember]
            public AppliedTaskNumber AppliedTaskNumber { get; set; }

            [DataMember]
            public DateTime? ActivationDate { get; set; }

            [DataMember]
            public DateTime? ExpirationDate { get; set; }

            [DataMember]
            public string MaxVersion { get; set; }

            [DataMember]
            public int MaxInstallations { get; set; }
        }

        [DataContract(Name = "NetworkInformationSection", Namespace = "http://winncc.lantevan.ru")]
        private class NetworkInformationContract
        {
            [DataMember]
            public BrandType Brand { get; set; }

            [DataMember]
            public int? CryptoCoreType { get; set; }

            [DataMember]
            public int DependentNetworksCount { get; set; }

            /// <summary>
            /// Nothing initializes this list, so it is null when the element is absent; it is
            /// handed to the result as the same list instance, not a copy.
            /// </summary>
            [DataMember]
            public IList<int> DependentNetworksNumbers { get; set; }

            [DataMember]
            public string LicenseOwnerName { get; set; }

            [DataMember]
            public int MainNetworkNumber { get; set; }

            [DataMember]
            public int NetworkNumber { get; set; }

            [DataMember]
            public LicenseNetworkType NetworkType { get; set; }
        }

        [DataContract(Name = "NetworkObjectsSection", Namespace = "http://winncc.lantevan.ru")]
        private class NetworkObjectsContract
        {
            [DataMember]
            public int InnerUsersCertificatesCount { get; set; }

            [DataMember]
            public int OuterUsersCertificatesCount { get; set; }

            [DataMember]
            public int TunnelsCount { get; set; }
        }

        [DataContract(Name = "VersionInfoSection", Namespace = "http://winncc.lantevan.ru")]
        private class VersionInfoContract
        {
            /// <summary>
            /// With EmitDefaultValue false, a value of 0 is left out of written XML, and a missing
            /// element reads back as 0, so the two cases cannot be told apart.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public int AppControl_Version { get; set; }

            [DataMember]
            public string VIPNET_Version { get; set; }
        }

        [DataContract(Name = "LicensePropertiesSection", Namespace = "http://winncc.lantevan.ru")]
        private class LicensePropertiesContract
        {
            [DataMember]
            public int? DurationInDays { get; set; }

            [DataMember]
            public DateTime? ExpirationDate { get; set; }

            /// <summary>
            /// This date is not copied into the result's LicenseProperties; GetLicenseFromContract
            /// passes it to AddStateWatcherWithExpirationDate and uses it as the StateWatcher
            /// role's expiration date.
            /// </summary>
            [DataMember]
            public DateTime? StateWatcherExpirationDate { get; set; }
        }

        [DataContract(Name = "AppTaskRegistrationAttributesSection", Namespace = "http://winncc.lantevan.ru")]
        private class AppTaskRegistrationAttributesContract
        {
            /// <summary>
            /// Members without an Order value are sequenced alphabetically by name in data contract
            /// XML, so declaration order here does not set element order.
            /// </summary>
            [DataMember]
            public int AddressesInWebGateCount { get; set; }

            [DataMember]
            public int AvailabilityCA { get; set; }

            [DataMember]
            public int ChildServersInStateWatcherCount { get; set; }

            [DataMember]
            public int ClustersInVipNetClusterCount { get; set; }

            [DataMember]
            public int NodesInPolicyManagerCount { get; set; }

            [DataMember]
            public int NodesInStateWatcherCount { get; set; }

            [DataMember]
            public int ServerConnectionsInIpSecCount { get; set; }

            [DataMember]
            public int ClientSessionsInIpSecCount { get; set; }
        }

        [KnownType(typeof(LicensePropertiesContract))]
        [KnownType(typeof(AppTaskRegistrationAttributesContract))]
        [KnownType(typeof(NetworkInformationContract))]
        [KnownType(typeof(NetworkObjectsContract))]
        [KnownType(typeof(VersionInfoContract))]
        [KnownType(typeof(ApplicationTaskRegistrationContract))]
        [KnownType(typeof(RoleLicenseInfoContract))]

        [DataContract(Name = "LicenseInfo", Namespace = "http://winncc.lantevan.ru")]
        private class ItsclicLicenseSerializationContract
        {
            /// <summary>
            /// Filling every section means a contract built with new, as in ToXml, has no null
            /// section; a contract read from XML gets its sections from the elements present.
            /// </summary>
            public ItsclicLicenseSerializationContract()
            {
                VersionInfo = new VersionInfoContract();
                ApplicationTaskRegistration = new ApplicationTaskRegistrationContract();
                AppTaskRegistrationAttributes = new AppTaskRegistrationAttributesContract();
                LicenseProperties = new LicensePropertiesContract();
                NetworkObjects = new NetworkObjectsContract();
                NetworkInformation = new NetworkInformationContract();
            }

            /// <summary>
            /// The Order values fix the child sequence of the root element: VersionInfo 1,
            /// ApplicationTaskRegistration 2, AppTaskRegistrationAttributes 3, LicenseProperties 5,
            /// NetworkObjects 6, NetworkInformation 7. Data contract deserialization is
            /// order-sensitive, so changing these numbers changes which files read correctly.
            /// </summary>
            [DataMember(Order = 3)]
            public AppTaskRegistrationAttributesContract AppTaskRegistrationAttributes { get; private set; }

            [DataMember(Order = 2)]
            public ApplicationTaskRegistrationContract ApplicationTaskRegistration { get; private set; }

            [DataMember(Order = 5)]
            public LicensePropertiesContract LicenseProperties { get; private set; }

            [DataMember(Order = 7)]
            public NetworkInformationContract NetworkInformation { get; private set; }

            [DataMember(Order = 6)]
            public NetworkObjectsContract NetworkObjects { get; private set; }

            [DataMember(Order = 1)]
            public VersionInfoContract VersionInfo { get; private set; }
        }

        #endregion
        public override string ClearLicenseContent(string xml)
        {
            // Removes the space before a self-closing tag's end, e.g. "<TunnelsCount />" becomes
            // "<TunnelsCount/>". xml must not be null, because Replace is called on it directly.
            return xml.Replace(" />", "/>");
        }

        public override LicenseInfo FromXml(int? id, string xml, byte[] changeStamp)
        {
            // Blank or whitespace-only text returns null without reaching the deserializer.
            if (string.IsNullOrWhiteSpace(xml)) return null;

            ItsclicLicenseSerializationContract licenseContract = Core.SerializerHelper.DataContractSerializer.Deserialize<ItsclicLicenseSerializationContract>(xml);

            // id and changeStamp do not come from the XML; they are stored on the result
            // unchanged.
            LicenseInfo result = GetLicenseFromContract(licenseContract, id, changeStamp);

            return result;
        }

        public override string ToXml(LicenseInfo license)
        {
            // Only a null license produces output, an empty string; any other license reaches
            // CopyDataToContract and throws.
            if (license == null) return string.Empty;

            ItsclicLicenseSerializationContract output = new ItsclicLicenseSerializationContract();

            CopyDataToContract(output, license);

            return Core.SerializerHelper.DataContractSerializer.Serialize(output);
        }

        private void CopyDataToContract(ItsclicLicenseSerializationContract contract, LicenseInfo license)
        {
            throw new InvalidOperationException("Данный формат сериализации больше не поддерживается.");
        }

        private LicenseInfo GetLicenseFromContract(ItsclicLicenseSerializationContract contract, int? id, byte[] changeStamp)
        {
            // The result is tagged Drametec1 even for this format, so downstream code cannot tell
            // the two file formats apart by version.
            var result = new LicenseInfo(LicenseVersion.Drametec1);
            result.Id = id;
            result.ChangeStamp = changeStamp;

            // These attribute counts use the plain int-to-LicenseValue cast, unlike the
            // certificate and role counts below.
            result.AppTaskRegistrationAttributes.AddressesInWebGateCount = (LicenseValue)contract.AppTaskRegistrationAttributes.AddressesInWebGateCount;
            result.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount;
            result.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount;
            result.AppTaskRegistrationAttributes.NodesInPolicyManagerCount = (LicenseValue)contract.AppTaskRegistrationAttributes.NodesInPolicyManagerCount;
            result.AppTaskRegistrationAttributes.NodesInStateWatcherCount = (LicenseValue)contract.AppTaskRegistrationAttributes.NodesInStateWatcherCount;
            result.AppTaskRegistrationAttributes.AvailabilityCA = (LicenseValue)contract.AppTaskRegistrationAttributes.AvailabilityCA;
            result.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount;
            result.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount;

            result.LicenseProperties.DurationInDays = contract.LicenseProperties.DurationInDays;
            result.LicenseProperties.ExpirationDate = contract.LicenseProperties.ExpirationDate;

            result.NetworkInformation.CryptoCoreType = contract.NetworkInformation.CryptoCoreType;
            result.NetworkInformation.DependentNetworksCount = contract.NetworkInformation.DependentNetworksCount;
            result.NetworkInformation.DependentNetworksNumbers = contract.NetworkInformation.DependentNetworksNumbers;
            result.NetworkInformation.LicenseOwnerName = contract.NetworkInformation.LicenseOwnerName;
            result.NetworkInformation.MainNetworkNumber = contract.NetworkInformation.MainNetworkNumber;
            result.NetworkInformation.NetworkNumber = contract.NetworkInformation.NetworkNumber;
            result.NetworkInformation.Brand = contract.NetworkInformation.Brand;
            result.NetworkInformation.NetworkType = contract.NetworkInformation.NetworkType;
            // The certificate counts go through GetLicenseValueFromLegacy with (true, false), role
            // counts use (false, true), and TunnelsCount uses the plain cast. Keep these
            // differences when editing.
            result.NetworkObjects.InnerUsersCertificatesCount = GetLicenseValueFromLegacy(contract.NetworkObjects.InnerUsersCertificatesCount, true, false);
            result.NetworkObjects.OuterUsersCertificatesCount = GetLicenseValueFromLegacy(contract.NetworkObjects.OuterUsersCertificatesCount, true, false);
            result.NetworkObjects.TunnelsCount = (LicenseValue)contract.NetworkObjects.TunnelsCount;

            result.VersionInfo.VIPNET_Version = contract.VersionInfo.VIPNET_Version;
            result.VersionInfo.AppControl_Version = contract.VersionInfo.AppControl_Version;

            // Read once and used three ways: by AddStateWatcherWithExpirationDate, in the skip
            // test and as the StateWatcher role's expiration date.
            var watcherexpirationdate = contract.LicenseProperties.StateWatcherExpirationDate;

            // Runs before the role loop, so a StateWatcher row that is not skipped calls
            // SetRoleValue after this helper has already acted on the same result.
            AddStateWatcherWithExpirationDate(watcherexpirationdate, result);

            foreach (var roleLicenseContract in contract.ApplicationTaskRegistration.RoleLicenseCount)
            {
                // Example: with a watcher date set and MaxInstallations 0 the row is skipped,
                // leaving the role to AddStateWatcherWithExpirationDate. With no watcher date and
                // a count of 0, SetRoleValue is still called with the legacy conversion of 0.
                bool statewatcherskip = roleLicenseContract.AppliedTaskNumber == AppliedTaskNumber.StateWatcher
                    && watcherexpirationdate != null
                    && roleLicenseContract.MaxInstallations == 0;

                if (statewatcherskip) continue;

                // For StateWatcher the row's own ExpirationDate is always discarded. The role gets
                // the section watcher date, or null when that date is absent, even if the row
                // carries a date.
                DateTime? expirationDate = roleLicenseContract.AppliedTaskNumber == AppliedTaskNumber.StateWatcher
                    ? watcherexpirationdate
                    : roleLicenseContract.ExpirationDate;

                // MaxVersion and ActivationDate are kept for every role, whereas the Drametec1
                // reader gives roles other than StateWatcher no attributes at all.
                License.Sections.LicenseObjectAttributes roleAttributes = new License.Sections.LicenseObjectAttributes
                {
                    MaxVersion = roleLicenseContract.MaxVersion,
                    ActivationDate = roleLicenseContract.ActivationDate,
                    ExpirationDate = expirationDate
                };

                result.SetRoleValue(
                    roleLicenseContract.AppliedTaskNumber,
                    GetLicenseValueFromLegacy(roleLicenseContract.MaxInstallations, false, true),
                    roleAttributes);
            }
            return result;

        }
}
}
