using System;
using System.Globalization;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Licensing;
using Lantevan.WinNcc.Contracts.License.Sections;

namespace Lantevan.WinNcc.Licensing
{
    /// <summary>
    /// Представляет процессор, выполняющий обработку лицензии и её версии.
    /// </summary>
    public abstract class LicenseProcessor
    {
        /// <summary>
        /// Only licensed objects carrying this version string, or no version at all, are read by
        /// the derived processors. Objects with any other version are skipped.
        /// </summary>
        protected static readonly string SupportedLicenseObjectVersion = "2";
        /// <summary>
        /// Integers too large for int are clamped to this value. For example, "3000000000" becomes
        /// 2000000000.
        /// </summary>
        internal const int MaxAllowedIntegerValue = 2000000000;
        public abstract void Process(LicenseContext context, LicenseInfo licenseInfo);

        /// <summary>
        /// A missing property means unlimited, capped at upperBound. "0" and any unparseable text
        /// both give Forbidden, because the Integer path falls back to 0.
        /// </summary>
        protected LicenseValue ParseMaxinstallationValue(string value, int upperBound = 65535)
        {
            if (value == null) return LicenseValue.BoundedUnlimited(upperBound);
            var parsedInt = (int)(ParseValue(value, StringValueType.Integer));
            return parsedInt == 0 ? LicenseValue.Forbidden : LicenseValue.FromInt(parsedInt);
        }

        protected int? ParseIntOrDefault(string value, int? defaultValue = null)
        {
            int parsedInt;
            // NumberStyles.None rejects signs, surrounding whitespace and separators. So "-5", "
            // 7" and "1,000" all fail here.
            if (int.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out parsedInt))
            {
                return parsedInt;
            }
            long parsedLong;
            // This is reached only for values above int.MaxValue, since int.MaxValue itself parses
            // as int. Numbers beyond the long range still fall through to defaultValue.
            if (long.TryParse(value, NumberStyles.None, CultureInfo.InvariantCulture, out parsedLong))
            {
                if (parsedLong >= int.MaxValue)
                    return MaxAllowedIntegerValue;
            }
            return defaultValue;
        }

        protected object ParseValue(string value, StringValueType? type)
        {
            // ArrayIntegerItem and a null type deliberately yield null rather than a parsed value.
            if (type == null || type == StringValueType.ArrayIntegerItem)
                return null;

            // The String type requires a non-null value.
            if (type == StringValueType.String)
                return value.Trim();

            if (type == StringValueType.Integer)
                return ParseIntOrDefault(value, 0).Value;

            if (type == StringValueType.NullableInteger)
                return ParseIntOrDefault(value, null);

            if (type == StringValueType.DateTime)
                return ParseDate(value);

            throw new ArgumentException();
        }

        protected DateTime? ParseDate(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
                return null;

            DateTime priceDate;
            // Two exact formats are accepted: day.month.year, and a compact year-month-day form
            // with a 'T' time part. Anything else becomes null instead of an error.
            if (!DateTime.TryParseExact(value, new[] { "dd.MM.yyyy", "yyyyMMddTHHmmss" }, 
                CultureInfo.InvariantCulture, DateTimeStyles.None, out priceDate)) return null;
            return priceDate;
        }
    }
}
