/*
 * Translates between user-division link entities and their DTOs: creating a link looks up the user
 * and division by id and adds the new link to the repository, while an update changes only the
 * link status.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;

    [Translator(typeof(UserDivisionLinkDto), typeof(UserDivisionLink))]
    public class UserDivisionLinkTranslator : BaseTranslator2<UserDivisionLink, UserDivisionLinkDto>
    {
        public UserDivisionLinkTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override UserDivisionLink CreateNewEntity(UserDivisionLinkDto dto)
        {
            // The user and division are resolved from the DTO ids before the link is built, and
            // the new link is added to the repository here, so the caller receives an entity that
            // is already registered.
            User user = this.Repository.GetById<User>(dto.UserId);
            Division division = this.Repository.GetById<Division>(dto.DivisionId);
            var result = new UserDivisionLink(dto.LinkStatus, user, division);
            this.Repository.Add(result);
            return result;
        }

        protected override void FillDataFromDtoToEntity(UserDivisionLinkDto dto, UserDivisionLink entity)
        {
            // After the base copy, only the status is taken from the DTO; the user and division of
            // an existing link stay as they are.
            base.FillDataFromDtoToEntity(dto, entity);
            entity.SetLinkStatus(dto.LinkStatus, this.Repository);
        }

        protected override void FillDataFromEntityToDto(UserDivisionLink entity, UserDivisionLinkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.LinkStatus = entity.LinkStatus;
            dto.UserId = entity.User.Id;
            dto.DivisionId = entity.Division.Id;
            dto.UpdateDateTime = entity.UpdateDateTime;
        }
    }
}
