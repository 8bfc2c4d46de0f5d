/*
 * Sets gateway coordinators on networks from GT*.way files in two passes. DoWork first reads the
 * import folder to set each network's trusted gate coordinator, then reads the subfolders of the
 * export folder to set own gate coordinators on trusted networks. A regex parses each file into a
 * network number and a coordinator's inner identifier; the export pass also takes the trusted
 * network number from the subfolder name. Each file is applied in its own ReadCommitted
 * transaction, and the affected network is written back to the local cache. A badly formatted file
 * is skipped, while a network number missing from the database stops the rest of that pass.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Конвертер о доверенных шлюзах и шлюзах в доверенные сети
    /// </summary>
    [TempExportConvertionDescription("AboutGatewayCoordinators", "AboutGatewayCoordinators")]
    internal class GatewayConverter : BaseConverter
    {
        /// <summary>
        /// Singleline mode lets .*? span lines. The first "N" followed by digits gives the own
        /// network number, and the nearest following "L" with digits gives the gateway's inner
        /// identifier; "N 12" on one line and "L 3" on a later one give 12 and 3.
        /// </summary>
        private const string FilePattern = @"(?s)N\s+(\d+).*?L\s+(\d+)";

        /// <summary>
        /// Holds one subfolder per trusted network, each containing GT*.way files.
        /// </summary>
        private readonly string exportDirectoryPath;
        /// <summary>
        /// Holds GT*.way files directly, with no subfolders searched.
        /// </summary>
        private readonly string importDirectoryPath;

        public GatewayConverter(
            string winNccConnectionString,
            ILicenseContainer licenseContainer,
            ILocalCache localCache,
            string importDirectoryPath,
            string exportDirectoryPath)
            : base(winNccConnectionString, null, licenseContainer, localCache)
        {
            this.importDirectoryPath = importDirectoryPath;
            this.exportDirectoryPath = exportDirectoryPath;
        }

        /// <summary>
        /// The import pass runs before the export pass. Each pass stops only itself, so an early
        /// return in the first still lets the second run.
        /// </summary>
        public override void DoWork()
        {
            AddTrustedGateways();
            AddOwnGateways();
        }

        /// <summary>
        /// A missing folder or no matching files only logs a warning and changes nothing.
        /// </summary>
        private void AddTrustedGateways()
        {
            if (!Directory.Exists(importDirectoryPath))
            {
                WinNccLogger.WriteWarning("Папка импорта отсутсвует.", "Converter");
                return;
            }

            string[] files = Directory.GetFiles(importDirectoryPath, "GT*.way", SearchOption.TopDirectoryOnly);
            if (files.Length == 0)
            {
                WinNccLogger.WriteWarning("Файлы импорта отсутствуют.", "Converter");
                return;
            }

            // Files are handled in the order Directory.GetFiles returns them; a true result
            // abandons the remaining files.
            foreach (var gatewayFile in files)
            {
                bool stopProcessing = ProcessGatewayFileFromImport(gatewayFile);
                if (stopProcessing)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Returns true only when the file's own network is not in the database, telling the caller
        /// to stop. It returns false for an unparsable file and after a successful update. The
        /// early return leaves the unit of work disposed without Complete.
        /// </summary>
        private bool ProcessGatewayFileFromImport(string importGatewayFile)
        {
            GatewayFileContent content = ParseGatewayFile(importGatewayFile);

            if (content == null)
            {
                WinNccLogger.WriteWarning(
                    String.Format("Файл {0} имеет некорректный формат.", importGatewayFile),
                    "Converter");

                return false;
            }

            using (var uow = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                var repository = RepositoryFactory.CreateWithoutEvents();

                Network ownNetwork = repository.GetNetworkByNumber(content.OwnNetworkNumber);
                if (ownNetwork == null)
                {
                    return true;
                }

                Coordinator gateway =
                    repository.GetCoordinatorByInnerNetworkIdentifier(ownNetwork.Id, content.InnerNetworkIdentifier);

                if (gateway != null)
                {
                    // Saves only when the gateway differs from the current trusted coordinator.
                    // When no coordinator matches, nothing is saved, but the network is still
                    // cached and the transaction completed.
                    if (ownNetwork.TrustedGateCoordinator == null ||
                        ownNetwork.TrustedGateCoordinator != gateway)
                    {
                        ownNetwork.SetTrustedCoordinator(gateway, repository);
                        repository.Save();
                    }
                }

                // Refreshes the cache with the network as loaded and possibly changed in this
                // transaction.
                LocalCache.SetNetwork(ownNetwork);
                uow.Complete();
            }

            return false;
        }

        private void AddOwnGateways()
        {
            if (!Directory.Exists(exportDirectoryPath))
            {
                WinNccLogger.WriteWarning("Папка экспорта отсутсвует.", "Converter");
                return;
            }

            // Takes files only from immediate subfolders, not from the export folder itself or
            // deeper levels; export\27\GT01.way later yields trusted network 27.
            string[] exportedGateways = Directory
                .EnumerateDirectories(exportDirectoryPath)
                .SelectMany(directory => Directory.EnumerateFiles(directory, "GT*.way", SearchOption.TopDirectoryOnly)).
                ToArray();

            if (exportedGateways.Length == 0)
            {
                WinNccLogger.WriteWarning("Файлы экспорта отсутствуют.", "Converter");
                return;
            }

            foreach (string exportedGateway in exportedGateways)
            {
                bool stopProcessing = ProcessGatewayFileFromExport(exportedGateway);
                if (stopProcessing)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Same contract as the import pass: returns true when either network is missing, which
        /// stops the pass, and false otherwise.
        /// </summary>
        private bool ProcessGatewayFileFromExport(string exportGatewayFile)
        {
            var content = ParseExportGatewayFile(exportGatewayFile);

            if (content == null)
            {
                WinNccLogger.WriteWarning(
                    String.Format("Файл {0} имеет некорректный формат.", exportGatewayFile),
                    "Converter");

                return false;
            }

            using (var uow = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                var repository = RepositoryFactory.CreateWithoutEvents();

                Network trustedNetwork = repository.GetNetworkByNumber(content.TrustedNetworkNumber);
                Network ownNetwork = repository.GetNetworkByNumber(content.OwnNetworkNumber);
                if (trustedNetwork == null || ownNetwork == null)
                {
                    return true;
                }

                Coordinator gateway =
                    repository.GetCoordinatorByInnerNetworkIdentifier(ownNetwork.Id, content.InnerNetworkIdentifier);

                // A missing coordinator is reported as a critical error, yet the trusted network
                // is still cached and the transaction completed.
                if (gateway == null)
                {
                    LogAbsentOwnGateway(content);
                }
                else if (trustedNetwork.OwnGateCoordinator == null ||
                    trustedNetwork.OwnGateCoordinator != gateway)
                {
                    trustedNetwork.SetOwnGateCoordinator(gateway, repository);
                    repository.Save();
                }

                LocalCache.SetNetwork(trustedNetwork);
                uow.Complete();
            }

            return false;
        }

        /// <summary>
        /// Sends the same text both to the converter output, as a critical error, and to the log,
        /// as a warning.
        /// </summary>
        private void LogAbsentOwnGateway(ExportGatewayFileContent content)
        {
            string message = string.Format(Resources.OwnGatewayNotFound, content.TrustedNetworkNumber);
            WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Set, ConverterMessageType.CriticalError, message));
            WinNccLogger.WriteWarning(message, "Converter");
        }

        /// <summary>
        /// Returns null for an empty or whitespace-only file, no pattern match, or a number too
        /// large for Int32. Read errors are logged and also return null, so callers treat every one
        /// of these cases as a bad format.
        /// </summary>
        private GatewayFileContent ParseGatewayFile(string gatewayFile)
        {
            try
            {
                using (var reader = new StreamReader(gatewayFile))
                {
                    var content = reader.ReadToEnd();
                    if (string.IsNullOrWhiteSpace(content))
                    {
                        return null;
                    }

                    var match = Regex.Match(content, FilePattern, RegexOptions.Compiled);
                    if (!match.Success)
                    {
                        return null;
                    }

                    int ownNetworkNumber;
                    if (!Int32.TryParse(match.Groups[1].Value, out ownNetworkNumber))
                    {
                        return null;
                    }

                    int gatewayIdentifier;
                    if (!Int32.TryParse(match.Groups[2].Value, out gatewayIdentifier))
                    {
                        return null;
                    }

                    return new GatewayFileContent { OwnNetworkNumber = ownNetworkNumber, InnerNetworkIdentifier = gatewayIdentifier };
                }
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Converter");
            }

            return null;
        }

        /// <summary>
        /// The trusted network number is the name of the file's folder. A non-numeric name such as
        /// "backup" returns null before the file is read.
        /// </summary>
        private ExportGatewayFileContent ParseExportGatewayFile(string gatewayFile)
        {
            try
            {
                var directoryInfo = new FileInfo(gatewayFile).Directory;

                int trustedNetworkNumber;
                if (!Int32.TryParse(directoryInfo.Name, out trustedNetworkNumber))
                {
                    return null;
                }

                var content = ParseGatewayFile(gatewayFile);
                if (content == null)
                {
                    return null;
                }

                return new ExportGatewayFileContent()
                {
                    OwnNetworkNumber = content.OwnNetworkNumber,
                    InnerNetworkIdentifier = content.InnerNetworkIdentifier,
                    TrustedNetworkNumber = trustedNetworkNumber
                };
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Converter");
            }

            return null;
        }

        /// <summary>
        /// Values parsed from a gateway file's text.
        /// </summary>
        private class GatewayFileContent
        {
            public int InnerNetworkIdentifier { get; set; }
            public int OwnNetworkNumber { get; set; }
        }

        /// <summary>
        /// Adds the trusted network number taken from the export subfolder name.
        /// </summary>
        private sealed class ExportGatewayFileContent : GatewayFileContent
        {
            public int TrustedNetworkNumber { get; set; }
        }
    }
}
