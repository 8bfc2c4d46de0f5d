namespace Lantevan.WinNcc.Communication.Server.Properties {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Communication.Server.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ActionsToProcess {
            get {
                return ResourceManager.GetString("ActionsToProcess", resourceCulture);
            }
        }
        
        internal static string AddGroupWithName {
            get {
                return ResourceManager.GetString("AddGroupWithName", resourceCulture);
            }
        }
        
        internal static string addLinkWithGroup {
            get {
                return ResourceManager.GetString("addLinkWithGroup", resourceCulture);
            }
        }
        
        internal static string AddNodeWithName {
            get {
                return ResourceManager.GetString("AddNodeWithName", resourceCulture);
            }
        }
        
        internal static string AnErrorOccurredWhileBindingNccItsNetworkWithNccTrustedNetwork {
            get {
                return ResourceManager.GetString("AnErrorOccurredWhileBindingNccItsNetworkWithNccTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string AtGatewayOfInformationNoInformationAboutTimeOfFormationOfImport {
            get {
                return ResourceManager.GetString("AtGatewayOfInformationNoInformationAboutTimeOfFormationOfImport", resourceCulture);
            }
        }
        
        internal static string AtGatewayOfInformationRequiredFileNotFound {
            get {
                return ResourceManager.GetString("AtGatewayOfInformationRequiredFileNotFound", resourceCulture);
            }
        }
        
        internal static string AtGatewayOfInformationThereIsNoNetworkNodeThatIsRegisteredAsNCC {
            get {
                return ResourceManager.GetString("AtGatewayOfInformationThereIsNoNetworkNodeThatIsRegisteredAsNCC", resourceCulture);
            }
        }
        
        internal static string AutentificationFailed {
            get {
                return ResourceManager.GetString("AutentificationFailed", resourceCulture);
            }
        }
        
        internal static string CannotCreateObjectOfTypeMessage {
            get {
                return ResourceManager.GetString("CannotCreateObjectOfTypeMessage", resourceCulture);
            }
        }
        
        internal static string CannotDeleteLinkBetweenObjectsMessage {
            get {
                return ResourceManager.GetString("CannotDeleteLinkBetweenObjectsMessage", resourceCulture);
            }
        }
        
        internal static string CannotDeleteObjectOfTypeMessage {
            get {
                return ResourceManager.GetString("CannotDeleteObjectOfTypeMessage", resourceCulture);
            }
        }
        
        internal static string CanNotFindFileWithInformationOnNetworkChannel {
            get {
                return ResourceManager.GetString("CanNotFindFileWithInformationOnNetworkChannel", resourceCulture);
            }
        }
        
        internal static string CannotSetInteractionMainNetworks {
            get {
                return ResourceManager.GetString("CannotSetInteractionMainNetworks", resourceCulture);
            }
        }
        
        internal static string CannotSetInteractionSlaveNetworks {
            get {
                return ResourceManager.GetString("CannotSetInteractionSlaveNetworks", resourceCulture);
            }
        }
        
        internal static string CollectiveTypeNumberHasAnInvalidFormat {
            get {
                return ResourceManager.GetString("CollectiveTypeNumberHasAnInvalidFormat", resourceCulture);
            }
        }
        
        internal static string CommonDictionaryCreationError {
            get {
                return ResourceManager.GetString("CommonDictionaryCreationError", resourceCulture);
            }
        }
        
        internal static string ConflictsOnNetworkNode {
            get {
                return ResourceManager.GetString("ConflictsOnNetworkNode", resourceCulture);
            }
        }
        
        internal static string CouldNotFindFilesNeededToDetermineArrivalOfImports {
            get {
                return ResourceManager.GetString("CouldNotFindFilesNeededToDetermineArrivalOfImports", resourceCulture);
            }
        }
        
        internal static string CrlMonitoringServiceLoadCrlDistributionSettingFailedToFindInformationAboutSettingsSedingSosInDB {
            get {
                return ResourceManager.GetString("CrlMonitoringServiceLoadCrlDistributionSettingFailedToFindInformationAboutSettingsSedingSosInDB", resourceCulture);
            }
        }
        
        internal static string CurrentUserIsNotFoundInUserCache {
            get {
                return ResourceManager.GetString("CurrentUserIsNotFoundInUserCache", resourceCulture);
            }
        }
        
        internal static string DataOfInstallationNotFoundInDatabase {
            get {
                return ResourceManager.GetString("DataOfInstallationNotFoundInDatabase", resourceCulture);
            }
        }
        
        internal static string DayPlural {
            get {
                return ResourceManager.GetString("DayPlural", resourceCulture);
            }
        }
        
        internal static string DeleteLinkBetweenGroups {
            get {
                return ResourceManager.GetString("DeleteLinkBetweenGroups", resourceCulture);
            }
        }
        
        internal static string DeleteLinkWithNode {
            get {
                return ResourceManager.GetString("DeleteLinkWithNode", resourceCulture);
            }
        }
        
        internal static string DeletingFromGroup {
            get {
                return ResourceManager.GetString("DeletingFromGroup", resourceCulture);
            }
        }
        
        internal static string DeletingNode {
            get {
                return ResourceManager.GetString("DeletingNode", resourceCulture);
            }
        }
        
        internal static string DetectedUnauthorizedChangingOfJournalsSecurityEvents {
            get {
                return ResourceManager.GetString("DetectedUnauthorizedChangingOfJournalsSecurityEvents", resourceCulture);
            }
        }
        
        internal static string DictionaryCreationError {
            get {
                return ResourceManager.GetString("DictionaryCreationError", resourceCulture);
            }
        }
        
        internal static string DictionaryCreationImposible {
            get {
                return ResourceManager.GetString("DictionaryCreationImposible", resourceCulture);
            }
        }
        
        internal static string DivisionPrefix {
            get {
                return ResourceManager.GetString("DivisionPrefix", resourceCulture);
            }
        }
        
        internal static string DnsZoneIntersectsWithOtherSegmentZones {
            get {
                return ResourceManager.GetString("DnsZoneIntersectsWithOtherSegmentZones", resourceCulture);
            }
        }
        
        internal static string ErrorDuringRetrievingGlobalSettings {
            get {
                return ResourceManager.GetString("ErrorDuringRetrievingGlobalSettings", resourceCulture);
            }
        }
        
        internal static string ErrorDuringUpdateGlobalSettings {
            get {
                return ResourceManager.GetString("ErrorDuringUpdateGlobalSettings", resourceCulture);
            }
        }
        
        internal static string ExportCannotBeCreated {
            get {
                return ResourceManager.GetString("ExportCannotBeCreated", resourceCulture);
            }
        }
        
        internal static string ExportFileIsProcessed {
            get {
                return ResourceManager.GetString("ExportFileIsProcessed", resourceCulture);
            }
        }
        
        internal static string ExportFileIsProcessedStarted {
            get {
                return ResourceManager.GetString("ExportFileIsProcessedStarted", resourceCulture);
            }
        }
        
        internal static string ExportForNetworkCannotBeSend {
            get {
                return ResourceManager.GetString("ExportForNetworkCannotBeSend", resourceCulture);
            }
        }
        
        internal static string FailedToChangePassword {
            get {
                return ResourceManager.GetString("FailedToChangePassword", resourceCulture);
            }
        }
        
        internal static string FailedToGetNumberOfTunnels {
            get {
                return ResourceManager.GetString("FailedToGetNumberOfTunnels", resourceCulture);
            }
        }
        
        internal static string FailedToLoadLicense {
            get {
                return ResourceManager.GetString("FailedToLoadLicense", resourceCulture);
            }
        }
        
        internal static string FailedToParseCInformationOnNetworkChannel {
            get {
                return ResourceManager.GetString("FailedToParseCInformationOnNetworkChannel", resourceCulture);
            }
        }
        
        internal static string FailedToParseValueOfField {
            get {
                return ResourceManager.GetString("FailedToParseValueOfField", resourceCulture);
            }
        }
        
        internal static string FileCorruptedDataGateway {
            get {
                return ResourceManager.GetString("FileCorruptedDataGateway", resourceCulture);
            }
        }
        
        internal static string FileWithGatewayInformationIsCorruptOrIntendedForAnotherNetworkViPNet {
            get {
                return ResourceManager.GetString("FileWithGatewayInformationIsCorruptOrIntendedForAnotherNetworkViPNet", resourceCulture);
            }
        }
        
        internal static string FirewallInformationIncludesDataOnNetworkOtherThanSelected {
            get {
                return ResourceManager.GetString("FirewallInformationIncludesDataOnNetworkOtherThanSelected", resourceCulture);
            }
        }
        
        internal static string FormationOfExportFiles {
            get {
                return ResourceManager.GetString("FormationOfExportFiles", resourceCulture);
            }
        }
        
        internal static string ForNetworkFirewallIsNotInformationThatIsReadyToBeShipped {
            get {
                return ResourceManager.GetString("ForNetworkFirewallIsNotInformationThatIsReadyToBeShipped", resourceCulture);
            }
        }
        
        internal static string FoundRoleWithCode {
            get {
                return ResourceManager.GetString("FoundRoleWithCode", resourceCulture);
            }
        }
        
        internal static string FoundTrustedNetworkWithNumber {
            get {
                return ResourceManager.GetString("FoundTrustedNetworkWithNumber", resourceCulture);
            }
        }
        
        internal static string HeRequestIsNotPresentFieldPUID {
            get {
                return ResourceManager.GetString("HeRequestIsNotPresentFieldPUID", resourceCulture);
            }
        }
        
        internal static string HeRequestorCanNotBeNull {
            get {
                return ResourceManager.GetString("HeRequestorCanNotBeNull", resourceCulture);
            }
        }
        
        internal static string ImportFileNotFound {
            get {
                return ResourceManager.GetString("ImportFileNotFound", resourceCulture);
            }
        }
        
        internal static string ImpossibleProcessTheRequest {
            get {
                return ResourceManager.GetString("ImpossibleProcessTheRequest", resourceCulture);
            }
        }
        
        internal static string InDBIsNotFoundForAnalysisOfImportFilesForNetworkWithNumber {
            get {
                return ResourceManager.GetString("InDBIsNotFoundForAnalysisOfImportFilesForNetworkWithNumber", resourceCulture);
            }
        }
        
        internal static string InFirewallIsNoInformationAboutGatewayCoordinator {
            get {
                return ResourceManager.GetString("InFirewallIsNoInformationAboutGatewayCoordinator", resourceCulture);
            }
        }
        
        internal static string InformationAboutInstallationDateIsDamaged {
            get {
                return ResourceManager.GetString("InformationAboutInstallationDateIsDamaged", resourceCulture);
            }
        }
        
        internal static string InformationAboutLicensesOrNetworksIsNotFound {
            get {
                return ResourceManager.GetString("InformationAboutLicensesOrNetworksIsNotFound", resourceCulture);
            }
        }
        
        internal static string InformationCrationForNetwork {
            get {
                return ResourceManager.GetString("InformationCrationForNetwork", resourceCulture);
            }
        }
        
        internal static string InnerNetworkIdentifierHasAnInvalidFormat {
            get {
                return ResourceManager.GetString("InnerNetworkIdentifierHasAnInvalidFormat", resourceCulture);
            }
        }
        
        internal static string InNoDatabaseUserWithIDOfFieldUSID {
            get {
                return ResourceManager.GetString("InNoDatabaseUserWithIDOfFieldUSID", resourceCulture);
            }
        }
        
        internal static string InNoDatabaseWithIdentifierOfSUFieldPUID {
            get {
                return ResourceManager.GetString("InNoDatabaseWithIdentifierOfSUFieldPUID", resourceCulture);
            }
        }
        
        internal static string InputNetworkInformationContainsIncorrectData {
            get {
                return ResourceManager.GetString("InputNetworkInformationContainsIncorrectData", resourceCulture);
            }
        }
        
        internal static string InRplQueryMustBeSpecifiedUserNameInUSEROrCN {
            get {
                return ResourceManager.GetString("InRplQueryMustBeSpecifiedUserNameInUSEROrCN", resourceCulture);
            }
        }
        
        internal static string InRplRequestDoesNotSpecifyUserIDInUSID {
            get {
                return ResourceManager.GetString("InRplRequestDoesNotSpecifyUserIDInUSID", resourceCulture);
            }
        }
        
        internal static string InRplRequestMustBeSetToOneOfFieldsCNOrUSER {
            get {
                return ResourceManager.GetString("InRplRequestMustBeSetToOneOfFieldsCNOrUSER", resourceCulture);
            }
        }
        
        internal static string InRplRequestShouldBeGivenFieldCUIDOrRUID {
            get {
                return ResourceManager.GetString("InRplRequestShouldBeGivenFieldCUIDOrRUID", resourceCulture);
            }
        }
        
        internal static string InRplRequestShouldBeGivenFieldNODE {
            get {
                return ResourceManager.GetString("InRplRequestShouldBeGivenFieldNODE", resourceCulture);
            }
        }
        
        internal static string InstallationDateIsNotFound {
            get {
                return ResourceManager.GetString("InstallationDateIsNotFound", resourceCulture);
            }
        }
        
        internal static string InternetworkCommunicationAlreadyExists {
            get {
                return ResourceManager.GetString("InternetworkCommunicationAlreadyExists", resourceCulture);
            }
        }
        
        internal static string InTrustedNetworkIsNotSpecifiedNodeOnWhichNCC {
            get {
                return ResourceManager.GetString("InTrustedNetworkIsNotSpecifiedNodeOnWhichNCC", resourceCulture);
            }
        }
        
        internal static string ItIsImpossibleToFormNetworkWithExportsToRetainedLicense {
            get {
                return ResourceManager.GetString("ItIsImpossibleToFormNetworkWithExportsToRetainedLicense", resourceCulture);
            }
        }
        
        internal static string LeftPlural {
            get {
                return ResourceManager.GetString("LeftPlural", resourceCulture);
            }
        }
        
        internal static string LicenseConstraintsNotSetForGivenNetwork {
            get {
                return ResourceManager.GetString("LicenseConstraintsNotSetForGivenNetwork", resourceCulture);
            }
        }
        
        internal static string LicenseContainedInGatewayOfInformationIsDesignedToWorkWithAnEarlierVersionOfSoftwareViPNet {
            get {
                return ResourceManager.GetString("LicenseContainedInGatewayOfInformationIsDesignedToWorkWithAnEarlierVersionOfSoftwareViPNet", resourceCulture);
            }
        }
        
        internal static string LicenseExpiredUpdateLicense {
            get {
                return ResourceManager.GetString("LicenseExpiredUpdateLicense", resourceCulture);
            }
        }
        
        internal static string LicenseUpdateSucced {
            get {
                return ResourceManager.GetString("LicenseUpdateSucced", resourceCulture);
            }
        }
        
        internal static string LicenseWillExpireIn {
            get {
                return ResourceManager.GetString("LicenseWillExpireIn", resourceCulture);
            }
        }
        
        internal static string LineAtRplQueryShouldNotHaveEmptyFieldsOrValues {
            get {
                return ResourceManager.GetString("LineAtRplQueryShouldNotHaveEmptyFieldsOrValues", resourceCulture);
            }
        }
        
        internal static string LinkingError {
            get {
                return ResourceManager.GetString("LinkingError", resourceCulture);
            }
        }
        
        internal static string LinkRemoveError {
            get {
                return ResourceManager.GetString("LinkRemoveError", resourceCulture);
            }
        }
        
        internal static string MessageString {
            get {
                return ResourceManager.GetString("MessageString", resourceCulture);
            }
        }
        
        internal static string NetworkAddressHasAnInvalidFormat {
            get {
                return ResourceManager.GetString("NetworkAddressHasAnInvalidFormat", resourceCulture);
            }
        }
        
        internal static string NetworkGroupDeletionError {
            get {
                return ResourceManager.GetString("NetworkGroupDeletionError", resourceCulture);
            }
        }
        
        internal static string NetworkNodeNotRegistredOnAppliedTask {
            get {
                return ResourceManager.GetString("NetworkNodeNotRegistredOnAppliedTask", resourceCulture);
            }
        }
        
        internal static string NetworkNodeShouldBeFromOwnNetwork {
            get {
                return ResourceManager.GetString("NetworkNodeShouldBeFromOwnNetwork", resourceCulture);
            }
        }
        
        internal static string NetworkNodeWithNetworkAddressNotFound {
            get {
                return ResourceManager.GetString("NetworkNodeWithNetworkAddressNotFound", resourceCulture);
            }
        }
        
        internal static string NetworkNumberInIdentifierDoesNotCoincideWithNumberOfTheirNetwork {
            get {
                return ResourceManager.GetString("NetworkNumberInIdentifierDoesNotCoincideWithNumberOfTheirNetwork", resourceCulture);
            }
        }
        
        internal static string NetworksInteractionAlreadyExist {
            get {
                return ResourceManager.GetString("NetworksInteractionAlreadyExist", resourceCulture);
            }
        }
        
        internal static string NetworkWithNumberNotFound {
            get {
                return ResourceManager.GetString("NetworkWithNumberNotFound", resourceCulture);
            }
        }
        
        internal static string NoInformationAboutGatewayCoordinator {
            get {
                return ResourceManager.GetString("NoInformationAboutGatewayCoordinator", resourceCulture);
            }
        }
        
        internal static string NoLinkingInformationThatCanBeStoredInFile {
            get {
                return ResourceManager.GetString("NoLinkingInformationThatCanBeStoredInFile", resourceCulture);
            }
        }
        
        internal static string NoNetworkInformationToSend {
            get {
                return ResourceManager.GetString("NoNetworkInformationToSend", resourceCulture);
            }
        }
        
        internal static string NoNetworkNodeRegisteredAsNetworkControlCenter {
            get {
                return ResourceManager.GetString("NoNetworkNodeRegisteredAsNetworkControlCenter", resourceCulture);
            }
        }
        
        internal static string NotFoundClientWithNameThatIsSpecifiedInNODE {
            get {
                return ResourceManager.GetString("NotFoundClientWithNameThatIsSpecifiedInNODE", resourceCulture);
            }
        }
        
        internal static string NotFoundHandlerForRplQueryFieldACTN {
            get {
                return ResourceManager.GetString("NotFoundHandlerForRplQueryFieldACTN", resourceCulture);
            }
        }
        
        internal static string NotPossibleCreateInternetworkFileForNetwork {
            get {
                return ResourceManager.GetString("NotPossibleCreateInternetworkFileForNetwork", resourceCulture);
            }
        }
        
        internal static string NoUsersFoundWithSpecifiedIdentifierFromFieldUSID {
            get {
                return ResourceManager.GetString("NoUsersFoundWithSpecifiedIdentifierFromFieldUSID", resourceCulture);
            }
        }
        
        internal static string NoUsersOnNetworkNode {
            get {
                return ResourceManager.GetString("NoUsersOnNetworkNode", resourceCulture);
            }
        }
        
        internal static string ObjectsCannotBeLinkedMessage {
            get {
                return ResourceManager.GetString("ObjectsCannotBeLinkedMessage", resourceCulture);
            }
        }
        
        internal static string OnlineIDCanNotBeEmpty {
            get {
                return ResourceManager.GetString("OnlineIDCanNotBeEmpty", resourceCulture);
            }
        }
        
        internal static string OnlineIDHasAnInvalidFormat {
            get {
                return ResourceManager.GetString("OnlineIDHasAnInvalidFormat", resourceCulture);
            }
        }
        
        internal static string OperationProgressCountOutOfRangeMessage {
            get {
                return ResourceManager.GetString("OperationProgressCountOutOfRangeMessage", resourceCulture);
            }
        }
        
        internal static string OperationTimeoutExceedOperationWillBeCanceled {
            get {
                return ResourceManager.GetString("OperationTimeoutExceedOperationWillBeCanceled", resourceCulture);
            }
        }
        
        internal static string OwnNetworkIsNotMainForThisNetwork {
            get {
                return ResourceManager.GetString("OwnNetworkIsNotMainForThisNetwork", resourceCulture);
            }
        }
        
        internal static string OwnNetworkIsNotSlaveForThisNetwork {
            get {
                return ResourceManager.GetString("OwnNetworkIsNotSlaveForThisNetwork", resourceCulture);
            }
        }
        
        internal static string ProgressOperation {
            get {
                return ResourceManager.GetString("ProgressOperation", resourceCulture);
            }
        }
        
        internal static string RegisteredNodesInTaskCountExceededLicense {
            get {
                return ResourceManager.GetString("RegisteredNodesInTaskCountExceededLicense", resourceCulture);
            }
        }
        
        internal static string RegisterGroupInNetworkNode {
            get {
                return ResourceManager.GetString("RegisterGroupInNetworkNode", resourceCulture);
            }
        }
        
        internal static string RegisterNodeInNetworkGroupProgressText {
            get {
                return ResourceManager.GetString("RegisterNodeInNetworkGroupProgressText", resourceCulture);
            }
        }
        
        internal static string RegistrationCenterCanNotControlUnitWithRoleOfNCC {
            get {
                return ResourceManager.GetString("RegistrationCenterCanNotControlUnitWithRoleOfNCC", resourceCulture);
            }
        }
        
        internal static string RemoveTrustedNetworkServerBlockMessage {
            get {
                return ResourceManager.GetString("RemoveTrustedNetworkServerBlockMessage", resourceCulture);
            }
        }
        
        internal static string RequestIsNotPresentFieldUSID {
            get {
                return ResourceManager.GetString("RequestIsNotPresentFieldUSID", resourceCulture);
            }
        }
        
        internal static string ResetDbLockStateOperationDescription {
            get {
                return ResourceManager.GetString("ResetDbLockStateOperationDescription", resourceCulture);
            }
        }
        
        internal static string RoleExpired {
            get {
                return ResourceManager.GetString("RoleExpired", resourceCulture);
            }
        }
        
        internal static string SelectedFileContainsInformationComingInternetworking {
            get {
                return ResourceManager.GetString("SelectedFileContainsInformationComingInternetworking", resourceCulture);
            }
        }
        
        internal static string SendDpiTimeout {
            get {
                return ResourceManager.GetString("SendDpiTimeout", resourceCulture);
            }
        }
        
        internal static string SendingInformationToNetwork {
            get {
                return ResourceManager.GetString("SendingInformationToNetwork", resourceCulture);
            }
        }
        
        internal static string SpecifyUserOrNetworkNodeForRPLRequest {
            get {
                return ResourceManager.GetString("SpecifyUserOrNetworkNodeForRPLRequest", resourceCulture);
            }
        }
        
        internal static string StoringDataOnTrustedNetworkAndExportedObjects {
            get {
                return ResourceManager.GetString("StoringDataOnTrustedNetworkAndExportedObjects", resourceCulture);
            }
        }
        
        internal static string TermOfLicenseContainedInGatewayOfInformationHasExpired {
            get {
                return ResourceManager.GetString("TermOfLicenseContainedInGatewayOfInformationHasExpired", resourceCulture);
            }
        }
        
        internal static string ThereIsNoRecordInDatabaseAboutOwnNetwork {
            get {
                return ResourceManager.GetString("ThereIsNoRecordInDatabaseAboutOwnNetwork", resourceCulture);
            }
        }
        
        internal static string TimeoutExceedOperationWillBeCanceled {
            get {
                return ResourceManager.GetString("TimeoutExceedOperationWillBeCanceled", resourceCulture);
            }
        }
        
        internal static string TimeoutOfOperationOfCleaningCacheOfInternetworkInformationExceed {
            get {
                return ResourceManager.GetString("TimeoutOfOperationOfCleaningCacheOfInternetworkInformationExceed", resourceCulture);
            }
        }
        
        internal static string TimeoutOfOperationOfDistributionLicensesExceedOperationWillBeCanceled {
            get {
                return ResourceManager.GetString("TimeoutOfOperationOfDistributionLicensesExceedOperationWillBeCanceled", resourceCulture);
            }
        }
        
        internal static string TimeoutOfOperationOfExportToAnotherTrustedNetworkExceed {
            get {
                return ResourceManager.GetString("TimeoutOfOperationOfExportToAnotherTrustedNetworkExceed", resourceCulture);
            }
        }
        
        internal static string TimeoutOfSendingUpdatesToNetworkNodesExceed {
            get {
                return ResourceManager.GetString("TimeoutOfSendingUpdatesToNetworkNodesExceed", resourceCulture);
            }
        }
        
        internal static string TrustedNetworkNccNotSet {
            get {
                return ResourceManager.GetString("TrustedNetworkNccNotSet", resourceCulture);
            }
        }
        
        internal static string TrustedNetworkNotFound {
            get {
                return ResourceManager.GetString("TrustedNetworkNotFound", resourceCulture);
            }
        }
        
        internal static string TypeOfResultObjectsNotSpecified {
            get {
                return ResourceManager.GetString("TypeOfResultObjectsNotSpecified", resourceCulture);
            }
        }
        
        internal static string TypeOfResultObjectsNotSpecifiedDomainModelNone {
            get {
                return ResourceManager.GetString("TypeOfResultObjectsNotSpecifiedDomainModelNone", resourceCulture);
            }
        }
        
        internal static string UmberTrustedNetworkCoincidesWithNumberOfItsNetwork {
            get {
                return ResourceManager.GetString("UmberTrustedNetworkCoincidesWithNumberOfItsNetwork", resourceCulture);
            }
        }
        
        internal static string UnableToAddUserToDivisionNeedsUpdateVariant {
            get {
                return ResourceManager.GetString("UnableToAddUserToDivisionNeedsUpdateVariant", resourceCulture);
            }
        }
        
        internal static string UnableToAddUserToNodeNeedsUpdateVariant {
            get {
                return ResourceManager.GetString("UnableToAddUserToNodeNeedsUpdateVariant", resourceCulture);
            }
        }
        
        internal static string UnableToDeleteUserAccountWorkingInCurrentSession {
            get {
                return ResourceManager.GetString("UnableToDeleteUserAccountWorkingInCurrentSession", resourceCulture);
            }
        }
        
        internal static string UnableToReadStreamArchive {
            get {
                return ResourceManager.GetString("UnableToReadStreamArchive", resourceCulture);
            }
        }
        
        internal static string UnableToUnzipFile {
            get {
                return ResourceManager.GetString("UnableToUnzipFile", resourceCulture);
            }
        }
        
        internal static string UserAndNetworkNodeDontHaveACollective {
            get {
                return ResourceManager.GetString("UserAndNetworkNodeDontHaveACollective", resourceCulture);
            }
        }
        
        internal static string UserAuthenticationFailed {
            get {
                return ResourceManager.GetString("UserAuthenticationFailed", resourceCulture);
            }
        }
        
        internal static string UserOrDivisionShouldBeIntraGroupIdentifierOrCollective {
            get {
                return ResourceManager.GetString("UserOrDivisionShouldBeIntraGroupIdentifierOrCollective", resourceCulture);
            }
        }
        
        internal static string UserUSIDIsNotRegisteredOnNode {
            get {
                return ResourceManager.GetString("UserUSIDIsNotRegisteredOnNode", resourceCulture);
            }
        }
        
        internal static string VersionOfGatewayOfInformationContainedInFileIsNotSupported {
            get {
                return ResourceManager.GetString("VersionOfGatewayOfInformationContainedInFileIsNotSupported", resourceCulture);
            }
        }
        
        internal static string ViPNetNCCVersion {
            get {
                return ResourceManager.GetString("ViPNetNCCVersion", resourceCulture);
            }
        }
        
        internal static string WaintingTimeoutForOperationOfCheckingIntegrityOfJournalsExceed {
            get {
                return ResourceManager.GetString("WaintingTimeoutForOperationOfCheckingIntegrityOfJournalsExceed", resourceCulture);
            }
        }
        
        internal static string WaitingTimeoutForOperationOfClearingEnvelopeJournalsExceed {
            get {
                return ResourceManager.GetString("WaitingTimeoutForOperationOfClearingEnvelopeJournalsExceed", resourceCulture);
            }
        }
        
        internal static string WaitingTimeoutForOperationOfClearingJournalsExceed {
            get {
                return ResourceManager.GetString("WaitingTimeoutForOperationOfClearingJournalsExceed", resourceCulture);
            }
        }
        
        internal static string WaitingTimeoutForProcessOfLoadingLicenseExceedOperationWillBeCanceled {
            get {
                return ResourceManager.GetString("WaitingTimeoutForProcessOfLoadingLicenseExceedOperationWillBeCanceled", resourceCulture);
            }
        }
        
        internal static string WaitingTimoutForOperationOfDeletingUserExceedProcessWillBeCanceled {
            get {
                return ResourceManager.GetString("WaitingTimoutForOperationOfDeletingUserExceedProcessWillBeCanceled", resourceCulture);
            }
        }
        
        internal static string WrongTypeOfLink {
            get {
                return ResourceManager.GetString("WrongTypeOfLink", resourceCulture);
            }
        }
        
        internal static string WrongTypeOfObject {
            get {
                return ResourceManager.GetString("WrongTypeOfObject", resourceCulture);
            }
        }
    }
}
