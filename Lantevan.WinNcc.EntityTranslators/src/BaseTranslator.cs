using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.EntityTranslators
{
	/// <summary>
	/// Базовый класс транслятора
	/// </summary>
	/// <typeparam name="TEntity">Тип сущности</typeparam>
	/// <typeparam name="TDto">Тип объекта передачи данных</typeparam>
	public abstract partial class BaseTranslator<TEntity, TDto> : IBaseTranslator
		where TEntity : System.Data.Entity.Core.Objects.DataClasses.EntityObject, INccEntity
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
		protected IJournalRepository Repository { get; private set; }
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
		/// Инициализирует экземпляр типа BaseTranslator.
		/// </summary>
		/// <param name="repository">Репозиторий для работы с сущностями.</param>
		protected BaseTranslator(IJournalRepository repository, ILicenseContainer licenseContainer)
		{
			// Unlike BaseTranslator2, both the repository and the license container are required.
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}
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
			// convertAggregates is accepted but ignored; only the plain fields are filled.
			var dto = new TDto();
			FillDataFromEntityToDto(entity, dto);
			return dto;
		}

		/// <summary>
		/// Преобразует объект передачи данных в объект сущности.
		/// </summary>
		/// <param name="dto">Объект передачи данных.</param>
		/// <returns>Объект сущности.</returns>
		public TEntity ConvertToEntity(TDto dto)
		{
			CheckDto(dto);
			// Only CreateNew produces an entity; for every other action type the result stays null
			// and nothing is saved here.
			TEntity result = default(TEntity);
			switch (dto.ActionType)
			{
				case ActionType.Add:
					result = CreateNewEntity(dto);
					break;
			}


			return result;
		}

		/// <summary>
		/// Преобразует объект передачи данных в объект сущности.
		/// </summary>
		/// <param name="dto">Объект передачи данных.</param>
		/// <returns>Объект сущности.</returns>
		public System.Data.Entity.Core.Objects.DataClasses.EntityObject ConvertDtoToEntityObject(BaseDto dto)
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
		public BaseDto ConvertEntityObjectToDto(INccEntity entity, bool convertAggregates = true)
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
		/// Заполняет объект передачи данных данными из объекта сущности.
		/// </summary>
		/// <param name="entity">Объект сущности.</param>
		/// <param name="dto">Объект передачи данных.</param>
		protected virtual void FillDataFromEntityToDto(TEntity entity, TDto dto)
		{
			dto.Id = entity.Id;
			dto.ChangeStamp = entity.ChangeStamp;
		}

		/// <summary>
		/// Проверяет корректность параметров объекта передачи данных
		/// </summary>
		/// <param name="dto">Проверяемый объект передачи данных</param>
		private static void CheckDto(TDto dto)
		{
			// Same Id/action rules as BaseTranslator2: Id <= 0 only for CreateNew and CreateNew
			// only for Id <= 0.
			if (dto.Id <= 0 && dto.ActionType != ActionType.Add)
			{
				throw new ArgumentException(string.Format(Properties.Resources.WrongActionTypeExceptionMessage, "<= 0", "Создание объекта"));
			}

			if (dto.Id > 0 && dto.ActionType == ActionType.Add)
			{
				throw new WinNccException(string.Format(Properties.Resources.WrongActionTypeExceptionMessage, "> 0", "Создание объекта"));
			}
		}
		#endregion
	}
}
