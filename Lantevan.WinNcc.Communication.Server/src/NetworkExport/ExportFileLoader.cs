/*
 * Turns the stored export of one trusted network into a downloadable file. The network is found by
 * number, and its export is loaded through NetworkExportLoader, using the own network number from
 * the license. The content is returned as FileStreamData that carries the request and session ids.
 * The loader owns the injected repository and disposes it in Dispose.
 */
using System;
using System.IO;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Loaders;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Communication.Server.Properties;
using Unity;

namespace Lantevan.WinNcc.NetworkExport
{
    /// <summary>
    /// Осуществляет загрузку информации для выгрузки.
    /// </summary>
    public class ExportFileLoader : IDisposable
    {
        private readonly ILicenseContainer licenseContainer;
        private readonly IEntityRepository repository;

        [InjectionConstructor]
        public ExportFileLoader(IEntityRepository repository, ILicenseContainer licenseContainer)
        {
            // Both dependencies are checked here, so GetExportFile can use them without further
            // checks.
            if (repository == null)
            {
                throw new ArgumentNullException(nameof(repository));
            }

            if (licenseContainer == null)
            {
                throw new ArgumentNullException(nameof(licenseContainer));
            }

            this.repository = repository;
            this.licenseContainer = licenseContainer;
        }

        /// <summary>
        /// Возвращает файл для выгрузки для конкретной доверенной сети
        /// </summary>
        public FileStreamData GetExportFile(NetworkRequest request)
        {
            // The own network number comes from the license information, not from the repository.
            var networkExportBuilder = new NetworkExportLoader(licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber);
            var network = repository.GetNetworkByNumber(request.NetworkNumber);
            var exportedNetwork = networkExportBuilder.GetExport(network.Id, repository);

            // A missing export, or one with empty content, is rejected instead of producing an
            // empty file.
            if (exportedNetwork == null || exportedNetwork.Content == null)
            {
                throw new BusinessRuleException(Resources.NoLinkingInformationThatCanBeStoredInFile);
            }

            // The content stream wraps the stored byte array and starts at position 0, ready to be
            // read.
            var file = new FileStreamData
            {                
                RequestId = request.RequestId,
                SessionId = request.SessionId,                
                Name = exportedNetwork.FileName,
                Content = new MemoryStream(exportedNetwork.Content),
                HasContent = true
            };

            return file;
        }

        public void Dispose()
        {
            // Disposing the loader disposes the injected repository, so the repository must not be
            // used afterwards.
            repository.Dispose();
        }
    }
}
