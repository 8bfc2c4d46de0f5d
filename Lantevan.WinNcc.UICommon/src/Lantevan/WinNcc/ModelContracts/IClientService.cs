/*
 * Declares the service the UI calls for session identity and object create, modify, delete and
 * link operations. It also covers network groups, import and export, dictionaries and keys,
 * licensing, software updates, journals and lookup queries. Many changing calls return a Guid,
 * while others return void and take a request object. Lookups return DTOs, counts or lists of int
 * ids. The generic object operations accept any BaseDto subtype and come in pairs, one of which
 * adds an ActionParameter. The interface also inherits every member of ISettingsManager.
 */
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObject;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Settings;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.UICommon.ViewModels;
using Lantevan.WinNcc.Contracts.License;

namespace Lantevan.WinNcc.ModelContracts
{
    public interface IClientService : ISettingsManager
    {
        string CurrentUserName { get;}

        System.Guid SessionId { get;}

        void ApplyTemplateToNodes(TemplateApplyingRequest request);

        void CalculateChangesInImport(CalculateChangesInImportRequest request);

        /// <summary>
        /// Takes a Guid request id; many of the changing methods below, such as CreateObjects and
        /// LinkObjects, return a Guid.
        /// </summary>
        void CancelOperation(System.Guid requestId);

        /// <summary>
        /// Old and new passwords pass as byte arrays, not strings; the outcome comes back as a
        /// bool.
        /// </summary>
        bool ChangePassword(byte[] oldPassword, byte[] newPassword);

        void CheckConflicts(CheckConflictsRequest request);

        /// <summary>
        /// Returns one UsageCheckResult per int key; the keys have the same int type as the
        /// coordinator ids passed in.
        /// </summary>
        IDictionary<int, Contracts.UsageCheckResult> CheckCoordinatorsOnRemoving(IEnumerable<int> coordinatorIds);

        void CheckExistenceOfOwnNetwork();

        /// <summary>
        /// Takes the same LicenseContent and returns the same LicenseInfoAfterCheck type as
        /// GetLicenseConstraints below.
        /// </summary>
        LicenseInfoAfterCheck CheckLicense(Contracts.DataContracts.LicenseContent licenseContent);

        bool CheckLicenseConstraints(DomainModel domainModel, int networkId);

        string CheckLicenseObjectsExpiration();

        /// <summary>
        /// request defaults to null, so a caller can check server status without building a
        /// BaseRequest.
        /// </summary>
        ServerStatusDto CheckServerStatus(BaseRequest request = null);

        void ClearCache();

        void ClearLastProcessedImport(ClearLastProcessedImportRequest request);

        void ClearServerBlockForConvertation();

        void CreateDictionaries(CreateDictionariesRequest request);

        /// <summary>
        /// When omitted, operationType combines ExportOperationType.Create and SendViaMftp with
        /// bitwise OR; a caller wanting only one of them must pass it explicitly.
        /// </summary>
        System.Guid CreateExportForNetwork(NetworkExportRequest request, ExportOperationType operationType = ExportOperationType.Create | ExportOperationType.SendViaMftp);

        Contracts.FirewallSettings.BaseFirewallSettings CreateFirewallSettings(Contracts.FirewallSettings.FirewallType firewallType, Contracts.FirewallSettings.NodeType nodeType);

        void CreateInitialExportForNetwork(InitialNetworkExportRequest request);

        /// <summary>
        /// Links one CoordinatorDto to a List of them; RemoveInterserverChannels takes the same
        /// pair of arguments.
        /// </summary>
        System.Guid CreateInterserverChannels(CoordinatorDto linkFrom, List<CoordinatorDto> linkTo);

        /// <summary>
        /// This overload links one group to many nodes; the next links many groups to one node.
        /// </summary>
        System.Guid CreateLinkBetweenNetworkGroupsAndNodes(int groupId, IEnumerable<int> nodeIds);

        System.Guid CreateLinkBetweenNetworkGroupsAndNodes(IEnumerable<int> groupIds, int nodeId);

        System.Guid CreateLinksBetweenNetworkGroups(int groupFrom, IEnumerable<int> groupsTo);

        void CreateLinksFromTemplate(LinksByTemplateUserRequest request);

        void CreateNetworkStructureReport();

        /// <summary>
        /// CreateObjects, ModifyObjects and DeleteObjects each take a List of one BaseDto subtype
        /// T; the second overload of each adds an ActionParameter.
        /// </summary>
        System.Guid CreateObjects<T>(List<T> objects) where T : BaseDto;

        System.Guid CreateObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto;

        /// <summary>
        /// Like CreateObjects with an ActionParameter, plus a list of int template ids.
        /// </summary>
        System.Guid CreateObjectsWithTemplates<T>(List<T> objects, List<int> templates, ActionParameter parameters) where T : BaseDto;

