/*
 * Maps Import entities to and from ImportDto. A new DTO builds a fresh Import, fills it and
 * registers it with the repository. An existing DTO loads its entity by Id and refills it in
 * place. Both paths share FillDataFromDtoToEntity, so a field added there applies to creation and
 * update alike.
 */
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(ImportDto), typeof(Import))]
    public class ImportTranslator : BaseTranslator2<Import, ImportDto>
    {
        public ImportTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override Import CreateNewEntity(ImportDto dto)
        {
            var entity = new Import();
            // Filling happens before Repository.Add, so the entity is registered with its status,
            // dates and envelope name already set.
            FillDataFromDtoToEntity(dto, entity);
            Repository.Add(entity);
            return entity;
        }

        protected override void FillDataFromDtoToEntity(ImportDto dto, Import entity)
        {
            // Status is set through SetImportStatus with the repository rather than plain
            // assignment. The next three fields are direct copies, and the base fill runs last.
            entity.SetImportStatus(dto.ImportStatus, Repository);
            entity.ChangeStatusDate = dto.ChangeStatusDate;
            entity.LastAcceptedImportCreationDate = dto.LastAcceptedImportCreationDate;
            entity.EnvelopeName = dto.EnvelopeName;
            base.FillDataFromDtoToEntity(dto, entity);
        }

        protected override void FillDataFromEntityToDto(Import entity, ImportDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.ImportStatus = entity.ImportStatus;
            dto.ChangeStatusDate = entity.ChangeStatusDate;
            dto.LastAcceptedImportCreationDate = entity.LastAcceptedImportCreationDate;
            dto.EnvelopeName = entity.EnvelopeName;
        }

        protected override Import ModifyExistingEntity(ImportDto dto)
        {
            var entity = Repository.GetById<Import>(dto.Id);
            FillDataFromDtoToEntity(dto, entity);
            return entity;
        }
    }
}
