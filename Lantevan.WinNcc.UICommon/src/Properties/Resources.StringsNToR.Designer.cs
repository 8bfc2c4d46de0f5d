namespace Lantevan.WinNcc.UICommon.Properties {
    public partial class Resources {
        
        public static string NetworksProperties {
            get {
                return ResourceManager.GetString("NetworksProperties", resourceCulture);
            }
        }

        public static string NetworkStructureWasChanged {
            get {
                return ResourceManager.GetString("NetworkStructureWasChanged", resourceCulture);
            }
        }

        public static string NetworkType {
            get {
                return ResourceManager.GetString("NetworkType", resourceCulture);
            }
        }

        public static string NetworkWithNumberDescription {
            get {
                return ResourceManager.GetString("NetworkWithNumberDescription", resourceCulture);
            }
        }

        public static string NewAccount {
            get {
                return ResourceManager.GetString("NewAccount", resourceCulture);
            }
        }

        public static string NewClient {
            get {
                return ResourceManager.GetString("NewClient", resourceCulture);
            }
        }

        public static string NewCoordinator {
            get {
                return ResourceManager.GetString("NewCoordinator", resourceCulture);
            }
        }

        public static string NewDivision {
            get {
                return ResourceManager.GetString("NewDivision", resourceCulture);
            }
        }

        public static string NewDnsSegment {
            get {
                return ResourceManager.GetString("NewDnsSegment", resourceCulture);
            }
        }

        public static string NewEndpoint {
            get {
                return ResourceManager.GetString("NewEndpoint", resourceCulture);
            }
        }

        public static string NewNetworkGroup {
            get {
                return ResourceManager.GetString("NewNetworkGroup", resourceCulture);
            }
        }

        public static string newPassword {
            get {
                return ResourceManager.GetString("newPassword", resourceCulture);
            }
        }

        public static string NewTemplate {
            get {
                return ResourceManager.GetString("NewTemplate", resourceCulture);
            }
        }

        public static string NewUser {
            get {
                return ResourceManager.GetString("NewUser", resourceCulture);
            }
        }

        public static string NewWorkstation {
            get {
                return ResourceManager.GetString("NewWorkstation", resourceCulture);
            }
        }

        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }

        public static string No2 {
            get {
                return ResourceManager.GetString("No2", resourceCulture);
            }
        }
        
        public static string no3 {
            get {
                return ResourceManager.GetString("no3", resourceCulture);
            }
        }
        
        public static string NoAttributesToAdd {
            get {
                return ResourceManager.GetString("NoAttributesToAdd", resourceCulture);
            }
        }
        
        public static string NoConflictsOrIncompleteDataWereFound {
            get {
                return ResourceManager.GetString("NoConflictsOrIncompleteDataWereFound", resourceCulture);
            }
        }
        
        public static string NoCoordinatorsForChannel {
            get {
                return ResourceManager.GetString("NoCoordinatorsForChannel", resourceCulture);
            }
        }
        
        public static string NodeCoordinator {
            get {
                return ResourceManager.GetString("NodeCoordinator", resourceCulture);
            }
        }
        
        public static string NodeGroups {
            get {
                return ResourceManager.GetString("NodeGroups", resourceCulture);
            }
        }
        
        public static string NodeGroups2 {
            get {
                return ResourceManager.GetString("NodeGroups2", resourceCulture);
            }
        }
        
        public static string NodeGroupsWithCoordinator {
            get {
                return ResourceManager.GetString("NodeGroupsWithCoordinator", resourceCulture);
            }
        }
        
        public static string NodeIsDeleted {
            get {
                return ResourceManager.GetString("NodeIsDeleted", resourceCulture);
            }
        }
        
        public static string NodeIsNotSelected {
            get {
                return ResourceManager.GetString("NodeIsNotSelected", resourceCulture);
            }
        }
        
        public static string NodeLinks {
            get {
                return ResourceManager.GetString("NodeLinks", resourceCulture);
            }
        }
        
        public static string NodeName {
            get {
                return ResourceManager.GetString("NodeName", resourceCulture);
            }
        }
        
        public static string NodePlural {
            get {
                return ResourceManager.GetString("NodePlural", resourceCulture);
            }
        }
        
        public static string NodePlural2 {
            get {
                return ResourceManager.GetString("NodePlural2", resourceCulture);
            }
        }
        
        public static string NodePlural3 {
            get {
                return ResourceManager.GetString("NodePlural3", resourceCulture);
            }
        }
        
        public static string NodeRoles {
            get {
                return ResourceManager.GetString("NodeRoles", resourceCulture);
            }
        }
        
        public static string nodesForWhichDictionariesHaveToBeCreatedAreNotFound {
            get {
                return ResourceManager.GetString("nodesForWhichDictionariesHaveToBeCreatedAreNotFound", resourceCulture);
            }
        }
        
        public static string NodesIncludedInNetworkGroup {
            get {
                return ResourceManager.GetString("NodesIncludedInNetworkGroup", resourceCulture);
            }
        }
        
        public static string NodesInfoWithIncompleteDataWillNotBeImported {
            get {
                return ResourceManager.GetString("NodesInfoWithIncompleteDataWillNotBeImported", resourceCulture);
            }
        }
        
        public static string NodesNaming {
            get {
                return ResourceManager.GetString("NodesNaming", resourceCulture);
            }
        }
        
        public static string NodesNotLinkedToCoordinator {
            get {
                return ResourceManager.GetString("NodesNotLinkedToCoordinator", resourceCulture);
            }
        }
        
        public static string NodesToWhichToSendDirectoriesOrKeysThatNotFound {
            get {
                return ResourceManager.GetString("NodesToWhichToSendDirectoriesOrKeysThatNotFound", resourceCulture);
            }
        }
        
        public static string NodesWhichCanAddRoleNotFound {
            get {
                return ResourceManager.GetString("NodesWhichCanAddRoleNotFound", resourceCulture);
            }
        }
        
        public static string NodeTemplateProperties {
            get {
                return ResourceManager.GetString("NodeTemplateProperties", resourceCulture);
            }
        }
        
        public static string NoDictionaryAndKeyForSent {
            get {
                return ResourceManager.GetString("NoDictionaryAndKeyForSent", resourceCulture);
            }
        }
        
        public static string NoDivisionForUser {
            get {
                return ResourceManager.GetString("NoDivisionForUser", resourceCulture);
            }
        }
        
        public static string NoExport {
            get {
                return ResourceManager.GetString("NoExport", resourceCulture);
            }
        }
        
        
        public static string NoImportForSelectedNetwork {
            get {
                return ResourceManager.GetString("NoImportForSelectedNetwork", resourceCulture);
            }
        }
        
        public static string NoIncomingImport {
            get {
                return ResourceManager.GetString("NoIncomingImport", resourceCulture);
            }
        }
        
        public static string NoInformationAboutGatewayCoordinator {
            get {
                return ResourceManager.GetString("NoInformationAboutGatewayCoordinator", resourceCulture);
            }
        }
        
        public static string NoInformationAboutNcc {
            get {
                return ResourceManager.GetString("NoInformationAboutNcc", resourceCulture);
            }
        }
        
        public static string NoInformationAboutNetworkNodes {
            get {
                return ResourceManager.GetString("NoInformationAboutNetworkNodes", resourceCulture);
            }
        }
        
        public static string NoInformationAboutRolesAddedOnNode {
            get {
                return ResourceManager.GetString("NoInformationAboutRolesAddedOnNode", resourceCulture);
            }
        }
        
        public static string NoInformationAboutRolesOfNetworkNodes {
            get {
                return ResourceManager.GetString("NoInformationAboutRolesOfNetworkNodes", resourceCulture);
            }
        }
        
        public static string NoNetworkGroups {
            get {
                return ResourceManager.GetString("NoNetworkGroups", resourceCulture);
            }
        }
        
        public static string NoNetworkInteractionInformationToBeSentToTrustedNetwork {
            get {
                return ResourceManager.GetString("NoNetworkInteractionInformationToBeSentToTrustedNetwork", resourceCulture);
            }
        }
        
        public static string noNetworkNodesForWhichDictionariesHaveToBeCreated {
            get {
                return ResourceManager.GetString("noNetworkNodesForWhichDictionariesHaveToBeCreated", resourceCulture);
            }
        }
        
        public static string NoNodesForGroup {
            get {
                return ResourceManager.GetString("NoNodesForGroup", resourceCulture);
            }
        }
        
        public static string NoNodesForUser {
            get {
                return ResourceManager.GetString("NoNodesForUser", resourceCulture);
            }
        }
        
        public static string noRawInternetworkInformationForSelectedNetwork {
            get {
                return ResourceManager.GetString("noRawInternetworkInformationForSelectedNetwork", resourceCulture);
            }
        }
        
        public static string NotAccepted {
            get {
                return ResourceManager.GetString("NotAccepted", resourceCulture);
            }
        }
        
        public static string NotAcceptedState {
            get {
                return ResourceManager.GetString("NotAcceptedState", resourceCulture);
            }
        }
        
        public static string NotConfirmedByTrustedNetwork {
            get {
                return ResourceManager.GetString("NotConfirmedByTrustedNetwork", resourceCulture);
            }
        }
        
        public static string NoTemplatesCanBeAppliedToCoordinators {
            get {
                return ResourceManager.GetString("NoTemplatesCanBeAppliedToCoordinators", resourceCulture);
            }
        }
        
        public static string NoTemplatesCanBeAppliedToEndpoint {
            get {
                return ResourceManager.GetString("NoTemplatesCanBeAppliedToEndpoint", resourceCulture);
            }
        }
        
        public static string NoTemplatesCanBeAppliedToNetworkNode {
            get {
                return ResourceManager.GetString("NoTemplatesCanBeAppliedToNetworkNode", resourceCulture);
            }
        }
        
        public static string NoTemplatesCanBeAppliedToWorkstations {
            get {
                return ResourceManager.GetString("NoTemplatesCanBeAppliedToWorkstations", resourceCulture);
            }
        }
        
        public static string NotExistObjectWhichCanBeRelated {
            get {
                return ResourceManager.GetString("NotExistObjectWhichCanBeRelated", resourceCulture);
            }
        }
        
        public static string NotFormedState {
            get {
                return ResourceManager.GetString("NotFormedState", resourceCulture);
            }
        }
        
        public static string NotLimited {
            get {
                return ResourceManager.GetString("NotLimited", resourceCulture);
            }
        }
        
        public static string NotProcessedImportsExists {
            get {
                return ResourceManager.GetString("NotProcessedImportsExists", resourceCulture);
            }
        }
        
        public static string NotSaved {
            get {
                return ResourceManager.GetString("NotSaved", resourceCulture);
            }
        }
        
        public static string NotSet {
            get {
                return ResourceManager.GetString("NotSet", resourceCulture);
            }
        }
        
        public static string NotSet2 {
            get {
                return ResourceManager.GetString("NotSet2", resourceCulture);
            }
        }
        
        public static string NoUsersForClient {
            get {
                return ResourceManager.GetString("NoUsersForClient", resourceCulture);
            }
        }
        
        public static string NoUsersToCopyLinks {
            get {
                return ResourceManager.GetString("NoUsersToCopyLinks", resourceCulture);
            }
        }
        
        public static string Number {
            get {
                return ResourceManager.GetString("Number", resourceCulture);
            }
        }
        
        public static string Number2 {
            get {
                return ResourceManager.GetString("Number2", resourceCulture);
            }
        }
        
        public static string NumberIsCoordinatorNumberBehindWhichClientIs {
            get {
                return ResourceManager.GetString("NumberIsCoordinatorNumberBehindWhichClientIs", resourceCulture);
            }
        }
        
        public static string NumberIsSerialNumberOfCoordinator {
            get {
                return ResourceManager.GetString("NumberIsSerialNumberOfCoordinator", resourceCulture);
            }
        }
        
        public static string NumberOfClientsBehindEachCoordinator {
            get {
                return ResourceManager.GetString("NumberOfClientsBehindEachCoordinator", resourceCulture);
            }
        }
        
        public static string NumberOfNodesMayBeRegisteredAsNotExceed {
            get {
                return ResourceManager.GetString("NumberOfNodesMayBeRegisteredAsNotExceed", resourceCulture);
            }
        }
        
        public static string NumberOfNumber {
            get {
                return ResourceManager.GetString("NumberOfNumber", resourceCulture);
            }
        }

        public static string objectIdentifier {
            get {
                return ResourceManager.GetString("objectIdentifier", resourceCulture);
            }
        }
        
        public static string ObjectPlural {
            get {
                return ResourceManager.GetString("ObjectPlural", resourceCulture);
            }
        }
        
        public static string ObjectPlural2 {
            get {
                return ResourceManager.GetString("ObjectPlural2", resourceCulture);
            }
        }
        
        public static string ObjectPlural3 {
            get {
                return ResourceManager.GetString("ObjectPlural3", resourceCulture);
            }
        }
        
        public static string ObjectPropertiesHaveBeenChangedByAnotherUser {
            get {
                return ResourceManager.GetString("ObjectPropertiesHaveBeenChangedByAnotherUser", resourceCulture);
            }
        }
        
        public static string ObjectsNotFound {
            get {
                return ResourceManager.GetString("ObjectsNotFound", resourceCulture);
            }
        }
        
        public static string objectType {
            get {
                return ResourceManager.GetString("objectType", resourceCulture);
            }
        }
        
        public static string ObjectWasDeletedOnServer {
            get {
                return ResourceManager.GetString("ObjectWasDeletedOnServer", resourceCulture);
            }
        }
        
        public static string ObjectWasModifiedOnServerPossibleConflictOfUpdates {
            get {
                return ResourceManager.GetString("ObjectWasModifiedOnServerPossibleConflictOfUpdates", resourceCulture);
            }
        }
        
        public static string off {
            get {
                return ResourceManager.GetString("off", resourceCulture);
            }
        }

        public static string offerLinksWithNetworkNodes {
            get {
                return ResourceManager.GetString("offerLinksWithNetworkNodes", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworkLinksWithDivisions {
            get {
                return ResourceManager.GetString("offerTrustedNetworkLinksWithDivisions", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworkLinksWithNodes {
            get {
                return ResourceManager.GetString("offerTrustedNetworkLinksWithNodes", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworkLinkWithUsers {
            get {
                return ResourceManager.GetString("offerTrustedNetworkLinkWithUsers", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworksLinksWithDivisions {
            get {
                return ResourceManager.GetString("offerTrustedNetworksLinksWithDivisions", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworksLinksWithNodes {
            get {
                return ResourceManager.GetString("offerTrustedNetworksLinksWithNodes", resourceCulture);
            }
        }
        
        public static string offerTrustedNetworksLinksWithUsers {
            get {
                return ResourceManager.GetString("offerTrustedNetworksLinksWithUsers", resourceCulture);
            }
        }

        public static string OfMyNetwork {
            get {
                return ResourceManager.GetString("OfMyNetwork", resourceCulture);
            }
        }

        public static string OfNumberBehindEveryCoordinator {
            get {
                return ResourceManager.GetString("OfNumberBehindEveryCoordinator", resourceCulture);
            }
        }

        public static string OfOneOnEachNetworkNode {
            get {
                return ResourceManager.GetString("OfOneOnEachNetworkNode", resourceCulture);
            }
        }

        public static string OfTrustedNetworks {
            get {
                return ResourceManager.GetString("OfTrustedNetworks", resourceCulture);
            }
        }

        public static string OfUsersAndDivisions {
            get {
                return ResourceManager.GetString("OfUsersAndDivisions", resourceCulture);
            }
        }

        public static string Ok {
            get {
                return ResourceManager.GetString("Ok", resourceCulture);
            }
        }

        public static string on {
            get {
                return ResourceManager.GetString("on", resourceCulture);
            }
        }

        public static string onThisClientNccServerPartMustBeDeployed {
            get {
                return ResourceManager.GetString("onThisClientNccServerPartMustBeDeployed", resourceCulture);
            }
        }

        public static string open {
            get {
                return ResourceManager.GetString("open", resourceCulture);
            }
        }

        public static string openJournal {
            get {
                return ResourceManager.GetString("openJournal", resourceCulture);
            }
        }
        
        public static string OperationExecutionTemporaryBlocked {
            get {
                return ResourceManager.GetString("OperationExecutionTemporaryBlocked", resourceCulture);
            }
        }
        
        public static string OperationFinished {
            get {
                return ResourceManager.GetString("OperationFinished", resourceCulture);
            }
        }
        
        public static string OperationFinishedWithError {
            get {
                return ResourceManager.GetString("OperationFinishedWithError", resourceCulture);
            }
        }
        
        public static string OperationIsFinished {
            get {
                return ResourceManager.GetString("OperationIsFinished", resourceCulture);
            }
        }
        
        public static string OperationJournal {
            get {
                return ResourceManager.GetString("OperationJournal", resourceCulture);
            }
        }
        
        public static string OperationSucceeded {
            get {
                return ResourceManager.GetString("OperationSucceeded", resourceCulture);
            }
        }
        
        public static string OperationTypeIsNotSet {
            get {
                return ResourceManager.GetString("OperationTypeIsNotSet", resourceCulture);
            }
        }
        
        public static string OperationWillBeExecutedOnlyOnLinksWhoseStateAllowThat {
            get {
                return ResourceManager.GetString("OperationWillBeExecutedOnlyOnLinksWhoseStateAllowThat", resourceCulture);
            }
        }
        
        public static string OptionsViPNetAdministrator {
            get {
                return ResourceManager.GetString("OptionsViPNetAdministrator", resourceCulture);
            }
        }
        
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        public static string OutcomingImport {
            get {
                return ResourceManager.GetString("OutcomingImport", resourceCulture);
            }
        }
        
        public static string OutcomingStatusDateChange {
            get {
                return ResourceManager.GetString("OutcomingStatusDateChange", resourceCulture);
            }
        }
        
        public static string OuterUsersCertificates {
            get {
                return ResourceManager.GetString("OuterUsersCertificates", resourceCulture);
            }
        }
        
        public static string Own {
            get {
                return ResourceManager.GetString("Own", resourceCulture);
            }
        }
        
        public static string OwnGatewayCoordinatorIsNotSet {
            get {
                return ResourceManager.GetString("OwnGatewayCoordinatorIsNotSet", resourceCulture);
            }
        }
        
        public static string OwnNetwork {
            get {
                return ResourceManager.GetString("OwnNetwork", resourceCulture);
            }
        }
        
        public static string OwnNetworkGateway {
            get {
                return ResourceManager.GetString("OwnNetworkGateway", resourceCulture);
            }
        }
        
        public static string OwnNetworkUsersWhichAreNotLinkedToUserGroup {
            get {
                return ResourceManager.GetString("OwnNetworkUsersWhichAreNotLinkedToUserGroup", resourceCulture);
            }
        }
        
        public static string OwnUsersParticipatingInInterNetworking {
            get {
                return ResourceManager.GetString("OwnUsersParticipatingInInterNetworking", resourceCulture);
            }
        }
        
        public static string PageDesctiption {
            get {
                return ResourceManager.GetString("PageDesctiption", resourceCulture);
            }
        }
        
        public static string Parameter {
            get {
                return ResourceManager.GetString("Parameter", resourceCulture);
            }
        }
        
        public static string ParameterNameCantBeEmpty {
            get {
                return ResourceManager.GetString("ParameterNameCantBeEmpty", resourceCulture);
            }
        }
        
        public static string parameterNameLengthExceeds {
            get {
                return ResourceManager.GetString("parameterNameLengthExceeds", resourceCulture);
            }
        }
        
        public static string Parameters {
            get {
                return ResourceManager.GetString("Parameters", resourceCulture);
            }
        }

        public static string Parameters2 {
            get {
                return ResourceManager.GetString("Parameters2", resourceCulture);
            }
        }

        public static string ParametersOfNetworkAndImportInformationWhichCanAffectAbilityToWorkOfInteraction {
            get {
                return ResourceManager.GetString("ParametersOfNetworkAndImportInformationWhichCanAffectAbilityToWorkOfInteraction", resourceCulture);
            }
        }
        
        public static string ParameterValueCantBeEmpty {
            get {
                return ResourceManager.GetString("ParameterValueCantBeEmpty", resourceCulture);
            }
        }
        
        public static string parameterValueLengthExceeds {
            get {
                return ResourceManager.GetString("parameterValueLengthExceeds", resourceCulture);
            }
        }
        
        public static string parameterValueMinLength {
            get {
                return ResourceManager.GetString("parameterValueMinLength", resourceCulture);
            }
        }
        
        public static string ParameterWithThisValueAlreadyExists {
            get {
                return ResourceManager.GetString("ParameterWithThisValueAlreadyExists", resourceCulture);
            }
        }
        
        public static string ParticipantIdentifier {
            get {
                return ResourceManager.GetString("ParticipantIdentifier", resourceCulture);
            }
        }
        
        public static string ParticipantName {
            get {
                return ResourceManager.GetString("ParticipantName", resourceCulture);
            }
        }
        
        public static string participantsOfEvent {
            get {
                return ResourceManager.GetString("participantsOfEvent", resourceCulture);
            }
        }
        
        public static string participantsOfEvent2 {
            get {
                return ResourceManager.GetString("participantsOfEvent2", resourceCulture);
            }
        }
        
        public static string password {
            get {
                return ResourceManager.GetString("password", resourceCulture);
            }
        }
        
        public static string PasswordCantBeEmpty {
            get {
                return ResourceManager.GetString("PasswordCantBeEmpty", resourceCulture);
            }
        }
        
        public static string PasswordChange {
            get {
                return ResourceManager.GetString("PasswordChange", resourceCulture);
            }
        }
        
        public static string PasswordChangeDate {
            get {
                return ResourceManager.GetString("PasswordChangeDate", resourceCulture);
            }
        }
        
        public static string PasswordLengthMustBeBetween8And32Symbols {
            get {
                return ResourceManager.GetString("PasswordLengthMustBeBetween8And32Symbols", resourceCulture);
            }
        }
        
        public static string PasswordMustContainFrom6To32Symbols {
            get {
                return ResourceManager.GetString("PasswordMustContainFrom6To32Symbols", resourceCulture);
            }
        }
        
        public static string PasswordsDontEqual {
            get {
                return ResourceManager.GetString("PasswordsDontEqual", resourceCulture);
            }
        }
        
        public static string Permissions {
            get {
                return ResourceManager.GetString("Permissions", resourceCulture);
            }
        }
        
        public static string phone {
            get {
                return ResourceManager.GetString("phone", resourceCulture);
            }
        }
        
        public static string PortIsIncorrect {
            get {
                return ResourceManager.GetString("PortIsIncorrect", resourceCulture);
            }
        }
        
        public static string PortIsNotSet {
            get {
                return ResourceManager.GetString("PortIsNotSet", resourceCulture);
            }
        }
        
        public static string PossibleLicenceCountExceed {
            get {
                return ResourceManager.GetString("PossibleLicenceCountExceed", resourceCulture);
            }
        }
        
        public static string PreparationForCreationNetworkViPNetCompleted {
            get {
                return ResourceManager.GetString("PreparationForCreationNetworkViPNetCompleted", resourceCulture);
            }
        }
        
        public static string PreparationForSavingExportInformationCompleted {
            get {
                return ResourceManager.GetString("PreparationForSavingExportInformationCompleted", resourceCulture);
            }
        }
        
        public static string PreparationForSoftwareUpdatingCompleted {
            get {
                return ResourceManager.GetString("PreparationForSoftwareUpdatingCompleted", resourceCulture);
            }
        }
        
        public static string print {
            get {
                return ResourceManager.GetString("print", resourceCulture);
            }
        }
        
        public static string Process {
            get {
                return ResourceManager.GetString("Process", resourceCulture);
            }
        }
        
        public static string ProcessChangeStateDictionaryAndKeys {
            get {
                return ResourceManager.GetString("ProcessChangeStateDictionaryAndKeys", resourceCulture);
            }
        }
        
        public static string ProcessCompletedUpdatingOfSoftwareWillBeCompletedAfterUpdateCompletesOnEachNetworkNode {
            get {
                return ResourceManager.GetString("ProcessCompletedUpdatingOfSoftwareWillBeCompletedAfterUpdateCompletesOnEachNetworkNode", resourceCulture);
            }
        }
        
        public static string ProcessError {
            get {
                return ResourceManager.GetString("ProcessError", resourceCulture);
            }
        }
        
        public static string Processing {
            get {
                return ResourceManager.GetString("Processing", resourceCulture);
            }
        }
        
        public static string processingInternetworkInformationOfNetwork {
            get {
                return ResourceManager.GetString("processingInternetworkInformationOfNetwork", resourceCulture);
            }
        }
        
        public static string ProcessingNetworkInfoForNetwork {
            get {
                return ResourceManager.GetString("ProcessingNetworkInfoForNetwork", resourceCulture);
            }
        }
        
        public static string processingNetworkInformation {
            get {
                return ResourceManager.GetString("processingNetworkInformation", resourceCulture);
            }
        }
        
        public static string processInternetworkInformation {
            get {
                return ResourceManager.GetString("processInternetworkInformation", resourceCulture);
            }
        }
        
        public static string ProcessInternetworkInformation2 {
            get {
                return ResourceManager.GetString("ProcessInternetworkInformation2", resourceCulture);
            }
        }
        
        public static string ProcessList {
            get {
                return ResourceManager.GetString("ProcessList", resourceCulture);
            }
        }
        
        public static string ProcessSelected {
            get {
                return ResourceManager.GetString("ProcessSelected", resourceCulture);
            }
        }
        
        public static string productNameWithVersion {
            get {
                return ResourceManager.GetString("productNameWithVersion", resourceCulture);
            }
        }
        
        public static string ProgramInteractionIsTemporaryBlockedByKca {
            get {
                return ResourceManager.GetString("ProgramInteractionIsTemporaryBlockedByKca", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string Properties2 {
            get {
                return ResourceManager.GetString("Properties2", resourceCulture);
            }
        }
        
        public static string PropertiesOfTrustedNetwork {
            get {
                return ResourceManager.GetString("PropertiesOfTrustedNetwork", resourceCulture);
            }
        }
        
        public static string ProposedByTrustedNetwork {
            get {
                return ResourceManager.GetString("ProposedByTrustedNetwork", resourceCulture);
            }
        }
        
        public static string proposeLink {
            get {
                return ResourceManager.GetString("proposeLink", resourceCulture);
            }
        }
        
        public static string ProtectedNetworkViPNetIsCreated {
            get {
                return ResourceManager.GetString("ProtectedNetworkViPNetIsCreated", resourceCulture);
            }
        }
        
        public static string ProtectedNetworkViPNetWillBeRecreated {
            get {
                return ResourceManager.GetString("ProtectedNetworkViPNetWillBeRecreated", resourceCulture);
            }
        }
        
        public static string ProtectedNetworkViPNetWillBeRecreated2 {
            get {
                return ResourceManager.GetString("ProtectedNetworkViPNetWillBeRecreated2", resourceCulture);
            }
        }
        
        public static string Protocol {
            get {
                return ResourceManager.GetString("Protocol", resourceCulture);
            }
        }
        
        public static string Proxy {
            get {
                return ResourceManager.GetString("Proxy", resourceCulture);
            }
        }
        
        public static string questionRequest {
            get {
                return ResourceManager.GetString("questionRequest", resourceCulture);
            }
        }
        
        public static string range {
            get {
                return ResourceManager.GetString("range", resourceCulture);
            }
        }
        
        public static string ReadyForSending {
            get {
                return ResourceManager.GetString("ReadyForSending", resourceCulture);
            }
        }
        
        public static string ReadyToSendState {
            get {
                return ResourceManager.GetString("ReadyToSendState", resourceCulture);
            }
        }
        
        public static string ReceiveDate {
            get {
                return ResourceManager.GetString("ReceiveDate", resourceCulture);
            }
        }
        
        public static string ReceiveDate2 {
            get {
                return ResourceManager.GetString("ReceiveDate2", resourceCulture);
            }
        }
        
        public static string RecordInLicence {
            get {
                return ResourceManager.GetString("RecordInLicence", resourceCulture);
            }
        }

        public static string RecordsNotFound {
            get {
                return ResourceManager.GetString("RecordsNotFound", resourceCulture);
            }
        }

        public static string RecordsNotFound2 {
            get {
                return ResourceManager.GetString("RecordsNotFound2", resourceCulture);
            }
        }

        public static string Refresh {
            get {
                return ResourceManager.GetString("Refresh", resourceCulture);
            }
        }

        public static string RefreshProperties {
            get {
                return ResourceManager.GetString("RefreshProperties", resourceCulture);
            }
        }

        public static string registerCoordinatorInGroupOfNodes {
            get {
                return ResourceManager.GetString("registerCoordinatorInGroupOfNodes", resourceCulture);
            }
        }

        public static string registerNetworkNodeInGroupOfNodes {
            get {
                return ResourceManager.GetString("registerNetworkNodeInGroupOfNodes", resourceCulture);
            }
        }

        public static string RegisterNodeInGroup {
            get {
                return ResourceManager.GetString("RegisterNodeInGroup", resourceCulture);
            }
        }

        public static string RegisterNodeInGroups {
            get {
                return ResourceManager.GetString("RegisterNodeInGroups", resourceCulture);
            }
        }

        public static string RegisterNodesInGroup {
            get {
                return ResourceManager.GetString("RegisterNodesInGroup", resourceCulture);
            }
        }

        public static string RegisterNodesInGroupCompleted {
            get {
                return ResourceManager.GetString("RegisterNodesInGroupCompleted", resourceCulture);
            }
        }

        public static string RegisterNodesInGroupProgress {
            get {
                return ResourceManager.GetString("RegisterNodesInGroupProgress", resourceCulture);
            }
        }

        public static string RegisterUserInDivisions {
            get {
                return ResourceManager.GetString("RegisterUserInDivisions", resourceCulture);
            }
        }

        public static string RegisterUserOnNetworkNode {
            get {
                return ResourceManager.GetString("RegisterUserOnNetworkNode", resourceCulture);
            }
        }

        public static string RegisterUsersInDivision {
            get {
                return ResourceManager.GetString("RegisterUsersInDivision", resourceCulture);
            }
        }

        public static string RegisterUsersOnCoordinator {
            get {
                return ResourceManager.GetString("RegisterUsersOnCoordinator", resourceCulture);
            }
        }

        public static string RegisterUsersOnNetworkNode {
            get {
                return ResourceManager.GetString("RegisterUsersOnNetworkNode", resourceCulture);
            }
        }

        public static string RegisterUsersOnWorkstation {
            get {
                return ResourceManager.GetString("RegisterUsersOnWorkstation", resourceCulture);
            }
        }

        public static string RegistrationCenterNodeName {
            get {
                return ResourceManager.GetString("RegistrationCenterNodeName", resourceCulture);
            }
        }

        public static string registrationTemplatesInRoles {
            get {
                return ResourceManager.GetString("registrationTemplatesInRoles", resourceCulture);
            }
        }

        public static string RejectIncomingImport {
            get {
                return ResourceManager.GetString("RejectIncomingImport", resourceCulture);
            }
        }

        public static string Remained {
            get {
                return ResourceManager.GetString("Remained", resourceCulture);
            }
        }

        public static string RemainedToProcess {
            get {
                return ResourceManager.GetString("RemainedToProcess", resourceCulture);
            }
        }

        public static string RemainingToDeleteFrom {
            get {
                return ResourceManager.GetString("RemainingToDeleteFrom", resourceCulture);
            }
        }

        public static string RemainingTunnelsCount {
            get {
                return ResourceManager.GetString("RemainingTunnelsCount", resourceCulture);
            }
        }

        public static string RemainPlural {
            get {
                return ResourceManager.GetString("RemainPlural", resourceCulture);
            }
        }

        public static string RemainsToAddIn {
            get {
                return ResourceManager.GetString("RemainsToAddIn", resourceCulture);
            }
        }

        public static string RemainsToProcess {
            get {
                return ResourceManager.GetString("RemainsToProcess", resourceCulture);
            }
        }

        public static string RemainToAdd {
            get {
                return ResourceManager.GetString("RemainToAdd", resourceCulture);
            }
        }

        public static string RemainToAddLinks {
            get {
                return ResourceManager.GetString("RemainToAddLinks", resourceCulture);
            }
        }
    }
}
