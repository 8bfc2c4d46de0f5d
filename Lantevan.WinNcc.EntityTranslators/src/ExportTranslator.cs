/*
 * Translates between Export entities and ExportDto objects, where a DTO can only update an export
 * that already exists, because creating one from a DTO throws InvalidOperationException.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using System;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate;

    [Translator(typeof(ExportDto), typeof(Export))]
    public class ExportTranslator : BaseTranslator2<Export, ExportDto>
    {
        public ExportTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override Export CreateNewEntity(ExportDto dto)
        {
            throw new InvalidOperationException("Невозможно создать новый объект экспорта из dto.");
        }

        protected override void FillDataFromEntityToDto(Export entity, ExportDto dto)
        {
            // Beyond the base fields, only the export status and the date it changed are added.
            base.FillDataFromEntityToDto(entity, dto);            
            dto.ChangeStatusDate = entity.ChangeStatusDate;
            dto.ExportStatus = entity.ExportStatus;
        }

        protected override Export ModifyExistingEntity(ExportDto dto)
        {
            // существующий объект из БД
            var entity = Repository.GetById<Export>(dto.Id);
            // The DTO's values are written onto the loaded entity, and that entity is returned
            // instead of a new instance.
            FillDataFromDtoToEntity(dto, entity);
            return entity;
        }
    }
}
