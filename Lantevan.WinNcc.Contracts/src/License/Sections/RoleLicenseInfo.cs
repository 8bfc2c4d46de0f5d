/*
 * Holds a role's license data, namely the applied task number, the maximum installation count and
 * the licensed object attributes, with equality over those three. The constructor that takes a
 * LicenseValue unboxes its payload as the count and keeps the LicenseValue, which IsUnlimited
 * reads. The constructor that takes a plain int leaves it unset.
 */
using System;

namespace Lantevan.WinNcc.Contracts.License.Sections
{
    /// <summary>
    ///     Информация лицензии на Роль
    /// </summary>
    public sealed class RoleLicenseInfo
    {
        /// <summary>
        /// Set only by the LicenseValue constructor and null otherwise; it takes no part in
        /// equality or the hash.
        /// </summary>
        private readonly LicenseValue licenseValue;
        /// <summary>
        /// Создаёт экземпляр класса <see cref="RoleLicenseInfo"/>
        /// </summary>
        public RoleLicenseInfo(AppliedTaskNumber appliedTaskNumber, int maxInstallations, LicenseObjectAttributes licenseObjectAttributes)
        {
            AppliedTaskNumber = appliedTaskNumber;
            MaxInstallations = maxInstallations;
            LicenseObjectAttributes = licenseObjectAttributes;
        }

        /// <summary>
        /// licenseValue must be non-null with a boxed int payload, since its Value is unboxed
        /// before the body runs. An unlimited value passes its bound, for example 65535 for
        /// LicenseValue.Unlimited.
        /// </summary>
        public RoleLicenseInfo(AppliedTaskNumber appliedTaskNumber, LicenseValue licenseValue, LicenseObjectAttributes licenseObjectAttributes)
            : this(appliedTaskNumber, (int) licenseValue.Value, licenseObjectAttributes)
        {
            this.licenseValue = licenseValue;
        }

        /// <summary>
        ///     Номер прикладной задачи
        /// </summary>
        public AppliedTaskNumber AppliedTaskNumber { get; private set; }
        /// <summary>
        ///     Максимальное колличество установок
        /// </summary>
        public int MaxInstallations { get; private set; }

        /// <summary>
        ///     Аттрибуты лицензированных объектов роли
        /// </summary>
        public LicenseObjectAttributes LicenseObjectAttributes { get; private set; }

        /// <summary>
        ///     Получает флаг, определяющий, что у лицензии нет ограничений
        /// </summary>
        public bool IsUnlimited
        {
           get
           {
               // An instance built with the int constructor has no LicenseValue to ask, so it
               // throws InvalidOperationException.
               if (licenseValue == null)
                   throw new InvalidOperationException("It can't be determined if the role is unlimited");
               return licenseValue.IsUnlimited;
           }
        }

        /// <summary>
        /// Перегрузка оператора ==
        /// </summary>
        public static bool operator ==(RoleLicenseInfo left, RoleLicenseInfo right)
        {
            // object.Equals handles nulls, so two null operands compare equal and a single null
            // compares unequal.
            return Equals(left, right);
        }

        /// <summary>
        /// Перегрузка оператора !=
        /// </summary>
        public static bool operator !=(RoleLicenseInfo left, RoleLicenseInfo right)
        {
            return !Equals(left, right);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.Format("AppliedTaskNumber: {0}, MaxInstallations: {1}, LicenseObjectAttributes: {2}, IsUnlimited: {3}",
                AppliedTaskNumber, MaxInstallations, LicenseObjectAttributes, IsUnlimited);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj is RoleLicenseInfo && Equals((RoleLicenseInfo)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // unchecked lets the multiply-and-XOR chain wrap on overflow instead of throwing.
            unchecked
            {
                int hashCode = (int)AppliedTaskNumber;
                hashCode = (hashCode * 397) ^ MaxInstallations;
                hashCode = (hashCode * 397) ^ (LicenseObjectAttributes != null ? LicenseObjectAttributes.GetHashCode() : 0);
                return hashCode;
            }
        }

        private bool Equals(RoleLicenseInfo other)
        {
            // Compares only the three public properties, so two roles that differ only in whether
            // their LicenseValue was unlimited are equal. Attributes compare with their own type's
            // == operator.
            return AppliedTaskNumber == other.AppliedTaskNumber && MaxInstallations == other.MaxInstallations
                && LicenseObjectAttributes == other.LicenseObjectAttributes;
        }
    }
}
