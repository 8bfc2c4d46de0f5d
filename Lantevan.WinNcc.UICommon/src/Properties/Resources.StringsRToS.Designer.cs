namespace Lantevan.WinNcc.UICommon.Properties {
    public partial class Resources {
        
        public static string RemainToDelete {
            get {
                return ResourceManager.GetString("RemainToDelete", resourceCulture);
            }
        }
        
        public static string RemainToDeleteFromNetworkGroup {
            get {
                return ResourceManager.GetString("RemainToDeleteFromNetworkGroup", resourceCulture);
            }
        }
        
        public static string RemainToRemoveLinks {
            get {
                return ResourceManager.GetString("RemainToRemoveLinks", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveCoordinatorsWhichAreUsedAsFirewallsOrServersIpAddresses {
            get {
                return ResourceManager.GetString("RemoveCoordinatorsWhichAreUsedAsFirewallsOrServersIpAddresses", resourceCulture);
            }
        }
        
        public static string RemovedSelectedTrustedNetwork {
            get {
                return ResourceManager.GetString("RemovedSelectedTrustedNetwork", resourceCulture);
            }
        }
        
        public static string RemovedTrustedNetwork {
            get {
                return ResourceManager.GetString("RemovedTrustedNetwork", resourceCulture);
            }
        }
        
        public static string removeFromList {
            get {
                return ResourceManager.GetString("removeFromList", resourceCulture);
            }
        }
        
        public static string RemoveLinksWithNetworkNodesInSelectedNetworkGroup {
            get {
                return ResourceManager.GetString("RemoveLinksWithNetworkNodesInSelectedNetworkGroup", resourceCulture);
            }
        }
        
        public static string RemoveRegistrationRolesDescription {
            get {
                return ResourceManager.GetString("RemoveRegistrationRolesDescription", resourceCulture);
            }
        }
        
        public static string RemoveRegistrationRolesQuestion {
            get {
                return ResourceManager.GetString("RemoveRegistrationRolesQuestion", resourceCulture);
            }
        }
        
        public static string RemoveSelectedDnsNames {
            get {
                return ResourceManager.GetString("RemoveSelectedDnsNames", resourceCulture);
            }
        }
        
        public static string RemoveSelectedDnsZones {
            get {
                return ResourceManager.GetString("RemoveSelectedDnsZones", resourceCulture);
            }
        }
        
        public static string RemoveSelectedInterServerChannels {
            get {
                return ResourceManager.GetString("RemoveSelectedInterServerChannels", resourceCulture);
            }
        }
        
        public static string RemoveSelectedRolesRegisteredInNetworkNode {
            get {
                return ResourceManager.GetString("RemoveSelectedRolesRegisteredInNetworkNode", resourceCulture);
            }
        }
        
        public static string RemoveStructureOfPreviousCreatedNetwork {
            get {
                return ResourceManager.GetString("RemoveStructureOfPreviousCreatedNetwork", resourceCulture);
            }
        }
        
        public static string RemovingConfirmation {
            get {
                return ResourceManager.GetString("RemovingConfirmation", resourceCulture);
            }
        }
        
        public static string RemovingTrustedNetwork {
            get {
                return ResourceManager.GetString("RemovingTrustedNetwork", resourceCulture);
            }
        }
        
        public static string RemovingTrustedNetworkInProgress {
            get {
                return ResourceManager.GetString("RemovingTrustedNetworkInProgress", resourceCulture);
            }
        }
        
        public static string RenameUserIfUserIsSingleOnNetworkNode {
            get {
                return ResourceManager.GetString("RenameUserIfUserIsSingleOnNetworkNode", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string ReplaceErrorWindowTitle {
            get {
                return ResourceManager.GetString("ReplaceErrorWindowTitle", resourceCulture);
            }
        }
        
        public static string requestCantBeEqualNull {
            get {
                return ResourceManager.GetString("requestCantBeEqualNull", resourceCulture);
            }
        }
        
        public static string reset {
            get {
                return ResourceManager.GetString("reset", resourceCulture);
            }
        }
        
        public static string ResolveConflictsAndCompleteData {
            get {
                return ResourceManager.GetString("ResolveConflictsAndCompleteData", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeCreatingDictionaries {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeCreatingDictionaries", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeCreatingDictionaries2 {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeCreatingDictionaries2", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeCreatingDictionaries3 {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeCreatingDictionaries3", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeImoptingData {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeImoptingData", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeImportingData {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeImportingData", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeSendingDictionaries {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeSendingDictionaries", resourceCulture);
            }
        }
        
        public static string ResolveConflictsBeforeSendingDictionaries2 {
            get {
                return ResourceManager.GetString("ResolveConflictsBeforeSendingDictionaries2", resourceCulture);
            }
        }
        
        public static string RestartComputerAfterUpdating {
            get {
                return ResourceManager.GetString("RestartComputerAfterUpdating", resourceCulture);
            }
        }
        
        public static string RoleCanBeAddedOnlyOn {
            get {
                return ResourceManager.GetString("RoleCanBeAddedOnlyOn", resourceCulture);
            }
        }
        
        public static string RoleProperties {
            get {
                return ResourceManager.GetString("RoleProperties", resourceCulture);
            }
        }
        
        public static string Roles {
            get {
                return ResourceManager.GetString("Roles", resourceCulture);
            }
        }
        
        public static string Roles2 {
            get {
                return ResourceManager.GetString("Roles2", resourceCulture);
            }
        }
        
        public static string RolesAvailableForRegistrationAtNode {
            get {
                return ResourceManager.GetString("RolesAvailableForRegistrationAtNode", resourceCulture);
            }
        }
        
        public static string RolesCantBeAddedOnClients {
            get {
                return ResourceManager.GetString("RolesCantBeAddedOnClients", resourceCulture);
            }
        }
        
        public static string RolesCantBeAddedToCoordinators {
            get {
                return ResourceManager.GetString("RolesCantBeAddedToCoordinators", resourceCulture);
            }
        }
        
        public static string RolesOfClient {
            get {
                return ResourceManager.GetString("RolesOfClient", resourceCulture);
            }
        }
        
        public static string RolesOfEndpoint {
            get {
                return ResourceManager.GetString("RolesOfEndpoint", resourceCulture);
            }
        }
        
        public static string RolesOfNodes {
            get {
                return ResourceManager.GetString("RolesOfNodes", resourceCulture);
            }
        }
        
        public static string RolesThatYouCanAddNodeNotFound {
            get {
                return ResourceManager.GetString("RolesThatYouCanAddNodeNotFound", resourceCulture);
            }
        }
        
        public static string RolesToReplaceWithNotFound {
            get {
                return ResourceManager.GetString("RolesToReplaceWithNotFound", resourceCulture);
            }
        }
        
        public static string RolesWhichCanBeAddedOnCreatedCoordinators {
            get {
                return ResourceManager.GetString("RolesWhichCanBeAddedOnCreatedCoordinators", resourceCulture);
            }
        }
        
        public static string RolesWhichCanBeAddedOnCreatingClients {
            get {
                return ResourceManager.GetString("RolesWhichCanBeAddedOnCreatingClients", resourceCulture);
            }
        }
        
        public static string SameDnsSegmentConstraintMessage {
            get {
                return ResourceManager.GetString("SameDnsSegmentConstraintMessage", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveChanges {
            get {
                return ResourceManager.GetString("SaveChanges", resourceCulture);
            }
        }
        
        public static string Saved {
            get {
                return ResourceManager.GetString("Saved", resourceCulture);
            }
        }
        
        public static string SaveDataToFileFilterDescription {
            get {
                return ResourceManager.GetString("SaveDataToFileFilterDescription", resourceCulture);
            }
        }
        
        public static string SaveImportToFile {
            get {
                return ResourceManager.GetString("SaveImportToFile", resourceCulture);
            }
        }
        
        public static string SaveLicense {
            get {
                return ResourceManager.GetString("SaveLicense", resourceCulture);
            }
        }
        
        public static string SaveLicense2 {
            get {
                return ResourceManager.GetString("SaveLicense2", resourceCulture);
            }
        }
        
        public static string SaveLzhFileTypeDescription {
            get {
                return ResourceManager.GetString("SaveLzhFileTypeDescription", resourceCulture);
            }
        }
        
        public static string SaveNetworkReport {
            get {
                return ResourceManager.GetString("SaveNetworkReport", resourceCulture);
            }
        }
        
        public static string SaveOnDistributionLicenseWasUpdated {
            get {
                return ResourceManager.GetString("SaveOnDistributionLicenseWasUpdated", resourceCulture);
            }
        }
        
        public static string saveToFile {
            get {
                return ResourceManager.GetString("saveToFile", resourceCulture);
            }
        }
        
        public static string SaveToFile2 {
            get {
                return ResourceManager.GetString("SaveToFile2", resourceCulture);
            }
        }
        
        public static string SaveTxtFileTypeDescription {
            get {
                return ResourceManager.GetString("SaveTxtFileTypeDescription", resourceCulture);
            }
        }
        
        public static string SavingExportToFile {
            get {
                return ResourceManager.GetString("SavingExportToFile", resourceCulture);
            }
        }
        
        public static string SavingToFileIsRequired {
            get {
                return ResourceManager.GetString("SavingToFileIsRequired", resourceCulture);
            }
        }
        
        public static string Search {
            get {
                return ResourceManager.GetString("Search", resourceCulture);
            }
        }
        
        public static string SearchInLicense {
            get {
                return ResourceManager.GetString("SearchInLicense", resourceCulture);
            }
        }
        
        public static string SecuritySettingsSectionName {
            get {
                return ResourceManager.GetString("SecuritySettingsSectionName", resourceCulture);
            }
        }
        
        public static string SecuritySettingsSectionTitle {
            get {
                return ResourceManager.GetString("SecuritySettingsSectionTitle", resourceCulture);
            }
        }
        
        public static string seeLicenceAgreement {
            get {
                return ResourceManager.GetString("seeLicenceAgreement", resourceCulture);
            }
        }
        
        public static string Segment {
            get {
                return ResourceManager.GetString("Segment", resourceCulture);
            }
        }
        
        public static string SegmentWithNumber {
            get {
                return ResourceManager.GetString("SegmentWithNumber", resourceCulture);
            }
        }
        
        public static string Select {
            get {
                return ResourceManager.GetString("Select", resourceCulture);
            }
        }
        
        public static string SelectAnotherFile {
            get {
                return ResourceManager.GetString("SelectAnotherFile", resourceCulture);
            }
        }
        
        public static string SelectAnotherFileOrClickButtonAgain {
            get {
                return ResourceManager.GetString("SelectAnotherFileOrClickButtonAgain", resourceCulture);
            }
        }
        
        public static string SelectCoordinator {
            get {
                return ResourceManager.GetString("SelectCoordinator", resourceCulture);
            }
        }
        
        public static string SelectedAccountsWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedAccountsWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedClientsWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedClientsWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedCoordinatorsAndClientsBehindThemWillBeRemovedPermanently {
            get {
                return ResourceManager.GetString("SelectedCoordinatorsAndClientsBehindThemWillBeRemovedPermanently", resourceCulture);
            }
        }
        
        public static string SelectedCoordinatorsWillBeRemovedPermanently {
            get {
                return ResourceManager.GetString("SelectedCoordinatorsWillBeRemovedPermanently", resourceCulture);
            }
        }
        
        public static string SelectedDivisionsWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedDivisionsWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedDnsSegmentsWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedDnsSegmentsWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedFileContainsOutdatedInformation {
            get {
                return ResourceManager.GetString("SelectedFileContainsOutdatedInformation", resourceCulture);
            }
        }
        
        public static string SelectedIPAddressesAndRangesWillBeDeleted {
            get {
                return ResourceManager.GetString("SelectedIPAddressesAndRangesWillBeDeleted", resourceCulture);
            }
        }
        
        public static string SelectedMobileProviderWillBeRemoved {
            get {
                return ResourceManager.GetString("SelectedMobileProviderWillBeRemoved", resourceCulture);
            }
        }
        
        public static string SelectedNetworkGroupsWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedNetworkGroupsWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedNodesWillBeRemovedFromGroup {
            get {
                return ResourceManager.GetString("SelectedNodesWillBeRemovedFromGroup", resourceCulture);
            }
        }
        
        public static string selectedNodesWillBeRemovedFromList {
            get {
                return ResourceManager.GetString("selectedNodesWillBeRemovedFromList", resourceCulture);
            }
        }
        
        public static string SelectedParamsWillBeDeleted {
            get {
                return ResourceManager.GetString("SelectedParamsWillBeDeleted", resourceCulture);
            }
        }
        
        public static string SelectedRolesWillBeDeleted {
            get {
                return ResourceManager.GetString("SelectedRolesWillBeDeleted", resourceCulture);
            }
        }
        
        public static string SelectedServerConnectionParamsWillBeRemoved {
            get {
                return ResourceManager.GetString("SelectedServerConnectionParamsWillBeRemoved", resourceCulture);
            }
        }
        
        public static string SelectedSoftwareUpdateFileIsDeleted {
            get {
                return ResourceManager.GetString("SelectedSoftwareUpdateFileIsDeleted", resourceCulture);
            }
        }
        
        public static string SelectedTemplateAttributeWillBeDeleted {
            get {
                return ResourceManager.GetString("SelectedTemplateAttributeWillBeDeleted", resourceCulture);
            }
        }
        
        public static string SelectedTemplatesWillBeAppliedToChosenNetworkNodes {
            get {
                return ResourceManager.GetString("SelectedTemplatesWillBeAppliedToChosenNetworkNodes", resourceCulture);
            }
        }
        
        public static string SelectedTemplatesWillBeDeletedWithoutPossibilityToRestore {
            get {
                return ResourceManager.GetString("SelectedTemplatesWillBeDeletedWithoutPossibilityToRestore", resourceCulture);
            }
        }
        
        public static string SelectedTemplateWillBeAppliedToChosenNetworkNodes {
            get {
                return ResourceManager.GetString("SelectedTemplateWillBeAppliedToChosenNetworkNodes", resourceCulture);
            }
        }
        
        public static string SelectedUsersWillBeDeletedFromDivisions {
            get {
                return ResourceManager.GetString("SelectedUsersWillBeDeletedFromDivisions", resourceCulture);
            }
        }
        
        public static string SelectedUsersWillBeDeletedFromList {
            get {
                return ResourceManager.GetString("SelectedUsersWillBeDeletedFromList", resourceCulture);
            }
        }
        
        public static string SelectedUsersWillBeDeletedFromNode {
            get {
                return ResourceManager.GetString("SelectedUsersWillBeDeletedFromNode", resourceCulture);
            }
        }
        
        public static string SelectedUsersWillBePermanentlyDeleted {
            get {
                return ResourceManager.GetString("SelectedUsersWillBePermanentlyDeleted", resourceCulture);
            }
        }
        
        public static string SelectedValueAlreadyInList {
            get {
                return ResourceManager.GetString("SelectedValueAlreadyInList", resourceCulture);
            }
        }
        
        public static string SelecteUsersToBeAddedInList {
            get {
                return ResourceManager.GetString("SelecteUsersToBeAddedInList", resourceCulture);
            }
        }
        
        public static string SelectFileForSavingInternetworkInformation {
            get {
                return ResourceManager.GetString("SelectFileForSavingInternetworkInformation", resourceCulture);
            }
        }
        
        public static string SelectFolderAndFileNameInWhichWillBeSavedInternetworkInformation {
            get {
                return ResourceManager.GetString("SelectFolderAndFileNameInWhichWillBeSavedInternetworkInformation", resourceCulture);
            }
        }
        
        public static string selectGatewayCoordinatorOfYourNetwork {
            get {
                return ResourceManager.GetString("selectGatewayCoordinatorOfYourNetwork", resourceCulture);
            }
        }
        
        public static string selectIPOrIPRange {
            get {
                return ResourceManager.GetString("selectIPOrIPRange", resourceCulture);
            }
        }
        
        public static string selectNetworkNodesToAddInList {
            get {
                return ResourceManager.GetString("selectNetworkNodesToAddInList", resourceCulture);
            }
        }
        
        public static string SelectNetworkNodesToBeAddedRole {
            get {
                return ResourceManager.GetString("SelectNetworkNodesToBeAddedRole", resourceCulture);
            }
        }
        
        public static string SelectNodesForSendDictionaryAdnKeys {
            get {
                return ResourceManager.GetString("SelectNodesForSendDictionaryAdnKeys", resourceCulture);
            }
        }
        
        public static string selectNodesForWhichDictionariesHaveToBeCreated {
            get {
                return ResourceManager.GetString("selectNodesForWhichDictionariesHaveToBeCreated", resourceCulture);
            }
        }
        
        public static string SelectOtherFileWithInternetworkInformation {
            get {
                return ResourceManager.GetString("SelectOtherFileWithInternetworkInformation", resourceCulture);
            }
        }
        
        public static string SelectOwnGateCoordinatorForLinkingWithAnotherNetworkViPNet {
            get {
                return ResourceManager.GetString("SelectOwnGateCoordinatorForLinkingWithAnotherNetworkViPNet", resourceCulture);
            }
        }
        
        public static string SelectOwnGatewayCoordinatorThroughWhichTheLinkingWillBe {
            get {
                return ResourceManager.GetString("SelectOwnGatewayCoordinatorThroughWhichTheLinkingWillBe", resourceCulture);
            }
        }
        
        public static string SelectSoftwareUpdateForSendingToNodes {
            get {
                return ResourceManager.GetString("SelectSoftwareUpdateForSendingToNodes", resourceCulture);
            }
        }
        
        public static string SelectTemplatesThatApplyForNewNetworkNode {
            get {
                return ResourceManager.GetString("SelectTemplatesThatApplyForNewNetworkNode", resourceCulture);
            }
        }
        
        public static string SelectTrustedNetworks {
            get {
                return ResourceManager.GetString("SelectTrustedNetworks", resourceCulture);
            }
        }
        
        public static string SelectUserLinksOfWhichNeedBeAddedInList {
            get {
                return ResourceManager.GetString("SelectUserLinksOfWhichNeedBeAddedInList", resourceCulture);
            }
        }
        
        public static string selectUsersThatShouldBeAddedInList {
            get {
                return ResourceManager.GetString("selectUsersThatShouldBeAddedInList", resourceCulture);
            }
        }
        
        public static string Send {
            get {
                return ResourceManager.GetString("Send", resourceCulture);
            }
        }
        
        public static string SendDate {
            get {
                return ResourceManager.GetString("SendDate", resourceCulture);
            }
        }
        
        public static string SendDictionariesAndKeys {
            get {
                return ResourceManager.GetString("SendDictionariesAndKeys", resourceCulture);
            }
        }
        
        public static string SendDictionaryAndKey {
            get {
                return ResourceManager.GetString("SendDictionaryAndKey", resourceCulture);
            }
        }
        
        public static string SendDictionaryAndkeys {
            get {
                return ResourceManager.GetString("SendDictionaryAndkeys", resourceCulture);
            }
        }
        
        public static string SendDictionaryAndkeysToAllNetworkNodesInList {
            get {
                return ResourceManager.GetString("SendDictionaryAndkeysToAllNetworkNodesInList", resourceCulture);
            }
        }
        
        public static string SendDictionaryAndkeysToSelectedNetworkNodes {
            get {
                return ResourceManager.GetString("SendDictionaryAndkeysToSelectedNetworkNodes", resourceCulture);
            }
        }
        
        public static string SendDictionaryAndkeysWillBeSentTo {
            get {
                return ResourceManager.GetString("SendDictionaryAndkeysWillBeSentTo", resourceCulture);
            }
        }
        
        public static string sendDpiError {
            get {
                return ResourceManager.GetString("sendDpiError", resourceCulture);
            }
        }
        
        public static string Sended {
            get {
                return ResourceManager.GetString("Sended", resourceCulture);
            }
        }
        
        public static string SendEntireList {
            get {
                return ResourceManager.GetString("SendEntireList", resourceCulture);
            }
        }
        
        public static string SendExport {
            get {
                return ResourceManager.GetString("SendExport", resourceCulture);
            }
        }
        
        public static string SendExport2 {
            get {
                return ResourceManager.GetString("SendExport2", resourceCulture);
            }
        }
        
        public static string SendInformation {
            get {
                return ResourceManager.GetString("SendInformation", resourceCulture);
            }
        }
        
        public static string SendingDictionaries {
            get {
                return ResourceManager.GetString("SendingDictionaries", resourceCulture);
            }
        }
        
        public static string SendingDictionariesInProgress {
            get {
                return ResourceManager.GetString("SendingDictionariesInProgress", resourceCulture);
            }
        }
        
        public static string SendingDictionariesTo {
            get {
                return ResourceManager.GetString("SendingDictionariesTo", resourceCulture);
            }
        }
        
        public static string SendingDictionaryAndkeysNetworkNodesCanNotBe {
            get {
                return ResourceManager.GetString("SendingDictionaryAndkeysNetworkNodesCanNotBe", resourceCulture);
            }
        }
        
        public static string SendingExport {
            get {
                return ResourceManager.GetString("SendingExport", resourceCulture);
            }
        }
        
        public static string SendingExportInProgress {
            get {
                return ResourceManager.GetString("SendingExportInProgress", resourceCulture);
            }
        }
        
        public static string SendingSoftwareUpdate {
            get {
                return ResourceManager.GetString("SendingSoftwareUpdate", resourceCulture);
            }
        }
        
        public static string SendSelected {
            get {
                return ResourceManager.GetString("SendSelected", resourceCulture);
            }
        }
        
        public static string SendToList {
            get {
                return ResourceManager.GetString("SendToList", resourceCulture);
            }
        }
        
        public static string SendToSelected {
            get {
                return ResourceManager.GetString("SendToSelected", resourceCulture);
            }
        }
        
        public static string SendUpdatedDataToSubNetworks {
            get {
                return ResourceManager.GetString("SendUpdatedDataToSubNetworks", resourceCulture);
            }
        }
        
        public static string SentState {
            get {
                return ResourceManager.GetString("SentState", resourceCulture);
            }
        }
        
        public static string Separate {
            get {
                return ResourceManager.GetString("Separate", resourceCulture);
            }
        }
        
        public static string Server {
            get {
                return ResourceManager.GetString("Server", resourceCulture);
            }
        }
        
        public static string ServerConnectionParams {
            get {
                return ResourceManager.GetString("ServerConnectionParams", resourceCulture);
            }
        }
        
        public static string ServerConnectionParams2 {
            get {
                return ResourceManager.GetString("ServerConnectionParams2", resourceCulture);
            }
        }
        
        public static string ServerInformationMessage {
            get {
                return ResourceManager.GetString("ServerInformationMessage", resourceCulture);
            }
        }
        
        public static string ServerIPAddress {
            get {
                return ResourceManager.GetString("ServerIPAddress", resourceCulture);
            }
        }
        
        public static string Session {
            get {
                return ResourceManager.GetString("Session", resourceCulture);
            }
        }
        
        public static string SessionIsTerminated {
            get {
                return ResourceManager.GetString("SessionIsTerminated", resourceCulture);
            }
        }
        
        public static string SessionUserParameters {
            get {
                return ResourceManager.GetString("SessionUserParameters", resourceCulture);
            }
        }
        
        public static string SessionWillBeEnded {
            get {
                return ResourceManager.GetString("SessionWillBeEnded", resourceCulture);
            }
        }
        
        public static string setAlias {
            get {
                return ResourceManager.GetString("setAlias", resourceCulture);
            }
        }
        
        public static string setDNSNameOrIP {
            get {
                return ResourceManager.GetString("setDNSNameOrIP", resourceCulture);
            }
        }
        
        public static string SetLink {
            get {
                return ResourceManager.GetString("SetLink", resourceCulture);
            }
        }
        
        public static string SetLinkBetweenUsersOfLinkedNetworkNodes {
            get {
                return ResourceManager.GetString("SetLinkBetweenUsersOfLinkedNetworkNodes", resourceCulture);
            }
        }
        
        public static string SetLinksTemplate {
            get {
                return ResourceManager.GetString("SetLinksTemplate", resourceCulture);
            }
        }
        
        public static string setNewPasswordForVipnetNcc {
            get {
                return ResourceManager.GetString("setNewPasswordForVipnetNcc", resourceCulture);
            }
        }
        
        public static string SetNumberOfClientsBehindCoordinators {
            get {
                return ResourceManager.GetString("SetNumberOfClientsBehindCoordinators", resourceCulture);
            }
        }
        
        public static string SetNumberOfCoordinatorsInYourNetworkViPNet {
            get {
                return ResourceManager.GetString("SetNumberOfCoordinatorsInYourNetworkViPNet", resourceCulture);
            }
        }
        
        public static string settingInternetworkInteraction {
            get {
                return ResourceManager.GetString("settingInternetworkInteraction", resourceCulture);
            }
        }
        
        public static string SettingNetworkObjectsCreationAndDeleting {
            get {
                return ResourceManager.GetString("SettingNetworkObjectsCreationAndDeleting", resourceCulture);
            }
        }
        
        public static string SettingNetworkObjectsCreationModificationAndDeleting {
            get {
                return ResourceManager.GetString("SettingNetworkObjectsCreationModificationAndDeleting", resourceCulture);
            }
        }
        
        public static string SettingPermissionLevelInRole {
            get {
                return ResourceManager.GetString("SettingPermissionLevelInRole", resourceCulture);
            }
        }
        
        public static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }
        
        public static string SettingsOfAddressingOfClientsInExternalNetworks {
            get {
                return ResourceManager.GetString("SettingsOfAddressingOfClientsInExternalNetworks", resourceCulture);
            }
        }
        
        public static string ShowNetworkNodesWithInadequateSoftwareUpdates {
            get {
                return ResourceManager.GetString("ShowNetworkNodesWithInadequateSoftwareUpdates", resourceCulture);
            }
        }
        
        public static string showNodesForWhichDictionariesHaveCreated {
            get {
                return ResourceManager.GetString("showNodesForWhichDictionariesHaveCreated", resourceCulture);
            }
        }
        
        public static string ShowNodesWhichDictonaryAndKeysAlreadySent {
            get {
                return ResourceManager.GetString("ShowNodesWhichDictonaryAndKeysAlreadySent", resourceCulture);
            }
        }
        
        public static string ShowNodesWithInappopriateForUpdatingSoftwareUpdate {
            get {
                return ResourceManager.GetString("ShowNodesWithInappopriateForUpdatingSoftwareUpdate", resourceCulture);
            }
        }
        
        public static string ShowObjects {
            get {
                return ResourceManager.GetString("ShowObjects", resourceCulture);
            }
        }
        
        public static string SinceDate {
            get {
                return ResourceManager.GetString("SinceDate", resourceCulture);
            }
        }
        
        public static string SinceDateToDate {
            get {
                return ResourceManager.GetString("SinceDateToDate", resourceCulture);
            }
        }
        
        public static string Software {
            get {
                return ResourceManager.GetString("Software", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateArchiveIsDamaged {
            get {
                return ResourceManager.GetString("SoftwareUpdateArchiveIsDamaged", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateName {
            get {
                return ResourceManager.GetString("SoftwareUpdateName", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateProcessDescription {
            get {
                return ResourceManager.GetString("SoftwareUpdateProcessDescription", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateStatus {
            get {
                return ResourceManager.GetString("SoftwareUpdateStatus", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateStatusDate {
            get {
                return ResourceManager.GetString("SoftwareUpdateStatusDate", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateType {
            get {
                return ResourceManager.GetString("SoftwareUpdateType", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateTypeWithoutFormat {
            get {
                return ResourceManager.GetString("SoftwareUpdateTypeWithoutFormat", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateVersion {
            get {
                return ResourceManager.GetString("SoftwareUpdateVersion", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateVersionWithoutFormat {
            get {
                return ResourceManager.GetString("SoftwareUpdateVersionWithoutFormat", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateViPNetNetwork {
            get {
                return ResourceManager.GetString("SoftwareUpdateViPNetNetwork", resourceCulture);
            }
        }
        
        public static string SoftwareUpdateWasSendedOn {
            get {
                return ResourceManager.GetString("SoftwareUpdateWasSendedOn", resourceCulture);
            }
        }
        
        public static string SomeCoordinatorsFailedToRemove {
            get {
                return ResourceManager.GetString("SomeCoordinatorsFailedToRemove", resourceCulture);
            }
        }
        
        public static string SomeOfIPAddressAreAlreadyInDnsOrWinsServersList {
            get {
                return ResourceManager.GetString("SomeOfIPAddressAreAlreadyInDnsOrWinsServersList", resourceCulture);
            }
        }
        
        public static string SomeOfIPAddressWillNotBeIncludedInTunnelledList {
            get {
                return ResourceManager.GetString("SomeOfIPAddressWillNotBeIncludedInTunnelledList", resourceCulture);
            }
        }
        
        public static string SpecialPermissions {
            get {
                return ResourceManager.GetString("SpecialPermissions", resourceCulture);
            }
        }
        
        public static string SpecialSymbolIsIncorrect {
            get {
                return ResourceManager.GetString("SpecialSymbolIsIncorrect", resourceCulture);
            }
        }
        
        public static string SpecialSymbolIsNotValid {
            get {
                return ResourceManager.GetString("SpecialSymbolIsNotValid", resourceCulture);
            }
        }
        
        public static string SpecifiedIPAddressAlreadyExistsInListOrIsInRangeInputOtherIPAddress {
            get {
                return ResourceManager.GetString("SpecifiedIPAddressAlreadyExistsInListOrIsInRangeInputOtherIPAddress", resourceCulture);
            }
        }
        
        public static string SpecifiedIpAddressIsAlreadyInList {
            get {
                return ResourceManager.GetString("SpecifiedIpAddressIsAlreadyInList", resourceCulture);
            }
        }
        
        public static string SpecifiedNotValidNumberOfNetwork {
            get {
                return ResourceManager.GetString("SpecifiedNotValidNumberOfNetwork", resourceCulture);
            }
        }
        
        public static string SpecifiedNumberOfNetworkAndNumberOfYourNetworkAreTheSame {
            get {
                return ResourceManager.GetString("SpecifiedNumberOfNetworkAndNumberOfYourNetworkAreTheSame", resourceCulture);
            }
        }
    }
}
