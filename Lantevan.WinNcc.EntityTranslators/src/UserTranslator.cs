using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Objects.DataClasses;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    ///     Entity translator for <see cref="User" /> entities.
    /// </summary>
    [Translator(typeof(UserDto), typeof(User))]
    public class UserTranslator : ObjectWithIdentifierTranslator<User, UserDto>
    {
        private readonly UserAliasTranslator userAliasTranslator;
        private readonly UserFactory userFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserTranslator"/> class.
        /// </summary>
        /// <param name="userFactory">A user entity factory.</param>
        /// <param name="repository">An entity object repository.</param>
        /// <param name="licenseContainer">A container for licenses export.</param>
        /// <param name="userAliasTranslator">User alias translator.</param>
        public UserTranslator(UserFactory userFactory, IEntityRepository repository, ILicenseContainer licenseContainer, UserAliasTranslator userAliasTranslator)
            : base(repository, licenseContainer)
        {
            if (userFactory == null)
                throw new ArgumentNullException("userFactory");
            if (userAliasTranslator == null)
                throw new ArgumentNullException("userAliasTranslator");

            this.userFactory = userFactory;
            this.userAliasTranslator = userAliasTranslator;
        }

        #region IDisposable

        /// <summary>
        /// Performs disposing operation for child objects.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            userAliasTranslator.Dispose();
            userFactory.Dispose();
        }

        #endregion

        /// <summary>
        /// Creates new entity.
        /// </summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Entity object.</returns>
        protected override User CreateNewEntity(UserDto dto)
        {
            // The network is resolved from NetworkId before the user is created, and the user is
            // added to the repository right after.
            var entity = userFactory.Create(dto.Name, GetNetwork(dto.NetworkId), dto.Description);
            Repository.Add(entity);
            return entity;
        }

        /// <summary>
        /// Fills data (aggregate properties) from entity to DTO.
        /// </summary>
        /// <param name="user">An entity object.</param>
        /// <param name="dto">A DTO object.</param>
        protected override void FillAggregatesDataFromEntityToDto(User user, UserDto dto)
        {
            // Aliases are appended, so the DTO list is expected to start empty.
            foreach (var entityAlias in user.UserAliases)
                dto.UserAliases.Add(userAliasTranslator.ConvertToDto(entityAlias));
        }

        /// <summary>
        /// Modifies existing entity.
        /// </summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Modified entity.</returns>
        protected override User ModifyExistingEntity(UserDto dto)
        {
            var entity = base.ModifyExistingEntity(dto);
            // Aliases are replaced only on Update and only when the AbortAggregateModification
            // flag is clear; other actions keep the stored aliases.
            if (dto.ActionType == ActionType.Modify && (dto.ActionParameter & ActionParameterForUserDto.IsUserAliasesNotChanged) != ActionParameterForUserDto.IsUserAliasesNotChanged)
            {
                IList<UserAlias> entityAliases = new List<UserAlias>();
                foreach (var dtoAlias in dto.UserAliases)
                {
                    // Zeroing the Id makes the alias translator always build a fresh alias from
                    // the name, so SetUserAliases compares by value instead of by stored Id.
                    dtoAlias.Id = 0; // Detect modifications
                    entityAliases.Add(userAliasTranslator.ConvertToEntity(dtoAlias));
                }
                // The whole alias set is handed over at once, so an empty DTO list leaves the user
                // with no aliases.
                entity.SetUserAliases(entityAliases, Repository);
            }
            return entity;
        }
    }
}
