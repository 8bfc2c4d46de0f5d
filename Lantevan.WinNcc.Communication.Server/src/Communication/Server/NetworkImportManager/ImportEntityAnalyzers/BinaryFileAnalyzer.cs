/*
 * Decides which update operations an import needs for binary files with CRL, TRL and p7s
 * extensions. Analyze asks the delta container whether each of these file kinds changed, and
 * compares CRL file names and hashes itself. For each changed kind it emits one update operation
 * on the trusted network. It then adds a certificate-file update whenever such files are present
 * now. Every operation is built by CreateOperation, which resolves the network id from the trusted
 * network number given to the constructor.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Operations;

    /// <summary>
    /// Анализатор разнесенных бинарных файлов (crl и trl).
    /// </summary>
    public class BinaryFileAnalyzer : ImportEntityAnalyzerBase
    {
        #region Constructor Region

        public BinaryFileAnalyzer(
            IImportDeltaContainer deltaContainer, 
            IImportOperationCache operationCache, 
            IEnumerable<ImportErrorDescription> currentErrorData, 
            IEnumerable<ImportErrorDescription> previousErrorData,
            int trustedNetworkNumber)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // Kept for CreateOperation, which looks up the network id by this number for every
            // operation it builds.
            this.trustedNetworkNumber = trustedNetworkNumber;
        }

        #endregion

        #region Analyze Method

        public override IOperationContainer Analyze()
        {
            var crlFilesUpdated = CheckCrlFiles();
            var trlFilesModified = DeltaContainer.HasBinaryChangesByExtension(".TRL");
            var p7SIsModified = DeltaContainer.HasBinaryChangesByExtension(".p7s");

            OperationContainerBase operationContainer = new OperationContainerBase();

            // The Network operations are added in a fixed order (CrlFiles, TrlFiles, P7SFiles),
            // each only when its flag is set, so nothing is added here if no kind changed.
            if (crlFilesUpdated)
            {
                operationContainer.Add(CreateOperation(OperationMode.Update, "CrlFiles", DomainModel.Network));
            }

            if (trlFilesModified)
            {
                operationContainer.Add(CreateOperation(OperationMode.Update, "TrlFiles", DomainModel.Network));
            }

            if (p7SIsModified)
            {
                operationContainer.Add(CreateOperation(OperationMode.Update, "P7SFiles", DomainModel.Network));
            }

            // The certificate-file update is appended last and depends only on which files exist
            // now, not on whether they changed.
            operationContainer.AddRange(UpdateCertificateFiles());
            return operationContainer;
        }

        /// <summary>
        /// Проверка, обновились ли файлы CRL.
        /// </summary>
        /// <returns>true, если файлы обновлялись, иначе - false.</returns>
        private bool CheckCrlFiles()
        {
            var currentFilesHashes = DeltaContainer.CurFilesHashes;
            var previousFilesHashes = DeltaContainer.PrevFilesHashes;

            // The suffix match ignores case, so both A.CRL and b.crl count as CRL files.
            var curCrlFilesNames = currentFilesHashes.Keys.Where(item => item.EndsWith(".CRL", StringComparison.InvariantCultureIgnoreCase)).ToArray();
            var prevCrlFilesNames = previousFilesHashes.Keys.Where(item => item.EndsWith(".CRL", StringComparison.InvariantCultureIgnoreCase)).ToArray();

            // Except uses the default case-sensitive string comparison, and any added or removed
            // CRL file means an update. Example: previous {A.CRL} and current {A.CRL, B.CRL} leave
            // B.CRL, so the result is true.
            if (curCrlFilesNames.Except(prevCrlFilesNames).Any() || prevCrlFilesNames.Except(curCrlFilesNames).Any())
            {
                return true;
            }

            // Reached only when both name sets match, so every current name is also a key of
            // previousFilesHashes and the lookup below finds it.
            foreach (string crlFilename in curCrlFilesNames)
            {
                string curCrlFileHash = currentFilesHashes[crlFilename];
                string prevCrlFileHash = previousFilesHashes[crlFilename];

                if (curCrlFileHash != prevCrlFileHash)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Создает операцию разнесения для СП.
        /// </summary>
        /// <param name="operationMode">Тип операции.</param>
        /// <returns>Созданная операция разнесения.</returns>
        private IOperation CreateOperation(OperationMode operationMode, string operationPropertyName, DomainModel objectType)
        {
            var operation = OperationFactory.CreateOperation(objectType, operationMode);
            var networkId = OperationCache.GetNetworkByNumber(trustedNetworkNumber);

            // Network operations store the network id under Id and other types under Network, and
            // the property name gets an empty value. Example: (Update, "TrlFiles", Network) gives
            // Id = networkId and TrlFiles = "".
            operation.OperationData.Add(objectType == DomainModel.Network ? "Id" : "Network", networkId);
            operation.OperationData.Add(operationPropertyName, string.Empty);

            if (objectType == DomainModel.Network)
            {
                // Network operations are flagged as fake, while CertificateFile operations are
                // not.
                operation.IsFakeOperation = true;
            }

            return operation;
        }

        /// <summary>
        /// Создает комплексную операцию обновления файлов сертификатов.
        /// </summary>
        /// <returns>Комплексная операция.</returns>
        private OperationContainerBase UpdateCertificateFiles()
        {
            OperationContainerBase operationContainer = new OperationContainerBase();
            var currentFilesHashes = DeltaContainer.CurFilesHashes;
            // Any current file with one of the three extensions, in any letter case, triggers a
            // single CertificateFile operation carrying the CrlFiles property.
            if (currentFilesHashes.Keys.Any(item => item.EndsWith(".CRL", StringComparison.InvariantCultureIgnoreCase)
                                                    || item.EndsWith(".TRL", StringComparison.InvariantCultureIgnoreCase)
                                                    || item.EndsWith(".p7s", StringComparison.InvariantCultureIgnoreCase)))
            {
                operationContainer.Add(CreateOperation(OperationMode.Update, "CrlFiles", DomainModel.CertificateFile));
            }

            return operationContainer;
        }
        #endregion

        #region Constants

        /// <summary>
        /// Номер доверенной сети на новом КЦ.
        /// </summary>
        private readonly int trustedNetworkNumber;

        #endregion
    }
}
