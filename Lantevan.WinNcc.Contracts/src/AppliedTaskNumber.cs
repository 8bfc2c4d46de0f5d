/*
 * Enumerates the numeric task codes exchanged through data contracts. Each member is marked for
 * serialization, and most in the low range carry resource keys for a display name and description.
 * Members fall into three blocks by value: codes up to 147 with resource, AppliedTaskNumber and
 * sometimes HwAppliedTaskMetadata attributes; codes 1000 to 1335 with only EnumMember; and a few
 * low codes at the end that fill gaps in the first block. Source order is not numeric order, so a
 * new value has to be checked against every block. IApplicationTypeManager takes these codes as
 * its argument type.
 */
using Lantevan.WinNcc.Contracts.Attributes;
using System.Runtime.Serialization;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Data contract serializers use this namespace for the enum's XML type, so changing the string
    /// changes the wire format that every stored or sent value is read against. Because the enum is
    /// a data contract, each member needs EnumMember to be serializable; serializing a value whose
    /// member lacks it fails.
    /// </summary>
    [DataContract(Namespace = "http://network-center.example")]
    public enum AppliedTaskNumber
    {
        /// <summary>
        /// The explicit Value makes data contract serialization write and read this member as
        /// "CoordinatorKB2", not "CoordinatorKB1000". It is the only member with a Value, so every
        /// other member travels under its own name. Renaming this member therefore leaves its wire
        /// text unchanged, while editing the Value changes it. TunnelsCount 65535 is the same
        /// number the other members write as 0xFFFF.
        /// </summary>
        [EnumMember(Value = "CoordinatorKB2")]
        [ResourceNameAndDescription("CoordinatorKB1000", "CoordinatorKB1000Description")]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 65535)]
        CoordinatorKB1000 = 45,
        /// <summary>
        /// IgnoredTaskCode (42) uses the shared key "DescriptionNotSet" for its description, as do
        /// many members below, instead of a key of its own. Its value sits between GostStrongStamp
        /// (43) and VipNetSdk (41), both declared far from here, so a code added near here must be
        /// checked against the whole enum and not just its neighbours in the source.
        /// </summary>
        [ResourceNameAndDescription("IgnoredTaskCode", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IgnoredTaskCode = 42,

        /// <summary>
        /// BusinessMail has value 0, which makes it default(AppliedTaskNumber). An unassigned
        /// field, a new array element or a zero integer cast to this enum all read as BusinessMail.
        /// The 0x00000000 literal is just zero written in hex.
        /// </summary>
        [ResourceNameAndDescription("BusinessMail", "BusinessMailDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        BusinessMail = 0x00000000,

        [ResourceNameAndDescription("ServerSga", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ServerSga = 58,

        [ResourceNameAndDescription("ClientSga", "ClientSgaDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ClientSga = 59,

        /// <summary>
        /// Communication (89) passes false to AppliedTaskNumber. It is one of five members that do
        /// so, with ServerDNS, ServerWINS, CoordinatorEndpoint and
        /// CoordinatorEndpointWithOpenInternet; every other member that carries the attribute
        /// passes true.
        /// </summary>
        [ResourceNameAndDescription("Communication", "CommunicationDescription")]
        [EnumMember]
        [AppliedTaskNumber(false)]
        Communication = 89,

        /// <summary>
        /// The hex literals here and further down are ordinary integers. 0x00000003, 0x00000004 and
        /// 0x00000005 give 3, 4 and 5, and WinMail's 0x00000015 gives 21, directly after Mftp at
        /// 20.
        /// </summary>
        [ResourceNameAndDescription("Manager", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Manager = 0x00000003,

        [ResourceNameAndDescription("Ncc", "NccDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Ncc = 0x00000004,

        [ResourceNameAndDescription("Dispatcher", "DispatcherDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Dispatcher = 0x00000005,

        /// <summary>
        /// The name key is "CryptoService2", not the member name, so renaming the member leaves the
        /// strings in the attribute unchanged. IPLir, IPAddrServer, RC, ClientIOS and the
        /// StateWatcher hardware members below also use keys that differ from their member names.
        /// </summary>
        [ResourceNameAndDescription("CryptoService2", "CryptoServiceDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CryptoService = 32,

        [ResourceNameAndDescription("Mftp", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Mftp = 20,

        [ResourceNameAndDescription("WinMail", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        WinMail = 0x00000015,

        /// <summary>
        /// Counting members declared far apart, every value from 29 through 106 already has a
        /// member, so a new code in that range aliases an existing one. The free values below 148
        /// are 1, 8, 9, 13 to 19, 26, 28, 107, 122 to 127 and 146.
        /// </summary>
        [ResourceNameAndDescription("VipNetSdk", "VipNetSdkDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        VipNetSdk = 41,

        /// <summary>
        /// IPLir is 0x00000017, that is 23, and its resource keys are "VpnClient" and
        /// "VpnClientDescription". The next member, IPAddrServer, is 0x00000018, that is 24, with
        /// keys spelled "VpnCoorinator". The key strings are passed exactly as written.
        /// </summary>
        [ResourceNameAndDescription("VpnClient", "VpnClientDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IPLir = 0x00000017,

        [ResourceNameAndDescription("VpnCoorinator", "VpnCoorinatorDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IPAddrServer = 0x00000018,

        /// <summary>
        /// RC (29) takes its keys from "RegistrationPoint". It has no link in the enum to the
        /// RCDeviceRole, RCMaster and related members numbered from 1195.
        /// </summary>
        [ResourceNameAndDescription("RegistrationPoint", "RegistrationPointDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        RC = 29,

        [ResourceNameAndDescription("ExchangeAssymmetricKey", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ExchangeAssymmetricKey = 25,

        [ResourceNameAndDescription("FileExchange", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        FileExchange = 27,

        [ResourceNameAndDescription("SafeDisk", "SafeDiskDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        SafeDisk = 30,

        [ResourceNameAndDescription("PolicyManager", "PolicyManagerDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        PolicyManager = 12,

        [ResourceNameAndDescription("CrlDelivery", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CrlDelivery = 33,

        [ResourceNameAndDescription("ViPNetFailover", "ViPNetFailoverDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ViPNetFailover = 37,

        /// <summary>
        /// The failover variants use 104, 105, 106 and then 109. The 108 in between belongs to
        /// CoordinatorVA500, declared much further down.
        /// </summary>
        [ResourceNameAndDescription("ViPNetFailover100", "ViPNetFailover100Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ViPNetFailover100 = 104,

        [ResourceNameAndDescription("ViPNetFailover1000", "ViPNetFailover1000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ViPNetFailover1000 = 105,

        [ResourceNameAndDescription("ViPNetFailover2000", "ViPNetFailover2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ViPNetFailover2000 = 106,

        [ResourceNameAndDescription("ViPNetFailover500", "ViPNetFailover500Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ViPNetFailover500 = 109,

        [ResourceNameAndDescription("Solaris", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Solaris = 38,

        [ResourceNameAndDescription("ClusterSolaris", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ClusterSolaris = 40,

        [ResourceNameAndDescription("WebGate", "WebGateDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        WebGate = 44,

        [ResourceNameAndDescription("TerminalNavigator", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        TerminalNavigator = 46,

        [ResourceNameAndDescription("TerminalSpectrum", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        TerminalSpectrum = 47,

        [ResourceNameAndDescription("TerminalArealService", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        TerminalArealService = 48,

        [ResourceNameAndDescription("VipNetCluster", "VipNetClusterDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        VipNetCluster = 50,

        [ResourceNameAndDescription("PolicyManagerDomainMember", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        PolicyManagerDomainMember = 53,

        [ResourceNameAndDescription("APMMonnitoring", "APMMonnitoringDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        APMMonnitoring = 54,

        [ResourceNameAndDescription("PublisherService", "PublisherServiceDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        PublisherService = 56,

        [ResourceNameAndDescription("ServerTls", "ServerTlsDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ServerTls = 60,

        [ResourceNameAndDescription("CryptoFile", "CryptoFileDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CryptoFile = 67,

        [ResourceNameAndDescription("EToken", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        EToken = 70,

        [ResourceNameAndDescription("StateWatcher", "StateWatcherDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        StateWatcher = 71,

        [ResourceNameAndDescription("CryptoServiceLinux", "CryptoServiceLinuxDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CryptoServiceLinux = 72,

        [ResourceNameAndDescription("ViPNetTerminal", "ViPNetTerminalDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        VipNetTerminal = 73,

        [ResourceNameAndDescription("TtrSpectrum", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        TtrSpectrum = 74,

        /// <summary>
        /// From here some members also carry HwAppliedTaskMetadata with a TunnelsCount. Members
        /// without the attribute have no such metadata at all, which is not the same as a zero
        /// count; the xF members below set TunnelsCount to 0 explicitly. 0xFFFF is 65535.
        /// </summary>
        [ResourceNameAndDescription("HWVPNM", "HWVPNMDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HWVPNM = 75,

        /// <summary>
        /// HW100A, HW100B and HW100C take values 64, 65 and 66 with TunnelsCount 2, 5 and 10. The
        /// related HW100CU and HW100AU (76, 77) take 0xFFFF instead.
        /// </summary>
        [ResourceNameAndDescription("HW100A", "HW100ADescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 2)]
        HW100A = 64,

        [ResourceNameAndDescription("HW100B", "HW100BDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        HW100B = 65,
        
        [ResourceNameAndDescription("HW100C", "HW100CDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 10)]
        HW100C = 66,

        [ResourceNameAndDescription("HW100CU", "HW100CUDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW100CU = 76,

        [ResourceNameAndDescription("HW100AU", "HW100AUDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW100AU = 77,

        [ResourceNameAndDescription("HW1000", "HW1000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW1000 = 68,

        [ResourceNameAndDescription("HW2000", "HW2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW2000 = 69,

        /// <summary>
        /// 0x00000078 is 120, so HW50AU comes after the 110s by value even though it is declared
        /// among the 60s and 70s. HWRPi further down is 0x00000079, that is 121.
        /// </summary>
        [ResourceNameAndDescription("HW50AU", "HW50AUDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW50AU = 0x00000078,

        [ResourceNameAndDescription("MonitoringAgent", "MonitoringAgentDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        MonitoringAgent = 78,

        /// <summary>
        /// The member name ClientIOS and its keys "MobileClient" differ. The keys decide the
        /// attribute's strings, while the member name decides the serialized text.
        /// </summary>
        [ResourceNameAndDescription("MobileClient", "MobileClientDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ClientIOS = 79,

        [ResourceNameAndDescription("DeviceMagistral", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        DeviceMagistral = 49,

        [ResourceNameAndDescription("DeviceNavigator", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        DeviceNavigator = 51,

        [ResourceNameAndDescription("DeviceSpectrum", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        DeviceSpectrum = 52,

        [ResourceNameAndDescription("DeviceVideotone", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        DeviceVideotone = 55,

        [ResourceNameAndDescription("UfsInterface", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        UfsInterface = 0x00000039,

        [ResourceNameAndDescription("IttsTsi", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IttsTsi = 61,

        [ResourceNameAndDescription("OrderPaymentSystemIntegration", "OrderPaymentSystemIntegrationDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        OrderPaymentSystemIntegration = 62,

        [ResourceNameAndDescription("DeviceTsi", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        DeviceTsi = 63,

        /// <summary>
        /// 0x00000050 is 80 and HW110's 0x00000051 is 81, continuing after ClientIOS (79). HW100CHB
        /// has TunnelsCount 1, the only member with that count.
        /// </summary>
        [ResourceNameAndDescription("HW100CHB", "HW100CHBDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 1)]
        HW100CHB = 0x00000050,
        
        [ResourceNameAndDescription("HW110", "HW110Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 10)]
        HW110 = 0x00000051,

        [ResourceNameAndDescription("JaltarioMonitoringService", "JaltarioMonitoringServiceDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        JaltarioMonitoringService = 82,

        [ResourceNameAndDescription("ViPNetSecurityGateway", "ViPNetSecurityGatewayDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        ViPNetSecurityGateway = 0x00000053,

        [ResourceNameAndDescription("CoordinatorKB100", "CoordinatorKB100Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorKB100 = 0x00000054,

        /// <summary>
        /// CoordinatorKB5000 is 147, while the members declared around it are 0x00000054 (84) and
        /// 0x00000055 (85). 147 is the highest value below the 1000 block.
        /// </summary>
        [ResourceNameAndDescription("CoordinatorKB5000", "CoordinatorKB5000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorKB5000 = 147,

        /// <summary>
        /// CoordinatorHWVA (85) has no HwAppliedTaskMetadata, although CoordinatorHW10 and
        /// CoordinatorHWMCM next to it do, so it has no TunnelsCount.
        /// </summary>
        [ResourceNameAndDescription("CoordinatorHWVA", "CoordinatorHWVADescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CoordinatorHWVA = 0x00000055,

        [ResourceNameAndDescription("ServerTSP_OCSP", "ServerTSP_OCSPDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ServerTSP_OCSP = 0x00000056,

        /// <summary>
        /// CoordinatorHW10 is 0x00000057 (87), with TunnelsCount 2, the same count as HW100A and
        /// CoordinatorHW50A.
        /// </summary>
        [ResourceNameAndDescription("CoordinatorHW10", "CoordinatorHW10Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 2)]
        CoordinatorHW10 = 0x00000057,
        
        [ResourceNameAndDescription("CoordinatorHWMCM", "CoordinatorHWMCMDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorHWMCM = 0x00000058,

        /// <summary>
        /// UsedInServiceGoal is 31, declared after the 80s. It fills the slot between SafeDisk (30)
        /// and CryptoService (32).
        /// </summary>
        [ResourceNameAndDescription("UsedInServiceGoal", "DescriptionNotSet")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        UsedInServiceGoal = 31,

        /// <summary>
        /// ServerDNS (90) and ServerWINS (91) both pass false to AppliedTaskNumber. The deeper
        /// indentation of the members that follow has no effect on their values or attributes.
        /// </summary>
        [ResourceNameAndDescription("ServerDNS", "ServerDNSDescription")]
        [EnumMember]
        [AppliedTaskNumber(false)]
        ServerDNS = 90,

            [ResourceNameAndDescription("ServerWINS", "ServerWINSDescription")]
            [EnumMember]
            [AppliedTaskNumber(false)]
            ServerWINS = 91,

            [ResourceNameAndDescription("CoordinatorHW10VSG", "CoordinatorHW10VSGDescription")]
            [EnumMember]
            [AppliedTaskNumber(true)]
            [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
            CoordinatorHW10VSG = 92,

            /// <summary>
            /// The description key "CoordinatorHW100VSGDescription" leaves out the "Disk1" of the
            /// name key, so the two keys of this member do not share a prefix.
            /// </summary>
            [ResourceNameAndDescription("CoordinatorHW100Disk1VSG", "CoordinatorHW100VSGDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorHW100Disk1VSG = 93,

        [ResourceNameAndDescription("CoordinatorHW100Advanced", "CoordinatorHW100AdvancedDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorHW100Advanced = 94,

        [ResourceNameAndDescription("CoordinatorHW1000VSG", "CoordinatorHW1000VSGDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorHW1000VSG = 95,

        [ResourceNameAndDescription("CoordinatorHW2000VSG", "CoordinatorHW2000VSGDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorHW2000VSG = 96,

        [ResourceNameAndDescription("CoordinatorVA100", "CoordinatorVA100Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorVA100 = 97,

        [ResourceNameAndDescription("CoordinatorVA1000", "CoordinatorVA1000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorVA1000 = 98,

        [ResourceNameAndDescription("CoordinatorVA2000", "CoordinatorVA2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorVA2000 = 99,

        /// <summary>
        /// CoordinatorHW100D has TunnelsCount 100, the only member with that count. Its value is
        /// also 100, but the two are set separately, and changing one does not change the other.
        /// </summary>
        [ResourceNameAndDescription("CoordinatorHW100D", "CoordinatorHW100DDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 100)]
        CoordinatorHW100D = 100,

        [ResourceNameAndDescription("CoordinatorHW50A", "CoordinatorHW50ADescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 2)]
        CoordinatorHW50A = 102,

        [ResourceNameAndDescription("CoordinatorHW50B", "CoordinatorHW50BDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        CoordinatorHW50B = 103,

        /// <summary>
        /// Communicator (101) is declared after 102 and 103. C# accepts members in any order and
        /// does not reject two members with the same number, so a duplicate would quietly alias
        /// another code rather than fail to compile.
        /// </summary>
        [ResourceNameAndDescription("Communicator", "CommunicatorDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        Communicator = 101,

        [ResourceNameAndDescription("CoordinatorVA500", "CoordinatorVA500Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorVA500 = 108,

        [ResourceNameAndDescription("HW1000C", "HW1000CDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW1000C = 110,

        [ResourceNameAndDescription("HW1000D", "HW1000DDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW1000D = 111,

        [ResourceNameAndDescription("HW5000", "HW5000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        HW5000 = 112,

        [ResourceNameAndDescription("IG10", "IG10Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        IG10 = 113,

        [ResourceNameAndDescription("IPSecGatewayConnection", "IPSecGatewayConnectionDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IPSecGatewayConnection = 114,

        [ResourceNameAndDescription("IPSecClientToSite", "IPSecClientToSiteDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        IPSecClientToSite = 115,

        [ResourceNameAndDescription("CoordinatorKB2000", "CoordinatorKB2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        CoordinatorKB2000 = 116,

        /// <summary>
        /// The keys spell "Statewatcher" with a lower-case w, while the member names use
        /// StateWatcher. The three members at 117 to 119 carry no HwAppliedTaskMetadata.
        /// </summary>
        [ResourceNameAndDescription("StatewatcherHW1000", "StatewatcherHW1000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        StateWatcherHW1000 = 117,

        [ResourceNameAndDescription("StatewatcherHW2000", "StatewatcherHW2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        StateWatcherHW2000 = 118,

        [ResourceNameAndDescription("StatewatcherVA", "StatewatcherVADescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        StateWatcherVA = 119,

        [ResourceNameAndDescription("HWRPi", "HWRPiDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 10)]
        HWRPi = 0x00000079,

        /// <summary>
        /// CoordinatorEndpoint and CoordinatorEndpointWithOpenInternet pass their name key again as
        /// the description key, and both pass false to AppliedTaskNumber. Their values, 128 and
        /// 135, bracket ConServer, CPNs and the four xF members (129 to 134).
        /// </summary>
        [ResourceNameAndDescription("CoordinatorEndpoint", "CoordinatorEndpoint")]
        [EnumMember]
        [AppliedTaskNumber(false)]
        CoordinatorEndpoint = 128,

        [ResourceNameAndDescription("CoordinatorEndpointWithOpenInternet", "CoordinatorEndpointWithOpenInternet")]
        [EnumMember]
        [AppliedTaskNumber(false)]
        CoordinatorEndpointWithOpenInternet = 135,

        [ResourceNameAndDescription("ConServer", "ConServerDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ConServer = 129,

        [ResourceNameAndDescription("CPNs", "CPNsDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        CPNs = 130,

        /// <summary>
        /// The xF members (131 to 134, and xFVA at 144) set TunnelsCount to 0 explicitly, unlike
        /// members that carry no HwAppliedTaskMetadata.
        /// </summary>
        [ResourceNameAndDescription("xF100", "xF100Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0)]
        xF100 = 131,

        [ResourceNameAndDescription("xF1000", "xF1000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0)]
        xF1000 = 132,

        [ResourceNameAndDescription("xF2000", "xF2000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0)]
        xF2000 = 133,

        [ResourceNameAndDescription("xF5000", "xF5000Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0)]
        xF5000 = 134,

        /// <summary>
        /// The IG members follow one pattern: each A variant has TunnelsCount 5 and each B variant
        /// 0xFFFF, in both the IG10 group (136 to 139) and the IG100 group (140 to 143). IG10
        /// itself, at 113, also has 5.
        /// </summary>
        [ResourceNameAndDescription("IG10A0", "IG10A0Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        IG10A0 = 136,

        [ResourceNameAndDescription("IG10B0", "IG10B0Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        IG10B0 = 137,

        [ResourceNameAndDescription("IG10A1", "IG10A1Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        IG10A1 = 138,

        [ResourceNameAndDescription("IG10B1", "IG10B1Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        IG10B1 = 139,

        [ResourceNameAndDescription("IG100A0", "IG100A0Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        IG100A0 = 140,

        [ResourceNameAndDescription("IG100B0", "IG100B0Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        IG100B0 = 141,

        [ResourceNameAndDescription("IG100A1", "IG100A1Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 5)]
        IG100A1 = 142,

        [ResourceNameAndDescription("IG100B1", "IG100B1Description")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0xFFFF)]
        IG100B1 = 143,

        [ResourceNameAndDescription("xFVA", "xFVADescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        [HwAppliedTaskMetadata(TunnelsCount = 0)]
        xFVA = 144,

        /// <summary>
        /// ClientForLinux (145) is the last member with resource and AppliedTaskNumber attributes;
        /// every member declared after it has EnumMember only.
        /// </summary>
        [ResourceNameAndDescription("ClientForLinux", "ClientForLinuxDescription")]
        [EnumMember]
        [AppliedTaskNumber(true)]
        ClientForLinux = 145,

        // Коды задач, которые использует код правил прикладных задач (Edm) и для которых в дереве нет числового
        // значения: значения назначены с 1000, не пересекаясь с существующими.
        [EnumMember]
        ARM = 1000,
        /// <summary>
        /// Members from 1000 to 1335 are numbered one after another in source order, so the next
        /// free code for this block is 1336. Each carries only EnumMember, so reading
        /// ResourceNameAndDescription, AppliedTaskNumber or HwAppliedTaskMetadata from them by
        /// reflection finds nothing.
        /// </summary>
        [EnumMember]
        AccessControl = 1001,
        [EnumMember]
        Alerts = 1002,
        [EnumMember]
        ApplicationProgramEventListExtension = 1003,
        [EnumMember]
        ApplicationProgramsRunningControl = 1004,
        [EnumMember]
        ApplicationsInspection = 1005,
        [EnumMember]
        ApplyPropertyFile = 1006,
        [EnumMember]
        Asafcms = 1007,
        [EnumMember]
        BillingServer = 1008,
        [EnumMember]
        BuhSuv = 1009,
        [EnumMember]
        CalculationDigestsTrustedApplicationPrograms = 1010,
        [EnumMember]
        CascadeNetwork = 1011,
        [EnumMember]
        CertificateRequest = 1012,
        [EnumMember]
        CertificatesList = 1013,
        [EnumMember]
        ChannelPortGateway = 1014,
        [EnumMember]
        ChannelPortServer = 1015,
        [EnumMember]
        ClientDiagnostic = 1016,
        [EnumMember]
        Cluster = 1017,
        [EnumMember]
        Cluster3000 = 1018,
        [EnumMember]
        ComputerIp = 1019,
        [EnumMember]
        ConfigurationAndProtectionComponentsIntegrityManagement = 1020,
        [EnumMember]
        ControlIntrusionAndComponentIntegrity = 1021,
        [EnumMember]
        DCC = 1022,
        [EnumMember]
        DeviceTypeRegistration = 1023,
        [EnumMember]
        DevicesControl = 1024,
        [EnumMember]
        Dial = 1025,
        [EnumMember]
        DigestsTrustedProgramsGroupsManagement = 1026,
        [EnumMember]
        DoItNow = 1027,
        [EnumMember]
        DtpkiEventRestriction = 1028,
        [EnumMember]
        EecFilter = 1029,
        [EnumMember]
        EndpointsConfigExtension = 1030,
        [EnumMember]
        EndpointsConfigurationManagement = 1031,
        [EnumMember]
        ErsdClient = 1032,
        [EnumMember]
        Ethernet = 1033,
        [EnumMember]
        EventLog = 1034,
        [EnumMember]
        FWClient = 1035,
        [EnumMember]
        FWServer = 1036,
        [EnumMember]
        GeoMapClient = 1037,
        [EnumMember]
        HierarchyAccessRightsButton = 1038,
        [EnumMember]
        HierarchyAccessRightsEndoint = 1039,
        [EnumMember]
        HierarchyAccessRightsUsb = 1040,
        [EnumMember]
        IG_ForeignNetwork = 1041,
        [EnumMember]
        IG_NOCC = 1042,
        [EnumMember]
        IG_NetFlow = 1043,
        [EnumMember]
        IG_OwnNetwork = 1044,
        [EnumMember]
        IG_Server = 1045,
        [EnumMember]
        IG_UserPC = 1046,
        [EnumMember]
        IG_UserRouters = 1047,
        [EnumMember]
        IG_UserRoutersWithAccessControl = 1048,
        [EnumMember]
        IONService = 1049,
        [EnumMember]
        IPSecConfig = 1050,
        [EnumMember]
        IPSecServerNcc = 1051,
        [EnumMember]
        IdentificationDevice = 1052,
        [EnumMember]
        IdentificationSystemComponent = 1053,
        [EnumMember]
        InRing = 1054,
        [EnumMember]
        InterpretedProgramsGroupsManagement = 1055,
        [EnumMember]
        IsolationAlarms = 1056,
        [EnumMember]
        KCAKC1 = 1057,
        [EnumMember]
        KCAKC2 = 1058,
        [EnumMember]
        KCAKCServerODBCArchive = 1059,
        [EnumMember]
        KCAKSServer = 1060,
        [EnumMember]
        KCAStation = 1061,
        [EnumMember]
        KlipsClient = 1062,
        [EnumMember]
        KlipsClientCoordinator = 1063,
        [EnumMember]
        KlipsMFTUZServer = 1064,
        [EnumMember]
        LicensingExtension = 1065,
        [EnumMember]
        LicensingManagement = 1066,
        [EnumMember]
        LicensingOfMembers = 1067,
        [EnumMember]
        LocalMacStatusManagement = 1068,
        [EnumMember]
        LocalMonitoring = 1069,
        [EnumMember]
        LocalNetworkRegistration = 1070,
        [EnumMember]
        LocalSocialEDS = 1071,
        [EnumMember]
        MFTUZ = 1072,
        [EnumMember]
        ManagePolicyViaPolicyManager = 1073,
        [EnumMember]
        MentorFunctions = 1074,
        [EnumMember]
        ModificationConfigurationFile = 1075,
        [EnumMember]
        ModuleNetworkControl = 1076,
        [EnumMember]
        ModuleProgramAccessPermissionsExtension = 1077,
        [EnumMember]
        NCC5Station = 1078,
        [EnumMember]
        NMCServer = 1079,
        [EnumMember]
        NccAriadna = 1080,
        [EnumMember]
        NccAssist = 1081,
        [EnumMember]
        NccConserverPushNotification = 1082,
        [EnumMember]
        NccConserverPushNotificationServer = 1083,
        [EnumMember]
        NccEndpointAuth = 1084,
        [EnumMember]
        NccEndpointLogFileCollecting = 1085,
        [EnumMember]
        NccEndpointSecurityMonitor = 1086,
        [EnumMember]
        NccEndpointSession = 1087,
        [EnumMember]
        NccEndpointStation = 1088,
        [EnumMember]
        NccEndpointUser = 1089,
        [EnumMember]
        NccIPSec = 1090,
        [EnumMember]
        NccKvs = 1091,
        [EnumMember]
        NccKvsServer = 1092,
        [EnumMember]
        NccMonitorPC = 1093,
        [EnumMember]
        NccMonitoring = 1094,
        [EnumMember]
        NccNotification = 1095,
        [EnumMember]
        NccPolicy = 1096,
        [EnumMember]
        NccStatisticDetailsModule = 1097,
        [EnumMember]
        NccWatch5 = 1098,
        [EnumMember]
        NccWatchSecurity = 1099,
        [EnumMember]
        NetMonitorClient = 1100,
        [EnumMember]
        NetworkControl = 1101,
        [EnumMember]
        NormalIntegrityCheck = 1102,
        /// <summary>
        /// NotSet is 1103, not 0, so it is never the default value. default(AppliedTaskNumber) is
        /// BusinessMail, and a check against NotSet does not catch an unassigned field.
        /// </summary>
        [EnumMember]
        NotSet = 1103,
        [EnumMember]
        Office = 1104,
        [EnumMember]
        OsFirewallClient = 1105,
        [EnumMember]
        OutRing3000 = 1106,
        [EnumMember]
        OutRingTEL = 1107,
        [EnumMember]
        PPPoEServer = 1108,
        [EnumMember]
        PolicyManagerClientCoordinator = 1109,
        [EnumMember]
        PolicyManagerStart = 1110,
        [EnumMember]
        PolicyRegistrator = 1111,
        [EnumMember]
        ProgramAccessPermissionsExtension = 1112,
        [EnumMember]
        ProtectionComponentsMonitoring = 1113,
        [EnumMember]
        ProtectionSystemConfiguration = 1114,
        [EnumMember]
        PubKeyDTPkiCrypt = 1115,
        [EnumMember]
        PubKeyDTPkiSign = 1116,
        [EnumMember]
        ReportsModule = 1117,
        [EnumMember]
        SetLanguage = 1118,
        [EnumMember]
        StateWatcherAgent = 1119,
        [EnumMember]
        StateWatcherConsole = 1120,
        [EnumMember]
        StateWatcherServer = 1121,
        [EnumMember]
        StationEntryExtension = 1122,
        [EnumMember]
        StatisticsServer = 1123,
        /// <summary>
        /// The digits in these names are not their values: Suid100 is 1124 and Suid143 is 1140, and
        /// the two Suiid members that follow are 1141 and 1142.
        /// </summary>
        [EnumMember]
        Suid100 = 1124,
        [EnumMember]
        Suid108 = 1125,
        [EnumMember]
        Suid109 = 1126,
        [EnumMember]
        Suid110 = 1127,
        [EnumMember]
        Suid111 = 1128,
        [EnumMember]
        Suid112 = 1129,
        [EnumMember]
        Suid113 = 1130,
        [EnumMember]
        Suid120 = 1131,
        [EnumMember]
        Suid121 = 1132,
        [EnumMember]
        Suid136 = 1133,
        [EnumMember]
        Suid137 = 1134,
        [EnumMember]
        Suid138 = 1135,
        [EnumMember]
        Suid139 = 1136,
        [EnumMember]
        Suid140 = 1137,
        [EnumMember]
        Suid141 = 1138,
        [EnumMember]
        Suid142 = 1139,
        [EnumMember]
        Suid143 = 1140,
        [EnumMember]
        Suiid102 = 1141,
        [EnumMember]
        Suiid103 = 1142,
        [EnumMember]
        SwitchChainPorts = 1143,
        [EnumMember]
        SwitchingCenter = 1144,
        [EnumMember]
        SynchronizationEndpointDataWithCoordinator = 1145,
        [EnumMember]
        SynchronizeWithNcc = 1146,
        [EnumMember]
        SystemActivationDeactivation = 1147,
        [EnumMember]
        SystemAndComponentStatusMonitoring = 1148,
        [EnumMember]
        SystemGuardExtension = 1149,
        [EnumMember]
        SystemNetworkTableSynchronizationSetting = 1150,
        [EnumMember]
        SystemPropertyManagement = 1151,
        [EnumMember]
        TELImage = 1152,
        [EnumMember]
        TemporaryLicensingOfMembers = 1153,
        [EnumMember]
        TrustedProgramsGroupExtension = 1154,
        [EnumMember]
        UsbComponentAddition = 1155,
        [EnumMember]
        UsbComponentManagement = 1156,
        [EnumMember]
        UsbComponentRegistration = 1157,
        [EnumMember]
        UsbControl = 1158,
        [EnumMember]
        UsbDigests = 1159,
        [EnumMember]
        VipNetPKTransport = 1160,
        [EnumMember]
        VipNetPKTransportClient = 1161,
        [EnumMember]
        VipNetPKTransportCoordinator = 1162,
        [EnumMember]
        VipNetPkPacketManager = 1163,
        [EnumMember]
        VipNetPkPacketManagerClientCoordinator = 1164,
        [EnumMember]
        VipNetS2SMonitoring = 1165,
        [EnumMember]
        VipNetSTLSGateway1000R = 1166,
        [EnumMember]
        VipNetSTLSGateway3000 = 1167,
        [EnumMember]
        VipNetTLSGateway1000R = 1168,
        [EnumMember]
        VipNetTLSGateway3000 = 1169,
        [EnumMember]
        Vipnet = 1170,
        [EnumMember]
        VipnetAllowCombineAlarm = 1171,
        [EnumMember]
        VipnetDenyCombineAlarm = 1172,
        [EnumMember]
        VipnetDsNcc = 1173,
        [EnumMember]
        VipnetFUIClient = 1174,
        [EnumMember]
        VipnetFailoverSecondSus = 1175,
        [EnumMember]
        VipnetHostsList = 1176,
        [EnumMember]
        VipnetIp = 1177,
        [EnumMember]
        VipnetLinux = 1178,
        [EnumMember]
        VipnetPolicyManagementSubsystem = 1179,
        [EnumMember]
        VipnetRounteServer = 1180,
        [EnumMember]
        VipnetSDP = 1181,
        [EnumMember]
        VipnetSTLSCC100R = 1182,
        [EnumMember]
        VipnetSafeNho = 1183,
        [EnumMember]
        VipnetSecret = 1184,
        [EnumMember]
        VipnetServerBilling = 1185,
        [EnumMember]
        VipnetServerOPC = 1186,
        [EnumMember]
        VipnetTlsGateway = 1187,
        [EnumMember]
        VipnetVISService = 1188,
        [EnumMember]
        WaysClientCoordinator = 1189,
        [EnumMember]
        WaysServer = 1190,
        [EnumMember]
        WindowsFirewallNcc = 1191,
        [EnumMember]
        WindowsFirewallNccServer = 1192,
        [EnumMember]
        WlxEventExtension = 1193,
        [EnumMember]
        Workstation = 1194,
        /// <summary>
        /// RCDeviceRole through RCManagedNodeRole run from 1195 to 1202. Like the rest of this
        /// block, they serialize under their member names.
        /// </summary>
        [EnumMember]
        RCDeviceRole = 1195,
        [EnumMember]
        RCReserv = 1196,
        [EnumMember]
        RCMaster = 1197,
        [EnumMember]
        RCMasterPowerSupply = 1198,
        [EnumMember]
        RCReservPowerSupply = 1199,
        [EnumMember]
        RCServerRole = 1200,
        [EnumMember]
        RCOperatorRole = 1201,
        [EnumMember]
        RCManagedNodeRole = 1202,
        [EnumMember]
        ReservRCAddress = 1203,
        [EnumMember]
        DeviceRoleUnderMaster = 1204,
        [EnumMember]
        ClientPortNumberOnDevicesUnderMaster = 1205,
        [EnumMember]
        SelectedWorkMode = 1206,
        [EnumMember]
        UploadMode = 1207,
        [EnumMember]
        TemporarySecurityModeReason = 1208,
        [EnumMember]
        SkzTransportProtectionReason = 1209,
        [EnumMember]
        UnProtectedTransportNode = 1210,
        [EnumMember]
        UnProtectedNetworkRole = 1211,
        [EnumMember]
        BorderCoordinatorRole = 1212,
        [EnumMember]
        DnsServerGate = 1213,
        [EnumMember]
        WinsServerGate = 1214,
        [EnumMember]
        KeyCenter = 1215,
        [EnumMember]
        CertificationAuthority = 1216,
        [EnumMember]
        RegistrationAuthority = 1217,
        [EnumMember]
        KcaAdministrator = 1218,
        [EnumMember]
        ConfigurationSettings = 1219,
        [EnumMember]
        ReasonOfTechnicalLink = 1220,
        [EnumMember]
        PhysicalLink = 1221,
        [EnumMember]
        TerminalLink = 1222,
        [EnumMember]
        DataSwitch = 1223,
        [EnumMember]
        SetLimitForOpenIp = 1224,
        [EnumMember]
        SoftwareUpdateWithReboot = 1225,
        [EnumMember]
        InstallKcaUpdates = 1226,
        [EnumMember]
        TunnelWithInternet = 1227,
        [EnumMember]
        TunnelWithoutInternet = 1228,
        [EnumMember]
        TunnelBalancing = 1229,
        [EnumMember]
        HardwareTunnelBalancing = 1230,
        [EnumMember]
        BalancingDebitingPackets = 1231,
        [EnumMember]
        BalancingPacketTransmissionForSingleEndpointGroup = 1232,
        [EnumMember]
        BalancingPacketTransmissionForEndpointsGroup = 1233,
        [EnumMember]
        Fig = 1234,
        [EnumMember]
        FigSwapDomain = 1235,
        [EnumMember]
        FigLockNetworkAddressing = 1236,
        [EnumMember]
        FigAddressingWithDomainCollisionCaused = 1237,
        [EnumMember]
        ServerRemoteAdministration = 1238,
        [EnumMember]
        LectorNtp = 1239,
        [EnumMember]
        LookUpTableNtp = 1240,
        [EnumMember]
        SignServer = 1241,
        [EnumMember]
        DocServer = 1242,
        [EnumMember]
        DocServerSocks = 1243,
        [EnumMember]
        PacketSwitchSocks = 1244,
        [EnumMember]
        CryptoServer = 1245,
        [EnumMember]
        KrippServerKasko = 1246,
        [EnumMember]
        KripConverterServer = 1247,
        [EnumMember]
        StmpGate = 1248,
        [EnumMember]
        ReceiptServer = 1249,
        [EnumMember]
        ExtNetServer = 1250,
        [EnumMember]
        IntraNetGrKantor = 1251,
        [EnumMember]
        IntraNetGrReg = 1252,
        [EnumMember]
        IntraNetGrOno = 1253,
        [EnumMember]
        IntraNetGrOf = 1254,
        [EnumMember]
        IntraNetGrFt = 1255,
        [EnumMember]
        IntraNetGr = 1256,
        [EnumMember]
        IntraNetGrPk = 1257,
        [EnumMember]
        IntraNetGrVi = 1258,
        [EnumMember]
        NetworkDirectory = 1259,
        [EnumMember]
        NetworkDirectoryForCoadd = 1260,
        [EnumMember]
        CommunicationManager = 1261,
        [EnumMember]
        ChatAndFileExchange = 1262,
        [EnumMember]
        Messenger = 1263,
        [EnumMember]
        HW1000V3 = 1264,
        [EnumMember]
        HW2000V3_D = 1265,
        [EnumMember]
        HW100V3 = 1266,
        [EnumMember]
        V4NetCipherOnNode = 1267,
        [EnumMember]
        PrvSwitchHW1000V3 = 1268,
        [EnumMember]
        PrvSwitchHW2000V3_D = 1269,
        [EnumMember]
        PrvSwitchHW100V3 = 1270,
        [EnumMember]
        FailoverService = 1271,
        [EnumMember]
        ThroughTaskDescriptionWriter = 1272,
        [EnumMember]
        ExpressSpeechCommunication = 1273,
        [EnumMember]
        ProxyServices = 1274,
        [EnumMember]
        SwitchingOfSubsystems = 1275,
        [EnumMember]
        ThinClient = 1276,
        [EnumMember]
        SnapShotZone = 1277,
        [EnumMember]
        CommonUsage = 1278,
        [EnumMember]
        OpenSubsystemsConnections = 1279,
        [EnumMember]
        ZoneAccess = 1280,
        [EnumMember]
        CryptoUtilsRemoteControl = 1281,
        [EnumMember]
        AdministrationClient = 1282,
        [EnumMember]
        VipNetCard = 1283,
        [EnumMember]
        VipNetCardDns = 1284,
        [EnumMember]
        VipNetCardChangeGateway = 1285,
        [EnumMember]
        VipNetCardOpenServices = 1286,
        [EnumMember]
        VipNetCardResetFromTask = 1287,
        [EnumMember]
        VipNetCardRestart = 1288,
        [EnumMember]
        VipNetCardUpdate = 1289,
        [EnumMember]
        Address = 1290,
        [EnumMember]
        SetIgatePersonality = 1291,
        [EnumMember]
        Openload = 1292,
        [EnumMember]
        UnOpenload = 1293,
        [EnumMember]
        SetAccessServer = 1294,
        [EnumMember]
        DisableAccessServer = 1295,
        [EnumMember]
        SetForwardSettings = 1296,
        [EnumMember]
        SetFirewallRules = 1297,
        [EnumMember]
        StopServices = 1298,
        [EnumMember]
        StartServices = 1299,
        [EnumMember]
        OpenRoutes = 1300,
        [EnumMember]
        WaitCheckServicesEnabled = 1301,
        [EnumMember]
        IpSecFirewall = 1302,
        [EnumMember]
        IgateCompletioncordinator = 1303,
        [EnumMember]
        EnableAppRules = 1304,
        [EnumMember]
        RemoveFirewallRules = 1305,
        [EnumMember]
        ColdStart = 1306,
        [EnumMember]
        OpenNetworksFromApplication = 1307,
        [EnumMember]
        TurnOffAndTurnOnBridge = 1308,
        [EnumMember]
        GateFirewall = 1309,
        [EnumMember]
        GateRouting = 1310,
        [EnumMember]
        Ig10TrafficCompliance = 1311,
        [EnumMember]
        Ig10TrafficGuardCompliance = 1312,
        [EnumMember]
        SystemStateCompliance = 1313,
        [EnumMember]
        StatewatcherCompliance = 1314,
        [EnumMember]
        Ig10TrafficControl = 1315,
        [EnumMember]
        Ig10TrafficGuardControl = 1316,
        [EnumMember]
        SystemStateControl = 1317,
        [EnumMember]
        StatewatcherControl = 1318,
        [EnumMember]
        ComponentRightControl = 1319,
        [EnumMember]
        DhcpAndDnsSettingsControl = 1320,
        [EnumMember]
        NetworkSettingsControl = 1321,
        /// <summary>
        /// Version (1322) is an enum member, written AppliedTaskNumber.Version, and is independent
        /// of the Version attribute field on Application.
        /// </summary>
        [EnumMember]
        Version = 1322,
        [EnumMember]
        Excerpt = 1323,
        [EnumMember]
        SafeDiskReadOnlyServer = 1324,
        [EnumMember]
        CommunicationSecurityOfficerRole = 1325,
        [EnumMember]
        GrantingAccessToAddress = 1326,
        [EnumMember]
        RegisterNetworkNode = 1327,
        [EnumMember]
        RemoteManagementInternalDevices = 1328,
        [EnumMember]
        SetObjectImportantInfo = 1329,
        [EnumMember]
        SetDefaultTrafficLimiterThresholds = 1330,
        [EnumMember]
        GiveSubscriberPermissionToAccessSubNetwork = 1331,
        [EnumMember]
        GiveSubscriberPermissionOnExecutingTaskWithNumpad = 1332,
        [EnumMember]
        RegisterDhcpOptionDhcpServerDnsServerIpAddressList = 1333,
        [EnumMember]
        RegisterDhcpOptionDhcpServerWinsIpAddressList = 1334,
        /// <summary>
        /// RD_PO (1335) is the highest code in the enum. The members after it are lower numbers
        /// declared at the end.
        /// </summary>
        [EnumMember]
        RD_PO = 1335,
        // Коды задач, которые не переносятся из импорта доверенной сети (AppliedTaskRegistrationAnalyzer).
        [EnumMember]
        Authentification256 = 2,
        /// <summary>
        /// The low codes 2, 6, 7, 10, 11, 22, 34, 35, 36, 39 and 43 each fall in a gap of the first
        /// block; checked against every value above, none aliases another member. Like the 1000
        /// block, they carry only EnumMember.
        /// </summary>
        [EnumMember]
        Mac = 6,
        [EnumMember]
        GeneralEssense = 7,
        [EnumMember]
        MirrorDbms = 10,
        [EnumMember]
        ReserveKs = 11,
        [EnumMember]
        CryptoProDigitalSignature = 22,
        [EnumMember]
        ForceStubSs = 34,
        [EnumMember]
        MirrorReserveKs = 35,
        [EnumMember]
        CASU = 36,
        [EnumMember]
        NetworkDgmeh = 39,
        /// <summary>
        /// GostStrongStamp (43) is the last member declared but not the largest. Enum.GetValues
        /// sorts by value, so it appears there between IgnoredTaskCode (42) and CoordinatorKB1000
        /// (45).
        /// </summary>
        [EnumMember]
        GostStrongStamp = 43,
    }
}
