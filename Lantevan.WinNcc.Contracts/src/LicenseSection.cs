using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts
{
    /// <summary>
    /// Базовый класс для разделов лицензионного файла с описанием об объектах лицензирования в них.
    /// </summary>
    public abstract class LicenseSection
    {
        public abstract LicenseSection Clone();

        public abstract IEnumerable<LicenseProperty> GetAllProperties();

        /// <summary>
        /// Ищет свойство лицензии с тем же идентификатором объекта лицензирования, что и у заданного.
        /// </summary>
        /// <param name="property">Свойство лицензии с атрибутами объекта лицензирования.</param>
        /// <returns>Свойство лицензии с тем же идентификатором объекта лицензирования</returns>
        public LicenseProperty GetPropertyByLicenseObjectId(LicenseProperty property)
        {
            // A property without an object id never matches, even if other properties also lack an
            // id. Without this guard, every id-less property would match each other.
            if (property.LicenseObjectAttributes == null || string.IsNullOrWhiteSpace(property.LicenseObjectAttributes.LicenseObjectId))
                return null;

            // SingleOrDefault throws if two properties share the same LicenseObjectId. Sections
            // must therefore keep object ids unique.
            return GetAllProperties()
                .Where(x => x.LicenseObjectAttributes != null)
                .SingleOrDefault(x => x.LicenseObjectAttributes.LicenseObjectId == property.LicenseObjectAttributes.LicenseObjectId);
        }

        /// <summary>
        /// Ищет свойство лицензии с тем же типом элемента сети в роли, что и заданное.
        /// </summary>
        /// <param name="property">Свойство лицензии типом элемента сети в роли.</param>
        /// <returns>Свойство лицензии с тем же типом элемента сети в роли</returns>
        public LicenseProperty GetPropertyWithSameType(LicenseProperty property)
        {
            // SingleOrDefault throws when more than one property matches IsSameTypeAs. It returns
            // null when none match.
            return GetAllProperties().SingleOrDefault(x => x.IsSameTypeAs(property));
        }
    }
}
