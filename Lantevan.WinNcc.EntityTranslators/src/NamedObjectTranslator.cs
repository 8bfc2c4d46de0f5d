using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities.Interfaces;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор объекта содержащего имя
    /// </summary>
    /// <typeparam name="TEntity">Тип объекта содержащего имя</typeparam>
    /// <typeparam name="TDto">Тип объекта передачи данных</typeparam>
    public abstract class NamedObjectTranslator<TEntity, TDto> : BaseTranslator2<TEntity, TDto>
        where TEntity : DomainObject, INamedEntity2
        where TDto : NamedDto, new()
    {
        #region Protected Constructors

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NamedObjectTranslator{TEntity,TDto}"/>
        ///     c заполнением локального репозитория
        /// </summary>        
        protected NamedObjectTranslator(IEntityRepository repository, ILicenseContainer licenseContainer) : base(repository, licenseContainer)
        {
        }


        #endregion

        #region Protected Methods

        /// <summary>
        /// Заполняет объект сущности данными из объекта передачи данных.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <param name="entity">Объект сущности, содержащий имя</param>
        protected override void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            // Base runs first so the change stamp is checked before the name is changed.
            base.FillDataFromDtoToEntity(dto, entity);
            // The name is set through the entity with the repository passed in, so the entity can
            // consult stored data when the name is set.
            entity.SetName(dto.Name, Repository);
        }

        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности.
        /// </summary>
        /// <param name="entity">Объект сущности, содержащий имя</param>
        /// <param name="dto">Объект передачи данных.</param>
        protected override void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            dto.Name = entity.Name;
        }
        #endregion

    }
}
