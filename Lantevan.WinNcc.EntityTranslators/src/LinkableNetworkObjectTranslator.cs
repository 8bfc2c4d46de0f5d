using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор объектов сети поддерживающей прикладные задачи
    /// </summary>
    /// <typeparam name="TEntity">Тип исходной сущности</typeparam>
    /// <typeparam name="TDto">Тип объекта передачи данных</typeparam>
    public abstract class LinkableNetworkObjectTranslator<TEntity, TDto> : NetworkObjectTranslator<TEntity, TDto>
        where TEntity : LinkableNetworkObject
        where TDto : LinkableNetworkObjectDto, new()
    {
        #region Protected Constructors

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="LinkableNetworkObjectTranslator{TEntity,TDto}"/>
        /// </summary>
        protected LinkableNetworkObjectTranslator(IEntityRepository repository, ILicenseContainer licenseContainer) : base(repository, licenseContainer)
        {
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Заполняет объект сущности данными из объекта передачи данных <see cref="LinkableNetworkObjectDto"/>
        /// </summary>
        /// <param name="dto">Объект передачи данных</param>
        /// <param name="entity">Сущность к которой маплится объект</param>
        protected override void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // A null collective type identifier in the dto leaves the stored value unchanged
            // rather than clearing it.
            if (dto.CollectiveTypeIdentifier.HasValue)
            {
                entity.SetCollectiveTypeIdentifier(dto.CollectiveTypeIdentifier.Value);
            }
        }

        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности <see cref="LinkableNetworkObjectDto"/>
        /// </summary>
        /// <param name="entity">Сущность откуда берутся данные</param>
        /// <param name="dto">Объект передачи данных</param>
        protected override void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            // The entity value is copied as is, so a client sending it back unchanged rewrites the
            // same value.
            dto.CollectiveTypeIdentifier = entity.CollectiveTypeIdentifier;
        }

        #endregion
    }
}
