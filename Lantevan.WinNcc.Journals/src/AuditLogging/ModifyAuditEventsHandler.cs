/*
 * Turns modifications of network nodes, users, divisions, network groups, networks and user
 * aliases into audit events chosen per changed property. The ModifyAuditData attributes on the
 * class form a table from entity type and property name to event type, and the static constructor
 * reads them once into ReturnTypes. For each event, InitializeChangedProperties collects the
 * changed property names and adds synthetic names when related settings or tunnel range entities
 * changed. GetAuditEventTypes then matches those names against the table for the event's entity
 * type. The source identifier is built from the "number" and "innerNetworkIdentifier" properties.
 */
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;

    /// <summary>
    /// The modify audit events handler.
    /// </summary>
    [ModifyAuditData(
        DomainModel.Endpoint, 
        "MftpAddress", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Network, 
        "name", 
        AuditEventType.TrustedNetworkChange)]
    [ModifyAuditData(
        DomainModel.User, 
        "name", 
        AuditEventType.UserRename)]
    [ModifyAuditData(
        DomainModel.Workstation,
        "name",
        AuditEventType.NetworkNodeNameChange)]
    [ModifyAuditData(
        DomainModel.Coordinator,
        "name",
        AuditEventType.NetworkNodeNameChange)]
    [ModifyAuditData(
        DomainModel.Endpoint,
        "name",
        AuditEventType.NetworkNodeNameChange)]
    [ModifyAuditData(
        DomainModel.Division, 
        "name", 
        AuditEventType.DivisionRename)]
    [ModifyAuditData(
        DomainModel.Workstation, 
        "smtpAddress", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Coordinator, 
        "smtpAddress", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Endpoint, 
        "smtpAddress", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Workstation, 
        "UseDns", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Coordinator, 
        "UseDns", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Endpoint, 
        "UseDns", 
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Workstation, 
        "firewallSettings", 
        AuditEventType.OwnFirewallSettingsChange)]
    [ModifyAuditData(
        DomainModel.Coordinator, 
        "firewallSettings", 
        AuditEventType.OwnFirewallSettingsChange)]
    [ModifyAuditData(
        DomainModel.Endpoint, 
        "firewallSettings", 
        AuditEventType.OwnFirewallSettingsChange)]
    [ModifyAuditData(
        DomainModel.Coordinator,
        "TunnelIpRanges",
        AuditEventType.TunnelIpRangesChanged)]
    [ModifyAuditData(
        DomainModel.NetworkGroup,
        "name",
        AuditEventType.NetworkGroupRename)]
    [ModifyAuditData(
        DomainModel.License,
        "content",
        AuditEventType.LicenseUpdate)]
    [ModifyAuditData(
        DomainModel.Workstation,
        "configSettings",
        AuditEventType.ViPNetTerminalParametersChange)]
    [ModifyAuditData(
        DomainModel.Workstation,
        "MftpAddress",
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Coordinator,
        "MftpAddress",
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.UserAlias,
        "content",
        AuditEventType.UserAliasesChange)]
    [ModifyAuditData(
        DomainModel.Workstation,
        "UseMftp",
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Coordinator,
        "UseMftp",
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Endpoint,
        "UseMftp",
        AuditEventType.NetworkNodeAdressParametersChange)]
    [ModifyAuditData(
        DomainModel.Endpoint,
        "TunnelIpRanges",
        AuditEventType.TunnelIpRangesChanged)]
    // Типы событий журнала для изменений берутся из строк [ModifyAuditData].
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.Coordinator, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.Workstation, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.Endpoint, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.User, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.Division, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.NetworkGroup, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.Network, AuditEventType.None, new DomainModel[0])]
    [AuditEventsHandler(AssociationType.None, DomainEventType.Modified, DomainModel.UserAlias, AuditEventType.None, new DomainModel[0])]
    internal class ModifyAuditEventsHandler : BaseAuditEventsHandler
    {
        /// <summary>
        /// Возвращаемые типы.
        /// </summary>
        private static readonly IDictionary<DomainModel, IEnumerable<KeyValuePair<string, AuditEventType>>> ReturnTypes
            
            ;

        /// <summary>
        /// Initializes static members of the <see cref="ModifyAuditEventsHandler"/> class.
        /// </summary>
        static ModifyAuditEventsHandler()
        {
            // Attributes are read from ModifyAuditEventsHandler itself, not from the runtime type,
            // so derived handlers share this table. The License/content entry is reached through
            // ModifyLicenseAuditEventsHandler, because this class carries no AuditEventsHandler
            // attribute for License.
            IEnumerable<ModifyAuditDataAttribute> auditData =
                typeof(ModifyAuditEventsHandler).GetCustomAttributes(typeof(ModifyAuditDataAttribute), false).OfType
                    <ModifyAuditDataAttribute>();
            // Groups the entries by entity type. For example, Workstation gets name, smtpAddress,
            // UseDns, firewallSettings, configSettings, MftpAddress and UseMftp, each paired with
            // its event type. An entity type with no entries is absent from the dictionary rather
            // than mapped to an empty list.
            ReturnTypes = auditData.GroupBy(x => x.EntityType).ToDictionary(
                g => g.Key, 
                g =>
                g.Select(x => new KeyValuePair<string, AuditEventType>(x.СhangedProperty, x.ReturnType)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyAuditEventsHandler"/> class.
        /// </summary>
        /// <param name="auditEventData">
        /// Исходные данные, на основе которых должны быть созданы события журнала.
        /// </param>
        public ModifyAuditEventsHandler(AuditEventData auditEventData)
            : base(auditEventData)
        {
        }

        /// <inheritdoc />
        protected sealed override IEnumerable<AuditEventType> GetAuditEventTypes()
        {
            // Sealed, so derived handlers keep this table lookup and can change only how the
            // source is identified and named.
            return this.GetModifyAuditEventType();
        }

        /// <inheritdoc />
        protected override string GetSourceIdentifier(IEnumerable<PropertyWrapper> additionalProperties)
        {
            // Both properties are matched by name ignoring case, and either may be absent (null).
            PropertyWrapper idValue = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("innerNetworkIdentifier", StringComparison.InvariantCultureIgnoreCase));
            PropertyWrapper number = additionalProperties.FirstOrDefault(
                item => item.Name.Equals("number", StringComparison.InvariantCultureIgnoreCase));

            // Both properties are passed to TryGetFullIdentifier. When it returns a non-null
            // string, that string is the identifier and the fallback below is skipped.
            var fullIdentifierFormat = this.TryGetFullIdentifier(number, idValue);

            if (fullIdentifierFormat != null)
            {
                return fullIdentifierFormat;
            }

            // Fallback uses innerNetworkIdentifier alone, formatted as at least four uppercase hex
            // digits, e.g. 26 gives "001A" and 70000 gives "11170". An absent or non-integer value
            // gives null.
            if (idValue != null)
            {
                int id;
                if (int.TryParse(idValue.CurrentValue, out id))
                {
                    return string.Format("{0:X4}", id);
                }
            }

            return null;
        }

        /// <inheritdoc />
        protected override void InitializeChangedProperties(IEnumerable<PropertyWrapper> additionalProperties)
        {
            // The base collects the changed property names first, and the checks below only add to
            // them.
            base.InitializeChangedProperties(additionalProperties);

            // Any event in this batch for a FirewallSettings entity adds the synthetic name
            // firewallSettings. The table ties that name to OwnFirewallSettingsChange for
            // workstations, coordinators and endpoints.
            if (this.events.OfType<ObjectEventData>().Any(eventData => eventData.EntityType == DomainModel.FirewallSettings))
            {
                this.ChangedProperties.Add("firewallSettings");
            }

            // ConfigSettings events add configSettings. In the table only Workstation lists that
            // name (ViPNetTerminalParametersChange), so for other entity types it matches nothing.
            if (this.events.OfType<ObjectEventData>().Any(eventData => eventData.EntityType == DomainModel.ConfigSettings))
            {
                this.ChangedProperties.Add("configSettings");
            }

            // TunnelIPRange events add TunnelIpRanges, which the table lists for Coordinator and
            // Endpoint as TunnelIpRangesChanged.
            if (this.events.OfType<ObjectEventData>().Any(eventData => eventData.EntityType == DomainModel.TunnelIPRange))
            {
                this.ChangedProperties.Add("TunnelIpRanges");
            }
        }

        /// <summary>
        /// Получает типы события для изменяемых свойств
        /// </summary>
        /// <returns>Список событий</returns>
        private IEnumerable<AuditEventType> GetModifyAuditEventType()
        {
            // Adds one event type per table entry whose property name was changed, comparing names
            // ignoring case. An entity type without entries yields an empty result. Example: a
            // Coordinator with changed name and UseDns gives NetworkNodeNameChange and
            // NetworkNodeAdressParametersChange.
            var result = new List<AuditEventType>();

            if (ReturnTypes.ContainsKey(this.auditEventData.EventObjectType))
            {
                IEnumerable<KeyValuePair<string, AuditEventType>> properties =
                    ReturnTypes[this.auditEventData.EventObjectType];
                foreach (KeyValuePair<string, AuditEventType> property in properties)
                {
                    if (this.ChangedProperties.Contains(property.Key, StringComparer.InvariantCultureIgnoreCase))
                    {
                        result.Add(property.Value);
                    }
                }
            }

            // ChangedProperties is emptied after matching, so a second call returns nothing until
            // the set is filled again.
            this.ChangedProperties.Clear();

            // Several properties can map to the same type; for instance, smtpAddress and UseDns
            // both map to NetworkNodeAdressParametersChange. Distinct keeps one of each.
            return result.Distinct();
        }
    }
}
