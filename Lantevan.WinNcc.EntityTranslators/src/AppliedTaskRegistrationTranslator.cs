using System;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор прикладной задачи регистрации
    /// </summary>
    [Translator(typeof(AppliedTaskRegistrationDto), typeof(AppliedTaskRegistration))]
    public class AppliedTaskRegistrationTranslator : BaseTranslator2<AppliedTaskRegistration, AppliedTaskRegistrationDto>
    {
        /// <summary>
        /// Транслятор для привязанной прикладной задачи
        /// </summary>
        private readonly AppliedTaskTranslator appliedTaskTranslator;

        /// <summary>
        /// Фабрика для записей о регистрации
        /// </summary>
        private readonly AppliedTaskRegistrationFactory registrationFactory;

        /// <summary>
        /// Инициализирует экземпляр типа AppliedTaskRegistrationTranslator
        /// </summary>
        /// <param name="repository">Репозиторий для работы с сущностями</param>
        /// <param name="registrationFactory">Фабрика для работы с сущностями записей о регистрации</param>
        /// <param name="licenseContainer">Контейнер лицензий</param>
        public AppliedTaskRegistrationTranslator(IEntityRepository repository, AppliedTaskRegistrationFactory registrationFactory, ILicenseContainer licenseContainer) : base(repository, licenseContainer)
        {
            if (registrationFactory == null)
            {
                throw new ArgumentNullException("registrationFactory");
            }

            this.registrationFactory = registrationFactory;
            // The nested translator shares this translator's repository and license container, so
            // disposing both disposes the same repository twice.
            appliedTaskTranslator = new AppliedTaskTranslator(Repository, LicenseContainer);
        }

        #region Public Methods

        /// <summary>
        /// Высвобождает все используемые ресурсы
        /// </summary>
        public override void Dispose()
        {
            // The base disposes the repository first; the factory and the nested translator are
            // disposed after it.
            base.Dispose();
            registrationFactory.Dispose();
            appliedTaskTranslator.Dispose();
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Создает и заполняет объект записи регистрации из объекта передачи данных
        /// </summary>
        /// <param name="dto">Объект передачи данных записи о регистрации</param>
        /// <returns>Заполненный объект записи регистрации</returns>
        protected override AppliedTaskRegistration CreateNewEntity(AppliedTaskRegistrationDto dto)
        {
            NetworkNode networkNode = Repository.GetById<NetworkNode>(dto.NetworkNodeId);
            AppliedTask appliedTask = Repository.GetById<AppliedTask>(dto.AppliedTaskId);
            // The factory builds the registration from the looked-up node and task; the dto Ids
            // are not checked here before the lookups.
            AppliedTaskRegistration appliedTaskRegistration = registrationFactory.Create(networkNode, appliedTask, dto.PermissionLevel, dto.SpecialSymbol);
            MetadataTranslator metadataTranslator = new MetadataTranslator(Repository);

            // Each additional property is converted through the metadata translator before being
            // set; an empty dictionary adds none.
            foreach (var pair in dto.AdditionalProperties)
            {
                appliedTaskRegistration.SetProperty(pair.Key, metadataTranslator.FillDataFromDtoToEntity(pair.Value), Repository);
            }

            // The new registration is only added here; it is written when ConvertToEntity calls
            // Save.
            Repository.Add(appliedTaskRegistration);

            return appliedTaskRegistration;
        }

        /// <summary>
        /// Заполняет объект записи регистрации использованием данных из объекта передачи данных
        /// </summary>
        /// <param name="dto">Объект передачи данных записи о регистрации</param>
        /// <param name="entity">Объект записи регистрации, которую необходимо заполнить</param>
        protected override void FillDataFromDtoToEntity(AppliedTaskRegistrationDto dto, AppliedTaskRegistration entity)
        {
            // Base call first, so a stale change stamp throws before the node, task or properties
            // are replaced.
            base.FillDataFromDtoToEntity(dto, entity);

            entity.NetworkNode = Repository.GetById<NetworkNode>(dto.NetworkNodeId);
            entity.SetAppliedTask(Repository.GetById<AppliedTask>(dto.AppliedTaskId));
            entity.SetPermissionLevel(dto.PermissionLevel);
            entity.SpecialSymbol = dto.SpecialSymbol;
            MetadataTranslator metadataTranslator = new MetadataTranslator(Repository);

            // Properties from the dto are set one by one; keys missing from the dto are not
            // removed from the entity here.
            foreach (var pair in dto.AdditionalProperties)
            {
                entity.SetProperty(pair.Key, metadataTranslator.FillDataFromDtoToEntity(pair.Value), Repository);
            }
        }

        /// <summary>
        /// Заполняет объект передачи данных записи о регистрации
        /// </summary>
        /// <param name="entity">Объект записи о регистрации, чьи данные используются</param>
        /// <param name="dto">Заполняемый объект передачи данных записи регистрации</param>
        protected override void FillDataFromEntityToDto(AppliedTaskRegistration entity, AppliedTaskRegistrationDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);

            dto.NetworkNodeId = entity.NetworkNode.Id;
            dto.AppliedTaskId = entity.AppliedTask.Id;
            // The nested task is converted without aggregates to keep the registration dto
            // shallow.
            dto.AppliedTask = (AppliedTaskDto)appliedTaskTranslator.ConvertEntityObjectToDto(entity.AppliedTask, false);
            dto.PermissionLevel = entity.PermissionLevel;
            dto.SpecialSymbol = entity.SpecialSymbol;

            // Cleared before refilling so a reused dto does not keep properties from an earlier
            // entity.
            dto.AdditionalProperties.Clear();
            MetadataTranslator metadataTranslator = new MetadataTranslator(Repository);

            foreach (var pair in entity.GetAllProperties())
            {
                dto.AdditionalProperties.Add(pair.Key, metadataTranslator.FillDataFromEntityToDto(pair.Value));
            }
        }

        #endregion
    }
}
