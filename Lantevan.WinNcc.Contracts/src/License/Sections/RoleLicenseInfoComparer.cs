/*
 * Treats two role license entries as equal when their applied task number and license object
 * attributes match, with two nulls equal and one null unequal. The hash mixes the same two fields:
 * the task number first, then the attributes, or zero when the attributes are null.
 */
using System.Collections.Generic;

namespace Lantevan.WinNcc.Contracts.License.Sections
{
    /// <summary>
    /// Компаратор свойств для поиска несоответствующих по структуре свойств в разных лицензиях
    /// </summary>
    public class RoleLicenseInfoComparer : IEqualityComparer<RoleLicenseInfo>
    {
        public bool Equals(RoleLicenseInfo x, RoleLicenseInfo y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.AppliedTaskNumber == y.AppliedTaskNumber && x.LicenseObjectAttributes == y.LicenseObjectAttributes;
        }

        public int GetHashCode(RoleLicenseInfo obj)
        {
            int result = obj.AppliedTaskNumber.GetHashCode();
            result = (result * 397) ^ (obj.LicenseObjectAttributes != null ? obj.LicenseObjectAttributes.GetHashCode() : 0);
            return result;
        }
    }
}
