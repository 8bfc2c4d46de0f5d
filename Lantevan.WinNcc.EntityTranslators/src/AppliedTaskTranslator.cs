using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор прикладной задачи
    /// </summary>
    [Translator(typeof(AppliedTaskDto), typeof(AppliedTask))]
    public class AppliedTaskTranslator : BaseTranslator2<AppliedTask, AppliedTaskDto>
    {
        /// <summary>
        /// Валидатор на факт истечения действия лицензии
        /// </summary>
        private readonly LicenseExpirationValidator licenseExpirationValidator;

        /// <summary>
        /// Карта зависимости количества зарегистрированных в системе узлов от идентификатора прикладной задачи
        /// </summary>
        private IDictionary<int, int> appliedTaskToNodeCountMap;

        /// <summary>
        /// Инициализирует экземпляр типа AppliedTaskTranslator
        /// </summary>
        /// <param name="repository">Репозиторий для работы с сущностями</param>
        /// <param name="licenseContainer">Контейнер лицензий</param>
        public AppliedTaskTranslator(IEntityRepository repository, ILicenseContainer licenseContainer) : base(repository, licenseContainer)
        {
            // Expiry checks use the time from TimeServer rather than the local clock directly.
            licenseExpirationValidator = new LicenseExpirationValidator(new TimeServer());
        }

        /// <summary>
        /// Инициализирует экземпляр типа AppliedTaskTranslator
        /// </summary>
        public void Initialize()
        {
            // Loads all per-task node counts in one query; call before converting many tasks to
            // avoid one count query per task.
            appliedTaskToNodeCountMap = Repository.GetCountOfAllNodesRegisteredInAppliedTask();
        }

        /// <summary>
        /// Создать новую сущность на основе объекта передачи данных (AppliedTask не создается по средствам передачи данных)
        /// </summary>
        /// <param name="dto">Объект передачи данных</param>
        /// <returns>Новая сущность</returns>
        protected override AppliedTask CreateNewEntity(AppliedTaskDto dto)
        {
            // Applied tasks are read-only through this translator: create, fill and modify all
            // throw.
            throw new InvalidOperationException(Properties.Resources.AppliedTaskCannotBeChangedMessage);
        }

        /// <summary>
        /// Заполняет данные сущностей на основе данных объекта передачи данных (AppliedTask не создается посредством объекта передачи данных, следовательно, не требуется метод для его заполнения)
        /// </summary>
        /// <param name="dto">Объект передачи данных</param>
        /// <param name="entity">Объект сущности</param>
        protected override void FillDataFromDtoToEntity(AppliedTaskDto dto, AppliedTask entity)
        {
            throw new InvalidOperationException(Properties.Resources.AppliedTaskCannotBeChangedMessage);
        }

        /// <summary>
        /// Заполняет объект передачи данных данными из объекта сущности.
        /// </summary>
        /// <param name="entity">Объект сущности</param>
        /// <param name="dto">Объект передачи данных.</param>
        protected override void FillDataFromEntityToDto(AppliedTask entity, AppliedTaskDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);

            dto.Code = entity.Code;
            dto.ActivationDate = entity.ActivationDate;
            dto.ExpirationDate = entity.ExpirationDate;
            dto.MaxVersion = entity.MaxVersion;
            dto.LicenseObjectId = entity.LicenseObjectId;

            // Must run before SetNumberLicenseRelatedFields, which reads
            // dto.NumberOfRegisteredNodes to compute available licenses.
            SetNumberOfRegisteredNodes(entity, dto);
            SetNumberLicenseRelatedFields(entity, dto);

            dto.Name = entity.Name;
            dto.PermissionLevels = new List<PermissionLevelDto>();
            dto.Description = entity.Description;
            dto.IsVisibleForClient = entity.IsVisibleForClient;
            // IsValid is the negation of expiry; IsExpiringSoon is computed separately, so both
            // can be true for a still valid task.
            dto.IsValid = !licenseExpirationValidator.IsLicenseExpired(entity.ExpirationDate);
            dto.IsExpiringSoon = licenseExpirationValidator.IsLicenseExpiringSoon(entity.ExpirationDate);

            foreach (PermissionLevel permissionLevel in entity.GetPermissionLevels())
            {
                dto.PermissionLevels.Add(FillPermissionLevelDto(permissionLevel));
            }
        }

        /// <summary>
        /// Модифицирует сущность на основе данных объекта передачи данных (AppliedTask не создается по средствам объекта передачи данных)
        /// </summary>
        /// <param name="dto">Объект передачи данных</param>
        /// <returns>Модифицированная сущность</returns>
        protected override AppliedTask ModifyExistingEntity(AppliedTaskDto dto)
        {
            throw new InvalidOperationException(Properties.Resources.AppliedTaskCannotBeChangedMessage);            
        }

        /// <summary>
        /// Заполняет объект передачи данных данными с уровня доступа
        /// </summary>
        /// <param name="permissionLevel">Сущность уровня доступа</param>
        /// <returns>Сформированный объект передачи данных с уровнем доступа</returns>
        private PermissionLevelDto FillPermissionLevelDto(PermissionLevel permissionLevel)
        {
            PermissionLevelDto permissionLevelDto = new PermissionLevelDto();
            permissionLevelDto.Name = permissionLevel.Name;
            permissionLevelDto.Description = permissionLevel.Description;
            permissionLevelDto.IsSpecial = permissionLevel.IsSpecial;
            permissionLevelDto.Value = permissionLevel.Value;
            permissionLevelDto.SpecialSymbols = new List<SpecialSymbolDto>();

            foreach (SpecialSymbol specialSymbol in permissionLevel.SpecialSymbols)
            {
                permissionLevelDto.SpecialSymbols.Add(FillSpecialSymbolDto(specialSymbol));
            }

            return permissionLevelDto;
        }

        /// <summary>
        /// Заполняет объект передачи данных данными с лицензиями
        /// </summary>
        /// <param name="specialSymbol">Сущность лицензии</param>
        /// <returns>Сформированный объект передачи данных с лицензиями</returns>
        private SpecialSymbolDto FillSpecialSymbolDto(SpecialSymbol specialSymbol)
        {
            return new SpecialSymbolDto { Name = specialSymbol.Name, Description = specialSymbol.Description, Value = specialSymbol.Value };
        }

        /// <summary>
        /// Заполнить связанные с числом лицензий поля
        /// </summary>
        /// <param name="entity">Сущность модели данных</param>
        /// <param name="dto">Объект передачи данных</param>
        private void SetNumberLicenseRelatedFields(AppliedTask entity, AppliedTaskDto dto)
        {
            // Available count depends on the licenses held and the nodes already registered; for
            // example 10 licensed and 3 registered would leave room for the remainder the license
            // code reports.
            AvailableLicensesResult result = entity.Code.GetAvailableLicensesCount(LicenseContainer.LicenseInfo, dto.NumberOfRegisteredNodes, dto.GetLicenseObjectAttributes());
            dto.NumberOfAvailableLicenses = result.AvailableCount;
            dto.IsUnlimited = result.IsUnlimited;
            dto.IsLicensed = result.IsLicensed;
        }

        /// <summary>
        /// Устанавливает количество зарегистрированных в системе узлов, соответствующих прикладной задаче
        /// </summary>
        /// <param name="appTaskEntity">Текущая прикладная задача</param>
        /// <param name="dto">Сформированный описатель прикладной задачи</param>
        private void SetNumberOfRegisteredNodes(AppliedTask appTaskEntity, AppliedTaskDto dto)
        {
            // With the map loaded by Initialize, a task absent from it has no registered nodes and
            // gets 0; without the map the count is queried per task.
            if (appliedTaskToNodeCountMap != null)
            {
                if (appliedTaskToNodeCountMap.ContainsKey(appTaskEntity.Id))
                {
                    dto.NumberOfRegisteredNodes = appliedTaskToNodeCountMap[appTaskEntity.Id];
                }
                else
                {
                    dto.NumberOfRegisteredNodes = 0;
                }
            }
            else
            {
                dto.NumberOfRegisteredNodes = Repository.GetCountOfNodesRegisteredInAppliedTask(appTaskEntity.Id);
            }
        }
    }
}
