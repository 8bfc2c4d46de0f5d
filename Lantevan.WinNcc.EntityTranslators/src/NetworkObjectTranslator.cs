using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор сетевого объекта
    /// </summary>
    /// <typeparam name="TEntity">Тип объекта</typeparam>
    /// <typeparam name="TDto">Тип объекта передачи данных</typeparam>
    public abstract class NetworkObjectTranslator<TEntity, TDto> : NamedObjectTranslator<TEntity, TDto>
        where TEntity : NetworkObject
        where TDto : NetworkObjectDto, new()
    {
        #region Protected Constructors

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NetworkObjectTranslator{TEntity,TDto}"/>
        ///     c заполнением локального репозитория
        /// </summary>        
        protected NetworkObjectTranslator(IEntityRepository repository, ILicenseContainer licenseContainer) : base(repository, licenseContainer)
        {
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Заполняет объект сущности данными из объекта передачи данных <see cref="NetworkObjectDto"/>
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <param name="entity">Объект сущности транслятора объекта <see cref="NetworkObject"/></param>
        protected override void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            base.FillDataFromDtoToEntity(dto, entity);
            // The network is replaced by a lookup on dto.NetworkId on every update; the dto must
            // always carry the network Id.
            entity.Network = Repository.GetById<Network>(dto.NetworkId);
            entity.Description = dto.Description;
        }


        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности.
        /// </summary>
        /// <param name="entity">Объект сущности транслятора объекта <see cref="NetworkObject"/></param>
        /// <param name="dto">Объект передачи данных.</param>
        protected override void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            // Only the network Id goes to the dto; the network object itself is not converted.
            dto.NetworkId = entity.NetworkId;
            dto.Description = entity.Description;
        }

        #endregion
    }
}
