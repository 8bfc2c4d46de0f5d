/*
 * Decides during a network import whether the incoming data carries a license update and, if so,
 * builds a single License update operation. The constructor marks the license as invalid when any
 * current import error is a license error, and Analyze then returns an empty container. Otherwise
 * the license counts as updated when the license file format differs between previous and current
 * file hashes, or when .REG or .drametec files changed in binary form. The update operation then
 * gets the trusted network, the license version taken from current file names and, for a dependant
 * license in a network without a parent, a dependent-network flag.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Licensing;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Анализ возможности обновления лицензии.
    /// </summary>
    public class LicenseAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// True when the current import errors include an incorrect, inconsistent or wrong-version
        /// license; Analyze then produces no operations at all.
        /// </summary>
        private readonly bool invalidLicense;

        /// <summary>
        /// Номер доверительной сети.
        /// </summary>
        private readonly int trustedNetworkNumber;

        /// <summary>
        /// Инициализирует экземпляр класса.
        /// </summary>
        public LicenseAnalyzer(
            IImportDeltaContainer deltaContainer,
            IImportOperationCache operationCache,
            IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData,
            int trustedNetworkNumber)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            this.trustedNetworkNumber = trustedNetworkNumber;
            invalidLicense =
                currentErrorData.Any(error => error.ErrorType == ImportErrorType.IncorrectLicense ||
                                                    error.ErrorType == ImportErrorType.InconsistentLicense ||
                                                    error.ErrorType == ImportErrorType.IncorrectLicenseVersion);
        }

        /// <summary>
        /// Выполняет анализ.
        /// </summary>
        /// <returns>Сформированный контейнер операций.</returns>
        public override IOperationContainer Analyze()
        {
            var operations = new OperationContainerBase();
            if (invalidLicense)
            {
                return operations;
            }

            // The format version change is checked first so that a switch between .REG and
            // .drametec counts as an update even when no binary changes were reported for either
            // extension.
            var licenseUpdated =
                (IsLicenseTypeChanged())
                || DeltaContainer.HasBinaryChangesByExtension(".REG")
                || DeltaContainer.HasBinaryChangesByExtension(".drametec");

            if (!licenseUpdated)
            {
                return operations;
            }

            // Both early exits also return the container, so this method returns a container
            // rather than null, either empty or holding exactly this one operation.
            var licenseUpdate = OperationFactory.CreateOperation(DomainModel.License, OperationMode.Update);
            AddPropertyTrustedNetwork(licenseUpdate);
            AddPropertyLicenseVersion(licenseUpdate);
            AddPropertyDependentNetwork(licenseUpdate);

            operations.Add(licenseUpdate);
            return operations;
        }

        private void AddPropertyLicenseVersion(OperationBase licenseUpdate)
        {
            // The version comes from current file names only; when no current file ends in
            // .drametec or .REG, the LicenseVersion key is left out.
            var licenseVersion = GetLicenseVersion(DeltaContainer.CurFilesHashes);
            if (licenseVersion != null)
            {
                licenseUpdate.OperationData.Add("LicenseVersion", (int)licenseVersion);
            }
        }

        private void AddPropertyDependentNetwork(OperationBase licenseUpdate)
        {
            var incomingLicense = GetIncomingLicense();
            if (incomingLicense.IsDependant() == false)
            {
                return;
            }

            // A non-null parent marks the own network as a filial, so the flag is added only for a
            // dependant license arriving at a network with no parent.
            var isFilialNetwork = ((EntityKeyObject)OperationCache.OwnNetwork.Parent) != null;
            if (isFilialNetwork)
            {
                return;
            }

            licenseUpdate.OperationData.Add("DependentNetwork", true);
        }

        private void AddPropertyTrustedNetwork(OperationBase licenseUpdate)
        {
            // Looks up the network by the number given to the constructor and stores the lookup
            // result under the Network key.
            var trustedNetwork = OperationCache.GetNetworkByNumber(trustedNetworkNumber);
            licenseUpdate.OperationData.Add("Network", trustedNetwork);
        }

        private LicenseInfo GetIncomingLicense()
        {
            IImportDelta importDelta = null;
            if (DeltaContainer.Contains(ImportFileType.License))
            {
                importDelta = DeltaContainer[ImportFileType.License];
            }

            // Checked after License, so when both file types are in the delta, the LicenseItc
            // content is the one parsed.
            if (DeltaContainer.Contains(ImportFileType.LicenseItc))
            {
                importDelta = DeltaContainer[ImportFileType.LicenseItc];
            }

            var factory = new LicenseParserFactory();
            // The content is read twice: a stream over it lets the factory pick a parser, and the
            // raw content is then passed to that parser.
            var licenseParser = factory.GetLicenseParser(new MemoryStream(importDelta.GetCurrentFileContent()));
            var incomingLicense = licenseParser.Parse(importDelta.GetCurrentFileContent());
            return incomingLicense;
        }

        private LicenseVersion? GetLicenseVersion(IDictionary<string, string> hashValues)
        {
            // .drametec is checked before .REG, so when both kinds of file are present the version
            // is 2.0.
            if (hashValues.Keys.Any(item => item.EndsWith(".drametec", StringComparison.InvariantCultureIgnoreCase)))
            {
                return LicenseVersion.Drametec1;
            }

            // Both extension checks ignore case, so a file ending in .reg matches as well.
            if (hashValues.Keys.Any(item => item.EndsWith(".REG", StringComparison.InvariantCultureIgnoreCase)))
            {
                return LicenseVersion.Reg;
            }

            // Null means neither extension appears among the keys; IsLicenseTypeChanged then
            // reports no change for that side.
            return null;
        }

        private bool IsLicenseTypeChanged()
        {
            var currentLicenseVersion = GetLicenseVersion(DeltaContainer.CurFilesHashes);
            var previousLicenseVersion = GetLicenseVersion(DeltaContainer.PrevFilesHashes);

            // Both sides must resolve to a version. For example, previous .REG and current
            // .drametec give Reg versus Drametec1 and count as a change, while going from no
            // license file to .REG does not and relies on the binary-change checks.
            var licenseTypeChanged = currentLicenseVersion != null
                && previousLicenseVersion != null
                && (currentLicenseVersion != previousLicenseVersion);
            return licenseTypeChanged;
        }
    }
}
