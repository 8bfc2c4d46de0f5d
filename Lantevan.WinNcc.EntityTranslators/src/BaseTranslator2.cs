using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Базовый класс транслятора
    /// </summary>
    /// <typeparam name="TEntity">Тип сущности</typeparam>
    /// <typeparam name="TDto">Тип объекта передачи данных</typeparam>
    public abstract partial class BaseTranslator2<TEntity, TDto> : IBaseTranslator2
        where TEntity : EntityKeyObject, INccEntity2
        where TDto : BaseDto, new()
    {
        #region Constants

        /// <summary>
        /// Имя параметра объекта передачи данных.
        /// </summary>
        private const string DtoParameterName = "dto";

        /// <summary>
        /// Имя параметра сущности.
        /// </summary>
        private const string EntityParameterName = "entity";

        #endregion

        #region Public Properties

        /// <summary>
        /// Свойство работы с лицензиями
        /// </summary>
        protected ILicenseContainer LicenseContainer { get; private set; }

        /// <summary>
        /// Репозиторий для работы с сущностями.
        /// </summary>
        protected IEntityRepository Repository { get; set; }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Создает новую сущность.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <returns>Новая сущность.</returns>
        protected abstract TEntity CreateNewEntity(TDto dto);

        #endregion

        #region Protected Constructor

        /// <summary>
        /// Инициализирует экземпляр типа BaseTranslator2.
        /// </summary>
        /// <param name="repository">Репозиторий для работы с сущностями.</param>
        protected BaseTranslator2(IEntityRepository repository, ILicenseContainer licenseContainer)
        {
            // Only the license container is checked here; a null repository is accepted and fails
            // later on first use, including in Dispose.
            if (licenseContainer == null)
            {
                throw new ArgumentNullException("licenseContainer");
            }

            LicenseContainer = licenseContainer;
            Repository = repository;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Преобразует объект сущности в объект передачи данных.
        /// </summary>
        /// <param name="entity">Объект сущности.</param>
        /// <param name="convertAggregates">Необходимо ли транслировать агрегированные сущности.</param>
        /// <returns>Объект передачи данных.</returns>
        public virtual TDto ConvertToDto(TEntity entity, bool convertAggregates = true)
        {
            // Aggregates are filled after the plain fields, so an override of
            // FillAggregatesDataFromEntityToDto can rely on Id and ChangeStamp being set.
            var dto = new TDto();
            FillDataFromEntityToDto(entity, dto);
            if (convertAggregates)
            {
                FillAggregatesDataFromEntityToDto(entity, dto);
            }

            return dto;
        }

        /// <summary>
        /// Преобразует объект передачи данных в объект сущности.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <returns>Объект сущности.</returns>
        public TEntity ConvertToEntity(TDto dto)
        {
            // CheckDto runs before the switch, so a create with Id > 0 or a non-create with Id <=
            // 0 throws before any repository access.
            CheckDto(dto);
            TEntity result;
            switch (dto.ActionType)
            {
                case ActionType.Add:
                    result = CreateNewEntity(dto);
                    break;
                case ActionType.Modify:
                    result = ModifyExistingEntity(dto);
                    break;
                // Unchange and any unknown action type both just load the stored entity by Id;
                // nothing from the dto is applied to it.
                case ActionType.Nothing:
                default:
                    result = GetEntity(dto.Id);
                    break;
            }

            // запись в бд требуется тогда и только тогда, когда с ней нужно произвести какие-либо изменения
            if (dto.ActionType != ActionType.Nothing)
            {
                // Save is called for CreateNew, for Update and also for unknown action values,
                // because only Unchange is excluded.
                Repository.Save();
            }

            return result;
        }

        /// <summary>
        /// Преобразует объект передачи данных в объект сущности.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <returns>Объект сущности.</returns>
        public EntityKeyObject ConvertDtoToEntityObject(BaseDto dto)
        {
            if (!(dto is TDto typedDto))
            {
                throw new ArgumentException(string.Format(Properties.Resources.WrongDtoTypeExceptionMessage, dto?.GetType().Name), DtoParameterName);
            }

            return ConvertToEntity(typedDto);
        }

        /// <summary>
        /// Преобразует объект сущности в объект передачи данных.
        /// </summary>
        /// <param name="entity">Объект сущности.</param>
        /// <param name="convertAggregates">Необходимо ли транслировать агрегированные сущности.</param>
        /// <returns>Объект передачи данных.</returns>
        public BaseDto ConvertEntityObjectToDto(INccEntity2 entity, bool convertAggregates = true)
        {
            if (!(entity is TEntity typedEntity))
            {
                throw new ArgumentException(string.Format(Properties.Resources.WrongObjectTypeExceptionMessage, entity?.GetType().Name), EntityParameterName);
            }

            return ConvertToDto(typedEntity, convertAggregates);
        }

        /// <summary>
        /// Высвобождает неуправляемые ресурсы и при необходимости освобождает управляемые
        /// ресурсы.
        /// </summary>
        public virtual void Dispose()
        {
            Repository.Dispose();
        }

        /// <summary>
        /// Заполняет объект передачи данных агрегированными объектами из объекта сущности.
        /// </summary>
        /// <param name="entity">Объект сущности.</param>
        /// <param name="dto">Объект передачи данных.</param>
        protected virtual void FillAggregatesDataFromEntityToDto(TEntity entity, TDto dto)
        {
        }

        /// <summary>
        /// Заполняет объект сущности данными из объекта передачи данных.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <param name="entity">Объект сущности.</param>
        protected virtual void FillDataFromDtoToEntity(TDto dto, TEntity entity)
        {
            if (dto == null)
            {
                throw new ArgumentNullException(DtoParameterName, Properties.Resources.DtoIsNullMessage);
            }

            if (entity == null)
            {
                throw new ArgumentNullException(EntityParameterName, Properties.Resources.EntityIsNullMessage);
            }

            // Objects with a positive Id must carry a change stamp; an empty array counts as
            // missing and throws ArgumentException, not a conflict.
            if (dto.Id > 0)
            {
                if (dto.ChangeStamp == null || dto.ChangeStamp.Length == 0)
                {
                    throw new ArgumentException(string.Format(Properties.Resources.ChangeStampIsNotSetMessage, dto.GetType().Name, dto.Id));
                }
            }

            // Optimistic concurrency: the client's stamp must equal the stored one byte for byte,
            // otherwise the update is refused with UpdatingConflictException. Derived translators
            // call this first, so no field is overwritten on a conflict.
            if (dto.Id > 0 && !dto.ChangeStamp.SequenceEqual(entity.ChangeStamp))
            {
                throw new UpdatingConflictException(Properties.Resources.UpdateConflictErrorMessage, new Exception(string.Format(Properties.Resources.UpdatingConflictMessage, entity.GetType().Name, entity.Id)));
            }
        }

        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности.
        /// </summary>
        /// <param name="entity">Объект сущности.</param>
        /// <param name="dto">Объект передачи данных.</param>
        protected virtual void FillDataFromEntityToDto(TEntity entity, TDto dto)
        {
            dto.Id = entity.Id;
            // The stamp is handed back to the client so it can be returned unchanged on the next
            // update.
            dto.ChangeStamp = entity.ChangeStamp;
        }

        /// <summary>
        /// Получить экземпляр сети.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <returns>Экземпляр сети.</returns>
        protected Network GetNetwork(int networkId)
        {
            return Repository.GetById<Network>(networkId);
        }

        /// <summary>
        /// Изменяет существующую сущность.
        /// </summary>
        /// <param name="dto">Объект передачи данных.</param>
        /// <returns>Измененная сущность.</returns>
        protected virtual TEntity ModifyExistingEntity(TDto dto)
        {
            // The entity is loaded and then filled; the stamp check in FillDataFromDtoToEntity
            // therefore compares against the loaded copy.
            TEntity entity = GetEntity(dto.Id);
            FillDataFromDtoToEntity(dto, entity);
            return entity;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Проверяет корректность параметров объекта передачи данных
        /// </summary>
        /// <param name="dto">Проверяемый объект передачи данных</param>
        private static void CheckDto(TDto dto)
        {
            // Rule: Id <= 0 is allowed only for CreateNew, and CreateNew is allowed only for Id <=
            // 0. The two cases throw different exception types.
            if (dto.Id <= 0 && dto.ActionType != ActionType.Add)
            {
                throw new ArgumentException(string.Format(Properties.Resources.WrongActionTypeExceptionMessage, "<= 0", "Создание объекта"));
            }

            if (dto.Id > 0 && dto.ActionType == ActionType.Add)
            {
                throw new WinNccException(string.Format(Properties.Resources.WrongActionTypeExceptionMessage, "> 0", "Создание объекта"));
            }
        }

        /// <summary>
        /// Возвращает сущность по идентификатору.
        /// </summary>
        /// <param name="id">Идентификатор.</param>
        /// <returns>Сущность.</returns>
        private TEntity GetEntity(int id)
        {
            return Repository.GetById<TEntity>(id);
        }

        #endregion
    }
}
