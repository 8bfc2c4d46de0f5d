namespace Lantevan.WinNcc.Edm.Properties {
    /// <summary>
    ///   Класс ресурсов со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>


    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Lazily created by ResourceManager and then kept for the life of the process. Every
        /// property below reads through it, so there is only one manager per AppDomain.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Stays null until Culture is set. A null culture makes every lookup use the calling
        /// thread's CurrentUICulture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// This constructor only exists to satisfy the generator. All members are static, so no
        /// instance is ever needed to read a string.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            // The null check is not locked. Two threads starting at once may each build a manager,
            // and the last write wins. Both managers point at the same embedded resources, so
            // either one returns the same strings.
            get {
                // ReferenceEquals is used so that no overloaded equality operator can take part in
                // the null test.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the manifest name of the embedded .resx, which is
                    // the root namespace plus folder plus file name. If the namespace or file is
                    // renamed without matching this, every property below fails with
                    // MissingManifestResourceException on first use.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Lantevan.WinNcc.Edm.Properties.Resources", typeof(Resources).Assembly);
                    // The new manager is built in a local and assigned afterwards, so a reader
                    // never sees a half-built one.
                    resourceMan = temp;
                }
                // ResourceManager caches the resource set for each culture, so repeated reads
                // after the first lookup do not reload the assembly resources.
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурсов со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            // Returns null unless a caller has set a culture. Null means each lookup follows the
            // current thread's UI culture.
            get {
                return resourceCulture;
            }
            // This is a static field, so setting it changes the language for all threads and all
            // callers at once. Setting it back to null goes back to per-thread UI culture.
            set {
                // Lookups fall back from the given culture to its parent and then to the neutral
                // resources. A key missing from every one of them makes GetString return null
                // rather than throw.
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Every property below is a plain lookup by key. The key string must match the .resx entry
        /// name exactly, including case and any misspelling. Correcting a spelling in the property
        /// name alone does not break anything, but changing the key string does.
        /// </summary>
        internal static string AllEvents {
            get {
                return ResourceManager.GetString("AllEvents", resourceCulture);
            }
        }
        
        internal static string AllNetwork {
            get {
                return ResourceManager.GetString("AllNetwork", resourceCulture);
            }
        }
        
        /// <summary>
        /// Text for exceeding a licence limit. Whether it holds format placeholders depends on the
        /// .resx value, so callers that pass it to string.Format must match its argument count.
        /// </summary>
        internal static string AllowedRegistrationsCountInLicenseExceeded {
            get {
                return ResourceManager.GetString("AllowedRegistrationsCountInLicenseExceeded", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key is spelled "AllReciepts" in the resources. It has to stay spelled this way for
        /// the lookup to find the entry.
        /// </summary>
        internal static string AllReciepts {
            get {
                return ResourceManager.GetString("AllReciepts", resourceCulture);
            }
        }
        
        internal static string AppliedTaskCannotBeChangedInRegistration {
            get {
                return ResourceManager.GetString("AppliedTaskCannotBeChangedInRegistration", resourceCulture);
            }
        }
        
        internal static string AppliedTaskCannotBeChangedInTemplateItem {
            get {
                return ResourceManager.GetString("AppliedTaskCannotBeChangedInTemplateItem", resourceCulture);
            }
        }
        
        internal static string AppliedTaskCannotBeRegisteredInTemplate {
            get {
                return ResourceManager.GetString("AppliedTaskCannotBeRegisteredInTemplate", resourceCulture);
            }
        }
        
        internal static string AppliedTaskIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("AppliedTaskIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string AppliedTaskRegistrationPropertyCannotBeNull {
            get {
                return ResourceManager.GetString("AppliedTaskRegistrationPropertyCannotBeNull", resourceCulture);
            }
        }
        
        internal static string AppliedTaskValidationRuleIsNotDefined {
            get {
                return ResourceManager.GetString("AppliedTaskValidationRuleIsNotDefined", resourceCulture);
            }
        }
        
        internal static string AssociationActionTypeCouldNotBeEqualToChanged {
            get {
                return ResourceManager.GetString("AssociationActionTypeCouldNotBeEqualToChanged", resourceCulture);
            }
        }
        
        internal static string AssociationWasNotFoundInModelExceptionMessage {
            get {
                return ResourceManager.GetString("AssociationWasNotFoundInModelExceptionMessage", resourceCulture);
            }
        }
        
        internal static string BusinessObjectCannotBeNullExceptionMessage {
            get {
                return ResourceManager.GetString("BusinessObjectCannotBeNullExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Cannont" and must match the .resx entry as written.
        /// </summary>
        internal static string CannontBreakLinkCollectiveWithHimselfExceptionMessage {
            get {
                return ResourceManager.GetString("CannontBreakLinkCollectiveWithHimselfExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotAddNetworkObjectForNetworkConflict {
            get {
                return ResourceManager.GetString("CannotAddNetworkObjectForNetworkConflict", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkForInterserverChannelExceptionMessage {
            get {
                return ResourceManager.GetString("CannotBreakLinkForInterserverChannelExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkNetworkNodeWithHimselfExceptionMessage {
            get {
                return ResourceManager.GetString("CannotBreakLinkNetworkNodeWithHimselfExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkUserWithHimselfExceptionMessage {
            get {
                return ResourceManager.GetString("CannotBreakLinkUserWithHimselfExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkWithCoordinatorExceptionMessage {
            get {
                return ResourceManager.GetString("CannotBreakLinkWithCoordinatorExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkWithDivision {
            get {
                return ResourceManager.GetString("CannotBreakLinkWithDivision", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkWithRegisteredDivisionExceptionMessage {
            get {
                return ResourceManager.GetString("CannotBreakLinkWithRegisteredDivisionExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotBreakLinkWithUser {
            get {
                return ResourceManager.GetString("CannotBreakLinkWithUser", resourceCulture);
            }
        }
        
        internal static string CannotChangeCoordinatorForClient {
            get {
                return ResourceManager.GetString("CannotChangeCoordinatorForClient", resourceCulture);
            }
        }
        
        internal static string CannotChangeSettingsType {
            get {
                return ResourceManager.GetString("CannotChangeSettingsType", resourceCulture);
            }
        }
        
        internal static string CannotConvertEntityStateToDomainEventType {
            get {
                return ResourceManager.GetString("CannotConvertEntityStateToDomainEventType", resourceCulture);
            }
        }
        
        internal static string CannotCreateChannelWithoutGatewayMessage {
            get {
                return ResourceManager.GetString("CannotCreateChannelWithoutGatewayMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key mixes case as "Divisionregistration". Resource lookups here are case-sensitive,
        /// so the key must match the .resx entry exactly.
        /// </summary>
        internal static string CannotCreateExistingUserDivisionregistration {
            get {
                return ResourceManager.GetString("CannotCreateExistingUserDivisionregistration", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key uses a lowercase "general". It has to match the .resx entry as written.
        /// </summary>
        internal static string CannotCreategeneralLicenseBecauseItAlreadyExists {
            get {
                return ResourceManager.GetString("CannotCreategeneralLicenseBecauseItAlreadyExists", resourceCulture);
            }
        }
        
        internal static string CannotCreateLinkWithUserFromAnotherNetworkWhereCollectiveTypeIdentifierIsNull {
            get {
                return ResourceManager.GetString("CannotCreateLinkWithUserFromAnotherNetworkWhereCollectiveTypeIdentifierIsNull", resourceCulture);
            }
        }
        
        internal static string CannotCreateSystemUserWithNameBecauseSystemUserWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("CannotCreateSystemUserWithNameBecauseSystemUserWithNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string CannotCreateUserWithNameBecauseUserWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("CannotCreateUserWithNameBecauseUserWithNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string CannotDeleteDefaultNetworkGroupExceptionMessage {
            get {
                return ResourceManager.GetString("CannotDeleteDefaultNetworkGroupExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotDeleteNetworkNodeFromDefaultNetworkGroupExceptionMessage {
            get {
                return ResourceManager.GetString("CannotDeleteNetworkNodeFromDefaultNetworkGroupExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotDeleteWorkstationWithRegisteredWinNccTask {
            get {
                return ResourceManager.GetString("CannotDeleteWorkstationWithRegisteredWinNccTask", resourceCulture);
            }
        }
        
        internal static string CannotMoveObjectToOtherNetworkExceptionMessage {
            get {
                return ResourceManager.GetString("CannotMoveObjectToOtherNetworkExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotRegisterNodeInNetworkGroupFromOtherNetworkExceptionMessage {
            get {
                return ResourceManager.GetString("CannotRegisterNodeInNetworkGroupFromOtherNetworkExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotRegisterObjectOnNetworkNodeFromOtherNetworkExceptionMessage {
            get {
                return ResourceManager.GetString("CannotRegisterObjectOnNetworkNodeFromOtherNetworkExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CannotRemoveChannelWhenGatewayExistsMessage {
            get {
                return ResourceManager.GetString("CannotRemoveChannelWhenGatewayExistsMessage", resourceCulture);
            }
        }
        
        internal static string CannotRemoveNccNodeFromExport {
            get {
                return ResourceManager.GetString("CannotRemoveNccNodeFromExport", resourceCulture);
            }
        }
        
        internal static string CannotRemoveTechnicalOrAutoLink {
            get {
                return ResourceManager.GetString("CannotRemoveTechnicalOrAutoLink", resourceCulture);
            }
        }
        
        internal static string ClientAndIPServerShouldBelongToOneNetwork {
            get {
                return ResourceManager.GetString("ClientAndIPServerShouldBelongToOneNetwork", resourceCulture);
            }
        }
        
        internal static string CollectiveFactoryIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("CollectiveFactoryIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string ConfigurationTypeShouldNotBeSet {
            get {
                return ResourceManager.GetString("ConfigurationTypeShouldNotBeSet", resourceCulture);
            }
        }
        
        internal static string ConflictTypeShouldBeSet {
            get {
                return ResourceManager.GetString("ConflictTypeShouldBeSet", resourceCulture);
            }
        }
        
        internal static string ContentIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("ContentIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string ContextIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("ContextIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CoordinatorCannotBeNullExceptionMessage {
            get {
                return ResourceManager.GetString("CoordinatorCannotBeNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CoordinatorCannotCreateChannelFromDifferentNetwork {
            get {
                return ResourceManager.GetString("CoordinatorCannotCreateChannelFromDifferentNetwork", resourceCulture);
            }
        }
        
        internal static string CoordinatorCannotCreateChannelWithHimselfExceptionMessage {
            get {
                return ResourceManager.GetString("CoordinatorCannotCreateChannelWithHimselfExceptionMessage", resourceCulture);
            }
        }
        
        internal static string CoordinatorForIpRangeCannotBeNull {
            get {
                return ResourceManager.GetString("CoordinatorForIpRangeCannotBeNull", resourceCulture);
            }
        }
        
        internal static string CoordinatorFromOtherNetworkExceptionMessage {
            get {
                return ResourceManager.GetString("CoordinatorFromOtherNetworkExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Numebr". Renaming it here without renaming the .resx entry
        /// makes this return null.
        /// </summary>
        internal static string CoordinatorNumebrCannotBeChangedForGivenClient {
            get {
                return ResourceManager.GetString("CoordinatorNumebrCannotBeChangedForGivenClient", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key uses a lowercase "Ownnetwork". It has to match the .resx entry as written.
        /// </summary>
        internal static string CoordinatorShouldBeSetOnOwnnetworkClientCreation {
            get {
                return ResourceManager.GetString("CoordinatorShouldBeSetOnOwnnetworkClientCreation", resourceCulture);
            }
        }
        
        internal static string CorrespondingEdmTypeNotFound {
            get {
                return ResourceManager.GetString("CorrespondingEdmTypeNotFound", resourceCulture);
            }
        }
        
        internal static string CorrespondingGateCoordinatorShouldBeInCorrespondingNetwork {
            get {
                return ResourceManager.GetString("CorrespondingGateCoordinatorShouldBeInCorrespondingNetwork", resourceCulture);
            }
        }
        
        internal static string CreatingLinksBetweenTrustedUserAndUserGroupIsNotAllowed {
            get {
                return ResourceManager.GetString("CreatingLinksBetweenTrustedUserAndUserGroupIsNotAllowed", resourceCulture);
            }
        }
        
        internal static string DatabaseVersionNotExists {
            get {
                return ResourceManager.GetString("DatabaseVersionNotExists", resourceCulture);
            }
        }
        
        internal static string DayPlural {
            get {
                return ResourceManager.GetString("DayPlural", resourceCulture);
            }
        }
        
        internal static string DBVersion {
            get {
                return ResourceManager.GetString("DBVersion", resourceCulture);
            }
        }
        
        internal static string DictionariesSending {
            get {
                return ResourceManager.GetString("DictionariesSending", resourceCulture);
            }
        }
        
        internal static string DictionaryTypeCannotBeChanged {
            get {
                return ResourceManager.GetString("DictionaryTypeCannotBeChanged", resourceCulture);
            }
        }
        
        internal static string DivisionCannotBeChangedExceptionMessage {
            get {
                return ResourceManager.GetString("DivisionCannotBeChangedExceptionMessage", resourceCulture);
            }
        }
        
        internal static string DivisionCannotBeNullExceptionMessage {
            get {
                return ResourceManager.GetString("DivisionCannotBeNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string DivisionIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("DivisionIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string DivisionNameCannotBeNullOrEmptyExceptionMessage {
            get {
                return ResourceManager.GetString("DivisionNameCannotBeNullOrEmptyExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends with "Exceedes" as spelled in the resources.
        /// </summary>
        internal static string DnsSegmentMaxCountExceedes {
            get {
                return ResourceManager.GetString("DnsSegmentMaxCountExceedes", resourceCulture);
            }
        }
        
        internal static string DnsSegmentWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("DnsSegmentWithNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string DnsZoneBadNameFormat {
            get {
                return ResourceManager.GetString("DnsZoneBadNameFormat", resourceCulture);
            }
        }
        
        internal static string DnsZoneEmptyName {
            get {
                return ResourceManager.GetString("DnsZoneEmptyName", resourceCulture);
            }
        }
        
        internal static string DnsZoneWithSuchNameAlreadyExists {
            get {
                return ResourceManager.GetString("DnsZoneWithSuchNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string DnsZoneWrongNameLength {
            get {
                return ResourceManager.GetString("DnsZoneWrongNameLength", resourceCulture);
            }
        }
        
        internal static string DomainModelIsNotMappedToEntityObjectExceptionMessage {
            get {
                return ResourceManager.GetString("DomainModelIsNotMappedToEntityObjectExceptionMessage", resourceCulture);
            }
        }
        
        internal static string DuplicateDnsNames {
            get {
                return ResourceManager.GetString("DuplicateDnsNames", resourceCulture);
            }
        }
        
        internal static string DuplicateIpAddress {
            get {
                return ResourceManager.GetString("DuplicateIpAddress", resourceCulture);
            }
        }
        
        internal static string DuplicateOrCrossTunnelIpRanges {
            get {
                return ResourceManager.GetString("DuplicateOrCrossTunnelIpRanges", resourceCulture);
            }
        }
        
        internal static string EdmContextCannotBeNull {
            get {
                return ResourceManager.GetString("EdmContextCannotBeNull", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins with "Enity". It must match the .resx entry as written.
        /// </summary>
        internal static string EnityTypeIsInvalid {
            get {
                return ResourceManager.GetString("EnityTypeIsInvalid", resourceCulture);
            }
        }
        
        internal static string EntityIsNullMessageExceptionMessage {
            get {
                return ResourceManager.GetString("EntityIsNullMessageExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Propety". It must match the .resx entry as written.
        /// </summary>
        internal static string EntityPropetyIsInvalid {
            get {
                return ResourceManager.GetString("EntityPropetyIsInvalid", resourceCulture);
            }
        }
        
        internal static string EntitySetWasNotFoundInModelExceptionMessage {
            get {
                return ResourceManager.GetString("EntitySetWasNotFoundInModelExceptionMessage", resourceCulture);
            }
        }
        
        internal static string EntitySqlStringCannotBeNull {
            get {
                return ResourceManager.GetString("EntitySqlStringCannotBeNull", resourceCulture);
            }
        }
        
        internal static string EntityTypeCannotBeMappedToDomainModelExceptionMessage {
            get {
                return ResourceManager.GetString("EntityTypeCannotBeMappedToDomainModelExceptionMessage", resourceCulture);
            }
        }
        
        internal static string EntityTypeWasNotFoundInModelExceptionMessage {
            get {
                return ResourceManager.GetString("EntityTypeWasNotFoundInModelExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the only key that starts with a lowercase letter. The generator copies the entry
        /// name as it is, so the property is lowercase too.
        /// </summary>
        internal static string envelopeNameNotInitialized {
            get {
                return ResourceManager.GetString("envelopeNameNotInitialized", resourceCulture);
            }
        }
        
        internal static string ErrorOccuredWhenSavingSoftwareUpdate {
            get {
                return ResourceManager.GetString("ErrorOccuredWhenSavingSoftwareUpdate", resourceCulture);
            }
        }
        
        internal static string ErrorOnGettingSumOfValuesOfAttributeRegistrationOnAllNodes {
            get {
                return ResourceManager.GetString("ErrorOnGettingSumOfValuesOfAttributeRegistrationOnAllNodes", resourceCulture);
            }
        }
        
        internal static string ErrorProcessingSpecialCase {
            get {
                return ResourceManager.GetString("ErrorProcessingSpecialCase", resourceCulture);
            }
        }
        
        internal static string ExpiredLicenseObjectsMessage {
            get {
                return ResourceManager.GetString("ExpiredLicenseObjectsMessage", resourceCulture);
            }
        }
        
        internal static string ExportCannotBeCreatedForOwnNetwork {
            get {
                return ResourceManager.GetString("ExportCannotBeCreatedForOwnNetwork", resourceCulture);
            }
        }
        
        internal static string FailedToSetProperty {
            get {
                return ResourceManager.GetString("FailedToSetProperty", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Amoung". The same spelling appears in the other
        /// "...ShouldBeAmoung..." keys below.
        /// </summary>
        internal static string FirewallCoordinatorShouldBeAmoungLinkedNodes {
            get {
                return ResourceManager.GetString("FirewallCoordinatorShouldBeAmoungLinkedNodes", resourceCulture);
            }
        }
        
        internal static string FirewallCoordinatorShouldBeSet {
            get {
                return ResourceManager.GetString("FirewallCoordinatorShouldBeSet", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsCannotBeNull {
            get {
                return ResourceManager.GetString("FirewallSettingsCannotBeNull", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsObjectNotInitialized {
            get {
                return ResourceManager.GetString("FirewallSettingsObjectNotInitialized", resourceCulture);
            }
        }
        
        internal static string FirewallSettingsWrongCoordinator {
            get {
                return ResourceManager.GetString("FirewallSettingsWrongCoordinator", resourceCulture);
            }
        }
        
        internal static string ForConflictAtLeastOneParticipantShouldBeSet {
            get {
                return ResourceManager.GetString("ForConflictAtLeastOneParticipantShouldBeSet", resourceCulture);
            }
        }
        
        internal static string GatedCoordinatorNotBelongsToOwnNetwork {
            get {
                return ResourceManager.GetString("GatedCoordinatorNotBelongsToOwnNetwork", resourceCulture);
            }
        }
        
        internal static string GatedCoordinatorNotBelongsToTrustedNetwork {
            get {
                return ResourceManager.GetString("GatedCoordinatorNotBelongsToTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string GivenGatedCoordinatorShouldBelongToTrustedNetwork {
            get {
                return ResourceManager.GetString("GivenGatedCoordinatorShouldBelongToTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string GivenLinkIsTechnicalAndShouldBeEnabledInOwnInTrustedNetwork {
            get {
                return ResourceManager.GetString("GivenLinkIsTechnicalAndShouldBeEnabledInOwnInTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string GivenSettingsShouldContainSettingForK0AndK1 {
            get {
                return ResourceManager.GetString("GivenSettingsShouldContainSettingForK0AndK1", resourceCulture);
            }
        }
        
        internal static string IllegalValueOfLastIssuedCollectiveTypeIdentifier {
            get {
                return ResourceManager.GetString("IllegalValueOfLastIssuedCollectiveTypeIdentifier", resourceCulture);
            }
        }
        
        internal static string IllegalValueOfLastIssuedObjectIdentifier {
            get {
                return ResourceManager.GetString("IllegalValueOfLastIssuedObjectIdentifier", resourceCulture);
            }
        }
        
        internal static string IllegalValueOfLastIssuedUserIdentifier {
            get {
                return ResourceManager.GetString("IllegalValueOfLastIssuedUserIdentifier", resourceCulture);
            }
        }
        
        internal static string ImpossibleReceiveOperationResultExceptionMessage {
            get {
                return ResourceManager.GetString("ImpossibleReceiveOperationResultExceptionMessage", resourceCulture);
            }
        }
        
        internal static string InputConnectionsCoordinatorShouldBeAmoungLinkedNodes {
            get {
                return ResourceManager.GetString("InputConnectionsCoordinatorShouldBeAmoungLinkedNodes", resourceCulture);
            }
        }
        
        internal static string InputConnectionsCoordinatorShouldBeSet {
            get {
                return ResourceManager.GetString("InputConnectionsCoordinatorShouldBeSet", resourceCulture);
            }
        }
        
        internal static string InternetworkInfoReceiving {
            get {
                return ResourceManager.GetString("InternetworkInfoReceiving", resourceCulture);
            }
        }
        
        internal static string InternetworkInfoSending {
            get {
                return ResourceManager.GetString("InternetworkInfoSending", resourceCulture);
            }
        }
        
        internal static string InterserverCommunication {
            get {
                return ResourceManager.GetString("InterserverCommunication", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key ends with "Transitition". The same spelling is used by the import variant below.
        /// </summary>
        internal static string InvalidExportStatusTransitition {
            get {
                return ResourceManager.GetString("InvalidExportStatusTransitition", resourceCulture);
            }
        }
        
        internal static string InvalidFileType {
            get {
                return ResourceManager.GetString("InvalidFileType", resourceCulture);
            }
        }
        
        internal static string InvalidImportStatusTransitition {
            get {
                return ResourceManager.GetString("InvalidImportStatusTransitition", resourceCulture);
            }
        }
        
        internal static string InvalidKeySetStatusTransition {
            get {
                return ResourceManager.GetString("InvalidKeySetStatusTransition", resourceCulture);
            }
        }
        
        internal static string InvalidLicenseMissedDependentNetworksInformation {
            get {
                return ResourceManager.GetString("InvalidLicenseMissedDependentNetworksInformation", resourceCulture);
            }
        }
        
        internal static string InvalidLicenseNetworkConversation {
            get {
                return ResourceManager.GetString("InvalidLicenseNetworkConversation", resourceCulture);
            }
        }
        
        internal static string InvalidLicenseNetworkNumber {
            get {
                return ResourceManager.GetString("InvalidLicenseNetworkNumber", resourceCulture);
            }
        }
        
        internal static string InvalidLicenseVersion {
            get {
                return ResourceManager.GetString("InvalidLicenseVersion", resourceCulture);
            }
        }
        
        internal static string InvalidUserDivisionRegistrationExceptionMessage {
            get {
                return ResourceManager.GetString("InvalidUserDivisionRegistrationExceptionMessage", resourceCulture);
            }
        }
        
        internal static string IPAddressAdapterShouldBeAmoungOwnIPAddresses {
            get {
                return ResourceManager.GetString("IPAddressAdapterShouldBeAmoungOwnIPAddresses", resourceCulture);
            }
        }
        
        internal static string IPAddressAdapterShouldBeSet {
            get {
                return ResourceManager.GetString("IPAddressAdapterShouldBeSet", resourceCulture);
            }
        }
        
        internal static string IPAddressAdapterShouldNotBeSet {
            get {
                return ResourceManager.GetString("IPAddressAdapterShouldNotBeSet", resourceCulture);
            }
        }
        
        internal static string IpAddressCannotBeNull {
            get {
                return ResourceManager.GetString("IpAddressCannotBeNull", resourceCulture);
            }
        }
        
        internal static string IPAddressError {
            get {
                return ResourceManager.GetString("IPAddressError", resourceCulture);
            }
        }
        
        internal static string IPAddressIsNotValid {
            get {
                return ResourceManager.GetString("IPAddressIsNotValid", resourceCulture);
            }
        }
        
        internal static string IPServerAddressValueCannotBeNull {
            get {
                return ResourceManager.GetString("IPServerAddressValueCannotBeNull", resourceCulture);
            }
        }
        
        internal static string IsLicenseNotDistributedMessage {
            get {
                return ResourceManager.GetString("IsLicenseNotDistributedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key begins with "Ivalid". It must match the .resx entry as written.
        /// </summary>
        internal static string IvalidLicenseExpirationDate {
            get {
                return ResourceManager.GetString("IvalidLicenseExpirationDate", resourceCulture);
            }
        }
        
        internal static string KeyInformationCantBeSetForOwnNetworkNodes {
            get {
                return ResourceManager.GetString("KeyInformationCantBeSetForOwnNetworkNodes", resourceCulture);
            }
        }
        
        internal static string KeysAndDictionariesSending {
            get {
                return ResourceManager.GetString("KeysAndDictionariesSending", resourceCulture);
            }
        }
        
        internal static string KeysSending {
            get {
                return ResourceManager.GetString("KeysSending", resourceCulture);
            }
        }
        
        internal static string LastIssuedCollectiveTypeIdentifierCannotBeChanged {
            get {
                return ResourceManager.GetString("LastIssuedCollectiveTypeIdentifierCannotBeChanged", resourceCulture);
            }
        }
        
        internal static string LastIssuedObjectIdentifierCannotBeChanged {
            get {
                return ResourceManager.GetString("LastIssuedObjectIdentifierCannotBeChanged", resourceCulture);
            }
        }
        
        internal static string LastIssuedUserIdentifierValueCannotBeChanged {
            get {
                return ResourceManager.GetString("LastIssuedUserIdentifierValueCannotBeChanged", resourceCulture);
            }
        }
        
        internal static string LeftBoundIsNotIPAddress {
            get {
                return ResourceManager.GetString("LeftBoundIsNotIPAddress", resourceCulture);
            }
        }
        
        internal static string LeftPlural {
            get {
                return ResourceManager.GetString("LeftPlural", resourceCulture);
            }
        }
        
        internal static string LicenceManagement {
            get {
                return ResourceManager.GetString("LicenceManagement", resourceCulture);
            }
        }
        
        internal static string LicenseContentCannotBeNull {
            get {
                return ResourceManager.GetString("LicenseContentCannotBeNull", resourceCulture);
            }
        }
        
        internal static string LicenseExpiredUpdateLicense {
            get {
                return ResourceManager.GetString("LicenseExpiredUpdateLicense", resourceCulture);
            }
        }
        
        internal static string LicenseFileIsCorrupted {
            get {
                return ResourceManager.GetString("LicenseFileIsCorrupted", resourceCulture);
            }
        }
        
        internal static string LicenseFileIsForAnotherViPNetNetwork {
            get {
                return ResourceManager.GetString("LicenseFileIsForAnotherViPNetNetwork", resourceCulture);
            }
        }
        
        internal static string LicenseIsCorrupted {
            get {
                return ResourceManager.GetString("LicenseIsCorrupted", resourceCulture);
            }
        }
        
        internal static string LicenseObjectsWillExpireSoon {
            get {
                return ResourceManager.GetString("LicenseObjectsWillExpireSoon", resourceCulture);
            }
        }
        
        internal static string LicenseWillExpireIn {
            get {
                return ResourceManager.GetString("LicenseWillExpireIn", resourceCulture);
            }
        }
        
        internal static string LinkableNetworkObjectIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("LinkableNetworkObjectIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string LinkableObjectCannotBeChangedExceptionMessage {
            get {
                return ResourceManager.GetString("LinkableObjectCannotBeChangedExceptionMessage", resourceCulture);
            }
        }
        
        internal static string LinkedObjectIdentifierWasNotSetInQueryExceptionMessage {
            get {
                return ResourceManager.GetString("LinkedObjectIdentifierWasNotSetInQueryExceptionMessage", resourceCulture);
            }
        }
        
        internal static string LoginLogoutEvents {
            get {
                return ResourceManager.GetString("LoginLogoutEvents", resourceCulture);
            }
        }
        
        internal static string LogManagement {
            get {
                return ResourceManager.GetString("LogManagement", resourceCulture);
            }
        }
        
        internal static string LowerBoundCannotBeLessThanRightBound {
            get {
                return ResourceManager.GetString("LowerBoundCannotBeLessThanRightBound", resourceCulture);
            }
        }
        
        internal static string LowerBoundOfIpRangeCannotBeNull {
            get {
                return ResourceManager.GetString("LowerBoundOfIpRangeCannotBeNull", resourceCulture);
            }
        }
        
        internal static string MethodInvocationIsLegalOnlyForOwnNetwork {
            get {
                return ResourceManager.GetString("MethodInvocationIsLegalOnlyForOwnNetwork", resourceCulture);
            }
        }
        
        internal static string MustNotDeleteGatedCoordinatorFromExport {
            get {
                return ResourceManager.GetString("MustNotDeleteGatedCoordinatorFromExport", resourceCulture);
            }
        }
        
        internal static string MyNetwork {
            get {
                return ResourceManager.GetString("MyNetwork", resourceCulture);
            }
        }
        
        internal static string NavigationPropertyWasNotFoundInModelExceptionMessage {
            get {
                return ResourceManager.GetString("NavigationPropertyWasNotFoundInModelExceptionMessage", resourceCulture);
            }
        }
        
        internal static string NetworkCannotBeChangedForCurrentExport {
            get {
                return ResourceManager.GetString("NetworkCannotBeChangedForCurrentExport", resourceCulture);
            }
        }
        
        internal static string NetworkConfigRestore {
            get {
                return ResourceManager.GetString("NetworkConfigRestore", resourceCulture);
            }
        }
        
        internal static string NetworkCreation {
            get {
                return ResourceManager.GetString("NetworkCreation", resourceCulture);
            }
        }
        
        internal static string NetworkIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("NetworkIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string NetworkNameAlreadyExists {
            get {
                return ResourceManager.GetString("NetworkNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string NetworkNameCannotBeNullOrEmptyExceptionMessage {
            get {
                return ResourceManager.GetString("NetworkNameCannotBeNullOrEmptyExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The 254-character limit appears only in the key name. The check itself is done by
        /// whatever code raises this message, not here.
        /// </summary>
        internal static string NetworkNameShouldNotBeEmptyAndShouldContainLessThan254Characters {
            get {
                return ResourceManager.GetString("NetworkNameShouldNotBeEmptyAndShouldContainLessThan254Characters", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Namme". It must match the .resx entry as written.
        /// </summary>
        internal static string NetworkNammeShouldNotBeEmpty {
            get {
                return ResourceManager.GetString("NetworkNammeShouldNotBeEmpty", resourceCulture);
            }
        }
        
        internal static string NetworkNodeCannotBeChangedInCollectiveExceptionMessage {
            get {
                return ResourceManager.GetString("NetworkNodeCannotBeChangedInCollectiveExceptionMessage", resourceCulture);
            }
        }
        
        internal static string NetworkNodeCannotBeChangedInDictionary {
            get {
                return ResourceManager.GetString("NetworkNodeCannotBeChangedInDictionary", resourceCulture);
            }
        }
        
        internal static string NetworkNodeCannotBeChangedInRegistration {
            get {
                return ResourceManager.GetString("NetworkNodeCannotBeChangedInRegistration", resourceCulture);
            }
        }
        
        internal static string NetworkNodeCannotBeNullInLink {
            get {
                return ResourceManager.GetString("NetworkNodeCannotBeNullInLink", resourceCulture);
            }
        }
        
        internal static string NetworkNodeCannotBeRegisteredInAppliedTask {
            get {
                return ResourceManager.GetString("NetworkNodeCannotBeRegisteredInAppliedTask", resourceCulture);
            }
        }
        
        internal static string NetworkNodeIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("NetworkNodeIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string NetworkNumber {
            get {
                return ResourceManager.GetString("NetworkNumber", resourceCulture);
            }
        }
        
        internal static string NetworkObjectCannotBeAddedToExportListOfOwnNetwork {
            get {
                return ResourceManager.GetString("NetworkObjectCannotBeAddedToExportListOfOwnNetwork", resourceCulture);
            }
        }
        
        internal static string NetworkObjectName {
            get {
                return ResourceManager.GetString("NetworkObjectName", resourceCulture);
            }
        }
        
        internal static string NodeCannotBeManaged {
            get {
                return ResourceManager.GetString("NodeCannotBeManaged", resourceCulture);
            }
        }
        
        internal static string NodeOrNodeGroupWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("NodeOrNodeGroupWithNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string NodeRegistrationParameterCannotHaveValue {
            get {
                return ResourceManager.GetString("NodeRegistrationParameterCannotHaveValue", resourceCulture);
            }
        }
        
        internal static string NodeTypeCannotBeChangedInTemplate {
            get {
                return ResourceManager.GetString("NodeTypeCannotBeChangedInTemplate", resourceCulture);
            }
        }
        
        internal static string NonInitializedImportCannotBeLoaded {
            get {
                return ResourceManager.GetString("NonInitializedImportCannotBeLoaded", resourceCulture);
            }
        }
        
        internal static string NonInitializedNetworkCannotBeLoaded {
            get {
                return ResourceManager.GetString("NonInitializedNetworkCannotBeLoaded", resourceCulture);
            }
        }
        
        internal static string ObjectDeletionIsPossibleOnlyThroughTrustedNetwork {
            get {
                return ResourceManager.GetString("ObjectDeletionIsPossibleOnlyThroughTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string ObjectMarkedForDeletion {
            get {
                return ResourceManager.GetString("ObjectMarkedForDeletion", resourceCulture);
            }
        }
        
        internal static string ObjectNameCannotBeNullOrEmptyExceptionMessage {
            get {
                return ResourceManager.GetString("ObjectNameCannotBeNullOrEmptyExceptionMessage", resourceCulture);
            }
        }
        
        internal static string ObjectNameIllegalSymbols {
            get {
                return ResourceManager.GetString("ObjectNameIllegalSymbols", resourceCulture);
            }
        }
        
        internal static string ObjectNameIsNotUnique {
            get {
                return ResourceManager.GetString("ObjectNameIsNotUnique", resourceCulture);
            }
        }
        
        internal static string ObjectNameLengthExceptionMessage {
            get {
                return ResourceManager.GetString("ObjectNameLengthExceptionMessage", resourceCulture);
            }
        }
        
        internal static string ObjectTypeCannotBeAddedToExport {
            get {
                return ResourceManager.GetString("ObjectTypeCannotBeAddedToExport", resourceCulture);
            }
        }
        
        internal static string OnlyNccOfOwnNetworkCanBeLinkedWithNccOfTrustedNetwork {
            get {
                return ResourceManager.GetString("OnlyNccOfOwnNetworkCanBeLinkedWithNccOfTrustedNetwork", resourceCulture);
            }
        }
        
        internal static string OwnLicenseInformationNotFoundInDB {
            get {
                return ResourceManager.GetString("OwnLicenseInformationNotFoundInDB", resourceCulture);
            }
        }
        
        internal static string OwnNetworkAlreadyExists {
            get {
                return ResourceManager.GetString("OwnNetworkAlreadyExists", resourceCulture);
            }
        }
        
        internal static string OwnNetworkConfigManagement {
            get {
                return ResourceManager.GetString("OwnNetworkConfigManagement", resourceCulture);
            }
        }
        
        internal static string OwnNetworkNotFound {
            get {
                return ResourceManager.GetString("OwnNetworkNotFound", resourceCulture);
            }
        }
        
        internal static string ParameterValueForRoleCanBeSetNegativeIfCertificateRequestIsZero {
            get {
                return ResourceManager.GetString("ParameterValueForRoleCanBeSetNegativeIfCertificateRequestIsZero", resourceCulture);
            }
        }
        
        internal static string ParameterValueForRoleIsNotANumber {
            get {
                return ResourceManager.GetString("ParameterValueForRoleIsNotANumber", resourceCulture);
            }
        }
        
        internal static string ParameterValueForRoleIsNotInRange {
            get {
                return ResourceManager.GetString("ParameterValueForRoleIsNotInRange", resourceCulture);
            }
        }
        
        internal static string PermissionLevelCannotBeSet {
            get {
                return ResourceManager.GetString("PermissionLevelCannotBeSet", resourceCulture);
            }
        }
        
        internal static string PermissionLevelForRole {
            get {
                return ResourceManager.GetString("PermissionLevelForRole", resourceCulture);
            }
        }
        
        internal static string PermissionLevelNotSet {
            get {
                return ResourceManager.GetString("PermissionLevelNotSet", resourceCulture);
            }
        }
        
        internal static string PermissionLevelShouldBeSet {
            get {
                return ResourceManager.GetString("PermissionLevelShouldBeSet", resourceCulture);
            }
        }
        
        internal static string ProcessorForRequestWithTypeNotFound {
            get {
                return ResourceManager.GetString("ProcessorForRequestWithTypeNotFound", resourceCulture);
            }
        }
        
        internal static string PropertyCannotBeSetForRole {
            get {
                return ResourceManager.GetString("PropertyCannotBeSetForRole", resourceCulture);
            }
        }
        
        internal static string PropertyMustHaveOtherMultiplicityExceptionMessage {
            get {
                return ResourceManager.GetString("PropertyMustHaveOtherMultiplicityExceptionMessage", resourceCulture);
            }
        }
        
        internal static string PropertyNotFoundInEntity {
            get {
                return ResourceManager.GetString("PropertyNotFoundInEntity", resourceCulture);
            }
        }
        
        internal static string PropertyNotFoundInTypeExceptionMessage {
            get {
                return ResourceManager.GetString("PropertyNotFoundInTypeExceptionMessage", resourceCulture);
            }
        }
        
        internal static string PropertyWithNameNotFound {
            get {
                return ResourceManager.GetString("PropertyWithNameNotFound", resourceCulture);
            }
        }
        
        internal static string PublishCertificateRequests {
            get {
                return ResourceManager.GetString("PublishCertificateRequests", resourceCulture);
            }
        }
        
        internal static string RecordInstallationDateAlreadyExists {
            get {
                return ResourceManager.GetString("RecordInstallationDateAlreadyExists", resourceCulture);
            }
        }
        
        internal static string RegisterCenterRequests {
            get {
                return ResourceManager.GetString("RegisterCenterRequests", resourceCulture);
            }
        }
        
        internal static string RegisteredCoordinatorsCountExceedLicense {
            get {
                return ResourceManager.GetString("RegisteredCoordinatorsCountExceedLicense", resourceCulture);
            }
        }
        
        internal static string RegisteredEndpointCountExceedLicense {
            get {
                return ResourceManager.GetString("RegisteredEndpointCountExceedLicense", resourceCulture);
            }
        }
        
        internal static string RegisteredInAppliedTaskHw {
            get {
                return ResourceManager.GetString("RegisteredInAppliedTaskHw", resourceCulture);
            }
        }
        
        internal static string RegisteredNodesInTaskCountExceededLicense {
            get {
                return ResourceManager.GetString("RegisteredNodesInTaskCountExceededLicense", resourceCulture);
            }
        }
        
        internal static string RegisteredUsersCountExceedMaxQuantity {
            get {
                return ResourceManager.GetString("RegisteredUsersCountExceedMaxQuantity", resourceCulture);
            }
        }
        
        internal static string RegisteredWorkstationsCountExceedLicense {
            get {
                return ResourceManager.GetString("RegisteredWorkstationsCountExceedLicense", resourceCulture);
            }
        }
        
        internal static string RepositoryCannotBeNull {
            get {
                return ResourceManager.GetString("RepositoryCannotBeNull", resourceCulture);
            }
        }
        
        internal static string RequestParameterListCannotBeNull {
            get {
                return ResourceManager.GetString("RequestParameterListCannotBeNull", resourceCulture);
            }
        }
        
        internal static string RequestTypeNotSet {
            get {
                return ResourceManager.GetString("RequestTypeNotSet", resourceCulture);
            }
        }
        
        internal static string RightBoundIsNotIPAddress {
            get {
                return ResourceManager.GetString("RightBoundIsNotIPAddress", resourceCulture);
            }
        }
        
        internal static string RoleExpired {
            get {
                return ResourceManager.GetString("RoleExpired", resourceCulture);
            }
        }
        
        internal static string RoleTypeDoesNotMeetsSelectedProperty {
            get {
                return ResourceManager.GetString("RoleTypeDoesNotMeetsSelectedProperty", resourceCulture);
            }
        }
        
        internal static string RoleWithSpecifiedCodeNotExists {
            get {
                return ResourceManager.GetString("RoleWithSpecifiedCodeNotExists", resourceCulture);
            }
        }
        
        internal static string SendingCertificateList {
            get {
                return ResourceManager.GetString("SendingCertificateList", resourceCulture);
            }
        }
        
        internal static string SendingSoftwareUpdates {
            get {
                return ResourceManager.GetString("SendingSoftwareUpdates", resourceCulture);
            }
        }
        
        internal static string SettingsCannotBeNull {
            get {
                return ResourceManager.GetString("SettingsCannotBeNull", resourceCulture);
            }
        }
        
        internal static string SettingsChange {
            get {
                return ResourceManager.GetString("SettingsChange", resourceCulture);
            }
        }
        
        internal static string ShouldBeOneOfValue {
            get {
                return ResourceManager.GetString("ShouldBeOneOfValue", resourceCulture);
            }
        }
        
        internal static string SoftwareUpdate {
            get {
                return ResourceManager.GetString("SoftwareUpdate", resourceCulture);
            }
        }
        
        internal static string SourceTypeWasNotSetInQueryExceptionMessage {
            get {
                return ResourceManager.GetString("SourceTypeWasNotSetInQueryExceptionMessage", resourceCulture);
            }
        }
        
        internal static string SpecialSymbolForRoleShouldBeOneOfValues {
            get {
                return ResourceManager.GetString("SpecialSymbolForRoleShouldBeOneOfValues", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Symboll". It must match the .resx entry as written.
        /// </summary>
        internal static string SpecialSymbollCannotBeSet {
            get {
                return ResourceManager.GetString("SpecialSymbollCannotBeSet", resourceCulture);
            }
        }
        
        internal static string SpecialSymbolSetOnlyForSpecialPermissionLevel {
            get {
                return ResourceManager.GetString("SpecialSymbolSetOnlyForSpecialPermissionLevel", resourceCulture);
            }
        }
        
        internal static string SpecialSymbolShouldBeSet {
            get {
                return ResourceManager.GetString("SpecialSymbolShouldBeSet", resourceCulture);
            }
        }
        
        internal static string SpecialSymbolShouldBeSetForSpecialPermissionLevel {
            get {
                return ResourceManager.GetString("SpecialSymbolShouldBeSetForSpecialPermissionLevel", resourceCulture);
            }
        }
        
        internal static string TargetTypeMustBeSetExceptionMessage {
            get {
                return ResourceManager.GetString("TargetTypeMustBeSetExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Tempate". It must match the .resx entry as written.
        /// </summary>
        internal static string TempateCannotBeChangedInTemplateItem {
            get {
                return ResourceManager.GetString("TempateCannotBeChangedInTemplateItem", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a text fragment added to a name, not a whole message. Callers build names from
        /// it, so a translation changes the resulting names.
        /// </summary>
        internal static string TemplateCopyPostfix {
            get {
                return ResourceManager.GetString("TemplateCopyPostfix", resourceCulture);
            }
        }
        
        internal static string TemplateIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("TemplateIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string TemplateWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("TemplateWithNameAlreadyExists", resourceCulture);
            }
        }
        
        internal static string ThereAreNotAppropriateEntityForTheEntityType {
            get {
                return ResourceManager.GetString("ThereAreNotAppropriateEntityForTheEntityType", resourceCulture);
            }
        }
        
        internal static string ThereShouldNotBeMultipleLicenseForOneNetwork {
            get {
                return ResourceManager.GetString("ThereShouldNotBeMultipleLicenseForOneNetwork", resourceCulture);
            }
        }
        
        internal static string ThisOperationIsIllegalForOwnNetwork {
            get {
                return ResourceManager.GetString("ThisOperationIsIllegalForOwnNetwork", resourceCulture);
            }
        }
        
        internal static string TransformationOfObjectCannotBeMade {
            get {
                return ResourceManager.GetString("TransformationOfObjectCannotBeMade", resourceCulture);
            }
        }
        
        internal static string TrustedNetworkObjectCannotBeAddedToExportList {
            get {
                return ResourceManager.GetString("TrustedNetworkObjectCannotBeAddedToExportList", resourceCulture);
            }
        }
        
        internal static string TryToLoadLicenseForOtherNetwork {
            get {
                return ResourceManager.GetString("TryToLoadLicenseForOtherNetwork", resourceCulture);
            }
        }
        
        internal static string TunnelsCountExceedLicense {
            get {
                return ResourceManager.GetString("TunnelsCountExceedLicense", resourceCulture);
            }
        }
        
        internal static string UnableToChangeLicenseRestrictions {
            get {
                return ResourceManager.GetString("UnableToChangeLicenseRestrictions", resourceCulture);
            }
        }
        
        internal static string UnableToCreateNewDivisionBecauseOfLimit {
            get {
                return ResourceManager.GetString("UnableToCreateNewDivisionBecauseOfLimit", resourceCulture);
            }
        }
        
        internal static string UnableToCreateNewUserBecauseOfLimit {
            get {
                return ResourceManager.GetString("UnableToCreateNewUserBecauseOfLimit", resourceCulture);
            }
        }
        
        internal static string UnableToCreateNodeBecauseOfLimit {
            get {
                return ResourceManager.GetString("UnableToCreateNodeBecauseOfLimit", resourceCulture);
            }
        }
        
        internal static string UnableToCreateQueryForFilter {
            get {
                return ResourceManager.GetString("UnableToCreateQueryForFilter", resourceCulture);
            }
        }
        
        internal static string UnableToCreateUserBecauseOfLimit {
            get {
                return ResourceManager.GetString("UnableToCreateUserBecauseOfLimit", resourceCulture);
            }
        }
        
        internal static string UnableUpdateFromItc2ToItc1 {
            get {
                return ResourceManager.GetString("UnableUpdateFromItc2ToItc1", resourceCulture);
            }
        }
        
        internal static string UnableUpdateFromItcToReg {
            get {
                return ResourceManager.GetString("UnableUpdateFromItcToReg", resourceCulture);
            }
        }
        
        internal static string UnexpectedErrorOnClientCreation {
            get {
                return ResourceManager.GetString("UnexpectedErrorOnClientCreation", resourceCulture);
            }
        }
        
        internal static string UserAliasCannotBeNullOrEmptyExceptionMessage {
            get {
                return ResourceManager.GetString("UserAliasCannotBeNullOrEmptyExceptionMessage", resourceCulture);
            }
        }
        
        internal static string UserAliasIsAlreadyInUse {
            get {
                return ResourceManager.GetString("UserAliasIsAlreadyInUse", resourceCulture);
            }
        }
        
        internal static string UserAliasNameNotUnique {
            get {
                return ResourceManager.GetString("UserAliasNameNotUnique", resourceCulture);
            }
        }
        
        internal static string UserAndDivisionMustBeInOneNetwork {
            get {
                return ResourceManager.GetString("UserAndDivisionMustBeInOneNetwork", resourceCulture);
            }
        }
        
        internal static string UserAndNodeBelongToDifferentNetworks {
            get {
                return ResourceManager.GetString("UserAndNodeBelongToDifferentNetworks", resourceCulture);
            }
        }
        
        internal static string UserCannotBeChangedExceptionMessage {
            get {
                return ResourceManager.GetString("UserCannotBeChangedExceptionMessage", resourceCulture);
            }
        }
        
        internal static string UserCannotBeNullExceptionMessage {
            get {
                return ResourceManager.GetString("UserCannotBeNullExceptionMessage", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is a separate key from UserCannotBeNullExceptionMessage. Both have to exist in the
        /// .resx for both properties to return text.
        /// </summary>
        internal static string UserCannotByNullExceptionMessage {
            get {
                return ResourceManager.GetString("UserCannotByNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string UserGroupCannotBeNull {
            get {
                return ResourceManager.GetString("UserGroupCannotBeNull", resourceCulture);
            }
        }
        
        internal static string UserGroupWithNameAlreadyExists {
            get {
                return ResourceManager.GetString("UserGroupWithNameAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        /// The key keeps the spelling "Oveflow". It must match the .resx entry as written.
        /// </summary>
        internal static string UserInnerIdOveflow {
            get {
                return ResourceManager.GetString("UserInnerIdOveflow", resourceCulture);
            }
        }
        
        internal static string UserIsNullExceptionMessage {
            get {
                return ResourceManager.GetString("UserIsNullExceptionMessage", resourceCulture);
            }
        }
        
        internal static string UserKeysSending {
            get {
                return ResourceManager.GetString("UserKeysSending", resourceCulture);
            }
        }
        
        internal static string UserMainCollectiveShouldBeCreatedByItself {
            get {
                return ResourceManager.GetString("UserMainCollectiveShouldBeCreatedByItself", resourceCulture);
            }
        }
        
        internal static string UserManagement {
            get {
                return ResourceManager.GetString("UserManagement", resourceCulture);
            }
        }
        
        internal static string WrongAttributesForStaticFirewall {
            get {
                return ResourceManager.GetString("WrongAttributesForStaticFirewall", resourceCulture);
            }
        }
        
        internal static string WrongCollectiveTypeIdentifierMessage {
            get {
                return ResourceManager.GetString("WrongCollectiveTypeIdentifierMessage", resourceCulture);
            }
        }
        
        internal static string WrongDBVersion {
            get {
                return ResourceManager.GetString("WrongDBVersion", resourceCulture);
            }
        }
        
        internal static string WrongDnsName {
            get {
                return ResourceManager.GetString("WrongDnsName", resourceCulture);
            }
        }
        
        internal static string WrongFileContainerType {
            get {
                return ResourceManager.GetString("WrongFileContainerType", resourceCulture);
            }
        }
        
        internal static string WrongInnerNetworkIdentifierMessage {
            get {
                return ResourceManager.GetString("WrongInnerNetworkIdentifierMessage", resourceCulture);
            }
        }
        
        internal static string WrongIPAddress {
            get {
                return ResourceManager.GetString("WrongIPAddress", resourceCulture);
            }
        }
        
        internal static string WrongIpFormatMessage {
            get {
                return ResourceManager.GetString("WrongIpFormatMessage", resourceCulture);
            }
        }
        
        internal static string WrongJournalDBVersion {
            get {
                return ResourceManager.GetString("WrongJournalDBVersion", resourceCulture);
            }
        }
        
        internal static string WrongLicenseFileFormat {
            get {
                return ResourceManager.GetString("WrongLicenseFileFormat", resourceCulture);
            }
        }
        
        internal static string WrongNetworkNumberExceptionMessage {
            get {
                return ResourceManager.GetString("WrongNetworkNumberExceptionMessage", resourceCulture);
            }
        }
        
        internal static string WrongNodeTypeForFirewall {
            get {
                return ResourceManager.GetString("WrongNodeTypeForFirewall", resourceCulture);
            }
        }
        
        internal static string WrongNumberOfAdditionalRoleRegistrationAttributes {
            get {
                return ResourceManager.GetString("WrongNumberOfAdditionalRoleRegistrationAttributes", resourceCulture);
            }
        }
        
        internal static string WrongNumberOnCoordinator {
            get {
                return ResourceManager.GetString("WrongNumberOnCoordinator", resourceCulture);
            }
        }
        
        internal static string WrongObjectType {
            get {
                return ResourceManager.GetString("WrongObjectType", resourceCulture);
            }
        }
        
        internal static string WrongObjectTypeInRequest {
            get {
                return ResourceManager.GetString("WrongObjectTypeInRequest", resourceCulture);
            }
        }
        
        internal static string WrongPermissionLevelForAppliedTask {
            get {
                return ResourceManager.GetString("WrongPermissionLevelForAppliedTask", resourceCulture);
            }
        }
        
        internal static string WrongPort {
            get {
                return ResourceManager.GetString("WrongPort", resourceCulture);
            }
        }
        
        internal static string WrongPropertyValueForPMList {
            get {
                return ResourceManager.GetString("WrongPropertyValueForPMList", resourceCulture);
            }
        }
        
        internal static string WrongRoleCodeForSettingPMNodeList {
            get {
                return ResourceManager.GetString("WrongRoleCodeForSettingPMNodeList", resourceCulture);
            }
        }
        
        internal static string WrongServerPollPeriod {
            get {
                return ResourceManager.GetString("WrongServerPollPeriod", resourceCulture);
            }
        }
        
        internal static string WrongSpecialSymbolForAppliedTask {
            get {
                return ResourceManager.GetString("WrongSpecialSymbolForAppliedTask", resourceCulture);
            }
        }
        
        internal static string WrongTcpTunnelSettings {
            get {
                return ResourceManager.GetString("WrongTcpTunnelSettings", resourceCulture);
            }
        }
        
        /// <summary>
        /// This is the last generated member. New keys are added by editing the .resx and
        /// regenerating, because hand edits to this file are overwritten.
        /// </summary>
        internal static string WrongVersionFormatOfDatabase {
            get {
                return ResourceManager.GetString("WrongVersionFormatOfDatabase", resourceCulture);
            }
        }
    }
}
