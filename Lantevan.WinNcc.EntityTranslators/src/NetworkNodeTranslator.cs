/*
 * Provides the conversion shared by all network node types between a NetworkNode entity and its
 * NetworkNodeDto, with subclasses such as CoordinatorTranslator layering their own fields on top.
 * Entity-to-DTO runs in two passes: scalar fields, then aggregates. The aggregates are IP
 * addresses, DNS names, DNS and WINS servers, and configuration settings, each converted by its
 * injected translator or built inline. DTO-to-entity always copies the scalar fields. It rebuilds
 * IP addresses, DNS names and terminal settings only when the DTO's action type is Modify, after
 * marking the entity as modified. Each override calls the base first, so subclass logic sees fully
 * filled node data.
 */
using System;
using System.Collections.Generic;

using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Terminal;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Трансляция сущности узла сети.
    /// </summary>
    /// <typeparam name="TEntity">Тип сущности.</typeparam>
    /// <typeparam name="TDto">Тип Dto.</typeparam>
    public abstract class NetworkNodeTranslator<TEntity, TDto> : ObjectWithIdentifierTranslator<TEntity, TDto>
        where TEntity : NetworkNode
        where TDto : NetworkNodeDto, new()
    {
        /// <summary>
        /// Used only for the entity-to-DTO direction of configuration settings. Terminal settings
        /// going back to the entity are parsed directly from XML instead.
        /// </summary>
        private readonly ConfigurationSettingsTranslator configurationSettingsTranslator;

        private readonly DnsServerTranslator dnsServerTranslator;

        private readonly DnsNameTranslator dnsNameTranslator;
        
        /// <summary>
        /// Converts own IP addresses in both directions. Collection rebuilds pass the whole
        /// converted list to the entity together with the repository.
        /// </summary>
        private readonly OwnIPAddressTranslator ownIPAddressTranslator;
        
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Репозиторий для работы в БД.</param>
        /// <param name="licenseContainer">The container of the licenses.</param>
        /// <param name="ownIPAddressTranslator">Трансляция выделенного IP-адреса.</param>
        /// <param name="dnsNameTranslator">Трансляция DNS-имени.</param>
        /// <param name="configurationSettingsTranslator">Трансляция конфигурационных настроек.</param>
        /// <param name="dnsServerTranslator">Трансляция сервера имен.</param>
        /// <exception cref="ArgumentNullException">Если <paramref name="repository"/> или <paramref name="ownIPAddressTranslator"/> или <paramref name="dnsNameTranslator"/> или <paramref name="configurationSettingsTranslator"/> является пустой ссылкой.</exception> 
        protected NetworkNodeTranslator(IEntityRepository repository, ILicenseContainer licenseContainer,
                                        OwnIPAddressTranslator ownIPAddressTranslator,
                                        DnsNameTranslator dnsNameTranslator,
                                        ConfigurationSettingsTranslator configurationSettingsTranslator,
                                        DnsServerTranslator dnsServerTranslator)
            : base (repository, licenseContainer)
        {
            // The null checks cover the IP address, DNS name and configuration settings
            // translators. The repository and license container go to the base constructor.
            if (ownIPAddressTranslator == null)
            {
                throw new ArgumentNullException("ownIPAddressTranslator");
            }
            if (dnsNameTranslator == null)
            {
                throw new ArgumentNullException("dnsNameTranslator");
            }
            if (configurationSettingsTranslator == null)
            {
                throw new ArgumentNullException("configurationSettingsTranslator");
            }

            this.ownIPAddressTranslator = ownIPAddressTranslator;
            this.dnsNameTranslator = dnsNameTranslator;
            this.configurationSettingsTranslator = configurationSettingsTranslator;
            this.dnsServerTranslator = dnsServerTranslator;
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            // The base is released first, then the DNS name and own IP address translators.
            base.Dispose();
            this.dnsNameTranslator.Dispose();
            this.ownIPAddressTranslator.Dispose();
        }

        /// <inheritdoc />
        protected override void FillAggregatesDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillAggregatesDataFromEntityToDto(entity, dto);
            // Every collection here is appended to the DTO lists without clearing them beforehand.
            foreach (var ownIPAddress in entity.IpAdresses)
            {
                dto.IPAddresses.Add(this.ownIPAddressTranslator.ConvertToDto(ownIPAddress));
            }
            foreach (var dnsName in entity.DnsNames)
            {
                // DNS names and DNS servers are converted by their translators with true as the
                // second argument.
                dto.DnsNames.Add(this.dnsNameTranslator.ConvertToDto(dnsName, true));
            }
            dto.DnsResolving = entity.DnsResolving;
            foreach (var dnsServer in entity.DnsServers)
            {
                dto.DnsServers.Add(this.dnsServerTranslator.ConvertToDto(dnsServer, true));
            }
            foreach (var dnsServer in entity.WinsServers)
            {
                // WINS entries are built inline from each server's NetworkNode, so that node and
                // its Network must be loaded. Type maps the node's real runtime type through
                // DomainModelMapper2.
                dto.WinsServers.Add(new DnsWinsServerDto {
                    Id = dnsServer.Id,
                    NetworkId = dnsServer.NetworkNode.NetworkId,
                    NetworkNodeId = dnsServer.NetworkNode.Id,
                    Name = dnsServer.NetworkNode.Name,
                    NetworkName = dnsServer.NetworkNode.Network.Name,
                    NetworkNumber = dnsServer.NetworkNode.NetworkNumber,
                    NetworkNodeInnerId = dnsServer.NetworkNode.InnerNetworkIdentifier,
                    Type = DomainModelMapper2.GetDomainModel(dnsServer.NetworkNode.GetRealType()),
                    Address = dnsServer.IpAddress,
                });
            }
            // Configuration settings come last, after the DNS and WINS data.
            this.ConfigSettingsFromEntityToDto(entity, dto);
        }

        /// <inheritdoc />
        protected override void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            // The scalar fields below are copied for every action type. The mail address setters
            // and SetUseDns go through entity methods, and SetUseDns also receives the repository.
            base.FillDataFromDtoToEntity(dto, entity);
            entity.IsOn = dto.IsOn;
            entity.UseSmtp = dto.UseSMTPAddress;
            entity.UseMftp = dto.UseMftpAddress;
            entity.SmtpAddress = dto.SMTPAddress;
            entity.SetMftpAddress(dto.MftpAddress);
            entity.SetUseDns(dto.UseDnsNames, Repository);
            entity.SoftwareStatusDateUpdated = dto.SoftwareStatusDateUpdated;
            entity.SoftwareUpdateStatus = dto.SoftwareUpdateStatus;
            entity.SoftwareUpdateType = dto.SoftwareUpdateType;
            entity.SoftwareUpdateVersion = dto.SoftwareUpdateVersion;
            entity.DnsResolving = dto.DnsResolving;
            if (dto.ActionType == ActionType.Modify)
            {
                // The collections are rebuilt only on Modify, after the entity is explicitly
                // marked as modified with false. On any other action type, the entity's existing
                // IP addresses, DNS names and terminal settings stay as they are.
                entity.EntityStateEntry.MarkAsModified(false);
                FillIpAddressesFromDtoToEntity(dto, entity);
                FillDnsNamesFromDtoToEntity(dto, entity);
                FillTerminalSettingsFromDtoToEntity(dto, entity);
            }
        }

        /// <inheritdoc />
        protected override void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.IsOn = entity.IsOn;
            dto.UseDnsNames = entity.UseDns;
            dto.UseSMTPAddress = entity.UseSmtp;
            dto.UseMftpAddress = entity.UseMftp;
            dto.SMTPAddress = entity.SmtpAddress;
            dto.MftpAddress = entity.MftpAddress;
            dto.SummaryKeyInfoState = entity.SummaryKeyInfoState;
            dto.LastStateChange = entity.LastStateChange;
            dto.NetworkAddress = entity.NetworkAddress;
            dto.SoftwareStatusDateUpdated = entity.SoftwareStatusDateUpdated;
            dto.SoftwareUpdateStatus = entity.SoftwareUpdateStatus;
            dto.SoftwareUpdateType = entity.SoftwareUpdateType;
            dto.SoftwareUpdateVersion = entity.SoftwareUpdateVersion;
        }
        
        private static void FillTerminalSettingsFromDtoToEntity(TDto dto, TEntity entity)
        {
            foreach (var configurationSettingsDto in dto.ConfigurationSettings)
            {
                switch (configurationSettingsDto.SettingsType)
                {
                    // Only ViPNetTerminal entries are applied. Other settings types in the DTO are
                    // skipped, and each matching entry's XML is parsed and passed to
                    // SetConfigSettings in list order.
                    case ConfigSettingsType.ViPNetTerminal:
                        entity.SetConfigSettings(TerminalWrapper.CreateFromXml(configurationSettingsDto.Settings));
                        break;
                }
            }
        }

        private void ConfigSettingsFromEntityToDto(TEntity entity, TDto dto)
        {
            foreach (var configSettings in entity.ConfigSettings)
            {
                dto.ConfigurationSettings.Add(this.configurationSettingsTranslator.ConvertToDto(configSettings, true));
            }
        }

        private void FillDnsNamesFromDtoToEntity(TDto dto, TEntity entity)
        {
            var dnsNames = new List<DnsName>();
            foreach (var dnsNameDto in dto.DnsNames)
            {
                // Each DNS name DTO gets Id zero before conversion, which alters the caller's DTO.
                // The converted list is then given to SetDnsNames as a whole.
                dnsNameDto.Id = 0;
                dnsNames.Add(this.dnsNameTranslator.ConvertToEntity(dnsNameDto));
            }
            entity.SetDnsNames(dnsNames, Repository);
        }

        private void FillIpAddressesFromDtoToEntity(TDto dto, TEntity entity)
        {
            var ownIPAddresses = new List<OwnIPAddress>();
            foreach (var ownIPAddress in dto.IPAddresses)
            {
                // Ids are zeroed the same way as for DNS names. CoordinatorTranslator later
                // compares these addresses by Value only, so clearing the ids does not affect its
                // adapter check.
                ownIPAddress.Id = 0;
                var ownIp = this.ownIPAddressTranslator.ConvertToEntity(ownIPAddress);
                ownIPAddresses.Add(ownIp);
            }
            entity.SetIpAddresses(ownIPAddresses, Repository);
        }
    }
}