        /// <summary>
        /// description defaults to null; the password is a byte array, as in ChangePassword.
        /// </summary>
        System.Guid CreateSystemUser(string userLogin, byte[] password, string description = null);

        /// <summary>
        /// Returns void, unlike the other Delete methods here, which return a Guid.
        /// </summary>
        void DeleteDnsSegment(IEnumerable<int> segmentsIds);

        /// <summary>
        /// Mirrors the link overloads above, one group to many nodes or many groups to one node,
        /// with a required deleteLinksBetweenNodes flag.
        /// </summary>
        System.Guid DeleteLinkBetweenNetworkGroupAndNodes(int groupId, IEnumerable<int> nodeIds, bool deleteLinksBetweenNodes);

        System.Guid DeleteLinkBetweenNetworkGroupAndNodes(IEnumerable<int> groupIds, int nodeId, bool deleteLinksBetweenNodes);

        System.Guid DeleteLinksBetweenNetworkGroups(int groupFrom, IEnumerable<int> groupsTo, bool deleteLinksBetweenNodes);

        System.Guid DeleteNetworkGroup(IEnumerable<int> groupIds, bool deleteLinks);

        System.Guid DeleteNodesFromGroup(int groupId, IEnumerable<int> nodeIds, bool deleteLinks);

        System.Guid DeleteNodesFromGroup(IEnumerable<int> groupIds, int nodeId, bool deleteLinks);

        System.Guid DeleteObjects<T>(List<T> objects) where T : BaseDto;

        System.Guid DeleteObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto;

        System.Guid DeleteSystemUsers(IEnumerable<string> logins);

        void DeployInitialNetwork(InitialNetworkDeploymentRequest request);

        /// <summary>
        /// timeOut defaults to 5000 when omitted. The method takes a message and a request Guid and
        /// returns a bool.
        /// </summary>
        bool EnableServerBlockForConvertation(string blockMessage, System.Guid requestId, int timeOut = 5000);

        bool EnsureCurrentUserExists();

        bool ExistsNodesForKeysAndDirectoriesSending();

        /// <summary>
        /// Takes node ids and a name filter and returns ints, so the caller gets ids back rather
        /// than DTOs.
        /// </summary>
        IEnumerable<int> FilterNetworkNodesByName(IEnumerable<int> idsOfNodes, string nameFilter);

        AppliedTaskRegistrationStatisticsDto GetAppliedTaskRegistrationStatistics(int networkId, int nodeId);

        IEnumerable<AppliedTaskDto> GetAppliedTasksCompatibleWith(TemplateNodeType templateNodeType, IEnumerable<int> appliedTaskIds, bool saveData);

        IEnumerable<EventParticipantDto> GetAuditJournalParticipants(int actionRecordId);

        IEnumerable<AuditJournalDto> GetAuditJournals();

        /// <summary>
        /// networkNumber is nullable, so a caller can pass null instead of a number.
        /// </summary>
        LicenseDto GetAvailableLicenseConstraints(int? networkNumber);

        IEnumerable<AppliedTaskDto> GetAvailableRolesToReplace(int appliedTaskId);

        /// <summary>
        /// Keyed by trusted network number and LoadType, the same pair VerifyImport takes.
        /// </summary>
        IEnumerable<ImportOperationDto> GetChangesInImport(int trustedNetworkNumber, LoadType loadType);

        IEnumerable<ConflictDto> GetConflicts();

        int GetCoordinatorAndEnpointCount(int networkId);

        IEnumerable<CoordinatorDto> GetCoordinatorsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        SystemUserDto GetCurrentUser();

        string GetDatabaseInstanceName();

        string GetDefaultName(DomainModel objectType);

        IEnumerable<DivisionDto> GetDivisionsLinkedUsersInOtherNetwork(int firstNetworkId, int secondNetworkId);

        int GetDnsSegmentsCount();

        /// <summary>
        /// Same parameters as GetWinsServers: a name filter, network ids and dns/wins address ids.
        /// </summary>
        IEnumerable<DnsWinsServerDto> GetDnsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds);

        IEnumerable<BaseDto> GetEntityObjectsByQuery(QueryObject query);

        IEnumerable<EnvelopeJournalDto> GetEnvelopeJournals();

        IEnumerable<FileStreamData> GetEnvelopeRecordContent(string envelopeTransportName);

        IEnumerable<NetworkNodeDto> GetExportedNodes(int trustedNetworkId);

        IEnumerable<int> GetExportedObjectsCountForNetwork(int networkId);

        IEnumerable<UserDto> GetExportedUsers(int trustedNetworkId);

