/*
 * Checks an imported license file, taken from the License entry or else the LicenseItc entry, and
 * turns each problem it finds into an ImportErrorDescription. Verify parses the content and skips
 * simple licenses and licenses whose main network is not the trusted one. Otherwise it checks the
 * network number, software version and expiry date, then asks the shared license pool to accept
 * the license. Parsing and validation failures are logged and returned as errors rather than
 * thrown. An empty result means the license passed or was skipped.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;

    using Lantevan.WinNcc.Communication.Server.Properties;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Licensing;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;

    public class LicenseFileInconsistencyVerifier : BaseInconsistencyVerifier
    {
        /// <summary>
        /// Network number this server expects the license to be issued for; a mismatch yields an
        /// IncorrectLicense error.
        /// </summary>
        private readonly int ownNetworkNumber;

        /// <summary>
        /// Only licenses whose main network number equals this value are checked; all others are
        /// skipped without errors.
        /// </summary>
        private readonly int trustedNetworkNumber;

        public LicenseFileInconsistencyVerifier(ParsedImportFileContainer parsedImportFileContainer, int ownNetworkNumber, int trustedNetworkNumber)
            : base(parsedImportFileContainer)
        {
            this.ownNetworkNumber = ownNetworkNumber;
            this.trustedNetworkNumber = trustedNetworkNumber;
        }

        public override IEnumerable<ImportErrorDescription> Verify()
        {
            var result = new List<ImportErrorDescription>();

            // The License entry takes precedence, and the LicenseItc entry is used only when that
            // lookup returns null; with neither present, the result stays empty.
            var licenseFileContent = this.GetFileContent(ImportFileType.License) ?? this.GetFileContent(ImportFileType.LicenseItc);
            if (licenseFileContent != null)
            {
                var licenseParserFactory = new LicenseParserFactory();
                // The factory reads the bytes through a stream to choose a parser, and that parser
                // then parses the same raw array.
                var licenseParser = licenseParserFactory.GetLicenseParser(new MemoryStream(licenseFileContent));

                LicenseInfo licenseInfo = null;
                try
                {
                    licenseInfo = licenseParser.Parse(licenseFileContent);

                    // Simple licenses and licenses of another main network are not verified at
                    // all, so the still-empty list is returned early.
                    if (licenseInfo.IsSimple() || licenseInfo.NetworkInformation.MainNetworkNumber != this.trustedNetworkNumber)
                    {
                        return result;
                    }

                    // This mismatch is recorded but does not stop the version and date checks. It
                    // does prevent the license pool check below, which runs only on an empty
                    // result.
                    if (this.ownNetworkNumber != licenseInfo.NetworkInformation.NetworkNumber)
                    {
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.IncorrectLicense, 
                                "License", 
                                DomainModel.License, 
                                string.Empty));
                    }

                    var version = Assembly.GetExecutingAssembly().GetName().Version;
                    var softwareVersion = new System.Version(version.Major, version.Minor);

                    System.Version licenseSoftwareVersion;
                    // A version string that cannot be parsed is reported with an empty message and
                    // ends the check.
                    if (!System.Version.TryParse(licenseInfo.VersionInfo.VIPNET_Version, out licenseSoftwareVersion))
                    {
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.IncorrectLicense, 
                                "License", 
                                DomainModel.License,
                                string.Empty));
                        return result;
                    }

                    // Licenses older than the software fail. Against 4.5, a license of 4.4 fails,
                    // while 4.5 or 4.5.1 passes, since Version ranks an unset build below any set
                    // one.
                    if (licenseSoftwareVersion.CompareTo(softwareVersion) < 0)
                    {
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.IncorrectLicense, 
                                "License", 
                                DomainModel.License, 
                                Resources.LicenseContainedInGatewayOfInformationIsDesignedToWorkWithAnEarlierVersionOfSoftwareViPNet));
                        return result;
                    }

                    // The termination date is compared with the current UTC time, and a license
                    // with no termination date never counts as expired here.
                    if (licenseInfo.LicenseProperties.TerminationDate.HasValue
                        && System.DateTime.UtcNow > licenseInfo.LicenseProperties.TerminationDate.Value)
                    {
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.IncorrectLicense, 
                                "License", 
                                DomainModel.License, 
                                Resources.TermOfLicenseContainedInGatewayOfInformationHasExpired));
                        return result;
                    }
                }
                catch (LicenseException parsingException)
                {
                    // A LicenseException thrown while parsing or checking becomes an
                    // InconsistentLicense entry and is logged instead of propagating.
                    result.Add(
                        this.CreateImportErrorDescription(
                            ImportErrorType.InconsistentLicense, 
                            "License", 
                            DomainModel.License, 
                            string.Empty));

                    WinNccLogger.WriteError(parsingException, "LicenseProcessing");
                }

                // Only a license with no errors so far reaches the pool. This also means
                // licenseInfo is non-null here, because a parse failure always adds an entry.
                if (!result.Any())
                {
                    try
                    {
                        // The license container comes from the global service locator, so it must
                        // be registered before Verify runs.
                        var licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
                        licenseContainer.LicensePool.CheckLicense(licenseInfo);
                    }
                    catch (BusinessRuleException licenseBreakingException)
                    {
                        // Both kinds of rejection from the pool map to the same
                        // InconsistentLicense entry and are logged under the same category.
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.InconsistentLicense, 
                                "License", 
                                DomainModel.License, 
                                string.Empty));

                        WinNccLogger.WriteError(licenseBreakingException, "LicenseProcessing");
                    }
                    catch (LicenseException licenseValidationException)
                    {
                        result.Add(
                            this.CreateImportErrorDescription(
                                ImportErrorType.InconsistentLicense, 
                                "License", 
                                DomainModel.License, 
                                string.Empty));

                        WinNccLogger.WriteError(licenseValidationException, "LicenseProcessing");
                    }
                }
            }

            return result;
        }
    }
}
