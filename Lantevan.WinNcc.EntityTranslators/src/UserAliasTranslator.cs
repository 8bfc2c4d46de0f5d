using System;
using System.Data.Entity.Core.Objects.DataClasses;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EntityTranslators.Properties;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    ///     Entity translator for <see cref="UserAlias" /> entities.
    /// </summary>
    [Translator(typeof(UserAliasDto), typeof(UserAlias))]
    public class UserAliasTranslator : IBaseTranslator2
    {
        private const string CorrespondingEntityName = "Пользователь";
        private const string EntityName = "Псевдоним пользователя";
        private readonly IEntityRepository repository;
        private readonly UserAliasFactory userAliasFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="UserAliasTranslator" /> class.
        /// </summary>
        /// <param name="repository">An entity object repository.</param>
        /// <param name="userAliasFactory">An user alias entity factory.</param>
        public UserAliasTranslator(IEntityRepository repository, UserAliasFactory userAliasFactory)
        {
            if (repository == null)
                throw new ArgumentNullException("repository");
            if (userAliasFactory == null)
                throw new ArgumentNullException("userAliasFactory");

            this.userAliasFactory = userAliasFactory;
            this.repository = repository;
        }

        /// <summary>Converts entity object to DTO object.</summary>
        /// <param name="entity">An entity object.</param>
        /// <returns>Converted DTO object.</returns>
        public UserAliasDto ConvertToDto(UserAlias entity)
        {
            // Only identity, change stamp and name are copied; the owning user is not carried in
            // the DTO.
            var result = new UserAliasDto { Id = entity.Id, ChangeStamp = entity.ChangeStamp, Name = entity.Name };

            return result;
        }

        /// <summary>
        /// Converts DTO object into user alias entity object.
        /// </summary>
        /// <param name="dto">DTO object.</param>
        /// <returns>Entity object.</returns>
        public UserAlias ConvertToEntity(UserAliasDto dto)
        {
            // A positive Id loads the stored alias unchanged, so a new name in the DTO is ignored;
            // zero or less builds a new alias from the name.
            if (dto.Id > 0)
                return repository.GetById<UserAlias>(dto.Id);

            return userAliasFactory.Create(dto.Name);
        }

        #region IBaseTranslator Members

        /// <summary>Converts DTO object to entity object.</summary>
        /// <param name="dto">A DTO object.</param>
        /// <returns>Converted entity object.</returns>
        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            // Aliases are changed only through their user, so direct conversion always throws.
            throw new InvalidOperationException(string.Format(Resources.ObjectCannotBeChangedDirectlyMessage, EntityName, CorrespondingEntityName));
        }

        /// <summary>Converts entity object to DTO object.</summary>
        /// <param name="entity">DTO object.</param>
        /// <param name="convertAggregates">Indicates whether aggregates should be converted.</param>
        /// <returns>Entity object.</returns>
        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            return ConvertToDto((UserAlias)entity);
        }

        #endregion

        #region IDisposable Members
        
        /// <summary>
        /// Performs disposing operation for child objects.
        /// </summary>
        public void Dispose()
        {
            // Disposing this translator also disposes the repository it was given.
            repository.Dispose();
        }

        #endregion
    }
}
