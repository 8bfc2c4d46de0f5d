/*
 * Updates the license of the own network from a license file already held in the network's import
 * content. The file is chosen by the "LicenseVersion" value in the operation data. Any failure
 * raises a fixed license-update error message and rethrows. The result is always null.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Workflow.LicenseManager;
using Lantevan.WinNcc.Workflow.Properties;

namespace Lantevan.WinNcc.Workflow.OperationHandlers
{
    /// <summary>
    /// Исполнитель операции на обновление лицензии для сети.
    /// </summary>
    [OperationExecutor(ObjectType = DomainModel.License, OperationMode = OperationMode.Update)]
    public class UpdateLicenseOperationExecutor : OperationExecutorBase
    {
        /// <inheritdoc />
        protected override OperationResult ExecuteOperation(IOperation operation, IOperationContainerHandlerCache cache,
            IEntityRepository repository)
        {
            try
            {
                if (operation.OperationMode != OperationMode.Update)
                {
                    throw new ArgumentException(
                        Resources.ImpossibleInOperationOfLicenseUpdationProcessOperationOfOtherType);
                }

                // network supplies the number used to find the import content, while netwReloaded
                // only decides whether the update runs at all.
                var network = this.GetValueFromCacheByParameterName<Network>("Network", operation, cache, repository);
                Network netwReloaded = repository.GetOwnNetwork();

                // If the repository returns no own network, nothing is updated and no error is
                // raised.
                if (netwReloaded != null)
                {
                    LicenseVersion licenseVersion;
                    if (operation.OperationData.Contains("LicenseVersion"))
                    {
                        // The stored int is cast directly to LicenseVersion, with no range check.
                        licenseVersion = (LicenseVersion)this.GetValueFromOperationData<int>("LicenseVersion", operation);
                    }
                    else
                    {
                        throw new ArgumentException("Unknown license file format.");
                    }

                    // The controller is built around the same repository and disposed when the
                    // block ends.
                    using (var licensesController = this.CreateRepositoryDependentObject<LicenseController>(repository))
                    {
                        var importContent = repository.GetImportContent(network.Number);
                        // This picks the LicenseItc file for Drametec1 and the License file for
                        // Reg. First throws if no file matches, and that exception is caught
                        // below, reported and rethrown.
                        var licenseFiles = importContent.ImportFiles.First(i =>
                            (i.ImportFileType == ImportFileType.LicenseItc && licenseVersion == LicenseVersion.Drametec1) ||
                            (i.ImportFileType == ImportFileType.License && licenseVersion == LicenseVersion.Reg));
                        var licenseContent = new LicenseContent { Content = licenseFiles.Content };
                        licensesController.UpdateLicense(licenseContent);
                    }
                }
            }
            catch (Exception)
            {
                // The message is the same for every failure, so it carries no detail about the
                // cause.
                RaiseMessageGenerated(Resources.LiceseUpdateForNetworkFailed);
                throw;
            }

            return null;
        }
    }
}
