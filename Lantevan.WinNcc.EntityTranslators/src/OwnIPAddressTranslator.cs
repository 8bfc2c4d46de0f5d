using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор выделенного IP адреса.
    /// </summary>
    [Translator(typeof(OwnIPAddressDto), typeof(OwnIPAddress))]
    public class OwnIPAddressTranslator : IBaseTranslator2, IDisposable
    {
        /// <summary>
        /// Имя коллекционируемой сущности.
        /// </summary>
        private const string CorrespondingEntityName = "Сетевой узел";

        /// <summary>
        /// Имя данной сущности.
        /// </summary>
        private const string EntityName = "IP адрес";

        /// <summary>
        /// Хранилище сущностей.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="repository">Хранилище сущностей.</param>
        public OwnIPAddressTranslator(IEntityRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            this.repository = repository;
        }

        /// <summary>
        /// Перевести объект из сущности в DTO.
        /// </summary>
        /// <param name="entity">Сущность для трансляции.</param>
        public OwnIPAddressDto ConvertToDto(OwnIPAddress entity)
        {
            return new OwnIPAddressDto
            {
                Id = entity.Id,
                ChangeStamp = entity.ChangeStamp,
                Value = entity.Value
            };
        }

        /// <summary>
        /// Перевести объект из DTO в сущность.
        /// </summary>
        /// <param name="dto">DTO.</param>
        public OwnIPAddress ConvertToEntity(OwnIPAddressDto dto)
        {
            // A positive Id loads the stored address and ignores the DTO value; any other Id
            // builds a new address from the value.
            if (dto.Id > 0)
            {
                return this.repository.GetById<OwnIPAddress>(dto.Id);
            }
            return new OwnIPAddress(dto.Value);
        }

        /// <summary>
        /// Перевести из объекта передачи данных в сущность.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            // An IP address is edited only through its network node, so the generic conversion
            // path always refuses it.
            throw new InvalidOperationException(string.Format(Properties.Resources.ObjectCannotBeChangedDirectlyMessage, EntityName, CorrespondingEntityName));
        }

        /// <summary>
        /// Перевести из сущности в объект передачи данных.
        /// </summary>
        /// <param name="entity">Сущность.</param>
        /// <param name="convertAggregates">Нужно ли конвертировать дочерние объекты?</param>
        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            // The cast throws for any entity that is not an OwnIPAddress; convertAggregates has no
            // effect here.
            return this.ConvertToDto((OwnIPAddress)entity);
        }

        #region Implementation of IDisposable

        /// <summary>
        /// Освободить ресурсы.
        /// </summary>
        public void Dispose()
        {
            // Disposing this translator also disposes the repository passed to the constructor, so
            // that repository must not be used afterwards.
            this.repository.Dispose();
        }

        #endregion
    }
}
