/*
 * Maps SystemUser entities to their transfer objects and writes back only the description.
 * Creating a user from a dto always throws, so this translator can only read or update existing
 * users.
 */
using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    [Translator(typeof(SystemUserDto), typeof(SystemUser))]
    public class SystemUserTranslator : BaseTranslator2<SystemUser, SystemUserDto>
    {
        public SystemUserTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer) { }

        protected override SystemUser CreateNewEntity(SystemUserDto dto)
        {
            // System users are created by the dedicated service call, never from transfer data.
            throw new InvalidOperationException("Невозможно создать нового пользователя системы из dto.");
        }

        protected override void FillDataFromDtoToEntity(SystemUserDto dto, SystemUser entity)
        {
            // Only Description flows from the dto to the entity; login, password date and flag
            // values in the dto are ignored, and the base fill is not called.
            entity.Description = dto.Description;
        }

        protected override void FillDataFromEntityToDto(SystemUser entity, SystemUserDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.Description = entity.Description;
            dto.LastChangePasswordDate = entity.LastChangePasswordDate;
            // The dto's Name carries the entity's Login value, not a separate display name.
            dto.Name = entity.Login;
            dto.ShouldChangePasswordAfterAuthorisation = entity.ShouldChangePasswordAfterAuthorisation;
        }
    }
}
