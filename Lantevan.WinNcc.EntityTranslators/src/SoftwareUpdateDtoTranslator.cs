/*
 * Maps between the SoftwareUpdate entity and its transfer object in both directions, copying the
 * type, name, version and update date. New entities are built from the dto and registered in the
 * repository before they are returned.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(SoftwareUpdateDto), typeof(SoftwareUpdate))]
    public class SoftwareUpdateDtoTranslator : BaseTranslator2<SoftwareUpdate, SoftwareUpdateDto>
    {
        public SoftwareUpdateDtoTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer) { }

        protected override SoftwareUpdate CreateNewEntity(SoftwareUpdateDto dto)
        {
            // Type, name and version go through the constructor, but DateUpdated is not passed
            // here; it is set only in FillDataFromDtoToEntity.
            var result = new SoftwareUpdate(dto.SoftwareUpdateType, dto.Name, dto.Version);
            Repository.Add(result);
            return result;
        }

        protected override void FillDataFromDtoToEntity(SoftwareUpdateDto dto, SoftwareUpdate entity)
        {
            // The base copy runs first, so the four fields below are written after whatever the
            // base class fills.
            base.FillDataFromDtoToEntity(dto, entity);
            entity.Name = dto.Name;
            entity.Version = dto.Version;
            entity.DateUpdated = dto.DateUpdated;
            entity.SoftwareUpdateType = dto.SoftwareUpdateType;
        }

        protected override void FillDataFromEntityToDto(SoftwareUpdate entity, SoftwareUpdateDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.SoftwareUpdateType = entity.SoftwareUpdateType;
            dto.Name = entity.Name;
            dto.Version = entity.Version;
            dto.DateUpdated = entity.DateUpdated;
        }
    }
}
