namespace Lantevan.WinNcc.Contracts.License.Sections
{
    using System;

    public sealed class LicenseObjectAttributes
    {
        private static readonly TimeSpan oneSecondTimeSpan = TimeSpan.FromSeconds(1);

        private string maxVersion;

        public DateTime? ActivationDate { get; set; }

        public DateTime? ExpirationDate { get; set; }

        public string LicenseObjectId { get; set; }

        public string MaxVersion
        {
            get
            {
                return this.maxVersion;
            }

            set
            {
                Version maxVer;
                if (!string.IsNullOrEmpty(value) && !Version.TryParse(value, out maxVer))
                {
                    throw new ArgumentException("Wrong version format");
                }

                this.maxVersion = value;
            }
        }

        /// <summary>
        /// Проверка равенства
        /// == переопределен из-за проблем с TimeSpan в даднных объекта LicenseObjectAttribute
        /// </summary>
        /// <param name="left">Левый операнд</param>
        /// <param name="right">Правый операнд</param>
        /// <returns>Признак равенства объектов</returns>
        public static bool operator ==(LicenseObjectAttributes left, LicenseObjectAttributes right)
        {
            // Static object.Equals serves as the null test here, so this operator is not
            // re-entered.
            if (Equals(left, null) && !Equals(right, null) && right.IsEmpty())
            {
                return true;
            }

            if (Equals(right, null) && !Equals(left, null) && left.IsEmpty())
            {
                return true;
            }

            // Two empty instances are equal even when one holds "" and the other null.
            if (!Equals(left, null) && !Equals(right, null) && left.IsEmpty() && right.IsEmpty())
            {
                return true;
            }

            // Falls through to the overridden Equals, which applies the one-second date tolerance.
            return Equals(left, right);
        }

        /// <summary>
        /// Проверка на неравенство
        /// != переопределен из-за проблем с TimeSpan в даднных объекта LicenseObjectAttribute
        /// </summary>
        /// <param name="left">Левый операнд</param>
        /// <param name="right">Правый операнд</param>
        /// <returns>Признак неравенства объектов</returns>
        public static bool operator !=(LicenseObjectAttributes left, LicenseObjectAttributes right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Глубокое клонирование объекта
        /// </summary>
        /// <returns>Клонированный объект</returns>
        public LicenseObjectAttributes Clone()
        {
            return new LicenseObjectAttributes
            {
                ActivationDate = this.ActivationDate,
                ExpirationDate = this.ExpirationDate,
                MaxVersion = this.MaxVersion,
                LicenseObjectId = this.LicenseObjectId
            };
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // A null argument equals an instance with no values set.
            if (obj == null && this.IsEmpty())
            {
                return true;
            }

            // Objects of any other type are never equal.
            return obj is LicenseObjectAttributes && this.Equals((LicenseObjectAttributes)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Dates match within a tolerance, so only their presence is hashed.
                int result = this.ActivationDate.HasValue.GetHashCode();
                result = (result * 397) ^ this.ExpirationDate.HasValue.GetHashCode();
                result = (result * 397) ^ (this.MaxVersion != null ? this.MaxVersion.GetHashCode() : 0);
                result = (result * 397) ^ (this.LicenseObjectId != null ? this.LicenseObjectId.GetHashCode() : 0);
                return result;
            }
        }

        /// <summary>
        /// Проверка, что объект не содержит значений свойств
        /// </summary>
        /// <returns>Признак пустого объекта</returns>
        public bool IsEmpty()
        {
            // Null and empty strings both count as unset.
            return !this.ActivationDate.HasValue && !this.ExpirationDate.HasValue && string.IsNullOrEmpty(this.MaxVersion) && string.IsNullOrEmpty(this.LicenseObjectId);
        }

        public override string ToString()
        {
            // Prints the identifier first, then activation, expiration and max version. Null
            // values print as empty text.
            return string.Format("{3} {0} {1} {2}", this.ActivationDate, this.ExpirationDate, this.MaxVersion, this.LicenseObjectId);
        }

        private bool DateEquals(DateTime? first, DateTime? second)
        {
            if (first.HasValue && second.HasValue)
            {
                if (first > second)
                {
                    // Dates count as equal when less than one second apart, e.g. 10:00:00.000 and
                    // 10:00:00.999 match but 10:00:00.000 and 10:00:01.000 do not. The larger
                    // value is subtracted first so the difference is never negative.
                    return first - second < oneSecondTimeSpan;
                }

                return second - first < oneSecondTimeSpan;
            }

            // When at least one date is missing, they match only if both are missing.
            return first.Equals(second);
        }

        /// <summary>Indicates whether the current object is equal to another object of the same type.</summary>
        /// <returns>true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.</returns>
        /// <param name="other">An object to compare with this object.</param>
        private bool Equals(LicenseObjectAttributes other)
        {
            if (other == null && this.IsEmpty())
            {
                return true;
            }

            return this.DateEquals(this.ActivationDate, other.ActivationDate) && this.DateEquals(this.ExpirationDate, other.ExpirationDate) && this.MaxVersion == other.MaxVersion && this.LicenseObjectId == other.LicenseObjectId;
        }
    }
}
