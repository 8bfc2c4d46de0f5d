using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Contracts.Properties;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Представляет процессор, выполняющий обработку и валидацию объектов лицензии, отображающих номера зависимых от данного сетевых объектов.
    /// </summary>
    public class DependentNetworkLicenseObjectProcessor : LicenseProcessor
    {
        /// <summary>
        /// Выполняет обработку контекста лицензии, извлекает лицензированные объекты и читает их свойства.
        /// А также производит проверку лицензии на корректность.
        /// </summary>
        /// <param name="context">
        /// Контекст лицензии.
        /// </param>
        /// <param name="licenseInfo">
        /// Отображает информацию о лицензии.
        /// </param>
        public override void Process(LicenseContext context, LicenseInfo licenseInfo)
        {
            // Both lookups are limited to version-2 objects.
            var nccLicensedObject = context.GetNccLicensedObject(SupportedLicenseObjectVersion);
            var dependentNetworkLicensedObjects = context.GetDependentNetworkLicensedObject(SupportedLicenseObjectVersion);

            // Если для одного из лицензированных объектов характерно наличие номера данного сетевого объекта/зависимого 
            // класса сетевого объекта, при этом для объекта лицензии NCC отсутствует соответствующее свойство, то
            // необходимо отобразить для пользователя сообщение об ошибке. 
            CheckDependentNetworkLicenseObject(nccLicensedObject, dependentNetworkLicensedObjects);

            // Numbers that fail to parse are dropped silently, so the count can be smaller than
            // the number of entries. Values above int.MaxValue are clamped to 2000000000.
            IList<int> dependentNetworksNumbers = dependentNetworkLicensedObjects.SelectMany(x => x.GetPropertiesByName("dependent_network_number"))
                .Select(x => ParseIntOrDefault(x.Value, default(int?))).Where(x => x != null).Select(x => x.Value).ToList();
            licenseInfo.NetworkInformation.DependentNetworksNumbers = dependentNetworksNumbers;
            licenseInfo.NetworkInformation.DependentNetworksCount = dependentNetworksNumbers.Count;
        }

        private void CheckDependentNetworkLicenseObject(LicensedObject nccLicensedObject, IEnumerable<LicensedObject> dependentNetworkLicensedObjects)
        {
            // Dependent numbers with no main network number on the NCC object mean a damaged
            // licence.
            if (dependentNetworkLicensedObjects.SelectMany(x => x.GetPropertiesByName("dependent_network_number")).Any()
                && nccLicensedObject["main_network_number"] == null)
                throw new LicenseException(Resources.LicenseFileWasDamaged);

            // A dependent-network object that has no dependent number at all is also treated as
            // damage.
            if (dependentNetworkLicensedObjects.Any())
            {
                if (!dependentNetworkLicensedObjects.SelectMany(x => x.GetPropertiesByName("dependent_network_number")).Any())
                    throw new LicenseException(Resources.LicenseFileWasDamaged);
            }
        }
    }
}
