using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    ///     Entity translator for <see cref="UserDivisionRegistration" /> entities.
    /// </summary>
    [Translator(typeof(UserDivisionRegistrationDto), typeof(UserDivisionRegistration))]
    public class UserDivisionRegistrationTranslator : BaseTranslator2<UserDivisionRegistration, UserDivisionRegistrationDto>
    {
        private readonly UserDivisionRegistrationFactory registrationFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserDivisionRegistrationTranslator"/> class.
        /// </summary>
        /// <param name="repository">An entity object repository.</param>
        /// <param name="registrationFactory">A factory of division registration entities.</param>
        /// <param name="licenseContainer">A container for licenses export.</param>
        public UserDivisionRegistrationTranslator(IEntityRepository repository, UserDivisionRegistrationFactory registrationFactory, 
            ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
            if (registrationFactory == null)
                throw new ArgumentNullException("registrationFactory");

            this.registrationFactory = registrationFactory;
        }

        #region IDisposable Members

        /// <summary>
        /// Performs disposing operation for child objects.
        /// </summary>
        public override void Dispose()
        {
            // The base disposes the shared repository first, then the factory is released.
            base.Dispose();
            registrationFactory.Dispose();
        }

        #endregion

        /// <summary>Creates new entity.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>New entity instance.</returns>
        protected override UserDivisionRegistration CreateNewEntity(UserDivisionRegistrationDto dto)
        {
            // The user and the division are both loaded by Id before the registration is built.
            var user = Repository.GetById<User>(dto.UserId);
            var division = Repository.GetById<Division>(dto.DivisionId);
            var declaredRegistration = registrationFactory.Create(user, division, dto.IsOpen);
            // The new registration is added to the repository here, so callers need not add it
            // again.
            Repository.Add(declaredRegistration);
            return declaredRegistration;
        }

        /// <summary>Fills data (immediate properties) from DTO to entity.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <param name="entity">An entity object.</param>
        protected override void FillDataFromDtoToEntity(UserDivisionRegistrationDto dto, UserDivisionRegistration entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // Division and user are looked up again on every update, so a DTO can move a
            // registration to another user or division.
            entity.Division = Repository.GetById<Division>(dto.DivisionId);
            entity.User = Repository.GetById<User>(dto.UserId);
            entity.IsOpen = dto.IsOpen;
        }

        /// <summary>
        /// Fills data (immediate properties) from entity to DTO.
        /// </summary>
        /// <param name="entity">An entity object.</param>
        /// <param name="dto">A DTO object.</param>
        protected override void FillDataFromEntityToDto(UserDivisionRegistration entity, UserDivisionRegistrationDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.IsOpen = entity.IsOpen;
            // User and Division must be loaded; a missing navigation throws NullReferenceException
            // here.
            dto.UserId = entity.User.Id;
            dto.DivisionId = entity.Division.Id;
        }
    }
}
