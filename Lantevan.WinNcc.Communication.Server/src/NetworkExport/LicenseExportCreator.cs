/*
 * Produces the license file for a dependent trusted network. The network's license information is
 * read, and a license that is not distributed is rejected. The owner name is set to the trusted
 * network's name. A generator is chosen by the license version and writes the license into a
 * memory stream. The file is named with the generator's default name for that license.
 */
using System.Collections.Generic;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Licensing;
using Lantevan.WinNcc.Communication.Server.Properties;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Создает лицензионный файл для выгрузки.
    /// </summary>
    [NetworkExportAttribute(StringFormat = "", FileName = "", StoredProcedureName = "", OnlyForDependentNetwork = true)]
    public class LicenseExportCreator : ExportCreator
    {
        private readonly int trustedNetworkId;

        public LicenseExportCreator(int trustedNetworkId, string storedProcedureName, string stringFormat, string comment)
            : base(storedProcedureName, stringFormat, comment)
        {
            this.trustedNetworkId = trustedNetworkId;
        }

        public override IEnumerable<FileContainer> CreateExportData(string fileName)
        {
            var stream = new MemoryStream();            
            var licenseInfo = GetNetworkLicense(trustedNetworkId);

            // The check comes before any generation, so a license that is not distributed yields
            // no file.
            if (licenseInfo.IsLicenseNotDistributed())
            {
                throw new BusinessRuleException(Resources.ItIsImpossibleToFormNetworkWithExportsToRetainedLicense);
            }

            var factory = new LicenseFileGeneratorFactory();
            // The owner name and the state watcher are set before generation, so the written file
            // reflects them.
            licenseInfo.NetworkInformation.LicenseOwnerName = GetTrustedNetworkName(trustedNetworkId);
            var licenseGenerator = factory.GetLicenseFileGenerator(licenseInfo.Version);
            licenseInfo.SetStateWatcherForRegFile();
            licenseGenerator.GenerateLantevanLicense(licenseInfo, stream);

            // The container name comes from the generator and depends on the license information.
            var filecontainerName = licenseGenerator.GetDefaultFileName(licenseInfo);            
            var containers = new List<FileContainer>
            {
                new FileContainer(filecontainerName, stream)
            };
            
            return containers;
        }
    }
}
