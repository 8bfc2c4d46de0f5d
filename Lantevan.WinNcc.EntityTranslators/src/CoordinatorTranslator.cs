/*
 * Converts coordinator nodes between the CoordinatorDto form and the stored Coordinator entity,
 * adding coordinator-only data on top of the shared network-node conversion in
 * NetworkNodeTranslator. Reading an entity copies its scalar fields, tunnel IP ranges and the two
 * firewall settings objects into the DTO. Writing runs the node-level copy first. It then corrects
 * the coordinator firewall adapter address in the DTO itself, stores both firewall settings with
 * their back-references, and applies the number inside the network and the tunnel count. Tunnel
 * ranges are rebuilt only when an existing coordinator is modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Трансляция сущности координатора.
    /// </summary>
    [Translator(typeof(CoordinatorDto), typeof(Coordinator))]
    public class CoordinatorTranslator : NetworkNodeTranslator<Coordinator, CoordinatorDto>
    {
        /// <summary>
        /// Used only by CreateNewEntity to build brand-new coordinators; it is disposed together
        /// with this translator.
        /// </summary>
        private readonly CoordinatorFactory coordinatorFactory;
        
        /// <summary>
        /// Converts tunnel IP ranges in both directions: entity to DTO in FillTunnelIpRanges and
        /// DTO to entity in SetTunnelIpRanges.
        /// </summary>
        private readonly TunnelIPRangeTranslator tunnelIPRangeTranslator;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Репозиторий для работы в БД.</param>
        /// <param name="coordinatorFactory">Фабрика создания координаторов.</param>
        /// <param name="tunnelIPRangeTranslator">Трансляция диапазонов IP-адресов туннелей.</param>
        /// <param name="licenseContainer">The container of the licenses.</param>
        /// <param name="ownIPAddressTranslator">Трансляция выделенного IP-адреса.</param>
        /// <param name="dnsNameTranslator">Трансляция DNS-имени.</param>
        /// <param name="configurationSettingsTranslator">Трансляция конфигурационных настроек.</param>
        /// <param name="dnsServerTranslator">Трансляция сервера имен.</param>
        /// <exception cref="ArgumentNullException">Если <paramref name="coordinatorFactory"/> или <paramref name="tunnelIPRangeTranslator"/> или <paramref name="repository"/> является пустой ссылкой.</exception> 
        public CoordinatorTranslator(IEntityRepository repository, CoordinatorFactory coordinatorFactory, TunnelIPRangeTranslator tunnelIPRangeTranslator, ILicenseContainer licenseContainer, 
                                     OwnIPAddressTranslator ownIPAddressTranslator , DnsNameTranslator dnsNameTranslator, 
                                     ConfigurationSettingsTranslator configurationSettingsTranslator, DnsServerTranslator dnsServerTranslator )
            : base(repository, licenseContainer, ownIPAddressTranslator, dnsNameTranslator, configurationSettingsTranslator, dnsServerTranslator)
        {
            // Only the two coordinator-specific dependencies are checked here; the repository and
            // the node-level translators are passed to the base constructor.
            if (coordinatorFactory == null)
            {
                throw new ArgumentNullException("coordinatorFactory");
            }
            if (tunnelIPRangeTranslator == null)
            {
                throw new ArgumentNullException("tunnelIPRangeTranslator");
            }
            this.coordinatorFactory = coordinatorFactory;
            this.tunnelIPRangeTranslator = tunnelIPRangeTranslator;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // The base resources are released first, then the two dependencies owned at this
            // level.
            base.Dispose();
            this.coordinatorFactory.Dispose();
            this.tunnelIPRangeTranslator.Dispose();
        } 
         
        /// <inheritdoc />
        protected override Coordinator CreateNewEntity(CoordinatorDto dto)
        {
            // The network is resolved from dto.NetworkId through the base GetNetwork. Other DTO
            // fields are applied later by FillDataFromDtoToEntity.
            var entity = coordinatorFactory.Create(dto.Name, GetNetwork(dto.NetworkId), dto.IsOn, dto.Description, dto.SoftwareUpdateType);
            return entity;
        }

        /// <inheritdoc />
        protected override void FillAggregatesDataFromEntityToDto(Coordinator coordinator, CoordinatorDto dto)
        {
            // The base fills IP addresses, DNS data and configuration settings before the
            // coordinator's own collections are appended.
            base.FillAggregatesDataFromEntityToDto(coordinator, dto); 
            FillTunnelIpRanges(coordinator, dto);
            FilFirewallSettings(coordinator, dto);
        }

        /// <inheritdoc />
        protected override void FillDataFromDtoToEntity(CoordinatorDto dto, Coordinator coordinator)
        {
            // Order matters here. The base call copies node fields and, on Modify, rebuilds IP
            // addresses. The adapter address is then checked against dto.IPAddresses, so the
            // corrected settings are the ones written by SetCoordinatorFirewallSettings.
            base.FillDataFromDtoToEntity(dto, coordinator);
            ResetIncorrectFirewallIPAddressAdapter(dto);
            SetCoordinatorFirewallSettings(dto, coordinator);
            SetWorkstationFirewallSettings(dto, coordinator);
            SetCoordinatorNumberInsideNetwork(dto, coordinator);
            // The tunnel count is applied with the license container and repository, so the limits
            // it enforces live in Coordinator.SetTunnelsCount.
            coordinator.SetTunnelsCount(dto.TunnelsCount, LicenseContainer, this.Repository);
        }

        /// <inheritdoc />
        protected override void FillDataFromEntityToDto(Coordinator coordinator, CoordinatorDto dto)
        {
            base.FillDataFromEntityToDto(coordinator, dto);
            dto.NumberInsideNetwork = coordinator.NumberInsideNetwork;
            dto.TunnelsCount = coordinator.TunnelsCount;
            dto.IsGateway = coordinator.IsGateway;
        }

        /// <inheritdoc />
        protected override Coordinator ModifyExistingEntity(CoordinatorDto dto)
        {
            // Tunnel ranges are replaced only for ActionType.Modify. For any other action type,
            // the entity returned by the base is passed through unchanged.
            var coordinator = base.ModifyExistingEntity(dto);
            if (dto.ActionType != ActionType.Modify)
            {
                return coordinator;
            }
            SetTunnelIpRanges(dto, coordinator);
            return coordinator;
        }

        /// <summary>
        /// A null settings object on the entity leaves the matching DTO property as it was.
        /// </summary>
        private static void FilFirewallSettings(Coordinator coordinator, CoordinatorDto dto)
        {
            if (coordinator.CoordinatorFirewallSettings != null)
            {
                dto.CoordinatorFirewallSettings = GetFirewallSettingsDto(coordinator.CoordinatorFirewallSettings);
            }
            if (coordinator.WorkstationFirewallSettings != null)
            {
                dto.WorkstationFirewallSettings = GetFirewallSettingsDto(coordinator.WorkstationFirewallSettings);
            }
        }

        private static bool FirewalIpAddressAdapterIsIncorrect(CoordinatorDto dto)
        {
            return !dto.IPAddresses.Any(x => dto.CoordinatorFirewallSettings.Settings.AdapterIPAddressType == AdapterIPAddressType.IPAddress
                                          && dto.CoordinatorFirewallSettings.Settings.FirewallAdapterIPAddress == x.Value);
        }

        private static FirewallSettingsDto GetFirewallSettingsDto(FirewallSettings settings)
        {
            // Only the id and the Settings value are carried over to the DTO.
            return new FirewallSettingsDto {Id = settings.Id, Settings = settings.Settings};
        }

        /// <summary>
        /// This changes the caller's DTO in place. When the chosen adapter address is not one of
        /// the node's addresses, the type falls back to SetOnNode and the address is cleared. With
        /// no coordinator firewall settings, nothing is checked.
        /// </summary>
        private static void ResetIncorrectFirewallIPAddressAdapter(CoordinatorDto dto)
        {
            if (dto.CoordinatorFirewallSettings == null)
            {
                return;
            }
            if (FirewalIpAddressAdapterIsIncorrect(dto))
            {
                dto.CoordinatorFirewallSettings.Settings.AdapterIPAddressType = AdapterIPAddressType.SetOnNode;
                dto.CoordinatorFirewallSettings.Settings.FirewallAdapterIPAddress = string.Empty;
            }
        }

        /// <summary>
        /// A null number leaves the coordinator's current number untouched. Only a supplied value
        /// is passed to SetNumberInsideNetwork.
        /// </summary>
        private static void SetCoordinatorNumberInsideNetwork(CoordinatorDto dto, Coordinator coordinator)
        {
            if (dto.NumberInsideNetwork.HasValue)
            {
                coordinator.SetNumberInsideNetwork(dto.NumberInsideNetwork.Value);
            }
        }


        private void FillTunnelIpRanges(Coordinator coordinator, CoordinatorDto dto)
        {
            // Ranges are appended to dto.TunnelIPRanges without clearing it first.
            foreach (var tunnelIpRange in coordinator.TunnelIPRanges)
            {
                dto.TunnelIPRanges.Add(this.tunnelIPRangeTranslator.ConvertToDto(tunnelIpRange));
            }
        }

        private FirewallSettings GetFirewallSettings(int firewallSettingsId)
        {
            FirewallSettings settings;
            // Ids above zero load the stored record. Zero or a negative id yields a new, unsaved
            // FirewallSettings.
            if (firewallSettingsId > 0)
            {
                settings = Repository.GetById<FirewallSettings>(firewallSettingsId);
            } else
            {
                settings = new FirewallSettings();
            }
            return settings;
        }

        private void SetCoordinatorFirewallSettings(CoordinatorDto dto, Coordinator coordinator)
        {
            if (dto.CoordinatorFirewallSettings == null)
            {
                return;
            }
            // The settings are loaded or created by the DTO id, filled from the DTO and linked to
            // this coordinator. The coordinator is then given the same object, so both sides
            // reference each other.
            var settings = GetFirewallSettings(dto.CoordinatorFirewallSettings.Id);
            settings.SetSettings(dto.CoordinatorFirewallSettings.Settings, coordinator, Repository);
            //Вызывается для заполнения ссылки в обратную сторону
            coordinator.SetCoordinatorFirewallSettings(settings, Repository);
        }

        private void SetTunnelIpRanges(CoordinatorDto dto, Coordinator coordinator)
        {
            var ranges = new List<TunnelIPRange>();
            foreach (var tunnelIpRange in dto.TunnelIPRanges)
            {
                // Each DTO's Id is zeroed before conversion, which alters the caller's objects.
                // The converted ranges keep DTO order and are handed over as one list to
                // SetTunnelIPRanges.
                tunnelIpRange.Id = 0;
                ranges.Add(this.tunnelIPRangeTranslator.ConvertToEntity(coordinator, tunnelIpRange));
            }
            coordinator.SetTunnelIPRanges(ranges, Repository);
        }


        /// <summary>
        /// Mirrors SetCoordinatorFirewallSettings for the workstation settings, but without the
        /// adapter-address correction step.
        /// </summary>
        private void SetWorkstationFirewallSettings(CoordinatorDto dto, Coordinator coordinator)
        {
            if (dto.WorkstationFirewallSettings == null)
            {
                return;
            }
            var settings = GetFirewallSettings(dto.WorkstationFirewallSettings.Id);
            settings.SetSettings(dto.WorkstationFirewallSettings.Settings, coordinator, Repository);
            //Вызывается для заполнения ссылки в обратную сторону
            coordinator.SetWorkstationFirewallSettings(settings, Repository);
        }
    }
}
