/*
 * Checks the own network stored in the database against the license and brings two of its fields
 * to fixed values. CheckOwnNetwork first makes sure an own network exists and that its number
 * equals the license's network number, and throws WinNccException otherwise. It then sets MaxVer
 * to at least 2 and SoftwareType to a fixed string, and saves. The service disposes the repository
 * it was given.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Сервис обработки собственной сети.
    /// </summary>
    public class OwnNetworkService : IDisposable
    {
        /// <summary>
        /// Инициализирует объект <see cref="OwnNetworkService"/>.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="licenseContainer">Контейнер лицензионной информации.</param>
        public OwnNetworkService(IEntityRepository repository, ILicenseContainer licenseContainer)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (licenseContainer == null)
            {
                throw new ArgumentNullException("licenseContainer");
            }

            this.repository = repository;
            this.licenseContainer = licenseContainer;
        }

        /// <summary>
        /// Проверка корректности создания собственной сети.
        /// </summary>
        public void CheckOwnNetwork()
        {
            CheckOwnNetworkFromDbAndLicense();
            CheckOwnNetworkTypeAndMaxVer();
        }

        #region IDisposable Members

        /// <summary>
        /// Освобождает ресурсы.
        /// </summary>
        public void Dispose()
        {
            // The repository passed to the constructor is disposed here, so the caller must not
            // use it after disposing the service.
            if (repository != null)
            {
                repository.Dispose();
            }
        }

        #endregion

        private readonly ILicenseContainer licenseContainer;
        private readonly IEntityRepository repository;

        private void CheckOwnNetworkFromDbAndLicense()
        {
            var ownNetworkFromDB = this.repository.GetOwnNetwork();
            if (ownNetworkFromDB == null)
            {
                throw new WinNccException(Resources.OwnNetworkNotFound);
            }

            // A mismatch throws with both numbers formatted into the message, the database number
            // first and then the license number.
            if (ownNetworkFromDB.Number != this.licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber)
            {
                throw new WinNccException(string.Format(Resources.WrongNetworkNumberExceptionMessage, ownNetworkFromDB.Number, this.licenseContainer.LicenseInfo.NetworkInformation.NetworkNumber));
            }
        }

        private void CheckOwnNetworkTypeAndMaxVer()
        {
            var ownNetwork = GetOwnNetwork();
            // This raises MaxVer to a floor of 2: a value of 1 becomes 2, and 3 is kept.
            if (ownNetwork.MaxVer < 2)
            {
                ownNetwork.MaxVer = 2;
            }

            if (ownNetwork.SoftwareType != "CUSTOM 4.X")
            {
                ownNetwork.SoftwareType = "CUSTOM 4.X";
            }

            // Save runs even when neither field changed.
            this.repository.Save();
        }

        private Network GetOwnNetwork()
        {
            var queryOptions = new QueryObject(DomainModel.Network);
            // The own network is found by the IsOwnNetwork filter. When nothing matches,
            // FirstOrDefault returns null.
            queryOptions.Filters["IsOwnNetwork"] = true;
            var network = this.repository.GetEntityObjectsByQuery<Network>(queryOptions).FirstOrDefault();
            return network;
        }
    }
}