        FileStreamData GetExportFile(int networkNumber);

        LicenseDto GetGeneralLicense();

        IEnumerable<NetworkGroupDto> GetGroupsWhichLinkNetworkNodes(int node1Id, int node2Id);

        System.DateTime GetInstallationDate();

        JournalDataDto GetJournalData(JournalRequest request);

        Contracts.LicenseInfoAfterCheck GetLicenseConstraints(Contracts.DataContracts.LicenseContent licenseContent);

        FileStreamDataCollection GetLicenseFile(NetworkRequest request);

        LicensePoolDto GetLicensePool();

        LicenseValidationInfo GetLicenseValidationInfo();

        /// <summary>
        /// Generic over BaseDto: the result has the same type T as the model passed in.
        /// </summary>
        T GetLocalCopy<T>(T model) where T : BaseDto;

        IEnumerable<NetworkDto> GetNetworkByOwnGatewayCoordinator(int ownGatewayCoordinatorId);

        IEnumerable<NetworkGroupDto> GetNetworkGroupsForKeysAndDirectoriesSending(bool filterGroups, string nameFilter);

        IEnumerable<NetworkGroupDto> GetNetworkGroupsForSoftwareUpdate(SoftwareUpdateType softwareUpdateType);

        IEnumerable<int> GetNetworkNodeIdsForCreateDictionaries();

        /// <summary>
        /// Takes the changed DnsSegmentDto, as GetTemplatesAffectedByDnsSegmentChange does;
        /// GetNodesUsesDnsSegments and GetTemplatesUsesDnsSegments look up by segment ids instead.
        /// </summary>
        IEnumerable<NetworkNodeDto> GetNetworkNodesAffectedByDnsSegmentChange(DnsSegmentDto segment);

        IEnumerable<int> GetNetworkNodesForPolicyManagerManagedNetworkNodesList();

        IEnumerable<NetworkNodeDto> GetNetworkNodesForSoftwareUpdate(SoftwareUpdateType softwareUpdateType);

        IEnumerable<int> GetNetworkNodesIdByTaskId(int taskId);

        /// <summary>
        /// Paged: pageNumber and pageSize select one slice of the links that match the node, the
        /// network ids and the name filter.
        /// </summary>
        IEnumerable<NetworkNodesLinkDto> GetNetworkNodesLinksByFilter(int networNodeId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);

        IEnumerable<int> GetNetworkNodesWithoutRegisteredUsers(IEnumerable<int> userIds, IEnumerable<int> networkNodeIds);

        IEnumerable<NetworkNodeDto> GetNetworkNodesWithRegistredUsers();

        NetworkStatisticsDto GetNetworkStatistics(int networkId);

        /// <summary>
        /// Returns the report as FileStreamData, while CreateNetworkStructureReport returns void,
        /// so creating and fetching the report are separate calls.
        /// </summary>
        FileStreamData GetNetworkStructureReport();
        IEnumerable<NetworkNodeDto> GetNodesRegisteredInAppliedTask(int appliedTaskId, string nodeName, int pageNumber, int pageSize);

        List<NetworkNodeDto> GetNodesUsesDnsSegments(List<int> segmentIds);

