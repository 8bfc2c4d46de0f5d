/*
 * Runs database sanity checks before startup using an injected repository and own-network service.
 * The checks run only once the database holds at least one network and at least one license. In
 * that case the own-network check runs first, then the installation-date record is checked. A
 * missing or invalid record stops startup with a WinNccException. Dispose releases the repository,
 * so the helper owns it.
 */
using System;
using System.Linq;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Communication.Server
{
    /// <summary>
    /// Класс для выполнения проверок, перед запуском WinNcc
    /// </summary>
    public class WinNccStartHelper : IWinNccStartHelper
    {
        private readonly IEntityRepository repository;
        private readonly OwnNetworkService service;

        public WinNccStartHelper(IEntityRepository repository, OwnNetworkService service)
        {
            // Both dependencies are rejected here when null, so the other methods never test them
            // again.
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (service == null)
            {
                throw new ArgumentNullException("service");
            }

            this.repository = repository;
            this.service = service;
        }

        /// <see cref="IWinNccStartHelper.Dispose"/>
        public void Dispose()
        {
            if (repository != null)
            {
                repository.Dispose();
            }
        }

        /// <see cref="IWinNccStartHelper.CheckDbStateBeforeStart"/>
        public void CheckDbStateBeforeStart()
        {
            // Despite the names, these are full arrays of entities; only whether they are empty is
            // used below.
            var networksCount = repository.GetAll<Network>().ToArray();
            var licensesCount = repository.GetAll<License>().ToArray();

            // On a database without networks or without licenses, both checks are skipped and
            // startup goes ahead without error.
            if (networksCount.Any() && licensesCount.Any())
            {              
                service.CheckOwnNetwork();
                // Any exception from CheckOwnNetwork stops the method before the installation date
                // is checked.
                CheckInstallationDate();
            }
        }

        /// <summary>
        /// Проверяет дату установки
        /// </summary>
        private void CheckInstallationDate()
        {
            // Only the first record is checked, even if several exist.
            var installationDate = repository.GetAll<InstallationDate>().FirstOrDefault();

            if (installationDate == null)
            {
                throw new WinNccException(Properties.Resources.InstallationDateIsNotFound);
            }
            
            // A record that exists but fails CheckMac is reported with its own message, separate
            // from the missing-record case.
            if (!installationDate.CheckMac())
            {
                throw new WinNccException(Properties.Resources.InformationAboutInstallationDateIsDamaged);
            }           
        }

    }
}
