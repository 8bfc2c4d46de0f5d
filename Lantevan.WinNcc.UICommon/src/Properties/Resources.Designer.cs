namespace Lantevan.WinNcc.UICommon.Properties {
    public partial class Resources {
        
        public static string Default {
            get {
                return ResourceManager.GetString("Default", resourceCulture);
            }
        }
        
        public static string Default2 {
            get {
                return ResourceManager.GetString("Default2", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string ContinueAfterUpdateNetworkLicenseWillBeDependent {
            get {
                return ResourceManager.GetString("ContinueAfterUpdateNetworkLicenseWillBeDependent", resourceCulture);
            }
        }
        
        public static string ContinueAfterUpdateNetworkLicenseWillBeMain {
            get {
                return ResourceManager.GetString("ContinueAfterUpdateNetworkLicenseWillBeMain", resourceCulture);
            }
        }
        
        public static string ContinueOnExportWillBeSentToNetwork {
            get {
                return ResourceManager.GetString("ContinueOnExportWillBeSentToNetwork", resourceCulture);
            }
        }
        
        public static string continueUnderscorePure {
            get {
                return ResourceManager.GetString("continueUnderscorePure", resourceCulture);
            }
        }
        
        public static string ConvertionNccDatabase {
            get {
                return ResourceManager.GetString("ConvertionNccDatabase", resourceCulture);
            }
        }
        
        public static string Coordinator {
            get {
                return ResourceManager.GetString("Coordinator", resourceCulture);
            }
        }
        
        public static string Coordinator3 {
            get {
                return ResourceManager.GetString("Coordinator3", resourceCulture);
            }
        }
        
        public static string CoordinatorAsFirewall {
            get {
                return ResourceManager.GetString("CoordinatorAsFirewall", resourceCulture);
            }
        }
        
        public static string CoordinatorExtranetSettings {
            get {
                return ResourceManager.GetString("CoordinatorExtranetSettings", resourceCulture);
            }
        }
        
        public static string CoordinatorForNodes {
            get {
                return ResourceManager.GetString("CoordinatorForNodes", resourceCulture);
            }
        }
        
        public static string CoordinatorNameCantBeEmpty {
            get {
                return ResourceManager.GetString("CoordinatorNameCantBeEmpty", resourceCulture);
            }
        }
        
        public static string CoordinatorNameFormat {
            get {
                return ResourceManager.GetString("CoordinatorNameFormat", resourceCulture);
            }
        }
        
        public static string CoordinatorNameLengthCantExceed50Symbols {
            get {
                return ResourceManager.GetString("CoordinatorNameLengthCantExceed50Symbols", resourceCulture);
            }
        }
        
        public static string CoordinatorPlural {
            get {
                return ResourceManager.GetString("CoordinatorPlural", resourceCulture);
            }
        }
        
        public static string CoordinatorPlural2 {
            get {
                return ResourceManager.GetString("CoordinatorPlural2", resourceCulture);
            }
        }
        
        public static string CoordinatorPlural3 {
            get {
                return ResourceManager.GetString("CoordinatorPlural3", resourceCulture);
            }
        }
        
        public static string CoordinatorProperties {
            get {
                return ResourceManager.GetString("CoordinatorProperties", resourceCulture);
            }
        }
        
        public static string CoordinatorProperties2 {
            get {
                return ResourceManager.GetString("CoordinatorProperties2", resourceCulture);
            }
        }
        
        public static string CoordinatorRoles {
            get {
                return ResourceManager.GetString("CoordinatorRoles", resourceCulture);
            }
        }
        
        public static string Coordinators {
            get {
                return ResourceManager.GetString("Coordinators", resourceCulture);
            }
        }
        
        public static string Coordinators2 {
            get {
                return ResourceManager.GetString("Coordinators2", resourceCulture);
            }
        }
        
        public static string CoordinatorsOfProtectedNetworkViPNet {
            get {
                return ResourceManager.GetString("CoordinatorsOfProtectedNetworkViPNet", resourceCulture);
            }
        }
        
        public static string coordinatorsOnly {
            get {
                return ResourceManager.GetString("coordinatorsOnly", resourceCulture);
            }
        }
        
        public static string coordinatorsWhichDontHaveInternetworkChannelWithCoordinator {
            get {
                return ResourceManager.GetString("coordinatorsWhichDontHaveInternetworkChannelWithCoordinator", resourceCulture);
            }
        }
        
        public static string CoordinatorUsers {
            get {
                return ResourceManager.GetString("CoordinatorUsers", resourceCulture);
            }
        }
        
        public static string copyright {
            get {
                return ResourceManager.GetString("copyright", resourceCulture);
            }
        }
        
        public static string copyright_v2 {
            get {
                return ResourceManager.GetString("copyright_v2", resourceCulture);
            }
        }
        
        public static string create {
            get {
                return ResourceManager.GetString("create", resourceCulture);
            }
        }
        
        public static string create2 {
            get {
                return ResourceManager.GetString("create2", resourceCulture);
            }
        }
        
        public static string create3 {
            get {
                return ResourceManager.GetString("create3", resourceCulture);
            }
        }
        
        public static string CreateCoordinatorIfNotExists {
            get {
                return ResourceManager.GetString("CreateCoordinatorIfNotExists", resourceCulture);
            }
        }
        
        public static string CreateCoordinatorIfNotExistsDescription {
            get {
                return ResourceManager.GetString("CreateCoordinatorIfNotExistsDescription", resourceCulture);
            }
        }
        
        public static string createCoordinatorInContextMenu {
            get {
                return ResourceManager.GetString("createCoordinatorInContextMenu", resourceCulture);
            }
        }
        
        public static string CreatedFileWithExportInformation {
            get {
                return ResourceManager.GetString("CreatedFileWithExportInformation", resourceCulture);
            }
        }
        
        public static string createDictionaries {
            get {
                return ResourceManager.GetString("createDictionaries", resourceCulture);
            }
        }
        
        public static string CreateDictionaries2 {
            get {
                return ResourceManager.GetString("CreateDictionaries2", resourceCulture);
            }
        }
        
        public static string CreateDictionariesOfNetworkNodes {
            get {
                return ResourceManager.GetString("CreateDictionariesOfNetworkNodes", resourceCulture);
            }
        }
        
        public static string CreatedProgress {
            get {
                return ResourceManager.GetString("CreatedProgress", resourceCulture);
            }
        }
        
        public static string CreatedReportAbortedByBackuping {
            get {
                return ResourceManager.GetString("CreatedReportAbortedByBackuping", resourceCulture);
            }
        }
        
        public static string CreatedReportAbortedByRestoring {
            get {
                return ResourceManager.GetString("CreatedReportAbortedByRestoring", resourceCulture);
            }
        }
        
        public static string createEndpointInContextMenu {
            get {
                return ResourceManager.GetString("createEndpointInContextMenu", resourceCulture);
            }
        }
        
        public static string CreateEndpointInTooBar {
            get {
                return ResourceManager.GetString("CreateEndpointInTooBar", resourceCulture);
            }
        }
        
        public static string CreateForClient {
            get {
                return ResourceManager.GetString("CreateForClient", resourceCulture);
            }
        }
        
        public static string createForCompleteList {
            get {
                return ResourceManager.GetString("createForCompleteList", resourceCulture);
            }
        }
        
        public static string CreateForCoordinator {
            get {
                return ResourceManager.GetString("CreateForCoordinator", resourceCulture);
            }
        }
        
        public static string createInternetworkInformation {
            get {
                return ResourceManager.GetString("createInternetworkInformation", resourceCulture);
            }
        }
        
        public static string createLinkBetweenDivisionAndUsers {
            get {
                return ResourceManager.GetString("createLinkBetweenDivisionAndUsers", resourceCulture);
            }
        }
        
        public static string CreateLinkBetweenGroups {
            get {
                return ResourceManager.GetString("CreateLinkBetweenGroups", resourceCulture);
            }
        }
        
        public static string createLinkBetweenNetworkNodes {
            get {
                return ResourceManager.GetString("createLinkBetweenNetworkNodes", resourceCulture);
            }
        }
        
        public static string CreateNetwork {
            get {
                return ResourceManager.GetString("CreateNetwork", resourceCulture);
            }
        }
        
        public static string CreateNewAccount {
            get {
                return ResourceManager.GetString("CreateNewAccount", resourceCulture);
            }
        }
        
        public static string createNewCoordinator {
            get {
                return ResourceManager.GetString("createNewCoordinator", resourceCulture);
            }
        }
        
        public static string createNewDivision {
            get {
                return ResourceManager.GetString("createNewDivision", resourceCulture);
            }
        }
        
        public static string CreateNewDnsSegment {
            get {
                return ResourceManager.GetString("CreateNewDnsSegment", resourceCulture);
            }
        }
        
        public static string createNewGroupOfNodes {
            get {
                return ResourceManager.GetString("createNewGroupOfNodes", resourceCulture);
            }
        }
        
        public static string CreateNewNetworkNode {
            get {
                return ResourceManager.GetString("CreateNewNetworkNode", resourceCulture);
            }
        }
        
        public static string CreateNewTemplate {
            get {
                return ResourceManager.GetString("CreateNewTemplate", resourceCulture);
            }
        }
        
        public static string createNewUser {
            get {
                return ResourceManager.GetString("createNewUser", resourceCulture);
            }
        }
        
        public static string createTemplateCopy {
            get {
                return ResourceManager.GetString("createTemplateCopy", resourceCulture);
            }
        }
        
        public static string CreatingAndDeletingObjects {
            get {
                return ResourceManager.GetString("CreatingAndDeletingObjects", resourceCulture);
            }
        }
        
        public static string CreatingAndSendingNetworkExport {
            get {
                return ResourceManager.GetString("CreatingAndSendingNetworkExport", resourceCulture);
            }
        }
        
        public static string CreatingDictionariesFor {
            get {
                return ResourceManager.GetString("CreatingDictionariesFor", resourceCulture);
            }
        }
        
        public static string CreationNetworkViPNet {
            get {
                return ResourceManager.GetString("CreationNetworkViPNet", resourceCulture);
            }
        }
        
        public static string creationObjectError {
            get {
                return ResourceManager.GetString("creationObjectError", resourceCulture);
            }
        }
        
        public static string creationOfDictionaries {
            get {
                return ResourceManager.GetString("creationOfDictionaries", resourceCulture);
            }
        }
        
        public static string CreationOfProtectedNetworkViPNet {
            get {
                return ResourceManager.GetString("CreationOfProtectedNetworkViPNet", resourceCulture);
            }
        }
        
        public static string CreationTemplateOfRegistrationInRoles {
            get {
                return ResourceManager.GetString("CreationTemplateOfRegistrationInRoles", resourceCulture);
            }
        }
        
        public static string currentPassword {
            get {
                return ResourceManager.GetString("currentPassword", resourceCulture);
            }
        }
        
        public static string DateOfChangeStatus {
            get {
                return ResourceManager.GetString("DateOfChangeStatus", resourceCulture);
            }
        }
        
        public static string DayPlural {
            get {
                return ResourceManager.GetString("DayPlural", resourceCulture);
            }
        }
        
        public static string delete {
            get {
                return ResourceManager.GetString("delete", resourceCulture);
            }
        }
        
        public static string delete2 {
            get {
                return ResourceManager.GetString("delete2", resourceCulture);
            }
        }
        
        public static string delete3 {
            get {
                return ResourceManager.GetString("delete3", resourceCulture);
            }
        }
        
        public static string delete4 {
            get {
                return ResourceManager.GetString("delete4", resourceCulture);
            }
        }
        
        public static string DeleteClient {
            get {
                return ResourceManager.GetString("DeleteClient", resourceCulture);
            }
        }
        
        public static string DeleteClients {
            get {
                return ResourceManager.GetString("DeleteClients", resourceCulture);
            }
        }
        
        public static string DeleteClients2 {
            get {
                return ResourceManager.GetString("DeleteClients2", resourceCulture);
            }
        }
        
        public static string DeleteCoordinator {
            get {
                return ResourceManager.GetString("DeleteCoordinator", resourceCulture);
            }
        }
        
        public static string DeleteCoordinators {
            get {
                return ResourceManager.GetString("DeleteCoordinators", resourceCulture);
            }
        }
        
        public static string DeleteDivision {
            get {
                return ResourceManager.GetString("DeleteDivision", resourceCulture);
            }
        }
        
        public static string DeletedNFromN {
            get {
                return ResourceManager.GetString("DeletedNFromN", resourceCulture);
            }
        }
        
        public static string DeleteDnsSegements {
            get {
                return ResourceManager.GetString("DeleteDnsSegements", resourceCulture);
            }
        }
        
        public static string DeleteDnsSegment {
            get {
                return ResourceManager.GetString("DeleteDnsSegment", resourceCulture);
            }
        }
        
        public static string DeleteFromGroup {
            get {
                return ResourceManager.GetString("DeleteFromGroup", resourceCulture);
            }
        }
        
        public static string DeleteFromGroups {
            get {
                return ResourceManager.GetString("DeleteFromGroups", resourceCulture);
            }
        }
        
        public static string DeleteFromNetworkNodesButtonContent {
            get {
                return ResourceManager.GetString("DeleteFromNetworkNodesButtonContent", resourceCulture);
            }
        }
        
        public static string DeleteGroups {
            get {
                return ResourceManager.GetString("DeleteGroups", resourceCulture);
            }
        }
        
        public static string DeleteLinkBetweenGroupAndNodes {
            get {
                return ResourceManager.GetString("DeleteLinkBetweenGroupAndNodes", resourceCulture);
            }
        }
        
        public static string DeleteLinkBetweenGroups {
            get {
                return ResourceManager.GetString("DeleteLinkBetweenGroups", resourceCulture);
            }
        }
        
        public static string DeleteLinks {
            get {
                return ResourceManager.GetString("DeleteLinks", resourceCulture);
            }
        }
        
        public static string DeleteLinksBetweenNodeAndGroups {
            get {
                return ResourceManager.GetString("DeleteLinksBetweenNodeAndGroups", resourceCulture);
            }
        }
        
        public static string DeleteLinksForRemovingNetworkGroups {
            get {
                return ResourceManager.GetString("DeleteLinksForRemovingNetworkGroups", resourceCulture);
            }
        }
        
        public static string DeleteLinksWithSelectedNetworkGroups {
            get {
                return ResourceManager.GetString("DeleteLinksWithSelectedNetworkGroups", resourceCulture);
            }
        }
        
        public static string DeleteLinksWithSelectedNetworkNodes {
            get {
                return ResourceManager.GetString("DeleteLinksWithSelectedNetworkNodes", resourceCulture);
            }
        }
        
        public static string DeleteNetworkGroup {
            get {
                return ResourceManager.GetString("DeleteNetworkGroup", resourceCulture);
            }
        }
        
        public static string DeleteNetworkNodesLinks {
            get {
                return ResourceManager.GetString("DeleteNetworkNodesLinks", resourceCulture);
            }
        }
        
        public static string DeleteRecords {
            get {
                return ResourceManager.GetString("DeleteRecords", resourceCulture);
            }
        }
        
        public static string DeleteSelectedAliases {
            get {
                return ResourceManager.GetString("DeleteSelectedAliases", resourceCulture);
            }
        }
        
        public static string DeleteSelectedIPAddresses {
            get {
                return ResourceManager.GetString("DeleteSelectedIPAddresses", resourceCulture);
            }
        }
        
        public static string DeleteSelectedLinks {
            get {
                return ResourceManager.GetString("DeleteSelectedLinks", resourceCulture);
            }
        }
        
        public static string deleteSelectedUsers {
            get {
                return ResourceManager.GetString("deleteSelectedUsers", resourceCulture);
            }
        }
        
        public static string DeleteSystemUser {
            get {
                return ResourceManager.GetString("DeleteSystemUser", resourceCulture);
            }
        }
        
        public static string DeleteTemplate {
            get {
                return ResourceManager.GetString("DeleteTemplate", resourceCulture);
            }
        }
        
        public static string DeleteTemplates {
            get {
                return ResourceManager.GetString("DeleteTemplates", resourceCulture);
            }
        }
        
        public static string DeletetingDnsSegments {
            get {
                return ResourceManager.GetString("DeletetingDnsSegments", resourceCulture);
            }
        }
        
        public static string DeletetingNetworkGroups {
            get {
                return ResourceManager.GetString("DeletetingNetworkGroups", resourceCulture);
            }
        }
        
        public static string DeleteTrustedNetwork {
            get {
                return ResourceManager.GetString("DeleteTrustedNetwork", resourceCulture);
            }
        }
        
        public static string DeleteTrustedNetwork2 {
            get {
                return ResourceManager.GetString("DeleteTrustedNetwork2", resourceCulture);
            }
        }
        
        public static string DeleteUser {
            get {
                return ResourceManager.GetString("DeleteUser", resourceCulture);
            }
        }
        
        public static string DeleteUserFromSelectedNodes {
            get {
                return ResourceManager.GetString("DeleteUserFromSelectedNodes", resourceCulture);
            }
        }
        
        public static string DeleteUsers {
            get {
                return ResourceManager.GetString("DeleteUsers", resourceCulture);
            }
        }
        
        public static string DeleteUsersWithDivisionLinks {
            get {
                return ResourceManager.GetString("DeleteUsersWithDivisionLinks", resourceCulture);
            }
        }
        
        public static string DeleteUserWithDivisionsLinks {
            get {
                return ResourceManager.GetString("DeleteUserWithDivisionsLinks", resourceCulture);
            }
        }
        
        public static string DeletingClients {
            get {
                return ResourceManager.GetString("DeletingClients", resourceCulture);
            }
        }
        
        public static string DeletingCoordinators {
            get {
                return ResourceManager.GetString("DeletingCoordinators", resourceCulture);
            }
        }
        
        public static string DeletingDivision {
            get {
                return ResourceManager.GetString("DeletingDivision", resourceCulture);
            }
        }
        
        public static string DeletingExportingUsers {
            get {
                return ResourceManager.GetString("DeletingExportingUsers", resourceCulture);
            }
        }
        
        public static string DeletingInterServerChannels {
            get {
                return ResourceManager.GetString("DeletingInterServerChannels", resourceCulture);
            }
        }
        
        public static string DeletingLinks {
            get {
                return ResourceManager.GetString("DeletingLinks", resourceCulture);
            }
        }
        
        public static string DeletingNetworkGroup {
            get {
                return ResourceManager.GetString("DeletingNetworkGroup", resourceCulture);
            }
        }
        
        public static string DeletingNetworkGroupFrom {
            get {
                return ResourceManager.GetString("DeletingNetworkGroupFrom", resourceCulture);
            }
        }
        
        public static string DeletingNetworkGroupsCompleted {
            get {
                return ResourceManager.GetString("DeletingNetworkGroupsCompleted", resourceCulture);
            }
        }
        
        public static string DeletingNodeFromGroup {
            get {
                return ResourceManager.GetString("DeletingNodeFromGroup", resourceCulture);
            }
        }
        
        public static string DeletingNodeFromGroup2 {
            get {
                return ResourceManager.GetString("DeletingNodeFromGroup2", resourceCulture);
            }
        }
        
        public static string DeletingNodeFromGroupCompleted {
            get {
                return ResourceManager.GetString("DeletingNodeFromGroupCompleted", resourceCulture);
            }
        }
        
        public static string DeletingNodeFromGroups {
            get {
                return ResourceManager.GetString("DeletingNodeFromGroups", resourceCulture);
            }
        }
        
        public static string DeletingNodesFromGroupCompleted {
            get {
                return ResourceManager.GetString("DeletingNodesFromGroupCompleted", resourceCulture);
            }
        }
        
        public static string DeletingNodesFromGroups {
            get {
                return ResourceManager.GetString("DeletingNodesFromGroups", resourceCulture);
            }
        }
        
        public static string DeletingRolesFromTemplate {
            get {
                return ResourceManager.GetString("DeletingRolesFromTemplate", resourceCulture);
            }
        }
        
        public static string DeletingTemplateOfRegistrationInRoles {
            get {
                return ResourceManager.GetString("DeletingTemplateOfRegistrationInRoles", resourceCulture);
            }
        }
        
        public static string DeletingUsers {
            get {
                return ResourceManager.GetString("DeletingUsers", resourceCulture);
            }
        }
        
        public static string DeletionProgress {
            get {
                return ResourceManager.GetString("DeletionProgress", resourceCulture);
            }
        }
        
        public static string Delivered {
            get {
                return ResourceManager.GetString("Delivered", resourceCulture);
            }
        }
        
        public static string DeliveredState {
            get {
                return ResourceManager.GetString("DeliveredState", resourceCulture);
            }
        }
        
        public static string Dependent {
            get {
                return ResourceManager.GetString("Dependent", resourceCulture);
            }
        }
        
        public static string DependentNetworkCount {
            get {
                return ResourceManager.GetString("DependentNetworkCount", resourceCulture);
            }
        }
        
        public static string DependentNetworkLicenseConstraints {
            get {
                return ResourceManager.GetString("DependentNetworkLicenseConstraints", resourceCulture);
            }
        }
        
        public static string DependentNetworkProperties {
            get {
                return ResourceManager.GetString("DependentNetworkProperties", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DictionariesAndKeysWillBeSentToSelectedNodes {
            get {
                return ResourceManager.GetString("DictionariesAndKeysWillBeSentToSelectedNodes", resourceCulture);
            }
        }
        
        public static string DictionariesAreCreatedFor {
            get {
                return ResourceManager.GetString("DictionariesAreCreatedFor", resourceCulture);
            }
        }
        
        public static string DictionariesAreCreatedForAllSelectedNodes {
            get {
                return ResourceManager.GetString("DictionariesAreCreatedForAllSelectedNodes", resourceCulture);
            }
        }
        
        public static string DictionariesAreSentTo {
            get {
                return ResourceManager.GetString("DictionariesAreSentTo", resourceCulture);
            }
        }
        
        public static string DictionariesAreSentToAllSelectedNodes {
            get {
                return ResourceManager.GetString("DictionariesAreSentToAllSelectedNodes", resourceCulture);
            }
        }
        
        public static string DictionariesCreationInProgress {
            get {
                return ResourceManager.GetString("DictionariesCreationInProgress", resourceCulture);
            }
        }
        
        public static string dictionariesWillBeCreatedForSelectedNetworkNodes {
            get {
                return ResourceManager.GetString("dictionariesWillBeCreatedForSelectedNetworkNodes", resourceCulture);
            }
        }
        
        public static string DirectoryForSavingExportIsNotExist {
            get {
                return ResourceManager.GetString("DirectoryForSavingExportIsNotExist", resourceCulture);
            }
        }
        
        public static string DiscardChanges {
            get {
                return ResourceManager.GetString("DiscardChanges", resourceCulture);
            }
        }
        
        public static string DisctionariesAndKeys {
            get {
                return ResourceManager.GetString("DisctionariesAndKeys", resourceCulture);
            }
        }
        
        public static string DisctionariesAndKeysCommandDescription {
            get {
                return ResourceManager.GetString("DisctionariesAndKeysCommandDescription", resourceCulture);
            }
        }
        
        public static string Dispatcher {
            get {
                return ResourceManager.GetString("Dispatcher", resourceCulture);
            }
        }
        
        public static string DisplayNetworksWhichDoNotRequireUpdatingNetworkInteraction {
            get {
                return ResourceManager.GetString("DisplayNetworksWhichDoNotRequireUpdatingNetworkInteraction", resourceCulture);
            }
        }
        
        public static string Distributed {
            get {
                return ResourceManager.GetString("Distributed", resourceCulture);
            }
        }
        
        public static string DistributedToNetwork {
            get {
                return ResourceManager.GetString("DistributedToNetwork", resourceCulture);
            }
        }
        
        public static string DistributeLicence2 {
            get {
                return ResourceManager.GetString("DistributeLicence2", resourceCulture);
            }
        }
        
        public static string DistributeLicense {
            get {
                return ResourceManager.GetString("DistributeLicense", resourceCulture);
            }
        }
        
        public static string DistributeLicenseDescription {
            get {
                return ResourceManager.GetString("DistributeLicenseDescription", resourceCulture);
            }
        }
        
        public static string DistributionForNetworkIsNotSetLicense {
            get {
                return ResourceManager.GetString("DistributionForNetworkIsNotSetLicense", resourceCulture);
            }
        }
        
        public static string DistributionLicenseUploaded {
            get {
                return ResourceManager.GetString("DistributionLicenseUploaded", resourceCulture);
            }
        }
        
        public static string DistributionOfLicenseConstraintsForNetworkHasBeenChanged {
            get {
                return ResourceManager.GetString("DistributionOfLicenseConstraintsForNetworkHasBeenChanged", resourceCulture);
            }
        }
        
        public static string DistributionOfLicenseConstraintsForNetworks {
            get {
                return ResourceManager.GetString("DistributionOfLicenseConstraintsForNetworks", resourceCulture);
            }
        }
        
        public static string DivisionLinks {
            get {
                return ResourceManager.GetString("DivisionLinks", resourceCulture);
            }
        }
        
        public static string DivisionLinks2 {
            get {
                return ResourceManager.GetString("DivisionLinks2", resourceCulture);
            }
        }
        
        public static string DivisionNameCantBeEmpty {
            get {
                return ResourceManager.GetString("DivisionNameCantBeEmpty", resourceCulture);
            }
        }
        
        public static string DivisionNameContainsInvalidSymbols {
            get {
                return ResourceManager.GetString("DivisionNameContainsInvalidSymbols", resourceCulture);
            }
        }
        
        public static string DivisionNameLengthCantExceed50Symbols {
            get {
                return ResourceManager.GetString("DivisionNameLengthCantExceed50Symbols", resourceCulture);
            }
        }
        
        public static string DivisionProperties {
            get {
                return ResourceManager.GetString("DivisionProperties", resourceCulture);
            }
        }
        
        public static string DivisionProperties2 {
            get {
                return ResourceManager.GetString("DivisionProperties2", resourceCulture);
            }
        }
        
        public static string Divisions {
            get {
                return ResourceManager.GetString("Divisions", resourceCulture);
            }
        }
        
        public static string Divisions2 {
            get {
                return ResourceManager.GetString("Divisions2", resourceCulture);
            }
        }
        
        public static string DivisionsAvailableForUserRegistration {
            get {
                return ResourceManager.GetString("DivisionsAvailableForUserRegistration", resourceCulture);
            }
        }
        
        public static string divisionsWhichAreNotLinkedWithUser {
            get {
                return ResourceManager.GetString("divisionsWhichAreNotLinkedWithUser", resourceCulture);
            }
        }
        
        public static string DivisionsWhichIsNotLinkedWithUser {
            get {
                return ResourceManager.GetString("DivisionsWhichIsNotLinkedWithUser", resourceCulture);
            }
        }
        
        public static string DivisionsWithUser {
            get {
                return ResourceManager.GetString("DivisionsWithUser", resourceCulture);
            }
        }
        
        public static string DnsIsNotSet {
            get {
                return ResourceManager.GetString("DnsIsNotSet", resourceCulture);
            }
        }
        
        public static string DnsName {
            get {
                return ResourceManager.GetString("DnsName", resourceCulture);
            }
        }
        
        public static string DnsNameCantBeEmpty {
            get {
                return ResourceManager.GetString("DnsNameCantBeEmpty", resourceCulture);
            }
        }
        
        public static string DnsPriorityConstraintsMessage {
            get {
                return ResourceManager.GetString("DnsPriorityConstraintsMessage", resourceCulture);
            }
        }
        
        public static string dnsSegmentChangeEffectWarning {
            get {
                return ResourceManager.GetString("dnsSegmentChangeEffectWarning", resourceCulture);
            }
        }
        
        public static string DnsSegmentCommonPropertiesSectionTitle {
            get {
                return ResourceManager.GetString("DnsSegmentCommonPropertiesSectionTitle", resourceCulture);
            }
        }
        
        public static string DnsSegmentNameCantBeEmpty {
            get {
                return ResourceManager.GetString("DnsSegmentNameCantBeEmpty", resourceCulture);
            }
        }
        
        public static string DnsSegmentNameLengthCantExceed50Symbols {
            get {
                return ResourceManager.GetString("DnsSegmentNameLengthCantExceed50Symbols", resourceCulture);
            }
        }
        
        public static string DnsSegmentProperties {
            get {
                return ResourceManager.GetString("DnsSegmentProperties", resourceCulture);
            }
        }
        
        public static string DnsSegmentPropertiesTitle {
            get {
                return ResourceManager.GetString("DnsSegmentPropertiesTitle", resourceCulture);
            }
        }
        
        public static string DnsSegments {
            get {
                return ResourceManager.GetString("DnsSegments", resourceCulture);
            }
        }
        
        public static string DnsServers {
            get {
                return ResourceManager.GetString("DnsServers", resourceCulture);
            }
        }
        
        public static string DnsServersInDnsSegmentButtonAdd {
            get {
                return ResourceManager.GetString("DnsServersInDnsSegmentButtonAdd", resourceCulture);
            }
        }
        
        public static string DnsServersOnCoordinatorDescription {
            get {
                return ResourceManager.GetString("DnsServersOnCoordinatorDescription", resourceCulture);
            }
        }
        
        public static string DnsServersOnEndpointDescription {
            get {
                return ResourceManager.GetString("DnsServersOnEndpointDescription", resourceCulture);
            }
        }
        
        public static string DnsServersOnWorkstationDescription {
            get {
                return ResourceManager.GetString("DnsServersOnWorkstationDescription", resourceCulture);
            }
        }
        
        public static string DnsServersShouldBeInSameDnsSegment {
            get {
                return ResourceManager.GetString("DnsServersShouldBeInSameDnsSegment", resourceCulture);
            }
        }
        
        public static string DnsZone {
            get {
                return ResourceManager.GetString("DnsZone", resourceCulture);
            }
        }
        
        public static string DnsZoneCantBeEmpty {
            get {
                return ResourceManager.GetString("DnsZoneCantBeEmpty", resourceCulture);
            }
        }
        
        public static string DnsZoneIntersectsWithZoneInOtherSegment {
            get {
                return ResourceManager.GetString("DnsZoneIntersectsWithZoneInOtherSegment", resourceCulture);
            }
        }
        
        public static string DnsZoneLevelCantBeHigherThanExisting {
            get {
                return ResourceManager.GetString("DnsZoneLevelCantBeHigherThanExisting", resourceCulture);
            }
        }
        
        public static string DnsZoneRequired {
            get {
                return ResourceManager.GetString("DnsZoneRequired", resourceCulture);
            }
        }
        
        public static string DnsZonesHaveBeenReplaced {
            get {
                return ResourceManager.GetString("DnsZonesHaveBeenReplaced", resourceCulture);
            }
        }
        
        public static string DnsZonesMaxCountExceeded {
            get {
                return ResourceManager.GetString("DnsZonesMaxCountExceeded", resourceCulture);
            }
        }
        
        public static string DnsZonesPropertiesSectionTitle {
            get {
                return ResourceManager.GetString("DnsZonesPropertiesSectionTitle", resourceCulture);
            }
        }
        
        public static string DomainObjectIdentifierUniquenessViolation {
            get {
                return ResourceManager.GetString("DomainObjectIdentifierUniquenessViolation", resourceCulture);
            }
        }
        
        public static string DoNotUse {
            get {
                return ResourceManager.GetString("DoNotUse", resourceCulture);
            }
        }
        
        public static string DotsInUserAlias {
            get {
                return ResourceManager.GetString("DotsInUserAlias", resourceCulture);
            }
        }
        
        public static string DownloadLicenseFileError {
            get {
                return ResourceManager.GetString("DownloadLicenseFileError", resourceCulture);
            }
        }
        
        public static string DownloadUpdateFile {
            get {
                return ResourceManager.GetString("DownloadUpdateFile", resourceCulture);
            }
        }
        
        public static string DuringImportCreation {
            get {
                return ResourceManager.GetString("DuringImportCreation", resourceCulture);
            }
        }
        
        public static string EachClientWillBeLinkedByProtectedChannelOnlyWithItsCoordinator {
            get {
                return ResourceManager.GetString("EachClientWillBeLinkedByProtectedChannelOnlyWithItsCoordinator", resourceCulture);
            }
        }
        
        public static string edit {
            get {
                return ResourceManager.GetString("edit", resourceCulture);
            }
        }
        
        public static string Edit2 {
            get {
                return ResourceManager.GetString("Edit2", resourceCulture);
            }
        }
        
        public static string Edit3 {
            get {
                return ResourceManager.GetString("Edit3", resourceCulture);
            }
        }
        
        public static string Edit4 {
            get {
                return ResourceManager.GetString("Edit4", resourceCulture);
            }
        }
        
        public static string Edit5 {
            get {
                return ResourceManager.GetString("Edit5", resourceCulture);
            }
        }
        
        public static string Edit6 {
            get {
                return ResourceManager.GetString("Edit6", resourceCulture);
            }
        }
    }
}