        IEnumerable<UserDto> GetNotLinkedUsersByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);

        IEnumerable<BaseDto> GetNotRegisteredTasksByNode(int networkNodeId);

        /// <summary>
        /// Takes the same QueryObject type as GetEntityObjectsByQuery and
        /// GetUncommittedObjectsCountByQuery, but returns an int count.
        /// </summary>
        int GetObjectsCountByQuery(QueryObject query);

        LicenseDto GetOwnLicense();

        NetworkDto GetOwnNetwork();

        LicenseDto GetOwnNetworkAvailableLicenseValues();

        LicenseDto GetOwnNetworkUsedLicenseValues();

        IEnumerable<NetworkNodeDto> GetSimpleNetworkNodeDtoByIds(IEnumerable<int> networkNodeIds);

        IEnumerable<UserDto> GetSimpleUserDtoByIds(IEnumerable<int> userIds);

        IEnumerable<SoftwareUpdateDto> GetSoftwareUpdatesWithoutContent();

        IEnumerable<NamedDto> GetTemplatesAffectedByDnsSegmentChange(DnsSegmentDto segment);

        List<TemplateContainerDto> GetTemplatesUsesDnsSegments(List<int> segmentIds);

        int GetUncommittedObjectsCountByQuery(QueryObject query);

        IEnumerable<UserUserLinkDto> GetUserLinksByFilter(int userId, IEnumerable<int> networkIds, string nameFilter, int pageNumber, int pageSize);

        IEnumerable<UserDto> GetUsersLinkedWithDivisionsInOtherNetwork(int firstNetworkId, int secondNetworkId);

        IEnumerable<UserUserLinkDto> GetUsersLinkedWithUserInOtherNetwork(int userId, int trustedNetworkId);

        /// <summary>
        /// divisionId and userId are nullable, so either can be omitted; results are paged by
        /// pageNumber and pageSize.
        /// </summary>
        IEnumerable<UserDivisionRegistrationDto> GetUsersRegisteredInDivision(int? divisionId, int? userId, string divisionName, string userName, int pageNumber, int pageSize);

        IEnumerable<UserDto> GetUsersRegistredOnNetworkNodes(IEnumerable<int> networkNodeIds);

        IEnumerable<DnsWinsServerDto> GetWinsServers(string nameFilter, IEnumerable<int> networkIds, IEnumerable<int> dnsWinsAddressIds);

        IEnumerable<WorkstationDto> GetWorkstationsLinkedWithNodesInOtherNetwork(int firstNetworkId, int secondNetworkId);

        bool HasNoUserLinksWithAnyOfTrustedNodes(int networkNodeId, IEnumerable<int> trustedNetworkNodeIds);

        /// <summary>
        /// Takes only a user name; CurrentUserName and SessionId have only getters, so their values
        /// come from the implementing class.
        /// </summary>
        void Initialize(string userName);

        bool IsDnsZoneIntersectsWithZoneInOtherSegments(int selfSegmentId, string zoneName);

        /// <summary>
        /// Each uniqueness check takes the object's own id along with the name, and where present
        /// the network id, and returns a bool.
        /// </summary>
        bool IsNodeOrNetworkGroupNameUniqueInNetwork(string name, int id, int networkId);

        bool IsUserAliasUniqueInNetwork(int aliasId, string aliasName);

        bool IsUserOrDivisionNameUniqueInNetwork(string name, int id, int networkId);

        /// <summary>
        /// Links one BaseDto to many NetworkObjectDto items; the second overload adds an
        /// ActionParameter, and RemoveLinks takes the same pair of arguments.
        /// </summary>
        System.Guid LinkObjects(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo);

        System.Guid LinkObjects(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo, ActionParameter parameters);

        void Logout();

        System.Guid ModifyObjects<T>(List<T> objects) where T : BaseDto;

        System.Guid ModifyObjects<T>(List<T> objects, ActionParameter parameters) where T : BaseDto;

        bool NetworkWithSameNameExists(string name);

        void NotifyAboutConvertationCompleted();

        void NotifyAboutConvertationStarted();

        void NotifyExportSaved(int networkNumber);

        bool NotProcessedImportExists(IEnumerable<int> networkIds);

        void ProcessImport(ProcessImportRequest request);

        void ProcessInitialImport(ProcessInitialImportRequest request);

        void ProcessSoftwareUpdate(SoftwareUpdateFileContainer loadSoftwareUpdateRequest);

        ProposedNetworkNodeParamsDto ProposeNetworkNodeParams(IList<int> templateIds);

        System.Guid RegisterNetworkGroupsInNode(IEnumerable<int> groupIds, int nodeId);

        System.Guid RegisterNodesInNetworkGroup(int groupId, IEnumerable<int> nodeIds);

        void RejectIncomingImport(ImportDto import);

        System.Guid RemoveInterserverChannels(CoordinatorDto linkFrom, List<CoordinatorDto> linkTo);

        System.Guid RemoveLinks(BaseDto linkFrom, IEnumerable<NetworkObjectDto> linkTo);

        /// <summary>
        /// Takes network numbers rather than ids, as GetExportFile and NotifyExportSaved do.
        /// </summary>
        void RemoveTrustedNetworks(IEnumerable<int> networkNumbers);

        void SendDictionariesAndKeysToNetworkNodes(DictionaryRequest request);

        SendDpiResponse SendDpi(SendDpiRequest request);

        void SendSoftwareUpdates(SendSoftwareUpdateRequest request);

        System.Guid UpdateAppliedTaskRegistrations(List<AppliedTaskRegistrationDto> appliedTaskRegistrationDtos);

        /// <summary>
        /// Takes the same LicenseContent as CheckLicense but returns a LicenseUpdateResult.
        /// </summary>
        LicenseUpdateResult UpdateLicense(Contracts.DataContracts.LicenseContent licenseContent);

        System.Guid UpdateLicenseConstraints(IEnumerable<LicenseDto> licenses);

        void UploadNetworkImport(NetworkInteractionData message);

        /// <summary>
        /// Returns ImportErrorDescription entries for the same network number and LoadType that
        /// GetChangesInImport takes.
        /// </summary>
        IEnumerable<ImportErrorDescription> VerifyImport(int trustedNetworkNumber, LoadType loadType);
    }
}
