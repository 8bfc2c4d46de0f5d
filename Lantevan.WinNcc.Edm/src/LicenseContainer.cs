using System;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Хранит информацию о лицензии.
	/// </summary>
	public sealed class LicenseContainer : ILicenseContainer
	{
		/// <summary>
		/// Информация о лицензии.
		/// </summary>
		private LicenseInfo licenseInfo;

		/// <summary>
		/// Пул доступных лицензий.
		/// </summary>
		private LicensePool licensePool;

		/// <summary>
		/// Информация о лицензии.
		/// </summary>
		public LicenseInfo LicenseInfo
		{
			get
			{
				EnsureLicenseLoaded();

				return licenseInfo;
			}
		}

		/// <summary>
		/// Пул доступных лицензий.
		/// </summary>
		public LicensePool LicensePool
		{
			get
			{
				EnsureLicensePoolLoaded();

				return licensePool;
			}
		}

		/// <summary>
		/// Возвращает значение, указывающее, была ли загружена лицензия в данном экземпляре.
		/// </summary>
		/// <returns>Если лицензия была загружена - true, иначе - false.</returns>
		public bool IsLicenseLoaded()
		{
			return licenseInfo != null;
		}

		/// <summary>
		/// Обновляет лицензию.
		/// </summary>
		public void Refresh()
		{
			// Clearing the field forces a fresh read; the pool is also reloaded and replaced,
			// since loading the licence always refetches it.
			licenseInfo = null;
			EnsureLicenseLoaded();
		}

		/// <summary>
		/// Загружает информацию о лицензии.
		/// </summary>
		/// <exception cref="LicenseException">Ошибка при попытке получить лицензию из <see cref="LicensePool"/>.</exception>
		private void EnsureLicenseLoaded()
		{
			if (IsLicenseLoaded())
			{
				return;
			}

			// Each load resolves its own repository and disposes it, so the container holds no
			// open connection between calls.
			using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				try
				{
					// Assigned before OwnLicense is checked, so a failed licence load still leaves
					// the freshly read pool in place.
					licensePool = repository.GetLicensePool();
				}
				catch (ArgumentException e)
				{
					WinNccLogger.WriteError(e, "LicenseProcessing");
					throw new LicenseException(Properties.Resources.LicenseFileIsCorrupted, e);
				}

				var licenseInfoFromDb = licensePool.OwnLicense;
				if (licenseInfoFromDb == null)
				{
					throw new LicenseException(Properties.Resources.OwnLicenseInformationNotFoundInDB);
				}

				licenseInfo = licenseInfoFromDb;
			}
		}

		/// <summary>
		/// Загружает информацию о пуле лицензий, не загружая информацию о лицензии текущей станции.
		/// </summary>
		private void EnsureLicensePoolLoaded()
		{
			// Once loaded the pool is reused until the next licence load replaces it.
			if (licensePool != null)
			{
				return;
			}

			using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
			{
				licensePool = repository.GetLicensePool();
			}
		}
	}
}
