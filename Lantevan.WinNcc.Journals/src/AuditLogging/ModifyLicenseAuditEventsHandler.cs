/*
 * Logs license updates with the license's network as the source. The event type comes from the
 * inherited property table, where content maps to LicenseUpdate. The overrides here parse the new
 * license content to find its network number. That number gives the identifier directly and the
 * name through a repository lookup by number.
 */
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Helpers;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EventHandling.Common;

    /// <summary>
    /// The modify license audit events handler.
    /// </summary>
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.License, AuditEventType.None, new DomainModel[0])]
    internal class ModifyLicenseAuditEventsHandler : ModifyAuditEventsHandler
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyLicenseAuditEventsHandler"/> class.
        /// </summary>
        /// <param name="auditEventData">
        /// Исходные данные, на основе которых должны быть созданы события журнала.
        /// </param>
        public ModifyLicenseAuditEventsHandler(AuditEventData auditEventData)
            : base(auditEventData)
        {
        }

        #endregion

        #region Methods

        /// <inheritdoc />
        protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
        {
            // Without a network number no identifier is produced: null is returned rather than an
            // identifier built from a default number.
            int? networkNumber = this.GetNetworkNumberForLicense(additionalProperties);

            if (!networkNumber.HasValue)
            {
                return null;
            }

            return JournalHelper.GetNetworkIdentifier(networkNumber.Value);
        }

        /// <inheritdoc />
        protected override string GetSourceName(IEnumerable<PropertyWrapper> additionalProperties)
        {
            return this.GetNetworkNameForLicense(additionalProperties);
        }

        /// <summary>
        /// Returns an empty string when the license yields no number or when no network with that
        /// number exists.
        /// </summary>
        private string GetNetworkNameForLicense(IEnumerable<PropertyWrapper> additionalProperties)
        {
            int? networkNumber = this.GetNetworkNumberForLicense(additionalProperties);
            if (networkNumber != null)
            {
                Network network = this.repository.GetNetworkByNumber(networkNumber.Value);
                if (network != null)
                {
                    return network.Name;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Requires both content and LicenseVersion to be present with non-null values, though only
        /// content is deserialized; the version only gates parsing. The XML is parsed on every
        /// call, so building the identifier and the name parses it once each.
        /// </summary>
        private int? GetNetworkNumberForLicense(IEnumerable<PropertyWrapper> additionalProperties)
        {
            PropertyWrapper newLicenseValue = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("content", System.StringComparison.InvariantCultureIgnoreCase));
            PropertyWrapper versionValue = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("LicenseVersion", System.StringComparison.InvariantCultureIgnoreCase));

            if (newLicenseValue != null && newLicenseValue.CurrentValue != null
                && versionValue != null && versionValue.CurrentValue != null)
            {
                LicenseInfo licenseInfo = LicenseSerializer.GetActualSerializer().FromXml(null, newLicenseValue.CurrentValue, null);

                return licenseInfo.NetworkInformation.NetworkNumber;
            }

            return null;
        }

        #endregion
    }
}
