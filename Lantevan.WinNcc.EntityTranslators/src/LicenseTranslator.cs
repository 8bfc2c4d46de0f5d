using System;
using System.Diagnostics.CodeAnalysis;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.EntityTranslators.Properties;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.EntityTranslators
{
    /// <summary>
    /// Транслятор для преобразования лицензии регистрации.
    /// </summary>
    [Translator(typeof(LicenseDto), typeof(License))]
    public class LicenseTranslator : BaseTranslator2<License, LicenseDto>
    {
        /// <summary>
        /// Инициализирует новый экземпляр типа <see cref="LicenseTranslator"/>.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <param name="licenseContainer">Контейнер лицензий.</param>
        public LicenseTranslator(IEntityRepository repository, ILicenseContainer licenseContainer)
            : base(repository, licenseContainer)
        {
        }

        /// <summary>
        /// Licences are read-only through this translator: every write path throws
        /// InvalidOperationException, so only entity-to-DTO conversion succeeds.
        /// </summary>
        protected override License CreateNewEntity(LicenseDto dto)
        {
            // Операции со стороны пользователя запрещены на уровне дёргания репозитории, но также нужно грохнуть сервисы
            throw new InvalidOperationException(Resources.LicenseCannotBeChangedMessage);
        }

        /// <summary>
        /// Throws even for an existing licence, so a base update path that calls this fails before
        /// any field changes.
        /// </summary>
        protected override void FillDataFromDtoToEntity(LicenseDto dto, License entity)
        {
            // Операции со стороны пользователя запрещены на уровне дёргания репозитории, но также нужно грохнуть сервисы
            throw new InvalidOperationException(Resources.LicenseCannotBeChangedMessage);
        }

        protected override void FillDataFromEntityToDto(License entity, LicenseDto dto)
        {
            base.FillDataFromEntityToDto(entity, dto);
            // The stored licence content is passed out as LicenseInfo.
            dto.LicenseInfo = entity.Content;
            dto.Id = entity.Id;
            dto.LicenseVersion = entity.LicenseVersion;
            // A licence with no network gives a null NetworkId instead of throwing.
            dto.NetworkId = entity.Network != null ? entity.Network.Id : (int?)null;
            dto.LicenseVersion = entity.LicenseVersion;
        }

        /// <summary>
        /// Same refusal as creation, so an edit cannot go through this translator either.
        /// </summary>
        protected override License ModifyExistingEntity(LicenseDto dto)
        {
            // Операции со стороны пользователя запрещены на уровне дёргания репозитории, но также нужно грохнуть сервисы
            throw new InvalidOperationException(Resources.LicenseCannotBeChangedMessage);
        }
    }
}
