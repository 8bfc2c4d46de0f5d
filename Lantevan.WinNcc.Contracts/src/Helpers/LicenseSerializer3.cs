/*
 * Converts a LicenseInfo model to and from the version 3 license XML, using private data-contract
 * classes that mirror the XML layout. ToXml builds the root contract, whose constructor creates
 * all six sections. It fills that contract in CopyDataToContract and hands it to the shared
 * serializer helper. FromXml goes the other way: it deserializes the root contract and rebuilds a
 * model in GetLicenseFromContract. Counted permissions travel as LicenseValueContract<int>, which
 * the two conversion operators turn into and out of LicenseValue, while each one's version string
 * rides on the contract's own Version member. A field added to the format must go into a contract
 * class and into both mapping methods, or it is lost in one direction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Lantevan.WinNcc.Contracts.License.Enumerations;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Contracts.Helpers
{
    /// <summary>
    /// Сериализатор для текущей версии формата лицензионного файла (3.0, 3.1, 3.2, 3.3, 3.4, 3.5).
    /// </summary>
    public class LicenseSerializer3 : LicenseSerializer
    {
        /// <summary>
        /// Every contract class below uses this namespace, so the XML element namespaces depend on
        /// it; changing it makes previously written files no longer match these contracts.
        /// </summary>
        private const string ContractNamespace = "http://license.example";

        public LicenseSerializer3()
        {
        }

        /// <summary>
        /// Only removes the space before a self-closing tag end, so "&lt;Version /&gt;" becomes
        /// "&lt;Version/&gt;"; any other whitespace and all content are left as they are.
        /// </summary>
        public override string ClearLicenseContent(string xml)
        {
            return xml.Replace(" />", "/>");
        }

        /// <summary>
        /// Blank or whitespace-only input gives null rather than an empty model; otherwise the text
        /// is deserialized into the root contract and mapped, with id and changeStamp passed
        /// through untouched because the XML does not hold them.
        /// </summary>
        public override LicenseInfo FromXml(int? id, string xml, byte[] changeStamp)
        {
            if (string.IsNullOrWhiteSpace(xml))
            {
                return null;
            }

            var contract = SerializerHelper.DataContractSerializer.Deserialize<ItsclicLicenseSerializationContract>(xml);
            return GetLicenseFromContract(contract, id, changeStamp);
        }

        /// <summary>
        /// A null license yields an empty string, the counterpart of FromXml returning null for
        /// blank input.
        /// </summary>
        public override string ToXml(LicenseInfo license)
        {
            if (license == null)
            {
                return string.Empty;
            }

            var contract = new ItsclicLicenseSerializationContract();
            CopyDataToContract(contract, license);


            return SerializerHelper.DataContractSerializer.Serialize(contract);
        }

        /// <summary>
        /// Mirrors GetLicenseFromContract field by field, so the two must change together; it
        /// writes into the section objects created by the root contract's constructor rather than
        /// making new ones.
        /// </summary>
        private void CopyDataToContract(ItsclicLicenseSerializationContract contract, LicenseInfo license)
        {
            //заполняем роли
            var roleCountList = license.GetAllRoles().ToList();
            foreach (var roleCount in roleCountList)
            {
                // MaxInstallations goes through the implicit operator, which leaves the contract's
                // Version empty; the role's version is written to the separate
                // LicenseObjectVersion member instead.
                var role = new RoleLicenseInfoContract
                    {
                        AppliedTaskNumber = roleCount.Role.Value,
                        MaxVersion = roleCount.LicenseObjectAttributes.MaxVersion,
                        ActivationDate = roleCount.LicenseObjectAttributes.ActivationDate,
                        ExpirationDate = roleCount.LicenseObjectAttributes.ExpirationDate,
                        LicenseObjectId = roleCount.LicenseObjectAttributes.LicenseObjectId,
                        MaxInstallations = roleCount.Value,
                        LicenseObjectVersion = roleCount.Version
                    };
                // RoleLicenseCount was created empty by the ApplicationTaskRegistrationContract
                // constructor, so roles are appended to it here rather than to a new list.
                contract.ApplicationTaskRegistration.RoleLicenseCount.Add(role);
            }

            //заполняем разрешения приложений
            contract.AppTaskRegistrationAttributes.AddressesInWebGateCount = license.AppTaskRegistrationAttributes.AddressesInWebGateCount;
            // This must follow the assignment above: the implicit operator builds a new
            // LicenseValueContract with no Version, so setting Version first would have it
            // replaced. The same pair of steps repeats for every counted permission below.
            contract.AppTaskRegistrationAttributes.AddressesInWebGateCount.Version = license.AppTaskRegistrationAttributes.AddressesInWebGateVersion;

            contract.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount = license.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount;
            contract.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount.Version = license.AppTaskRegistrationAttributes.ChildServersInStateWatcherVersion;

            contract.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount = license.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount;
            contract.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount.Version = license.AppTaskRegistrationAttributes.ClustersInVipNetClusterVersion;

            contract.AppTaskRegistrationAttributes.NodesInPolicyManagerCount = license.AppTaskRegistrationAttributes.NodesInPolicyManagerCount;
            contract.AppTaskRegistrationAttributes.NodesInPolicyManagerCount.Version = license.AppTaskRegistrationAttributes.NodesInPolicyManagerVersion;

            contract.AppTaskRegistrationAttributes.NodesInStateWatcherCount = license.AppTaskRegistrationAttributes.NodesInStateWatcherCount;
            contract.AppTaskRegistrationAttributes.NodesInStateWatcherCount.Version = license.AppTaskRegistrationAttributes.NodesInStateWatcherVersion;

            contract.AppTaskRegistrationAttributes.AvailabilityCA = license.AppTaskRegistrationAttributes.AvailabilityCA;
            contract.AppTaskRegistrationAttributes.AvailabilityCA.Version = license.AppTaskRegistrationAttributes.AvailabilityCAVersion;
            
            contract.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount = license.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount;
            contract.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount.Version = license.AppTaskRegistrationAttributes.ServerConnectionsInIpSecVersion;

            contract.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount = license.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount;
            contract.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount.Version = license.AppTaskRegistrationAttributes.ClientSessionsInIpSecVersion;
            //контракт для лицензионных сетей
            contract.NetworkInformation.DependentNetworksCount = license.NetworkInformation.DependentNetworksCount;
            contract.NetworkInformation.DependentNetworksNumbers = license.NetworkInformation.DependentNetworksNumbers;
            // DependentNetworksVersion is marked EmitDefaultValue = false, so a null value here
            // leaves the element out of the XML entirely.
            contract.NetworkInformation.DependentNetworksVersion = license.NetworkInformation.DependentNetworksVersion;
            // контракт лицензионных свойств.
            contract.LicenseProperties.DurationInDays = license.LicenseProperties.DurationInDays;
            // Both license properties are nullable, so an unset duration or expiration date is
            // written as a nil element rather than a zero value.
            contract.LicenseProperties.ExpirationDate = license.LicenseProperties.ExpirationDate;
            // контракт информации о лицензионной сети
            contract.NetworkInformation.CryptoCoreType = license.NetworkInformation.CryptoCoreType;
            contract.NetworkInformation.NccVersion = license.NetworkInformation.NccVersion;
            contract.NetworkInformation.LicenseOwnerName = license.NetworkInformation.LicenseOwnerName;
            contract.NetworkInformation.MainNetworkNumber = license.NetworkInformation.MainNetworkNumber;
            contract.NetworkInformation.NetworkNumber = license.NetworkInformation.NetworkNumber;
            contract.NetworkInformation.Brand = license.NetworkInformation.Brand;
            contract.NetworkInformation.NetworkType = license.NetworkInformation.NetworkType;
            // контракт версий продукта
            contract.VersionInfo.VIPNET_Version = license.VersionInfo.VIPNET_Version;
            // контракт сетевых объетов внешнего абонента
            contract.NetworkObjects.InnerUsersCertificatesCount = license.NetworkObjects.InnerUsersCertificatesCount;
            // Network object counts follow the same two-step pattern; the tunnel count's version
            // comes from the model property named TunnelsCountVersion.
            contract.NetworkObjects.InnerUsersCertificatesCount.Version = license.NetworkObjects.InnerUsersCertificatesVersion;
            contract.NetworkObjects.OuterUsersCertificatesCount = license.NetworkObjects.OuterUsersCertificatesCount;
            contract.NetworkObjects.OuterUsersCertificatesCount.Version = license.NetworkObjects.OuterUsersCertificatesVersion;
            contract.NetworkObjects.TunnelsCount = license.NetworkObjects.TunnelsCount;
            contract.NetworkObjects.TunnelsCount.Version = license.NetworkObjects.TunnelsCountVersion;
            // контракт объекта версии приложения
            contract.VersionInfo.AppControl_Version = license.VersionInfo.AppControl_Version;
            // AppControl_Version is an int with EmitDefaultValue = false, so a value of 0 is not
            // written, and reading a file without the element leaves it at 0 again.
            contract.VersionInfo.AppControlLicenseObjectVersion = license.VersionInfo.AppControlLicenseObjectVersion;
        }

        /// <summary>
        /// Builds a fresh model and copies each contract section into it, the reverse of
        /// CopyDataToContract; roles are added last through CreateRoleWithProperties rather than by
        /// setting a collection.
        /// </summary>
        private LicenseInfo GetLicenseFromContract(ItsclicLicenseSerializationContract contract, int? id,
                                                   byte[] changeStamp)
        {
            // The model is always created as LicenseVersion.Drametec1, whichever 3.x file version
            // was read.
            var license = new LicenseInfo(LicenseVersion.Drametec1);
            // Id and ChangeStamp come from the caller, not from the XML, since the contract has no
            // members for them.
            license.Id = id;
            license.ChangeStamp = changeStamp;

            // контракт разрешения приложений
            license.AppTaskRegistrationAttributes.AddressesInWebGateCount = (LicenseValue)contract.AppTaskRegistrationAttributes.AddressesInWebGateCount;
            // The count above is rebuilt through the explicit operator, which carries only value,
            // unlimited and forbidden flags; the version has to be read separately from the same
            // contract object.
            license.AppTaskRegistrationAttributes.AddressesInWebGateVersion = contract.AppTaskRegistrationAttributes.AddressesInWebGateCount.Version;
            license.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount;
            license.AppTaskRegistrationAttributes.ChildServersInStateWatcherVersion = contract.AppTaskRegistrationAttributes.ChildServersInStateWatcherCount.Version;
            license.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount;
            license.AppTaskRegistrationAttributes.ClustersInVipNetClusterVersion = contract.AppTaskRegistrationAttributes.ClustersInVipNetClusterCount.Version;
            license.AppTaskRegistrationAttributes.NodesInPolicyManagerCount = (LicenseValue)contract.AppTaskRegistrationAttributes.NodesInPolicyManagerCount;
            license.AppTaskRegistrationAttributes.NodesInPolicyManagerVersion = contract.AppTaskRegistrationAttributes.NodesInPolicyManagerCount.Version;
            license.AppTaskRegistrationAttributes.NodesInStateWatcherCount = (LicenseValue)contract.AppTaskRegistrationAttributes.NodesInStateWatcherCount;
            license.AppTaskRegistrationAttributes.NodesInStateWatcherVersion = contract.AppTaskRegistrationAttributes.NodesInStateWatcherCount.Version;
            license.AppTaskRegistrationAttributes.AvailabilityCA = (LicenseValue)contract.AppTaskRegistrationAttributes.AvailabilityCA;
            license.AppTaskRegistrationAttributes.AvailabilityCAVersion = contract.AppTaskRegistrationAttributes.AvailabilityCA.Version;
            license.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount;
            license.AppTaskRegistrationAttributes.ServerConnectionsInIpSecVersion = contract.AppTaskRegistrationAttributes.ServerConnectionsInIpSecCount.Version;
            license.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount = (LicenseValue)contract.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount;
            license.AppTaskRegistrationAttributes.ClientSessionsInIpSecVersion = contract.AppTaskRegistrationAttributes.ClientSessionsInIpSecCount.Version;
            // контракт лицензионных свойств.
            license.LicenseProperties.DurationInDays = contract.LicenseProperties.DurationInDays;
            license.LicenseProperties.ExpirationDate = contract.LicenseProperties.ExpirationDate;
            // контракт версий продукта
            license.VersionInfo.VIPNET_Version = contract.VersionInfo.VIPNET_Version;
            // контракт информации о лицензионной сети
            license.NetworkInformation.CryptoCoreType = contract.NetworkInformation.CryptoCoreType;
            license.NetworkInformation.DependentNetworksCount = contract.NetworkInformation.DependentNetworksCount;
            license.NetworkInformation.DependentNetworksNumbers = contract.NetworkInformation.DependentNetworksNumbers;
            // The dependent network count, list of numbers and version are copied as three
            // separate members; nothing here checks that the count matches the length of the list.
            license.NetworkInformation.DependentNetworksVersion= contract.NetworkInformation.DependentNetworksVersion;
            license.NetworkInformation.LicenseOwnerName = contract.NetworkInformation.LicenseOwnerName;
            license.NetworkInformation.MainNetworkNumber = contract.NetworkInformation.MainNetworkNumber;
            license.NetworkInformation.NetworkNumber = contract.NetworkInformation.NetworkNumber;
            license.NetworkInformation.Brand = contract.NetworkInformation.Brand;
            license.NetworkInformation.NetworkType = contract.NetworkInformation.NetworkType;
            license.NetworkInformation.NccVersion = contract.NetworkInformation.NccVersion;
            // контракт сетевых объетов внешнего абонента
            license.NetworkObjects.InnerUsersCertificatesCount = (LicenseValue)contract.NetworkObjects.InnerUsersCertificatesCount;
            // Same pattern as the permission counts: explicit conversion for the value, then the
            // version string from the contract's Version member.
            license.NetworkObjects.InnerUsersCertificatesVersion = contract.NetworkObjects.InnerUsersCertificatesCount.Version;
            license.NetworkObjects.OuterUsersCertificatesCount = (LicenseValue)contract.NetworkObjects.OuterUsersCertificatesCount;
            license.NetworkObjects.OuterUsersCertificatesVersion = contract.NetworkObjects.OuterUsersCertificatesCount.Version;
            license.NetworkObjects.TunnelsCount = (LicenseValue)contract.NetworkObjects.TunnelsCount;
            license.NetworkObjects.TunnelsCountVersion = contract.NetworkObjects.TunnelsCount.Version;
            // контракт объекта версии приложения
            license.VersionInfo.AppControl_Version = contract.VersionInfo.AppControl_Version;
            // AppControlLicenseObjectVersion is a string kept next to the integer
            // AppControl_Version, so both must be copied to keep the pair in step.
            license.VersionInfo.AppControlLicenseObjectVersion = contract.VersionInfo.AppControlLicenseObjectVersion;

            // One role is created per RoleLicenseInfo element, in document order; an empty list
            // gives a model with no roles.
            foreach (var role in contract.ApplicationTaskRegistration.RoleLicenseCount)
            {
                // Collects the per-role dates, maximum version and object id into the attributes
                // object that CreateRoleWithProperties expects.
                LicenseObjectAttributes licenseObjAttrs = new LicenseObjectAttributes
                    {
                        MaxVersion =
                            role.
                            MaxVersion,
                        ActivationDate =
                            role.
                            ActivationDate,
                        ExpirationDate =
                            role.
                            ExpirationDate,
                        LicenseObjectId =
                            role.
                            LicenseObjectId
                    };

                // The installation count is converted by the explicit operator, and the role
                // version comes from LicenseObjectVersion, not from MaxInstallations.Version,
                // matching how CopyDataToContract wrote it.
                license.CreateRoleWithProperties(
                    role.AppliedTaskNumber,
                    (LicenseValue)role.MaxInstallations,
                    role.LicenseObjectVersion, licenseObjAttrs);
            }

            return license;
        }

        /// <summary>
        /// These members have no Order, so the data contract serializer writes them alphabetically:
        /// ClientSessionsInIpSecCount comes before ClustersInVipNetClusterCount, whatever the
        /// declaration order here.
        /// </summary>
        [DataContract(Name = "AppTaskRegistrationAttributesSection", Namespace = ContractNamespace)]
        private class AppTaskRegistrationAttributesContract
        {
            [DataMember]
            public LicenseValueContract<int> AddressesInWebGateCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> AvailabilityCA { get; set; }

            [DataMember]
            public LicenseValueContract<int> ChildServersInStateWatcherCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> ClustersInVipNetClusterCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> NodesInPolicyManagerCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> NodesInStateWatcherCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> ServerConnectionsInIpSecCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> ClientSessionsInIpSecCount { get; set; }
        }

        [DataContract(Name = "ApplicationTaskRegistrationSection", Namespace = ContractNamespace)]
        private class ApplicationTaskRegistrationContract
        {
            /// <summary>
            /// Creating the list here lets CopyDataToContract add roles straight away on a newly
            /// built contract.
            /// </summary>
            public ApplicationTaskRegistrationContract()
            {
                RoleLicenseCount = new List<RoleLicenseInfoContract>();
            }

            [DataMember]
            public IList<RoleLicenseInfoContract> RoleLicenseCount { get; private set; }
        }

        /// <summary>
        /// One entry per licensed role; the dates are nullable so a role without activation or
        /// expiration date writes nil elements.
        /// </summary>
        [DataContract(Name = "RoleLicenseInfo", Namespace = ContractNamespace)]
        private class RoleLicenseInfoContract
        {
            /// <summary>
            /// Номер верхнего уровня приложения.
            /// </summary>
            [DataMember]
            public AppliedTaskNumber AppliedTaskNumber { get; set; }

            [DataMember]
            public DateTime? ActivationDate { get; set; }

            [DataMember]
            public DateTime? ExpirationDate { get; set; }

            /// <summary>
            /// Максимальная версия приложения.
            /// </summary>
            [DataMember]
            public string MaxVersion { get; set; }

            /// <summary>
            /// Макс. кол-во установок приложения.
            /// </summary>
            [DataMember]
            public LicenseValueContract<int> MaxInstallations { get; set; }

            /// <summary>
            /// Версия лицензионного объекта
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public string LicenseObjectVersion { get; set; }

            /// <summary>
            /// LicenseObjectId is always emitted, unlike LicenseObjectVersion, so a null id appears
            /// as a nil element.
            /// </summary>
            [DataMember]
            public string LicenseObjectId { get; set; }
        }

        /// <summary>
        /// Корневой контракт.
        /// </summary>
        [DataContract(Name = "LicenseInfo", Namespace = ContractNamespace)]
        [KnownType(typeof (NetworkInformationContract))]
        [KnownType(typeof (LicensePropertiesContract))]
        [KnownType(typeof (ApplicationTaskRegistrationContract))]
        [KnownType(typeof (RoleLicenseInfoContract))]
        [KnownType(typeof (AppTaskRegistrationAttributesContract))]
        [KnownType(typeof (NetworkObjectsContract))]
        [KnownType(typeof (VersionInfoContract))]
        private class ItsclicLicenseSerializationContract
        {
            /// <summary>
            /// Creating every section up front means the mapping code can assign into nested
            /// members without null checks when building a contract for ToXml.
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
            /// The Order values fix the element sequence under the root as VersionInfo,
            /// ApplicationTaskRegistration, AppTaskRegistrationAttributes, LicenseProperties,
            /// NetworkObjects, NetworkInformation; the gap at 4 does not matter, only the relative
            /// order does.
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

            /// <summary>
            /// Order = 1 puts the version section first in the written XML.
            /// </summary>
            [DataMember(Order = 1)]
            public VersionInfoContract VersionInfo { get; private set; }
        }

        /// <summary>
        /// Holds the license term as nullable values, so either can be absent independently.
        /// </summary>
        [DataContract(Name = "LicensePropertiesSection", Namespace = ContractNamespace)]
        private class LicensePropertiesContract
        {
            [DataMember]
            public int? DurationInDays { get; set; }

            [DataMember]
            public DateTime? ExpirationDate { get; set; }
        }

        /// <summary>
        /// Members are written alphabetically because none has an Order; the two strings marked
        /// EmitDefaultValue = false are omitted when null.
        /// </summary>
        [DataContract(Name = "NetworkInformationSection", Namespace = ContractNamespace)]
        private class NetworkInformationContract
        {
            [DataMember]
            public BrandType Brand { get; set; }

            [DataMember]
            public int? CryptoCoreType { get; set; }

            /// <summary>
            /// The two network numbers and this count are plain ints, so they are always written,
            /// with 0 when unset.
            /// </summary>
            [DataMember]
            public int DependentNetworksCount { get; set; }

            [DataMember]
            public IList<int> DependentNetworksNumbers { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string NccVersion { get; set; }

            [DataMember(EmitDefaultValue = false)]
            public string DependentNetworksVersion { get; set; }

            [DataMember]
            public string LicenseOwnerName { get; set; }

            [DataMember]
            public int MainNetworkNumber { get; set; }

            [DataMember]
            public int NetworkNumber { get; set; }

            [DataMember]
            public LicenseNetworkType NetworkType { get; set; }
        }

        /// <summary>
        /// Three counted values, each carrying its own Version through LicenseValueContract.
        /// </summary>
        [DataContract(Name = "NetworkObjectsSection", Namespace = ContractNamespace)]
        private class NetworkObjectsContract
        {
            [DataMember]
            public LicenseValueContract<int> InnerUsersCertificatesCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> OuterUsersCertificatesCount { get; set; }

            [DataMember]
            public LicenseValueContract<int> TunnelsCount { get; set; }
        }

        /// <summary>
        /// Version numbers of the product and of the application object; only VIPNET_Version is
        /// written even when empty.
        /// </summary>
        [DataContract(Name = "VersionInfoSection", Namespace = ContractNamespace)]
        private class VersionInfoContract
        {
            [DataMember(EmitDefaultValue = false)]
            public int AppControl_Version { get; set; }

            /// <summary>
            /// Версия лицензионного объекта приложения
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public string AppControlLicenseObjectVersion { get; set; }

            [DataMember]
            public string VIPNET_Version { get; set; }
        }

        /// <summary>
        /// The fixed Name gives this generic contract the element name "Value" instead of a name
        /// generated from the type argument.
        /// </summary>
        [DataContract(Name = "Value", Namespace = ContractNamespace)]
        private class LicenseValueContract<T>
        {
            [DataMember]
            public T Value { get; set; }

            [DataMember]
            public bool Unlimited { get; set; }

            [DataMember]
            public bool Forbidden { get; set; }

            /// <summary>
            /// Written only when set; the implicit operator never fills it, so the mapping code
            /// assigns it after conversion.
            /// </summary>
            [DataMember(EmitDefaultValue = false)]
            public string Version { get; set; }

            /// <summary>
            /// Copies the forbidden and unlimited flags and casts LicenseValue.Value to T; the cast
            /// succeeds only when the stored value is actually a T, which for the int contracts
            /// here means an int.
            /// </summary>
            public static implicit operator LicenseValueContract<T>(LicenseValue value)
            {
                return new LicenseValueContract<T>
                    {
                        Forbidden = value.IsForbidden,
                        Unlimited = value.IsUnlimited,
                        Value = (T) value.Value
                    };
            }

            /// <summary>
            /// Only the int form can be turned back into a LicenseValue, built as an integer value
            /// with the same flags; any other T falls through to the exception below.
            /// </summary>
            public static explicit operator LicenseValue(LicenseValueContract<T> value)
            {
                var intValue = value as LicenseValueContract<int>;
                if (intValue != null)
                {
                    return LicenseValue.Create(StringValueType.Integer, intValue.Value, intValue.Unlimited,
                                               intValue.Forbidden);
                }

                // Reached when the contract is not a LicenseValueContract<int>; the message says
                // the license object value has the wrong type.
                throw new InvalidOperationException("Неверный тип значения лицензионного объекта.");
            }
        }
    }
}
