/*
 * Supplies the installation date through IInstallationDateHelper. The first read of
 * InstallationDate asks the client service for the date and caches it, and later reads return the
 * cached value. The service is resolved from ModelsFactory.Container in a field initializer, so
 * that container must be able to resolve IClientService when the helper is constructed.
 */
using System;
using Unity;

using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Factories;
using Lantevan.WinNcc.ModelContracts;

namespace Lantevan.WinNcc.UICommon
{
    /// <summary>
    /// Класс для получения даты инсталляции
    /// </summary>
    public class ClientInstallationDateHelper : IInstallationDateHelper
    {
        private DateTime? installationDate;

        /// <summary>
        /// Дата инсталляции
        /// </summary>
        public DateTime InstallationDate
        {
            get
            {
                // The service is called only while nothing is cached; once the nullable field
                // holds a date, later reads skip the call.
                if (!this.installationDate.HasValue)
                {
                    this.installationDate = this.service.GetInstallationDate();
                }

                return this.installationDate.Value;
            }
        }

        /// <summary>
        /// Клиентский сервис приложения
        /// </summary>
        private readonly IClientService service =
            ModelsFactory.Container.Resolve<IClientService>();
    }
}
