using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Фабрика по созданию экземпляров лицензий (<see cref="License" />).
    /// </summary>
    public class LicenseFactory
    {
        /// <summary>
        /// Создает экземпляр лицензии (<see cref="License" />) для переданной защищенной сети
        /// с переданными данными вместимости лицензии.
        /// </summary>
        /// <param name="network">Защищенная сеть.</param>
        /// <param name="licenseInfo">Данные лицензии по вместимости.</param>
        /// <returns>Экземпляр лицензии (<see cref="License" />).</returns>
        public License Create(Network network, LicenseInfo licenseInfo)
        {
            // The network is passed to the License constructor, and the result is not saved here;
            // the caller decides whether to persist it.
            var result = new License(network) { Content = licenseInfo };

            return result;
        }

        /// <summary>
        /// Создает экземпляр лицензии (<see cref="License" />) с переданными данными вместимости лицензии.
        /// </summary>
        /// <param name="licenseInfo">Данные лицензии по вместимости.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Экземпляр лицензии (<see cref="License" />).</returns>
        public License CreateGeneralLicense(LicenseInfo licenseInfo, IEntityRepository repository)
        {
            // Only one general licence may exist. A second attempt fails with a business rule
            // error instead of silently returning the existing one.
            if (repository.GetGeneralLicense() != null)
            {
                var message = Edm.Properties.Resources.CannotCreategeneralLicenseBecauseItAlreadyExists;

                throw new BusinessRuleException(message);
            }

            // A null network is what sets a general licence apart from a per-network one.
            var result = new License(null) { Content = licenseInfo };

            return result;
        }
    }
}
