using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Lantevan.WinNcc.Contracts.Attributes;
using Lantevan.WinNcc.Contracts.Enumerations;

namespace Lantevan.WinNcc.Contracts.Journal
{
    /// <summary>
    /// Идентификаторы объектов и выборки значений перечислений для журналов.
    /// </summary>
    public static class JournalHelper
    {
        /// <summary>
        /// Идентификатор сети: номер сети в виде четырех шестнадцатеричных цифр, например "1A0E".
        /// </summary>
        public static string GetNetworkIdentifier(int networkNumber)
        {
            return networkNumber.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Идентификатор объекта сети: номер сети и внутрисетевой идентификатор, например "1A0E000A".
        /// </summary>
        public static string GetIdentifier(int networkNumber, int innerNetworkIdentifier)
        {
            return GetNetworkIdentifier(networkNumber) + innerNetworkIdentifier.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Идентификатор прикладной задачи: ее код в виде четырех шестнадцатеричных цифр.
        /// </summary>
        public static string GetAppliedTaskIdentifier(int appliedTaskCode)
        {
            return appliedTaskCode.ToString("X4", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Группа события аудита по атрибуту <see cref="AuditEventTypeDescriptionAttribute"/>; null, если не задана.
        /// </summary>
        public static AuditEventGroup? GetAuditEventGroup(AuditEventType eventType)
        {
            var attribute = EnumParser.GetEnumMemberMetadata(eventType).OfType<AuditEventTypeDescriptionAttribute>().FirstOrDefault();
            return attribute == null ? null : attribute.AuditEventGroup;
        }

        /// <summary>
        /// События аудита группы в порядке объявления.
        /// </summary>
        public static IEnumerable<AuditEventType> GetAuditEventTypes(AuditEventGroup eventGroup)
        {
            return Enum.GetValues(typeof(AuditEventType)).Cast<AuditEventType>().Where(x => GetAuditEventGroup(x) == eventGroup).ToList();
        }

        /// <summary>
        /// Статусы конвертов, общие для всех указанных типов конвертов (по атрибуту <see cref="EnvelopeStatusDescriptionAttribute"/>).
        /// </summary>
        public static IEnumerable<EnvelopeEventStatus> GetGeneralEnvelopStatuses(IEnumerable<EnvelopeType> envelopeTypes)
        {
            var types = envelopeTypes.ToList();
            return Enum.GetValues(typeof(EnvelopeEventStatus)).Cast<EnvelopeEventStatus>()
                .Where(status => EnumParser.GetEnumMemberMetadata(status).OfType<EnvelopeStatusDescriptionAttribute>()
                    .Any(a => a.EnvelopeTypes != null && types.All(a.EnvelopeTypes.Contains)))
                .ToList();
        }
    }
}
