/*
 * Turns the stored import files of a trusted network into one ordered list of operations and saves
 * it on the import content. Analyze reads the import content, drops a license file that fails
 * validation, and stops early if operations already exist or the verifier finds conflicting data.
 * It then builds the list from the trusted network operations, then the output of each entity
 * analyzer in array order, then the cached retrieve operations. GetTrustedNetworkOperations must
 * run before InitAnalyzers and FilterOperations, because it creates the import operation cache
 * that they and the final retrieve step share. Dispose releases that cache, the repository and the
 * verifier.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers;
using Lantevan.WinNcc.Communication.Server.NetworkImportManager.Cleaners;
using Lantevan.WinNcc.Communication.Server.Properties;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals;
using Lantevan.WinNcc.Licensing;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    /// <summary>
    /// The analyzers and importOperationCache fields are replaced on every Analyze call, so an
    /// instance holds state only for its latest analysis.
    /// </summary>
    public class ImportAnalyzer : IDisposable
    {
        private readonly IEnvelopeLogger envelopeLogger;
        private readonly IEntityRepository repository;
        private readonly ImportVerifier verifier;
        /// <summary>
        /// Filled by InitAnalyzers; Analyze runs the analyzers in this array's order and appends
        /// their operations in the same order.
        /// </summary>
        private ImportEntityAnalyzerBase[] analyzers;
        /// <summary>
        /// Created in GetTrustedNetworkOperations around the network operation and null before
        /// that, which is why Dispose checks it.
        /// </summary>
        private IImportOperationCache importOperationCache;

        /// <summary>
        /// Repository and verifier are required; envelopeLogger is not checked and is used only
        /// when conflict data is found and both a node from GetNodeWithNccTask and an envelope name
        /// exist.
        /// </summary>
        public ImportAnalyzer(IEntityRepository repository, ImportVerifier verifier, IEnvelopeLogger envelopeLogger)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (verifier == null)
            {
                throw new ArgumentNullException("verifier");
            }

            this.repository = repository;
            this.verifier = verifier;
            this.envelopeLogger = envelopeLogger;
        }

        /// <summary>
        /// networkDto supplies the name, description and own gateway coordinator; the name and
        /// description are read only when the network has to be created.
        /// </summary>
        public void Analyze(int trustedNetworkNumber, NetworkDto networkDto = null)
        {           
            var importContent = this.repository.GetImportContent(trustedNetworkNumber);
            // With no stored import content there is nothing to analyze, so this is a
            // business-rule error rather than an empty result.
            if (importContent == null)
            {
                throw new BusinessRuleException(Resources.InDBIsNotFoundForAnalysisOfImportFilesForNetworkWithNumber, trustedNetworkNumber);
            }

            // A non-empty serialized operations list means an earlier call already finished;
            // returning here keeps that list instead of rebuilding it.
            if (!importContent.IsOperationsSerializedEmpty)
            {
                WinNccLogger.WriteWarning(
                    $"Импорт для сети {trustedNetworkNumber} уже анализировался. Берем готовый список операций.", "Import");

                return;
            }

            // ToList makes a separate list, so removing a bad license below leaves
            // importContent.ImportFiles, which the conflict check reads, unchanged.
            var currentContent =
                importContent.ImportFiles
                .ToList();

            if (currentContent == null)
            {
                throw new BusinessRuleException(Resources.InDBIsNotFoundForAnalysisOfImportFilesForNetworkWithNumber, trustedNetworkNumber);
            }

            // Runs before the verifier and the analyzers, so a rejected license is neither
            // verified nor turned into operations.
            RemoveInvalidLicenseFromImport(trustedNetworkNumber, currentContent);            

            // Null when the network is not yet in the database; that makes this a first import,
            // with no previous content and a Create operation for the network.
            var trustedNetwork = this.repository.GetNetworkByNumber(trustedNetworkNumber);
            var lastProcessedContent = GetLastProcessedImportContent(trustedNetwork);

            // On conflict the import status and envelope status are already saved, and no
            // operations are stored for this import.
            if (CheckConflictData(trustedNetworkNumber, importContent, trustedNetwork))
            {
                return;
            }

          
            // Every analyzer receives both error lists, one for the current files and one for the
            // last processed files.
            var currentErrorData = verifier.VerifyInconsistentData(currentContent, trustedNetworkNumber);
            var previousErrorData = verifier.VerifyInconsistentData(lastProcessedContent, trustedNetworkNumber);

            // Trusted network operations are added first; this call also creates
            // importOperationCache, which InitAnalyzers then passes to every analyzer.
            var container = new List<IOperation>();
            var trustedNetworkOperationMode = this.GetTrustedNetworkOperationMode(trustedNetwork);
            container.AddRange(this.GetTrustedNetworkOperations(trustedNetworkNumber, networkDto, trustedNetworkOperationMode));

            // ImportDeltaContainer pairs the previous file set, which may be null, with the
            // current one; all analyzers read from this single instance.
            this.InitAnalyzers(trustedNetworkNumber, currentErrorData, previousErrorData, new ImportDeltaContainer(lastProcessedContent, currentContent));

            foreach (var analyzer in this.analyzers)
            {
                var operations = analyzer.Analyze();
                container.AddRange(operations);
            }

            // Only a first import, with no last processed content, is passed through
            // OperationsCleaner, which uses the same cache and network number.
            if (lastProcessedContent == null)
            {
                container = FilterOperations(trustedNetworkNumber, container);
            }

            // Retrieve operations held by the cache are appended after filtering, so
            // OperationsCleaner never receives them.
            var retrieveOperations = importOperationCache.GetAllRetrieveOperations();
            container.AddRange(retrieveOperations.ToArray());

            // The finished list is attached to the import content and persisted by the Save that
            // follows.
            importContent.OperationsContainer = new OperationContainerBase(container);

            this.repository.Save();
        }

        /// <summary>
        /// The cache is disposed only if Analyze created it; the repository and verifier given to
        /// the constructor are disposed as well.
        /// </summary>
        public void Dispose()
        {
            if (this.importOperationCache != null)
            {
                this.importOperationCache.Dispose();
            }
            

            if (this.repository != null)
            {
                this.repository.Dispose();
            }
           
            if (this.verifier != null)
            {
                this.verifier.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the verifier reports conflicts in the full, unfiltered import file
        /// set, after marking the import and its envelope as ErrorData.
        /// </summary>
        private bool CheckConflictData(int trustedNetworkNumber, ImportContent importContent, Network trustedNetwork)
        {
            if (this.verifier.HasConflictData(importContent.ImportFiles))
            {
                WinNccLogger.WriteInformation(
                    $"В импорте из сети {trustedNetworkNumber} обнаружены конфликтные данные.", "Import");
                
                // The status change is saved here, because Analyze returns straight after this. A
                // network not yet in the database has no import status to set.
                trustedNetwork?.Import.SetImportStatus(ImportStatus.ErrorData, this.repository);
                SetErrorEnvelopeEventStatus(trustedNetworkNumber, importContent);
                this.repository.Save();

                return true;
            }

            return false;
        }

        /// <summary>
        /// The cleaner's result is materialized into a list so Analyze can keep appending retrieve
        /// operations to it.
        /// </summary>
        private List<IOperation> FilterOperations(int trustedNetworkNumber, List<IOperation> container)
        {
            var cleaner = new OperationsCleaner(this.importOperationCache, trustedNetworkNumber);
            var filteredOperations = cleaner.Process(container).ToList();
            return filteredOperations;
        }

        /// <summary>
        /// Returns null when the network, its Import record or its last processed content is
        /// missing; Analyze treats that null as a first import.
        /// </summary>
        private IEnumerable<ImportFile> GetLastProcessedImportContent(Network trustedNetwork)
        {
            IEnumerable<ImportFile> lastProcessedContent = null;
            if (trustedNetwork != null && trustedNetwork.Import != null)
            {
                lastProcessedContent = trustedNetwork.Import.LastProcessedImportContent == null
                    ? null
                    : trustedNetwork.Import.LastProcessedImportContent.ImportFiles;
            }

            return lastProcessedContent;
        }

        /// <summary>
        /// Builds a NetworkNode Retrieve operation for the own gate coordinator; other operations
        /// point to it through this operation's Id, not through the node id.
        /// </summary>
        private IOperation GetOwnGatewayCoordinatorRetrieveOperation(NetworkDto networkDto)
        {
            // If networkDto or its OwnGateCoordinator is null, 0 is used as the node id.
            var ownGatewayCoordinatorIdentifier = networkDto?.OwnGateCoordinator ?? 0;
            var ownGatewayCoordinatorOperation = new OperationBase(
                DomainModel.NetworkNode,
                OperationMode.Retrieve);

            ownGatewayCoordinatorOperation.OperationData.Add(
                nameof(NetworkDto.Id),
                ownGatewayCoordinatorIdentifier);

            return ownGatewayCoordinatorOperation;
        }

        /// <summary>
        /// A network absent from the database gets a Create operation; an existing one is only
        /// retrieved.
        /// </summary>
        private OperationMode GetTrustedNetworkOperationMode(Network trustedNetwork)
        {
            if (trustedNetwork == null)
            {
                return OperationMode.Create;
            }
            return OperationMode.Retrieve;
        }

        /// <summary>
        /// Returns the operations that set up the trusted network and, as a side effect, replaces
        /// importOperationCache with one built around the network operation.
        /// </summary>
        private OperationContainerBase GetTrustedNetworkOperations(int trustedNetworkNumber,
            NetworkDto networkDto, OperationMode trustedNetworkOperationMode)
        {
            var trustedNetworkOperationContainer = new OperationContainerBase();

            var operationData = new OperationDataContainer();
            IOperation networkCreateOperation = null;

            // First import: the coordinator retrieve goes into the container before the network
            // create, and the create's OwnGateCoordinator value is that retrieve's operation Id.
            if (trustedNetworkOperationMode == OperationMode.Create)
            {
                WinNccLogger.WriteInformation(
                    $"Создание операций для сети {trustedNetworkNumber} при первичном импорте", "Import");

                var ownGatewayCoordinatorOperation = this.GetOwnGatewayCoordinatorRetrieveOperation(networkDto);

                operationData.Add(
                    nameof(NetworkDto.Number),
                    trustedNetworkNumber);

                operationData.Add(
                    nameof(NetworkDto.IsOwnNetwork),
                    false);

                operationData.Add(
                    nameof(NetworkDto.OwnGateCoordinator),
                ownGatewayCoordinatorOperation.Id);

                operationData.Add(
                    nameof(NetworkDto.Name),
                    networkDto.Name);

                operationData.Add(
                    nameof(NetworkDto.Description),
                    networkDto.Description ?? string.Empty);

                 networkCreateOperation = new OperationBase(
                   DomainModel.Network,
                   trustedNetworkOperationMode,
                   operationData)
                {
                    UseSeparateContext = false
                };

                trustedNetworkOperationContainer.Add(ownGatewayCoordinatorOperation);
                trustedNetworkOperationContainer.Add(networkCreateOperation);
            }
            else if (trustedNetworkOperationMode == OperationMode.Retrieve)
            {
                WinNccLogger.WriteInformation(
                    $"Создание операций для сети {trustedNetworkNumber} при импорте", "Import");

                // This branch is reached only when the earlier lookup by the same number found the
                // network, so network is expected to be non-null here.
                var network = this.repository.GetNetworkByNumber(trustedNetworkNumber);

                operationData.Add(
                    nameof(NetworkDto.Id),
                    network.Id);

                networkCreateOperation = new OperationBase(
                   DomainModel.Network,
                   trustedNetworkOperationMode,
                   operationData);

                trustedNetworkOperationContainer.Add(networkCreateOperation);

                //если узел, который является ЦУС сети, не привязан к объекту Сеть в НЦУ
                if (network.OwnGateCoordinator == null)
                {
                    // The update names the network and its coordinator by the operation Ids of the
                    // network retrieve and the coordinator retrieve, and both are added to the
                    // container before it.
                    var ownGatewayCoordinatorOperation = this.GetOwnGatewayCoordinatorRetrieveOperation(networkDto);

                    var registerCoordinatorOnNetworkOperation = new OperationBase(
                        DomainModel.Network,
                        OperationMode.Update);

                    var modifyParameters = new OperationDataContainer();
                    modifyParameters.Add(
                        nameof(NetworkDto.Id),
                        networkCreateOperation.Id);
                    modifyParameters.Add(
                        nameof(NetworkDto.OwnGateCoordinator),
                        ownGatewayCoordinatorOperation.Id);

                    registerCoordinatorOnNetworkOperation.OperationData = modifyParameters;

                    trustedNetworkOperationContainer.Add(ownGatewayCoordinatorOperation);
                    trustedNetworkOperationContainer.Add(registerCoordinatorOnNetworkOperation);
                }
            }

            // networkCreateOperation is the Create or the Retrieve operation for the network,
            // whichever branch ran.
            this.importOperationCache = new ImportOperationCache(this.repository, networkCreateOperation);

            return trustedNetworkOperationContainer;
        }

        /// <summary>
        /// All analyzers share one delta container, one cache and one pair of error lists;
        /// LinkableNetworkObjectAnalyzer, LinksAnalyzer, BinaryFileAnalyzer and LicenseAnalyzer
        /// also get the network number, the repository or both.
        /// </summary>
        private void InitAnalyzers(int trustedNetworkNumber, IEnumerable<ImportErrorDescription> currentErrorData,
            IEnumerable<ImportErrorDescription> previousErrorData, ImportDeltaContainer deltaContainer)
        {
            this.analyzers = new ImportEntityAnalyzerBase[]
            {
                //абонентские узлы должны проверяться ДО координаторов
                new NetworkNodeAnalyzer(deltaContainer, importOperationCache, currentErrorData, previousErrorData),

                new CoordinatorAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new WorkstationAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new EndpointAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new GatewayAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new TunnelsCountInfoAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new LinkableNetworkObjectAnalyzer(deltaContainer, 
                    this.importOperationCache, currentErrorData, previousErrorData, trustedNetworkNumber, repository),

                new UserDivisionRegistrationAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new UserAliasAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new LinkableObjectRegistrationOnNodesAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new LinksAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData, this.repository),

                new LegacyCollectiveAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new IplirAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new ExtnetAnalyzer(deltaContainer, 
                    this.importOperationCache, currentErrorData, previousErrorData),
                new AppliedTaskRegistrationAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),

                new VariantAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),

                new BinaryFileAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData, trustedNetworkNumber),
                new DnsAnalyazer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new VpnFileAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData),
                new LicenseAnalyzer(deltaContainer, this.importOperationCache, currentErrorData, previousErrorData, trustedNetworkNumber )
            };
        }

        /// <summary>
        /// A license passes only if its content is non-empty, it parses, it is not a simple license
        /// and its main network number equals the trusted network number; a LicenseException counts
        /// as failure, and other exceptions propagate.
        /// </summary>
        private bool IsCorrectLicenseContent(ImportFile licenseFile, int trustedNetworkNumber)
        {
            if (licenseFile.Content.Length > 0)
            {
                try
                {
                    var parserFactory = new LicenseParserFactory();
                    var parser = parserFactory.GetLicenseParser(new System.IO.MemoryStream(licenseFile.Content));
                    var licenseInfo = parser.Parse(licenseFile.Content);

                    if (!licenseInfo.IsSimple()
                        && licenseInfo.NetworkInformation.MainNetworkNumber == trustedNetworkNumber)
                    {
                        return true;
                    }
                }
                catch (LicenseException)
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// A LicenseItc file is preferred over a License file, and only that one chosen file is
        /// checked and possibly removed from the working list.
        /// </summary>
        private void RemoveInvalidLicenseFromImport(int trustedNetworkNumber, List<ImportFile> currentContent)
        {
            var licenseFile =(
                currentContent.FirstOrDefault(x =>
                    x.ImportFileType == ImportFileType.LicenseItc) 
                ?? currentContent.FirstOrDefault(x =>
                        x.ImportFileType == ImportFileType.License));

            if (licenseFile == null)
            {
                return;
            }

            // For example, a license whose main network number is 5, found in an import from
            // network 7, is removed with a warning.
            if (!IsCorrectLicenseContent(licenseFile, trustedNetworkNumber))
            {
                WinNccLogger.WriteWarning(
                    $"Лицензия из импорта из сети {trustedNetworkNumber} повреждена.", "Import");
                currentContent.Remove(licenseFile);
            }
        }

        /// <summary>
        /// The envelope is marked as ErrorData only when a node from GetNodeWithNccTask exists and
        /// the import content has an envelope name; otherwise nothing is recorded.
        /// </summary>
        private void SetErrorEnvelopeEventStatus(int trustedNetworkNumber, ImportContent importContent)
        {
            var nccNode = this.repository.GetNodeWithNccTask(trustedNetworkNumber);
            if (nccNode != null)
            {
                if (!string.IsNullOrEmpty(importContent.EnvelopeName))
                {
                    this.envelopeLogger.UpdateEnvelopeStatus(importContent.EnvelopeName, EnvelopeEventStatus.ErrorData,
                        nccNode);
                }
            }
        }
    }
}
