/*
 * Matches license properties by structure only. Two properties are equal when IsSameTypeAs finds
 * that their line number, category, name and attributes agree, whatever their values; two nulls
 * are equal and a single null is not.
 */
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts.License.Sections
{
    /// <summary>
    /// Компаратор свойств для поиска несоответствующих по структуре свойств в разных лицензиях
    /// </summary>
    public class LicensePropertyEqualityComparer : IEqualityComparer<LicenseProperty>
    {
        public bool Equals(LicenseProperty x, LicenseProperty y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            return x.IsSameTypeAs(y);
        }

        public int GetHashCode(LicenseProperty obj)
        {
            // Hashes the same four fields that IsSameTypeAs compares, so structurally equal
            // properties fall into the same bucket. obj must be non-null, and the multiplications
            // by 397 wrap in the default unchecked context.
            int result = obj.LineNumber.HasValue ? obj.LineNumber.GetHashCode() : 0;
            result = (result * 397) ^ obj.Category.GetHashCode();
            result = (result * 397) ^ (obj.Name != null ? obj.Name.GetHashCode() : 0);
            result = (result * 397) ^ (obj.LicenseObjectAttributes != null ? obj.LicenseObjectAttributes.GetHashCode() : 0);
            return result;
        }
    }
}
