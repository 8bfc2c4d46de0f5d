/*
 * Converts between Endpoint entities and EndpointDto objects, adding the coordinator, IP address
 * server, firewall settings, tunnel count and tunnel IP ranges on top of the network-node
 * translator. Entity-to-DTO conversion copies the plain fields first. The aggregate step then
 * converts each tunnel range through the injected TunnelIPRangeTranslator, and copies the server
 * and firewall data when they are present. DTO-to-entity conversion loads the referenced
 * coordinators and settings from the repository and passes them to the entity's setter methods
 * along with the repository. Tunnel ranges are rebuilt only when an existing entity is modified
 * with the Modify action type.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    ///     Entity translator for <see cref="Endpoint" /> entities.
    /// </summary>
    [Translator(typeof(EndpointDto), typeof(Endpoint))]
    public class EndpointTranslator : NetworkNodeTranslator<Endpoint, EndpointDto>
    {
        private readonly EndpointFactory endpointFactory;
        private readonly TunnelIPRangeTranslator tunnelIPRangeTranslator;

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointTranslator"/> class.
        /// </summary>
        /// <param name="repository">An entity object repository.</param>
        /// <param name="endpointFactory">An endpoint factory for entity instantiation.</param>
        /// <param name="tunnelIPRangeTranslator">A translator of <see cref="TunnelIPRange"/>.</param>
        /// <param name="licenseContainer">A container for licenses export.</param>
        public EndpointTranslator(IEntityRepository repository, EndpointFactory endpointFactory, 
            TunnelIPRangeTranslator tunnelIPRangeTranslator, ILicenseContainer licenseContainer, 
            OwnIPAddressTranslator ownIPAddressTranslator, DnsNameTranslator dnsNameTranslator, 
            ConfigurationSettingsTranslator configurationSettingsTranslator, DnsServerTranslator dnsServerTranslator)
            : base(repository, licenseContainer, ownIPAddressTranslator, dnsNameTranslator, configurationSettingsTranslator, dnsServerTranslator)
        {
            // CreateNewEntity needs the factory, so a null one is rejected here when the
            // translator is built.
            if (endpointFactory == null)
                throw new ArgumentNullException("endpointFactory");

            this.endpointFactory = endpointFactory;
            this.tunnelIPRangeTranslator = tunnelIPRangeTranslator;
        }

        #region IDisposable Members

        /// <summary>
        /// Performs disposing operation for child objects.
        /// </summary>
        public override void Dispose()
        {
            // The base resources are released first, then the factory and the tunnel range
            // translator that this class holds.
            base.Dispose();
            endpointFactory.Dispose();
            tunnelIPRangeTranslator.Dispose();
        }

        #endregion

        /// <summary>Creates new entity.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>New entity instance.</returns>
        protected override Endpoint CreateNewEntity(EndpointDto dto)
        {
            // The coordinator is loaded by the DTO's id so the factory can build the endpoint
            // already attached to it. The new entity is then added to the repository before it is
            // returned.
            var coordinator = Repository.GetById<Coordinator>(dto.CoordinatorId);

            var entity = endpointFactory.Create(dto.Name, coordinator, dto.IsOn, dto.Description);
            Repository.Add(entity);
            return entity;
        }

        /// <summary>Fills data (aggregate properties) from entity to DTO.</summary>
        /// <param name="endpoint">An entity object.</param>
        /// <param name="dto">A DTO object.</param>
        protected override void FillAggregatesDataFromEntityToDto(Endpoint endpoint, EndpointDto dto)
        {
            // Base aggregates are filled first; each helper below only adds the endpoint-specific
            // parts.
            base.FillAggregatesDataFromEntityToDto(endpoint, dto);
            FillDtoTunnelIpRanges(endpoint, dto);
            FillDtoIPAdressServer(endpoint, dto);
            FillDtoFirewallSettings(endpoint, dto);
        }

        /// <summary>Fills data (immediate properties) from DTO to entity.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <param name="endpoint">An entity object.</param>
        protected override void FillDataFromDtoToEntity(EndpointDto dto, Endpoint endpoint)
        {
            // The base fields are applied before any references are resolved. The tunnel count is
            // applied last, and the entity receives the license container and repository to do it.
            base.FillDataFromDtoToEntity(dto, endpoint);
            FillIPAdressServer(dto, endpoint);
            FillCoordinator(dto, endpoint);
            FillFirewallSettings(dto, endpoint);
            endpoint.SetTunnelsCount(dto.TunnelsCount, LicenseContainer, Repository);
        }

        /// <summary>
        /// Fills data (immediate properties) from entity to DTO.
        /// </summary>
        /// <param name="endpoint">An entity object.</param>
        /// <param name="dto">A DTO object.</param>
        protected override void FillDataFromEntityToDto(Endpoint endpoint, EndpointDto dto)
        {
            base.FillDataFromEntityToDto(endpoint, dto);
            dto.NumberOnCoordinator = endpoint.NumberOnCoordinator;

            dto.CoordinatorId = endpoint.CoordinatorId;
            dto.CoordinatorNumber = endpoint.CoordinatorNumber;
            dto.TunnelsCount = endpoint.TunnelsCount;
        }

        /// <summary>
        /// Modifies existing entity.
        /// </summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Modified entity.</returns>
        protected override Endpoint ModifyExistingEntity(EndpointDto dto)
        {
            // Only the Modify action type replaces the tunnel ranges; for any other action type
            // the existing ranges are left as they are.
            var entity = base.ModifyExistingEntity(dto);
            if (dto.ActionType == ActionType.Modify)
                FillTunnelIpRanges(dto, entity);
            return entity;
        }

        /// <summary>
        /// When the endpoint has no firewall settings, the DTO's CoordinatorFirewallSettings is
        /// left untouched. Otherwise a new DTO is built that carries the entity's Id and Settings.
        /// </summary>
        private static void FillDtoFirewallSettings(Endpoint endpoint, EndpointDto dto)
        {
            if (endpoint.FirewallSettings == null) return;

            dto.CoordinatorFirewallSettings = new FirewallSettingsDto { Id = endpoint.FirewallSettings.Id };
            dto.CoordinatorFirewallSettings.Settings = endpoint.FirewallSettings.Settings;
        }

        private static void FillDtoIPAdressServer(Endpoint endpoint, EndpointDto dto)
        {
            // When the endpoint has no server, the DTO's server id and name keep whatever values
            // they already had.
            if (endpoint.IPAddressServer != null)
            {
                dto.IPAddressServerId = endpoint.IPAddressServer.Id;
                dto.IPAddressServerName = endpoint.IPAddressServer.Name;
            }
        }

        private void FillCoordinator(EndpointDto dto, Endpoint endpoint)
        {
            // The coordinator is changed only when the endpoint has none or the ids differ. For
            // example, if the endpoint's coordinator has Id 5 and the DTO's CoordinatorId is 5, no
            // lookup is done. If the DTO's id is 7, coordinator 7 is loaded and passed to
            // SetCoordinator.
            if (endpoint.Coordinator == null || dto.CoordinatorId != endpoint.Coordinator.Id)
            {
                var coordinator = Repository.GetById<Coordinator>(dto.CoordinatorId);
                endpoint.SetCoordinator(coordinator, Repository);
            }
        }

        private void FillDtoTunnelIpRanges(Endpoint endpoint, EndpointDto dto)
        {
            // Each converted range is appended to the DTO's existing collection; the collection is
            // not cleared first.
            foreach (var entityRange in endpoint.TunnelIPRanges)
                dto.TunnelIPRanges.Add(tunnelIPRangeTranslator.ConvertToDto(entityRange));
        }

        private void FillFirewallSettings(EndpointDto dto, Endpoint endpoint)
        {
            // When the DTO carries no firewall settings, the endpoint's current settings stay
            // unchanged. Otherwise the settings are loaded or created, updated with the DTO's
            // values, and then assigned to the endpoint.
            if (dto.CoordinatorFirewallSettings != null)
            {
                var firewallSettings = GetFirewallSettings(dto.CoordinatorFirewallSettings.Id);
                firewallSettings.SetSettings(dto.CoordinatorFirewallSettings.Settings, endpoint, Repository);
                endpoint.SetOwnFirewallSettings(firewallSettings, Repository);
            }
        }

        private void FillIPAdressServer(EndpointDto dto, Endpoint endpoint)
        {
            // A server is assigned only when the DTO gives a nonzero id and the endpoint has no
            // server yet. An id of 0 does not clear an existing server, and an existing server is
            // never replaced. The server is loaded as a Coordinator.
            if (dto.IPAddressServerId != 0 && endpoint.IPAddressServer == null)
            {
                var entityIpAddressServer = Repository.GetById<Coordinator>(dto.IPAddressServerId);
                endpoint.SetIpAddressServer(entityIpAddressServer, Repository);
            }
        }

        private void FillTunnelIpRanges(EndpointDto dto, Endpoint endpoint)
        {
            IList<TunnelIPRange> entityRanges = new List<TunnelIPRange>();
            foreach (var dtoRange in dto.TunnelIPRanges)
            {
                dtoRange.Id = 0; // Detect modifications

                // With Id reset to 0, ConvertToEntity takes its factory branch, so each range
                // becomes a new TunnelIPRange built from IPLeft and IPRight. The resulting list
                // then replaces the endpoint's ranges. This also changes the caller's DTO objects.
                entityRanges.Add(tunnelIPRangeTranslator.ConvertToEntity(endpoint, dtoRange));
            }

            endpoint.SetTunnelIPRanges(entityRanges, Repository);
        }

        private FirewallSettings GetFirewallSettings(int firewallSettingsId)
        {
            FirewallSettings firewallSettings;
            // An id above 0 loads the stored settings. An id of 0 or below gives a new, unsaved
            // instance.
            if (firewallSettingsId > 0)
                firewallSettings = Repository.GetById<FirewallSettings>(firewallSettingsId);
            else
                firewallSettings = new FirewallSettings();

            return firewallSettings;
        }
    }
}
