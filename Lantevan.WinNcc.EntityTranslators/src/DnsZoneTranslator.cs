/*
 * Converts DnsZone entities to DTOs and builds or updates zones from DTOs within a given DNS
 * segment, validating the zone name each time. Conversion from a DTO to an entity key object is
 * refused.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Core.Validation;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Lantevan.WinNcc.EntityTranslators.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(DnsZoneDto), typeof(DnsZone))]
    public class DnsZoneTranslator : IBaseTranslator2
    {
        private readonly IEntityRepository repository;

        private readonly DnsZoneFactory dnsZoneFactory;

        /// <summary>
        /// Both names are read from resources when the translator is created and are used only in
        /// the exception message below.
        /// </summary>
        private readonly string CorrespondingEntityName = Resources.DnsSegmentEntityName;

        private readonly string EntityName = Resources.DnsZoneEntityName;

        public DnsZoneTranslator(IEntityRepository repository, DnsZoneFactory dnsZoneFactory)
        {
            this.repository = repository;
            this.dnsZoneFactory = dnsZoneFactory;
        }

        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            throw new InvalidOperationException(String.Format(Resources.ObjectCannotBeChangedDirectlyMessage, EntityName, CorrespondingEntityName));
        }

        /// <summary>
        /// The entity must be a DnsZone; any other type fails the cast.
        /// </summary>
        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            return ConvertToDto((DnsZone)entity);
        }

        /// <summary>
        /// Disposing the translator also disposes the repository passed to the constructor.
        /// </summary>
        public void Dispose()
        {
            repository.Dispose();
        }

        public DnsZoneDto ConvertToDto(DnsZone entity)
        {
            var dnsWinsZone = new DnsZoneDto();
            dnsWinsZone.Id = entity.Id;
            dnsWinsZone.Name = entity.Name;
            dnsWinsZone.ChangeStamp = entity.ChangeStamp;

            return dnsWinsZone;
        }

        public DnsZone CorvertToEntity(DnsZoneDto dto, DnsSegment segment)
        {
            DnsZone entity;

            // An Id <= 0 builds a new zone for the given segment. Otherwise the stored zone is
            // loaded and the segment argument is not used.
            if (dto.Id <= 0)
            {
                entity = dnsZoneFactory.Create(dto.Name, segment);
            }
            else
            {
                entity = repository.GetById<DnsZone>(dto.Id);
            }

            // The name is checked after the entity is obtained, for new and stored zones alike. A
            // bad name throws a BusinessRuleException before Name is assigned.
            if (!DnsZoneValidator.Validate(dto.Name))
            {
                throw new BusinessRuleException(Resources.DnsZoneBadNameFormat);
            }

            // For a stored zone this assignment is the rename that DnsSegmentTranslator's update
            // step relies on.
            entity.Name = dto.Name;
            return entity;
        }
    }
}
