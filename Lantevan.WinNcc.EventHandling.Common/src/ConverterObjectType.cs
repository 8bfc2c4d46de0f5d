/*
 * Lists the kinds of object an operation can work on, each with a fixed integer value from 0 to
 * 35, and tags every member with seven WordContext attributes, one for each WordContext value,
 * pairing that grammatical context with a string key. The contexts are the nominative and
 * generative cases, the registration, add, link and general prepositions, and an ending, so any
 * member can give a key for any of the seven contexts. The keys are plain identifiers, not
 * finished words. Explicit values keep each member's number stable if members are reordered or
 * inserted. The attributes appear in a different order on each member, and only the context named
 * in each attribute ties a key to its context.
 */
namespace Lantevan.WinNcc.EventHandling.Common
{
    /// <summary>
    /// Тип объекта, с которым проводиться операция.
    /// </summary>
    public enum ConverterObjectType
    {
        /// <summary>
        /// An IP address: the Ending key is empty, and the registration and general contexts share
        /// the key "ForIPAddress", while the generative key is the plural form "IPAddresses".
        /// </summary>
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.AddPreposition, "ToIPAddress")]
        [WordContext(WordContext.RegistrationPreposition, "ForIPAddress")]
        [WordContext(WordContext.GenerativeCase, "IPAddresses")]
        [WordContext(WordContext.NominativeCase, "IPAddress")]
        [WordContext(WordContext.LinkPreposition, "WithIPAddress")]
        [WordContext(WordContext.GeneralPreposition, "ForIPAddress")]
        IpAddr = 0,

        /// <summary>
        /// A list of own IP addresses: the generative key adds the suffix 2 to the nominative key,
        /// and registration uses the "In" form where most node-like members use "On".
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToOwnIPAddressesList")]
        [WordContext(WordContext.GenerativeCase, "OwnIPAddressesList2")]
        [WordContext(WordContext.RegistrationPreposition, "InOwnIPAddressesList")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.NominativeCase, "OwnIPAddressesList")]
        [WordContext(WordContext.GeneralPreposition, "ForOwnIPAddressesList")]
        [WordContext(WordContext.LinkPreposition, "WithOwnIPAddressesList")]
        OwnIpAddrList = 1,

        /// <summary>
        /// A DNS record: one of the members with a non-empty Ending key, here "DnsRecordEnding",
        /// and its generative key "DnsRecords" is a plural, not a suffixed copy.
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToDnsRecord")]
        [WordContext(WordContext.Ending, "DnsRecordEnding")]
        [WordContext(WordContext.NominativeCase, "DnsRecord")]
        [WordContext(WordContext.RegistrationPreposition, "InDnsRecord")]
        [WordContext(WordContext.GeneralPreposition, "ForDnsRecord")]
        [WordContext(WordContext.GenerativeCase, "DnsRecords")]
        [WordContext(WordContext.LinkPreposition, "WithDnsRecord")]
        DnsRecord = 2,
        
        /// <summary>
        /// An IP server: registration uses the "On" prefix, the generative key is plural, and the
        /// Ending key is empty.
        /// </summary>
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "IpServers")]
        [WordContext(WordContext.LinkPreposition, "WithIpServer")]
        [WordContext(WordContext.NominativeCase, "IpServer")]
        [WordContext(WordContext.GeneralPreposition, "ForIpServer")]
        [WordContext(WordContext.RegistrationPreposition, "OnIpServer")]
        [WordContext(WordContext.AddPreposition, "ToIpServer")]
        IpServer = 3,

        /// <summary>
        /// A single network node: the generative key is the nominative key plus the suffix 2, and
        /// it must stay distinct from the NetworkNodes member's keys.
        /// </summary>
        [WordContext(WordContext.LinkPreposition, "WithNetworkNode")]
        [WordContext(WordContext.GenerativeCase, "NetworkNode2")]
        [WordContext(WordContext.RegistrationPreposition, "OnNetworkNode")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.NominativeCase, "NetworkNode")]
        [WordContext(WordContext.AddPreposition, "ToNetworkNode")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkNode")]
        NetworkNode = 4,

        /// <summary>
        /// A coordinator: same shape as NetworkNode, with an "On" registration key, a suffix-2
        /// generative key and an empty Ending key.
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToCoordinator")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.NominativeCase, "Coordinator")]
        [WordContext(WordContext.GenerativeCase, "Coordinator2")]
        [WordContext(WordContext.RegistrationPreposition, "OnCoordinator")]
        [WordContext(WordContext.LinkPreposition, "WithCoordinator")]
        [WordContext(WordContext.GeneralPreposition, "ForCoordinator")]
        Coordinator = 5,

        /// <summary>
        /// A workstation: keys follow the same pattern as Coordinator, and
        /// WorkstationBehindCoordinator uses separate keys rather than sharing these.
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "Workstation2")]
        [WordContext(WordContext.RegistrationPreposition, "OnWorkstation")]
        [WordContext(WordContext.AddPreposition, "ToWorkstation")]
        [WordContext(WordContext.GeneralPreposition, "ForWorkstation")]
        [WordContext(WordContext.NominativeCase, "Workstation")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.LinkPreposition, "WithWorkstation")]
        Workstation = 6,
        
        /// <summary>
        /// An endpoint: seven keys built on "Endpoint", with an empty Ending and a suffix-2
        /// generative key.
        /// </summary>
        [WordContext(WordContext.GeneralPreposition, "ForEndpoint")]
        [WordContext(WordContext.LinkPreposition, "WithEndpoint")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.NominativeCase, "Endpoint")]
        [WordContext(WordContext.GenerativeCase, "Endpoint2")]
        [WordContext(WordContext.RegistrationPreposition, "OnEndpoint")]
        [WordContext(WordContext.AddPreposition, "ToEndpoint")]
        Endpoint = 7,
        
        /// <summary>
        /// A PRID record: record-like members such as this one and DnsRecord carry a named Ending
        /// key and an "In" registration key.
        /// </summary>
        [WordContext(WordContext.GeneralPreposition, "ForPridRecord")]
        [WordContext(WordContext.AddPreposition, "ToPridRecord")]
        [WordContext(WordContext.Ending, "PridRecordEnding")]
        [WordContext(WordContext.GenerativeCase, "PridRecords")]
        [WordContext(WordContext.RegistrationPreposition, "InPridRecord")]
        [WordContext(WordContext.NominativeCase, "PridRecord")]
        [WordContext(WordContext.LinkPreposition, "WithPridRecord")]
        PridRecord = 8,
        
        /// <summary>
        /// An IPLIR record: same key pattern as PridRecord, with a plural generative key
        /// "IplirRecords" and the Ending key "IplirRecordEnding".
        /// </summary>
        [WordContext(WordContext.NominativeCase, "IplirRecord")]
        [WordContext(WordContext.AddPreposition, "ToIplirRecord")]
        [WordContext(WordContext.LinkPreposition, "WithIplirRecord")]
        [WordContext(WordContext.GeneralPreposition, "ForIplirRecord")]
        [WordContext(WordContext.Ending, "IplirRecordEnding")]
        [WordContext(WordContext.GenerativeCase, "IplirRecords")]
        [WordContext(WordContext.RegistrationPreposition, "InIplirRecord")]
        IplirRecord = 9,
        
        /// <summary>
        /// Firewall settings: the Ending key is non-empty and the generative key takes the suffix
        /// 2, since the nominative name is already plural.
        /// </summary>
        [WordContext(WordContext.RegistrationPreposition, "InFirewallSettings")]
        [WordContext(WordContext.AddPreposition, "ToFirewallSettings")]
        [WordContext(WordContext.GenerativeCase, "FirewallSettings2")]
        [WordContext(WordContext.GeneralPreposition, "ForFirewallSettings")]
        [WordContext(WordContext.Ending, "FirewallSettingsEnding")]
        [WordContext(WordContext.LinkPreposition, "WithFirewallSettings")]
        [WordContext(WordContext.NominativeCase, "FirewallSettings")]
        FirewallSettings = 10,

        /// <summary>
        /// A workstation placed behind a coordinator: a separate member with its own full set of
        /// keys, none shared with Workstation or Coordinator.
        /// </summary>
        [WordContext(WordContext.LinkPreposition, "WithWorkstationBehindCoordinator")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "WorkstationBehindCoordinator2")]
        [WordContext(WordContext.RegistrationPreposition, "OnWorkstationBehindCoordinator")]
        [WordContext(WordContext.AddPreposition, "ToWorkstationBehindCoordinator")]
        [WordContext(WordContext.NominativeCase, "WorkstationBehindCoordinator")]
        [WordContext(WordContext.GeneralPreposition, "ForWorkstationBehindCoordinator")]
        WorkstationBehindCoordinator = 11,

        /// <summary>
        /// The member name says AppliedTask, but every key is built on "Role"; the generative key
        /// "Roles" is a plural and the Ending key is "RoleEnding".
        /// </summary>
        [WordContext(WordContext.LinkPreposition, "WithRole")]
        [WordContext(WordContext.GeneralPreposition, "ForRole")]
        [WordContext(WordContext.Ending, "RoleEnding")]
        [WordContext(WordContext.GenerativeCase, "Roles")]
        [WordContext(WordContext.RegistrationPreposition, "InRole")]
        [WordContext(WordContext.NominativeCase, "Role")]
        [WordContext(WordContext.AddPreposition, "ToRole")]
        AppliedTask = 12,

        /// <summary>
        /// AppliedTaskWithIdentifier likewise uses keys built on "RoleWithIdentifier", keeping them
        /// apart from the plain AppliedTask keys.
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "RoleWithIdentifier2")]
        [WordContext(WordContext.LinkPreposition, "WithRoleWithIdentifier")]
        [WordContext(WordContext.GeneralPreposition, "ForRoleWithIdentifier")]
        [WordContext(WordContext.Ending, "RoleWithIdentifierEnding")]
        [WordContext(WordContext.AddPreposition, "ToRoleWithIdentifier")]
        [WordContext(WordContext.NominativeCase, "RoleWithIdentifier")]
        [WordContext(WordContext.RegistrationPreposition, "InRoleWithIdentifier")]
        AppliedTaskWithIdentifier = 13,

        /// <summary>
        /// A network node with an identifier: the Ending key is empty and registration uses the
        /// "On" form, matching NetworkNode.
        /// </summary>
        [WordContext(WordContext.LinkPreposition, "WithNetworkNodeWithIdentifier")]
        [WordContext(WordContext.NominativeCase, "NetworkNodeWithIdentifier")]
        [WordContext(WordContext.RegistrationPreposition, "OnNetworkNodeWithIdentifier")]
        [WordContext(WordContext.AddPreposition, "ToNetworkNodeWithIdentifier")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkNodeWithIdentifier")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "NetworkNodeWithIdentifier2")]
        NetworkNodeWithIdentifier = 14,

        /// <summary>
        /// Registration of an applied task: the keys are built on "RoleRegistration", with a
        /// non-empty Ending key "RoleRegistrationEnding".
        /// </summary>
        [WordContext(WordContext.RegistrationPreposition, "InRoleRegistration")]
        [WordContext(WordContext.LinkPreposition, "WithRoleRegistration")]
        [WordContext(WordContext.GeneralPreposition, "ForRoleRegistration")]
        [WordContext(WordContext.Ending, "RoleRegistrationEnding")]
        [WordContext(WordContext.GenerativeCase, "RoleRegistration2")]
        [WordContext(WordContext.NominativeCase, "RoleRegistration")]
        [WordContext(WordContext.AddPreposition, "ToRoleRegistration")]
        AppliedTaskRegistration = 15,

        /// <summary>
        /// An own network: one of the members with a non-empty Ending key, "OwnNetworkEnding", and
        /// an "In" registration key.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "OwnNetwork")]
        [WordContext(WordContext.GeneralPreposition, "ForOwnNetwork")]
        [WordContext(WordContext.Ending, "OwnNetworkEnding")]
        [WordContext(WordContext.RegistrationPreposition, "InOwnNetwork")]
        [WordContext(WordContext.LinkPreposition, "WithOwnNetwork")]
        [WordContext(WordContext.GenerativeCase, "OwnNetwork2")]
        [WordContext(WordContext.AddPreposition, "ToOwnNetwork")]
        OwnNetwork = 16,

        /// <summary>
        /// A collective type: here the generative key is the same string as the nominative key,
        /// "CollectiveType", with no suffix, and the Ending key is empty.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "CollectiveType")]
        [WordContext(WordContext.AddPreposition, "ToCollectiveType")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.RegistrationPreposition, "InCollectiveType")]
        [WordContext(WordContext.GenerativeCase, "CollectiveType")]
        [WordContext(WordContext.LinkPreposition, "WithCollectiveType")]
        [WordContext(WordContext.GeneralPreposition, "ForCollectiveType")]
        CollectiveType = 17,

        /// <summary>
        /// Divisions as a set: the nominative key "Divisions" is the same string that the Division
        /// member uses as its generative key.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "Divisions")]
        [WordContext(WordContext.AddPreposition, "ToDivisions")]
        [WordContext(WordContext.GenerativeCase, "Divisions2")]
        [WordContext(WordContext.RegistrationPreposition, "InDivisions")]
        [WordContext(WordContext.GeneralPreposition, "ForDivisions")]
        [WordContext(WordContext.Ending, "DivisionsEnding")]
        [WordContext(WordContext.LinkPreposition, "WithDivisions")]
        Divisions = 18,

        /// <summary>
        /// A single division: its generative key "Divisions" equals the Divisions member's
        /// nominative key, so those two contexts resolve the same key.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "Division")]
        [WordContext(WordContext.GenerativeCase, "Divisions")]
        [WordContext(WordContext.RegistrationPreposition, "InDivision")]
        [WordContext(WordContext.AddPreposition, "ToDivision")]
        [WordContext(WordContext.LinkPreposition, "WithDivision")]
        [WordContext(WordContext.GeneralPreposition, "ForDivision")]
        [WordContext(WordContext.Ending, "DivisionEnding")]
        Division = 19,

        /// <summary>
        /// A user with an identifier: the registration and general contexts both use
        /// "ForUserWithIdentifier", and the Ending key is empty.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "UserWithIdentifier")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "UserWithIdentifier2")]
        [WordContext(WordContext.RegistrationPreposition, "ForUserWithIdentifier")]
        [WordContext(WordContext.GeneralPreposition, "ForUserWithIdentifier")]
        [WordContext(WordContext.LinkPreposition, "WithUserWithIdentifier")]
        [WordContext(WordContext.AddPreposition, "ToUserWithIdentifier")]
        UserWithIdentifier = 20,

        /// <summary>
        /// A single user: as with UserWithIdentifier, the registration key is the "For" form, so it
        /// equals the general key "ForUser".
        /// </summary>
        [WordContext(WordContext.RegistrationPreposition, "ForUser")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "User2")]
        [WordContext(WordContext.GeneralPreposition, "ForUser")]
        [WordContext(WordContext.NominativeCase, "User")]
        [WordContext(WordContext.AddPreposition, "ToUser")]
        [WordContext(WordContext.LinkPreposition, "WithUser")]
        User = 21,

        /// <summary>
        /// A network object with a collective: it has its own keys, apart from NetworkObject's,
        /// with an "On" registration key and an empty Ending key.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "NetworkObjectWithCollective")]
        [WordContext(WordContext.LinkPreposition, "WithNetworkObjectWithCollective")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "NetworkObjectWithCollective2")]
        [WordContext(WordContext.RegistrationPreposition, "OnNetworkObjectWithCollective")]
        [WordContext(WordContext.AddPreposition, "ToNetworkObjectWithCollective")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkObjectWithCollective")]
        NetworkObjectWithCollective = 22,

        /// <summary>
        /// A network object: keys built on "NetworkObject", with the suffix-2 generative key, "On"
        /// registration and an empty Ending.
        /// </summary>
        [WordContext(WordContext.NominativeCase, "NetworkObject")]
        [WordContext(WordContext.GenerativeCase, "NetworkObject2")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.RegistrationPreposition, "OnNetworkObject")]
        [WordContext(WordContext.AddPreposition, "ToNetworkObject")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkObject")]
        [WordContext(WordContext.LinkPreposition, "WithNetworkObject")]
        NetworkObject = 23,

        /// <summary>
        /// A network group: the Ending key is "NetworkGroupEnding", and the generative key is the
        /// plural "NetworkGroups" rather than a suffixed copy.
        /// </summary>
        [WordContext(WordContext.Ending, "NetworkGroupEnding")]
        [WordContext(WordContext.AddPreposition, "ToNetworkGroup")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkGroup")]
        [WordContext(WordContext.LinkPreposition, "WithNetworkGroup")]
        [WordContext(WordContext.NominativeCase, "NetworkGroup")]
        [WordContext(WordContext.GenerativeCase, "NetworkGroups")]
        [WordContext(WordContext.RegistrationPreposition, "InNetworkGroup")]
        NetworkGroup = 24,

        /// <summary>
        /// A network group with an identifier: the generative key puts the plural inside the name,
        /// "NetworkGroupsWithIdentifier", and the Ending key is non-empty.
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "NetworkGroupsWithIdentifier")]
        [WordContext(WordContext.LinkPreposition, "WithNetworkGroupWithIdentifier")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkGroupWithIdentifier")]
        [WordContext(WordContext.Ending, "NetworkGroupWithIdentifierEnding")]
        [WordContext(WordContext.NominativeCase, "NetworkGroupWithIdentifier")]
        [WordContext(WordContext.RegistrationPreposition, "InNetworkGroupWithIdentifier")]
        [WordContext(WordContext.AddPreposition, "ToNetworkGroupWithIdentifier")]
        NetworkGroupWithIdentifier = 25,

        /// <summary>
        /// A user list: the generative key adds the suffix 2, registration uses "In", and the
        /// Ending key is empty.
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToUserList")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "UserList2")]
        [WordContext(WordContext.NominativeCase, "UserList")]
        [WordContext(WordContext.RegistrationPreposition, "InUserList")]
        [WordContext(WordContext.LinkPreposition, "WithUserList")]
        [WordContext(WordContext.GeneralPreposition, "ForUserList")]
        UserList = 26,

        /// <summary>
        /// User aliases: the registration key "ForUserAliases" equals the general key, and a
        /// non-empty Ending key is set.
        /// </summary>
        [WordContext(WordContext.LinkPreposition, "WithUserAliases")]
        [WordContext(WordContext.NominativeCase, "UserAliases")]
        [WordContext(WordContext.AddPreposition, "ToUserAliases")]
        [WordContext(WordContext.Ending, "UserAliasesEnding")]
        [WordContext(WordContext.GeneralPreposition, "ForUserAliases")]
        [WordContext(WordContext.GenerativeCase, "UserAliases2")]
        [WordContext(WordContext.RegistrationPreposition, "ForUserAliases")]
        UserAliases = 27,

        /// <summary>
        /// Network nodes as a group: its keys stay distinct from NetworkNode's, with a non-empty
        /// Ending key "NetworkNodesEnding".
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "NetworkNodes2")]
        [WordContext(WordContext.Ending, "NetworkNodesEnding")]
        [WordContext(WordContext.GeneralPreposition, "ForNetworkNodes")]
        [WordContext(WordContext.NominativeCase, "NetworkNodes")]
        [WordContext(WordContext.RegistrationPreposition, "OnNetworkNodes")]
        [WordContext(WordContext.AddPreposition, "ToNetworkNodes")]
        [WordContext(WordContext.LinkPreposition, "WithNetworkNodes")]
        NetworkNodes = 28,

        /// <summary>
        /// A network: its keys are built on "Network", with an "In" registration key and the Ending
        /// key "NetworkEnding".
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "Network2")]
        [WordContext(WordContext.NominativeCase, "Network")]
        [WordContext(WordContext.RegistrationPreposition, "InNetwork")]
        [WordContext(WordContext.LinkPreposition, "WithNetwork")]
        [WordContext(WordContext.GeneralPreposition, "ForNetwork")]
        [WordContext(WordContext.Ending, "NetworkEnding")]
        [WordContext(WordContext.AddPreposition, "ToNetwork")]
        Network = 29,

        /// <summary>
        /// Tunneling: the registration, add and general contexts all map to the same key
        /// "ForTunneling"; only the link key uses "With".
        /// </summary>
        [WordContext(WordContext.GenerativeCase, "Tunneling2")]
        [WordContext(WordContext.NominativeCase, "Tunneling")]
        [WordContext(WordContext.RegistrationPreposition, "ForTunneling")]
        [WordContext(WordContext.AddPreposition, "ForTunneling")]
        [WordContext(WordContext.LinkPreposition, "WithTunneling")]
        [WordContext(WordContext.GeneralPreposition, "ForTunneling")]
        [WordContext(WordContext.Ending, "TunnelingEnding")]
        Tunneling = 30,

        /// <summary>
        /// An IP address list: same key pattern as UserList, with an "In" registration key and an
        /// empty Ending key.
        /// </summary>
        [WordContext(WordContext.RegistrationPreposition, "InIPAddressList")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "IPAddressList2")]
        [WordContext(WordContext.NominativeCase, "IPAddressList")]
        [WordContext(WordContext.AddPreposition, "ToIPAddressList")]
        [WordContext(WordContext.LinkPreposition, "WithIPAddressList")]
        [WordContext(WordContext.GeneralPreposition, "ForIPAddressList")]
        IpAddrList = 31,

        /// <summary>
        /// An interserver channel: keys built on "InterserverChannel", a suffix-2 generative key
        /// and an empty Ending key.
        /// </summary>
        [WordContext(WordContext.RegistrationPreposition, "InInterserverChannel")]
        [WordContext(WordContext.Ending, "")]
        [WordContext(WordContext.GenerativeCase, "InterserverChannel2")]
        [WordContext(WordContext.NominativeCase, "InterserverChannel")]
        [WordContext(WordContext.AddPreposition, "ToInterserverChannel")]
        [WordContext(WordContext.LinkPreposition, "WithInterserverChannel")]
        [WordContext(WordContext.GeneralPreposition, "ForInterserverChannel")]
        InterserverChannel = 32,

        /// <summary>
        /// Users as a group: the registration key "ForUsers" equals the general key, and unlike
        /// User it has a non-empty Ending key.
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToUsers")]
        [WordContext(WordContext.NominativeCase, "Users")]
        [WordContext(WordContext.Ending, "UsersEnding")]
        [WordContext(WordContext.RegistrationPreposition, "ForUsers")]
        [WordContext(WordContext.GenerativeCase, "Users2")]
        [WordContext(WordContext.LinkPreposition, "WithUsers")]
        [WordContext(WordContext.GeneralPreposition, "ForUsers")]
        Users = 33,

        /// <summary>
        /// Export information: keys built on "ExportInfo", with a non-empty Ending key and an "In"
        /// registration key.
        /// </summary>
        [WordContext(WordContext.AddPreposition, "ToExportInfo")]
        [WordContext(WordContext.Ending, "ExportInfoEnding")]
        [WordContext(WordContext.LinkPreposition, "WithExportInfo")]
        [WordContext(WordContext.GeneralPreposition, "ForExportInfo")]
        [WordContext(WordContext.GenerativeCase, "ExportInfo2")]
        [WordContext(WordContext.RegistrationPreposition, "InExportInfo")]
        [WordContext(WordContext.NominativeCase, "ExportInfo")]
        ExportInfo = 34,

        /// <summary>
        /// Import information, the last member at value 35: it mirrors ExportInfo, with all seven
        /// contexts mapped to keys built on "ImportInfo".
        /// </summary>
        [WordContext(WordContext.NominativeCase, "ImportInfo")]
        [WordContext(WordContext.AddPreposition, "ToImportInfo")]
        [WordContext(WordContext.RegistrationPreposition, "InImportInfo")]
        [WordContext(WordContext.GenerativeCase, "ImportInfo2")]
        [WordContext(WordContext.LinkPreposition, "WithImportInfo")]
        [WordContext(WordContext.GeneralPreposition, "ForImportInfo")]
        [WordContext(WordContext.Ending, "ImportInfoEnding")]
        ImportInfo = 35
    }
}
