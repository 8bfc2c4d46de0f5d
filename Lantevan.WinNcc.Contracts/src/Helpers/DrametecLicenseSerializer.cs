/*
 * Reads licenses stored in the Drametec1 XML layout into LicenseInfo objects. The private data
 * contracts mirror the file's sections, and roles form a plain map from AppliedTaskNumber to an
 * installation count, with no per-role dates or version limits. FromXml deserializes the text into
 * the root contract, and GetLicenseFromContract copies every section onto a new LicenseInfo, using
 * LicenseSerializer helpers for the state-watcher date and the legacy counts. ToXml cannot produce
 * this format for a non-null license, because CopyDataToContract throws.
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
    /// Класс для сериализации/десериализации лицензии в формате Drametec1 файла
    /// </summary>
    public class DrametecLicenseSerializer : LicenseSerializer
    {
        #region Data Contracts


        [DataContract(Name = "AppTaskRegistrationAttributesSection", Namespace = "http://winncc.lantevan.ru")]
        private class AppTaskRegistrationAttributesContract
        {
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

        [DataContract(Name = "ApplicationTaskRegistrationSection", Namespace = "http://winncc.lantevan.ru")]
        private class ApplicationTaskRegistrationContract
        {
            /// <summary>
            /// Starts empty, so a contract built with new has a usable map; entries read from XML
            /// arrive through the private setter. Keys are unique, so each role appears at most
            /// once.
            /// </summary>
            public ApplicationTaskRegistrationContract()
            {
                LicenseCount = new Dictionary<AppliedTaskNumber, int>();
            }

            [DataMember]
            public IDictionary<AppliedTaskNumber, int> LicenseCount { get; private set; }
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
            /// A value of 0 is omitted when writing, and an absent element reads as 0.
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
            /// Kept out of the result's LicenseProperties; GetLicenseFromContract uses it for the
            /// state-watcher entry and as the StateWatcher role's expiration date.
            /// </summary>
            [DataMember]
            public DateTime? StateWatcherExpirationDate { get; set; }
        }

        [KnownType(typeof(VersionInfoContract))]
        [KnownType(typeof(ApplicationTaskRegistrationContract))]
        [KnownType(typeof(NetworkInformationContract))]
        [KnownType(typeof(NetworkObjectsContract))]
        [KnownType(typeof(LicensePropertiesContract))]
        [KnownType(typeof(AppTaskRegistrationAttributesContract))]
        [DataContract(Name = "LicenseInfo", Namespace = "http://winncc.lantevan.ru")]
        private class ItsclicLicenseSerializationContract
        {
            /// <summary>
            /// The constructor fills all six sections, but only for contracts created with new, as
            /// ToXml does; a deserialized contract gets its sections from the XML.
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
            /// The root's children are sequenced by these Order values, 1, 2, 3, 5, 6, 7, and data
            /// contract deserialization expects them in that sequence.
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

        /// <summary>
        /// Collapses " /&gt;" to "/&gt;", e.g. "&lt;NetworkObjectsSection /&gt;" becomes
        /// "&lt;NetworkObjectsSection/&gt;". A null xml fails on the Replace call.
        /// </summary>
        public override string ClearLicenseContent(string xml)
        {
            return xml.Replace(" />", "/>");
        }

        public override LicenseInfo FromXml(int? id, string xml, byte[] changeStamp)
        {
            // Empty, null or whitespace-only input returns null instead of reaching the
            // deserializer.
            if (string.IsNullOrWhiteSpace(xml)) return null;

            ItsclicLicenseSerializationContract licenseContract = Core.SerializerHelper.DataContractSerializer.Deserialize<ItsclicLicenseSerializationContract>(xml);

            LicenseInfo result = GetLicenseFromContract(licenseContract, id, changeStamp);

            return result;
        }

        public override string ToXml(LicenseInfo license)
        {
            // An empty string for a null license is the only successful result; any other license
            // throws in CopyDataToContract.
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

            // The version tag matches the Drametec1 name of this reader. id and changeStamp are
            // set from the arguments, not the XML.
            LicenseInfo result = new LicenseInfo(LicenseVersion.Drametec1);
            result.Id = id;
            result.ChangeStamp = changeStamp;

            // The section counts are cast straight to LicenseValue; only the certificate counts
            // and the role counts go through GetLicenseValueFromLegacy.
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
            // The contract's list instance itself is assigned, and it is null when the XML lacks
            // the element.
            result.NetworkInformation.DependentNetworksNumbers = contract.NetworkInformation.DependentNetworksNumbers;
            result.NetworkInformation.LicenseOwnerName = contract.NetworkInformation.LicenseOwnerName;
            result.NetworkInformation.MainNetworkNumber = contract.NetworkInformation.MainNetworkNumber;
            result.NetworkInformation.NetworkNumber = contract.NetworkInformation.NetworkNumber;
            result.NetworkInformation.Brand = contract.NetworkInformation.Brand;
            result.NetworkInformation.NetworkType = contract.NetworkInformation.NetworkType;
            // The flags (true, false) here differ from the (false, true) used for role counts, so
            // the same integer can yield different LicenseValues.
            result.NetworkObjects.InnerUsersCertificatesCount = GetLicenseValueFromLegacy(contract.NetworkObjects.InnerUsersCertificatesCount, true, false);
            result.NetworkObjects.OuterUsersCertificatesCount = GetLicenseValueFromLegacy(contract.NetworkObjects.OuterUsersCertificatesCount, true, false);
            result.NetworkObjects.TunnelsCount = (LicenseValue)contract.NetworkObjects.TunnelsCount;
            result.VersionInfo.VIPNET_Version = contract.VersionInfo.VIPNET_Version;
            result.VersionInfo.AppControl_Version = contract.VersionInfo.AppControl_Version;

            // Used by AddStateWatcherWithExpirationDate, by the skip test and as the expiration of
            // the StateWatcher entry.
            DateTime? watcherexpirationdate = contract.LicenseProperties.StateWatcherExpirationDate;

            // Must run before the loop, because the loop's skip rule relies on this call covering
            // a StateWatcher entry whose count is 0.
            AddStateWatcherWithExpirationDate(watcherexpirationdate, result);

            foreach (KeyValuePair<AppliedTaskNumber, int> taskLicense in contract.ApplicationTaskRegistration.LicenseCount)
            {
                // Example: a StateWatcher entry with value 0 and a watcher date set is skipped.
                // The same entry with no watcher date is still set, as the legacy conversion of 0.
                bool statewatcherskip = taskLicense.Key == AppliedTaskNumber.StateWatcher && watcherexpirationdate != null && taskLicense.Value == 0;
                if(statewatcherskip) continue;

                // Only StateWatcher gets attributes, carrying just the watcher date, which may be
                // null. Every other role passes null attributes, so no MaxVersion or dates are
                // recorded for it.
                License.Sections.LicenseObjectAttributes attributes = taskLicense.Key == AppliedTaskNumber.StateWatcher ?
                        new License.Sections.LicenseObjectAttributes { ExpirationDate = watcherexpirationdate } : null;

                // One SetRoleValue call per map entry not skipped, with the count converted
                // through GetLicenseValueFromLegacy using (false, true).
                result.SetRoleValue(taskLicense.Key, GetLicenseValueFromLegacy(taskLicense.Value, false, true), attributes);
            }
            return result;

        }
}
}
