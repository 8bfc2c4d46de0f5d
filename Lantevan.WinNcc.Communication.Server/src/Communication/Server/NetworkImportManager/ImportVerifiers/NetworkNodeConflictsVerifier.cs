/*
 * Reports a network node data conflict when the import contains a network node file that has no
 * lines. An import without that file yields no errors.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportVerifiers
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Communication.Server.Properties;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Core;

    public class NetworkNodeConflictsVerifier: IImportConflictVerifier
    {
        private readonly ParsedImportFileContainer parsedImportFileContainer;


        public NetworkNodeConflictsVerifier(ParsedImportFileContainer parsedImportFileContainer)
        {
            this.parsedImportFileContainer = parsedImportFileContainer;
        }

        /// <summary>
        /// Verify is an iterator, so the container lookup runs only when the result is enumerated,
        /// and it produces at most one error.
        /// </summary>
        public IEnumerable<ImportErrorDescription> Verify()
        {
            ParsedImportFile networkNodesFile;
            if (this.parsedImportFileContainer.TryGetValue(ImportFileType.NetworkNode, out networkNodesFile))
            {
                var networkNodes = networkNodesFile.GetAllLines();
                // A file that is present but empty, unlike an absent one, produces the conflict
                // error.
                if (!networkNodes.Any())
                {
                    yield return
                        new ImportErrorDescription(ImportErrorType.ConflictNetworkNodesData);
                }
            }
        }
    }
}
