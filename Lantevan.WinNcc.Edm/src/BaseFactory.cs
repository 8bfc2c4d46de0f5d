using System;
using Lantevan.WinNcc.Contracts;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Базовый фабричный класс.
    /// </summary>
    public abstract class BaseFactory : IDisposable
    {
        /// <summary>
        /// Дефолтный первичный ключ.
        /// </summary>
        protected readonly int DefaultPrimaryKeyValue;

        /// <summary>
        /// Возвращает или устанавливает признак владения репозиторием.
        /// </summary>
        public bool IsOwnRepository { get; set; }

        /// <summary>
        /// Возвращает контейнер лицензии.
        /// </summary>
        protected ILicenseContainer LicenseContainer { get; private set; }

        /// <summary>
        /// Возвращает информацию о лицензии.
        /// </summary>
        protected LicenseInfo LicenseInfo
        {
            get
            {
                return LicenseContainer.LicenseInfo;
            }
        }

        /// <summary>
        /// Возвращает репозиторий сущностей.
        /// </summary>
        protected IEntityRepository Repository { get; private set; }

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="licenseContainer">Контейнер лицензии.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        protected BaseFactory(IEntityRepository repository, ILicenseContainer licenseContainer)
        {
            // Both dependencies are checked here, so derived factories can use them without their
            // own null checks.
            if (repository == null)
                throw new ArgumentNullException("repository");

            if (licenseContainer == null)
                throw new ArgumentNullException("licenseContainer");

            Repository = repository;

            LicenseContainer = licenseContainer;

            // By default the factory owns the repository and disposes it with itself; set this to
            // false when the repository is shared.
            IsOwnRepository = true;
        }

        /// <summary>
        /// Реализует интерфейс <see cref="IDisposable"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // A repository the factory does not own is left open for its owner to dispose.
            if (IsOwnRepository)
            {
                this.Repository.Dispose();
            }
        }
    }
}
