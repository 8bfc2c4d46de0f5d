using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор объекта идентификатор
    /// </summary>
    /// <typeparam name="TEntity">Тип обрабатываемого объекта</typeparam>
    /// <typeparam name="TDto">Тип используемого объекта передачи данных</typeparam>
    public abstract class ObjectWithIdentifierTranslator<TEntity, TDto> : LinkableNetworkObjectTranslator<TEntity, TDto>
        where TEntity : LinkableNetworkObject, IEntityWithInnerNetworkIdentifier
        where TDto : LinkableObjectWithIdentifierDto, new()
        
    {
        #region Protected Constructors

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ObjectWithIdentifierTranslator{TEntity,TDto}"/>
        ///     c заполнением локального репозитория
        /// </summary>        
        protected ObjectWithIdentifierTranslator(IEntityRepository repository, ILicenseContainer licenseContainer) : base(repository, licenseContainer)        
        {
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Заполняет объект сущности данными из объекта передачи данных <see cref="LinkableObjectWithIdentifierDto"/>
        /// </summary>
        /// <param name="dto">Объект передачи данных</param>
        /// <param name="entity">Сущность к которой маплится объект</param>
        protected override void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // A null inner network identifier in the dto keeps the current entity value; there is
            // no way to clear it through this path.
            if (dto.InnerNetworkIdentifier.HasValue)
            {
                entity.InnerNetworkIdentifier = dto.InnerNetworkIdentifier.Value;
            }
        }

        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности <see cref="LinkableObjectWithIdentifierDto"/>
        /// </summary>
        /// <param name="entity">Сущность "идентификатор"</param>
        /// <param name="dto">Объект передачи данных</param>
        protected override void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            // Always filled on output, so round-tripping the dto sets the identifier on the entity
            // again.
            dto.InnerNetworkIdentifier = entity.InnerNetworkIdentifier;
        }
        #endregion
    }
}
