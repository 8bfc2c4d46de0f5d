namespace Lantevan.WinNcc.FileWatcher.Utils
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    using Lantevan.WinNcc.Contracts.Attributes;
    using Lantevan.WinNcc.Contracts.Packages;
    using Lantevan.WinNcc.Envelopes;

    /// <summary>
    /// Соответствие типов входящих пакетов типам и кодам конвертов (по атрибутам <see cref="PackageTypeAttribute"/>)
    /// </summary>
    public static class PackageTypeMappings
    {
        /// <summary>
        /// Коды типов конвертов, отнесенные к типу пакета
        /// </summary>
        /// <param name="packageType">тип пакета</param>
        /// <returns>коды типов конвертов; null, если ни один не отнесен (ограничения нет)</returns>
        public static EnvelopeCommandType[] GetEnvelopeTypes(IncomingPackageKind packageType)
        {
            return Get<EnvelopeCommandType>(kind => kind == packageType);
        }

        /// <summary>
        /// Типы конвертов, отнесенные к типу пакета
        /// </summary>
        /// <param name="packageType">тип пакета</param>
        /// <returns>типы конвертов; null, если ни один не отнесен (ограничения нет)</returns>
        public static EnvelopeKind[] GetEnvelopeKinds(IncomingPackageKind packageType)
        {
            return Get<EnvelopeKind>(kind => kind == packageType);
        }

        /// <summary>
        /// Все коды типов конвертов, отнесенные к какому-либо типу пакета
        /// </summary>
        /// <returns>коды типов конвертов</returns>
        public static IEnumerable<EnvelopeCommandType> GetAllAppropriateEnvelopeCommandTypes()
        {
            return Get<EnvelopeCommandType>(kind => true) ?? new EnvelopeCommandType[0];
        }

        private static TEnum[] Get<TEnum>(System.Func<IncomingPackageKind, bool> match)
        {
            var values = typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(field => field.GetCustomAttributes<PackageTypeAttribute>().Any(attribute => match(attribute.PackageType)))
                .Select(field => (TEnum)field.GetValue(null))
                .ToArray();
            return values.Length == 0 ? null : values;
        }
    }
}
