/*
 * Translates DnsSegment entities to and from DTOs on top of BaseTranslator2, handing zones and
 * servers to their own translators. Outgoing data reads a segment's zones by querying the
 * repository. Zone sync compares the DTO's zone list with the stored zones. It deletes zones
 * missing from the DTO, renames changed ones, saves, then adds zones whose Id is not positive.
 * When anything changed, it flags the segment and its network nodes.
 */
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.Edm.NHibernate;
using Lantevan.WinNcc.Edm.Validators;
using Lantevan.WinNcc.EntityTranslators.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(DnsSegmentDto), typeof(DnsSegment))]
    public class DnsSegmentTranslator : BaseTranslator2<DnsSegment, DnsSegmentDto>
    {
        private readonly DnsServerTranslator dnsServerTranslator;

        private readonly DnsZoneTranslator dnsZoneTranslator;

        private readonly DnsSegmentFactory segmentFactory;

        private readonly DnsSegmentValidator validator;

        public DnsSegmentTranslator(
            DnsSegmentFactory segmentFactory,
            IEntityRepository repository,
            ILicenseContainer licenseContainer,
            DnsZoneTranslator dnsZoneTranslator,
            DnsSegmentValidator validator,
            DnsServerTranslator dnsServerTranslator)
            : base(repository, licenseContainer)
        {
            this.segmentFactory = segmentFactory;
            this.dnsZoneTranslator = dnsZoneTranslator;
            this.validator = validator;
            this.dnsServerTranslator = dnsServerTranslator;
        }

        /// <summary>
        /// Only Name (through the factory) and Description are set on a new segment; other DTO
        /// fields are not copied here.
        /// </summary>
        protected override DnsSegment CreateNewEntity(DnsSegmentDto dto)
        {
            var segment = segmentFactory.Create(dto.Name);
            segment.Description = dto.Description;
            return segment;
        }

        protected override void FillDataFromEntityToDto(DnsSegment entity, DnsSegmentDto dto)
        {
            // The base fill handles the shared fields first. Zones are assigned as a new list,
            // while servers are appended to the DTO's existing DnsServers collection, which must
            // therefore be non-null.
            base.FillDataFromEntityToDto(entity, dto);
            dto.Name = entity.Name;
            dto.Description = entity.Description;
            dto.UseResolving = entity.UseResolving;
            dto.DnsZones = GetDnsZones(entity).Select(dnsZoneTranslator.ConvertToDto).ToList();
            foreach (var item in entity.DnsServers)
            {
                dto.DnsServers.Add(dnsServerTranslator.ConvertToDto(item, true));
            }
        }

        private bool AddNewDnsZones(List<DnsZoneDto> newDnsZones, DnsSegment segment)
        {
            // DTO zones with Id <= 0 are new. Each is built by the zone translator, which also
            // validates its name, then added to the repository. Returns whether any were added.
            var addedDnsZones = newDnsZones.Where(x => x.Id <= 0).ToList();
            foreach (var dtoZone in addedDnsZones)
            {
                DnsZone zone = dnsZoneTranslator.CorvertToEntity(dtoZone, segment);
                Repository.Add(zone);
            }

            return addedDnsZones.Any();
        }

        private bool DeleteObsoleteDnsZones(List<DnsZone> currentDnsZones, List<DnsZoneDto> newDnsZones)
        {
            // A stored zone is obsolete when no DTO zone carries its Id. For example, stored Ids
            // {3, 5} and DTO Ids {5, 0} delete zone 3 only.
            var removedDnsZones =
                currentDnsZones.Where(x => !newDnsZones.Any(y => y.Id == x.Id)).ToList();
            foreach (var removedDnsZone in removedDnsZones)
            {
                Repository.Delete(removedDnsZone);
            }

            return removedDnsZones.Any();
        }

        private void FillDnsZonesFromDtoToEntity(DnsSegmentDto dto, DnsSegment segment)
        {
            // An empty zone list is rejected before any repository change is made.
            if (!dto.DnsZones.Any())
            {
                throw new BusinessRuleException(Resources.DnsZoneRequired);
            }

            var oldDnsZones = GetDnsZones(segment);
            var dnsZonesDeleted = DeleteObsoleteDnsZones(oldDnsZones, dto.DnsZones);

            var dnsZonesChanged = UpdateDnzZones(oldDnsZones, dto.DnsZones, segment);

            // Deletions and renames are saved before new zones are added, and only when at least
            // one of them happened.
            if (dnsZonesDeleted || dnsZonesChanged)
            {
                Repository.Save();
            }

            var dnsZonesAdded = AddNewDnsZones(dto.DnsZones, segment);

            if (dnsZonesDeleted || dnsZonesChanged || dnsZonesAdded)
            {
                // Any zone change marks the segment modified and tells every network node linked
                // to this segment's Id to update its dictionary.
                segment.EntityStateEntry.MarkAsModified(false);
                var brokenRouters = Repository.GetNetworkNodesWithDnsSegments(new List<int>() { segment.Id });
                brokenRouters.ForEach(x => x.RequiresDictionaryUpdate());
            }
        }

        private List<DnsZone> GetDnsZones(DnsSegment segment)
        {
            // Zones are found by querying on their DnsSegment, so the result reflects what the
            // repository holds.
            return
                Repository.Query<DnsZone>()
                    .Where(x => x.DnsSegment == segment)
                    .ToList();
        }

        private bool UpdateDnzZones(List<DnsZone> currentDnsZones, List<DnsZoneDto> newDnsZones, DnsSegment segment)
        {
            var updated = false;
            foreach (var newDnsZone in newDnsZones)
            {
                // Only a DTO zone whose Id matches a stored zone with a different Name counts as a
                // rename. CorvertToEntity then loads that zone by Id, validates the new name and
                // assigns it; its result is not kept.
                var oldDnsZone = currentDnsZones.FirstOrDefault(x => x.Id == newDnsZone.Id);
                if (oldDnsZone != null && oldDnsZone.Name != newDnsZone.Name)
                {
                    updated = true;
                    dnsZoneTranslator.CorvertToEntity(newDnsZone, segment);
                }
            }

            return updated;
        }
    }
}
