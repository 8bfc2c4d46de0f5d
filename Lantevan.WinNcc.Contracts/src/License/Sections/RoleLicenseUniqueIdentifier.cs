/*
 * Combines an applied task number and a set of license object attributes into an immutable value
 * that compares and hashes by those two fields, so it can serve as a lookup key for role licenses.
 */
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Contracts.License.Sections
{
    public sealed class RoleLicenseUniqueIdentifier
    {
        private readonly AppliedTaskNumber appliedTaskNumber;

        private readonly LicenseObjectAttributes licenseObjectAttributes;

        public RoleLicenseUniqueIdentifier(AppliedTaskNumber appliedTaskNumber, LicenseObjectAttributes licenseObjectAttributes)
        {
            this.licenseObjectAttributes = licenseObjectAttributes;
            this.appliedTaskNumber = appliedTaskNumber;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The private typed overload is reached only after this check, so it never receives
            // null or another type.
            return obj is RoleLicenseUniqueIdentifier && this.Equals((RoleLicenseUniqueIdentifier)obj);
        }

        public override int GetHashCode()
        {
            // Multiplication binds tighter than XOR, so the result is the attributes hash times
            // 397, XORed with the task number cast to int. Null attributes contribute zero.
            return (this.licenseObjectAttributes != null ? this.licenseObjectAttributes.GetHashCode() : 0) * 397 ^ (int)this.appliedTaskNumber;
        }

        private bool Equals(RoleLicenseUniqueIdentifier other)
        {
            return this.licenseObjectAttributes == other.licenseObjectAttributes && this.appliedTaskNumber == other.appliedTaskNumber;
        }
    }
}
