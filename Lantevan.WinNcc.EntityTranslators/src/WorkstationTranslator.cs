/*
 * Converts workstation entities to and from their DTOs, on top of NetworkNodeTranslator. Each
 * override calls the base version first and then handles the workstation's own links: its
 * coordinator, its IP address server and its firewall settings. New workstations are built by the
 * injected factory and then added to the repository. When an NCC workstation moves to a different
 * coordinator, the shared NCC node cache is cleared. Dispose releases the base resources and then
 * the factory.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Workflow;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Преобразователь сущности Workstation данные и обратно
    /// </summary>
    [Translator(typeof(WorkstationDto), typeof(Workstation))]
    public class WorkstationTranslator : NetworkNodeTranslator<Workstation, WorkstationDto>
    {
        /// <summary>
        /// Кеш узлов НЦЦ.
        /// </summary>
        private readonly NccNodeCache nccNodeCache;

        /// <summary>
        /// Used by CreateNewEntity to build workstations; this translator disposes it.
        /// </summary>
        private readonly WorkstationFactory workstationFactory;

        /// <summary>
        /// Создает экземпляр класса.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей ядра системы</param>
        /// <param name="workstationFactory">Интерфейс фабрики рабочей станции</param>
        /// <param name="licenseContainer">Лицензия системы</param>
        public WorkstationTranslator(
            IEntityRepository repository,
            WorkstationFactory workstationFactory,
            ILicenseContainer licenseContainer,
            OwnIPAddressTranslator ownIPAddressTranslator,
            DnsNameTranslator dnsNameTranslator,
            ConfigurationSettingsTranslator configurationSettingsTranslator,
            DnsServerTranslator dnsServerTranslator,
            NccNodeCache nccNodeCache) 
            : base(repository, licenseContainer, ownIPAddressTranslator, dnsNameTranslator, configurationSettingsTranslator, dnsServerTranslator)
        {
            // The factory is required because both CreateNewEntity and Dispose dereference it.
            if (workstationFactory == null)
            {
                throw new ArgumentNullException("workstationFactory");
            }

            this.workstationFactory = workstationFactory;
            this.nccNodeCache = nccNodeCache;
        }

        /// <summary>
        /// Освобождает ресурсы, занимаемые фабрикой.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.workstationFactory.Dispose();
        }

        /// <summary>
        /// Создает новую сущность рабочей станции на основании данных из соответствующего Dto объекта
        /// </summary>
        /// <param name="dto">Dto рабочей станции</param>
        /// <returns>Созданная рабочая станция</returns>
        protected override Workstation CreateNewEntity(WorkstationDto dto)
        {
            // The factory takes the Coordinator entity rather than its id, so the coordinator is
            // loaded first.
            var coordinator = Repository.GetById<Coordinator>(dto.CoordinatorId);

            Workstation workstation = workstationFactory.Create(dto.Name, coordinator, dto.IsOn, dto.Description);

            // The new workstation is added to the repository before it is returned, so callers get
            // an already registered entity.
            Repository.Add(workstation);

            return workstation;
        }

        /// <summary>
        /// With no IP address server, the DTO's server id and name are left as they were; with null
        /// Settings, FirewallSettings is left unchanged.
        /// </summary>
        protected override void FillAggregatesDataFromEntityToDto(Workstation workstation, WorkstationDto dto)
        {
            base.FillAggregatesDataFromEntityToDto(workstation, dto);

            if (workstation.IPAddressServer != null)
            {
                dto.IPAddressServerId = workstation.IPAddressServer.Id;
                dto.IPAddressServerName = workstation.IPAddressServer.Name;
            }

            if (workstation.Settings != null)
            {
                // Each setting becomes a new DTO that holds only its Id and its raw Settings
                // value; an empty collection gives an empty list.
                dto.FirewallSettings = new List<FirewallSettingsDto>(workstation.Settings.Select(settings => new FirewallSettingsDto()
                {
                    Id = settings.Id,
                    Settings = settings.Settings
                }));
            }
        }

        /// <summary>
        /// Заполняет свойства сущности рабочей станции данными из объекта Dto
        /// </summary>
        /// <param name="dto">Data Transfer Object рабочей станции</param>
        /// <param name="workstation">Сущность рабочей станции</param>
        protected override void FillDataFromDtoToEntity(WorkstationDto dto, Workstation workstation)
        {
            base.FillDataFromDtoToEntity(dto, workstation);

            // A zero id skips this block, so the current server is kept rather than cleared.
            if (0 != dto.IPAddressServerId)
            {
                // The server is reloaded only when none is set or the id differs; for example, a
                // DTO id of 5 with current server 5 changes nothing.
                if (null == workstation.IPAddressServer || dto.IPAddressServerId != workstation.IPAddressServer.Id)
                {
                    // The IP address server is loaded as a Coordinator entity.
                    var ipAddressServer = this.Repository.GetById<Coordinator>(dto.IPAddressServerId);

                    workstation.SetIPAddressServer(ipAddressServer, this.Repository);
                }
            }

            // The coordinator is reassigned only when none is set or its id differs from the
            // DTO's.
            if ((workstation.Coordinator == null) ||
                (dto.CoordinatorId != workstation.Coordinator.Id))
            {
                workstation.SetCoordinator(this.Repository.GetById<Coordinator>(dto.CoordinatorId), this.Repository);

                // The cache is cleared only for NCC workstations, so later lookups rebuild it
                // instead of reusing entries built before the move.
                if (workstation.IsNcc())
                {
                    this.nccNodeCache.Clear();
                }
            }

            // Settings are merged only when both the DTO list and the entity collection exist; a
            // null DTO list leaves the entity's settings untouched.
            if (dto.FirewallSettings != null && workstation.Settings != null)
            {
                // Select is lazy, so the lookups and SetSettings calls below run only as
                // AddFirewallSettingsRange enumerates the sequence.
                workstation.AddFirewallSettingsRange(dto.FirewallSettings.Select(settings =>
                {
                    FirewallSettings firewallSettings;
                    // A positive id loads the stored record so it can be updated; a zero or
                    // negative id creates a new record.
                    if (settings.Id > 0)
                    {
                        firewallSettings = Repository.GetById<FirewallSettings>(settings.Id);
                    }
                    else
                    {
                        firewallSettings = new FirewallSettings();
                    }

                    // Loaded and new records both get the DTO value here, along with the
                    // workstation and the repository.
                    firewallSettings.SetSettings(settings.Settings, workstation, Repository);

                    return firewallSettings;
                }));
            }
        }

        /// <summary>
        /// Заполняет Data Transfer Object данными из сущности рабочей станции
        /// </summary>
        /// <param name="workstation">Сущность рабочей станции</param>
        /// <param name="dto">Data Transfer Object рабочей станции</param>
        protected override void FillDataFromEntityToDto(Workstation workstation, WorkstationDto dto)
        {
            base.FillDataFromEntityToDto(workstation, dto);

            // The number is wrapped as a nullable int, so the DTO always has a value after this
            // copy.
            dto.NumberOnCoordinator = new int?(workstation.NumberOnCoordinator);
            // The coordinator id and number are copied from the entity's own scalar properties,
            // not read through its Coordinator navigation.
            dto.CoordinatorId = workstation.CoordinatorId;
            dto.CoordinatorNumber = workstation.CoordinatorNumber;
        }
    }
}
