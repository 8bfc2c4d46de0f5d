using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
	/// <summary>
	/// Транслятор информации пришедшей от загрузчика.
	/// </summary>
	[Translator(typeof(ImportContentDto), typeof(ImportContent))]
	public class ImportContentTranslator : BaseTranslator2<ImportContent, ImportContentDto>
	{
		private readonly NetworkFactory networkFactory;

		/// <summary>
		/// конструктор.
		/// </summary>
		public ImportContentTranslator(IEntityRepository repository, NetworkFactory networkFactory, 
            ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
		{
			if (networkFactory == null)
			{
				throw new ArgumentNullException("networkFactory");
			}
			this.networkFactory = networkFactory;
		}

        /// <summary>
        ///Произвести трансляцию данных из объекта передачи данных в сущность
        /// </summary>
        protected override ImportContent CreateNewEntity(ImportContentDto dto)
		{
			var result = new ImportContent();
			// The entity is filled before it is added to the repository, so it never sits there
			// half set.
			this.FillDataFromDtoToEntity(dto, result);
			Repository.Add(result);
			return result;
		}

        /// <summary>
        ///Перенести данные из объекта передачи данных в сущность
        /// </summary>
		protected override void FillDataFromDtoToEntity(ImportContentDto dto, ImportContent entity)
		{
			entity.GatewayIdentifier = dto.GatewayIdentifier;
			entity.GatewayName = dto.GatewayName;
			entity.GatewayNumber = dto.GatewayNumber;
			entity.LoadType = dto.LoadType;
			entity.NetworkNumber = dto.NetworkNumber;
			// The base fill runs after the gateway fields here, while the reverse direction calls
			// the base first.
			base.FillDataFromDtoToEntity(dto, entity);
		}

        /// <summary>
        ///Перенести данные из сущности в объект передачи данных
        /// </summary>
		protected override void FillDataFromEntityToDto(ImportContent entity, ImportContentDto dto)
		{
			base.FillDataFromEntityToDto(entity, dto);
			dto.GatewayIdentifier = entity.GatewayIdentifier;
			dto.GatewayName = entity.GatewayName;
			dto.LoadType = entity.LoadType;
			dto.GatewayNumber = entity.GatewayNumber;
			dto.NetworkNumber = entity.NetworkNumber;
			dto.Comment = entity.Comment;
			dto.SoftwareVersion = entity.Software;
			var network = Repository.GetNetworkByNumber(entity.NetworkNumber);
			// Zero stands for a network number that matches no network.
			dto.NetworkId = network != null ? network.Id : 0;
			dto.IsInteractionInfoOld = false;

			// The flag is raised only when the record has a creation date and its network exists
			// with import data; otherwise it keeps the false set above.
			if (entity.CreationDate != null && network != null && network.Import != null)
			{
				if (this.IsImportOld(network.Import.LastAcceptedImportCreationDate, entity.CreationDate.Value))
				{
					dto.IsInteractionInfoOld = true;
				}
			}
		}

        /// <summary>
        ///Произвести трансляцию данных из объекта передачи данных в сущность, измененную существующую
        /// </summary>
		protected override ImportContent ModifyExistingEntity(ImportContentDto dto)
		{
			var entity = Repository.GetById<ImportContent>(dto.Id);
			this.FillDataFromDtoToEntity(dto, entity);

			return entity;
		}

		/// <summary>
		/// Определить старее существующий импорт чем вновь приходящий.
		/// </summary>
		/// <param name="existingImportDate">Дата существующего импорта.</param>
		/// <param name="incomingImportDate">Дата входящего импорта.</param>
		/// <returns>True - если старее, иначе False.</returns>
		private bool IsImportOld(DateTime? existingImportDate, DateTime incomingImportDate)
		{
			// With no accepted import yet, nothing can be older, so the flag stays clear.
			if (existingImportDate == null)
			{
				return false;
			}

			// Taking existing minus incoming means a positive diff says the accepted import is
			// later.
			var diff = existingImportDate.Value - incomingImportDate;

			// Dates within one second of each other count as the same import, so it is still
			// flagged old; exact equality or a small storage rounding both land here.
			if (Math.Abs(diff.TotalSeconds) < 1)
			{
				return true;
			}

			// Reached only when the gap is a second or more; an incoming import later than the
			// accepted one is not old.
			return existingImportDate > incomingImportDate;
		}
	}
}
