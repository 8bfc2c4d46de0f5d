/*
 * Translates user-to-user link entities to and from DTOs. Creating a link first checks that both
 * users exist, then returns the existing association between them or asks the first user to link
 * with the second and fetches the association that results. An update rejects a DTO whose pair of
 * user ids differs from the entity's pair, in either order, and otherwise changes only the link
 * status.
 */
namespace Lantevan.WinNcc.EntityTranslators
{
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.EntityTranslators.Properties;
    using Lantevan.WinNcc.Exceptions;

    [Translator(typeof(UserUserLinkDto), typeof(UsersLink))]
    public class UserUserLinkTranslator : BaseTranslator2<UsersLink, UserUserLinkDto>
    {
        public UserUserLinkTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        protected override UsersLink CreateNewEntity(UserUserLinkDto dto)
        {
            User firstLinkedUuser = this.Repository.GetById<User>(dto.FirstLinkedUser);
            User secondLinkedUser = this.Repository.GetById<User>(dto.SecondLinkedUser);
            // Both users are looked up before either is checked, so a missing first user is
            // reported even when the second is also missing; the message carries the id that was
            // not found.
            if (firstLinkedUuser == null)
            {
                throw new BusinessRuleException(
                    string.Format(Resources.ObjectNotFoundMessage, dto.FirstLinkedUser));
            }

            if (secondLinkedUser == null)
            {
                throw new BusinessRuleException(
                    string.Format(Resources.ObjectNotFoundMessage, dto.SecondLinkedUser));
            }

            // If the pair is already linked, that link is returned instead of creating a second
            // one.
            UsersLink result = firstLinkedUuser.FindUserUserAssociation(secondLinkedUser);
            if (result != null)
            {
                return result;
            }

            firstLinkedUuser.LinkWithUser(secondLinkedUser, this.Repository);
            return firstLinkedUuser.FindUserUserAssociation(secondLinkedUser);
        }

        protected override void FillDataFromDtoToEntity(UserUserLinkDto dto, UsersLink entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // Because && binds tighter than ||, either order is accepted: a DTO with first 5 and
            // second 7 passes for an entity with first 7 and second 5.
            bool isCorrect = dto.FirstLinkedUser == entity.FirstLinkedUser.Id
                             && dto.SecondLinkedUser == entity.SecondLinkedUser.Id
                             || dto.SecondLinkedUser == entity.FirstLinkedUser.Id
                             && dto.FirstLinkedUser == entity.SecondLinkedUser.Id;

            if (!isCorrect)
            {
                throw new BusinessRuleException(
                    Resources.ShouldNotModifyCrossObjectLinksMessage);
            }

            entity.SetLinkStatus(dto.LinkStatus, this.Repository);
        }

        protected override void FillDataFromEntityToDto(UsersLink entity, UserUserLinkDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.FirstLinkedUser = entity.FirstLinkedUser.Id;
            dto.SecondLinkedUser = entity.SecondLinkedUser.Id;
            dto.LinkStatus = entity.LinkStatus;
            dto.UpdateDateTime = entity.UpdateDateTime;
        }
    }
}
