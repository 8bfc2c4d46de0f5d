using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Вспомогательный класc, для получения даты установки программы на сервере.
	/// </summary>
	public class ServerInstallationDateHelper : IInstallationDateHelper
	{
		private readonly IEntityRepository repository;

		/// <summary>
		/// Cached after the first successful read; a missing row is not cached, so each access
		/// retries the database until a row exists.
		/// </summary>
		private DateTime? installationDate;

		/// <summary>
		/// Инициализирует экземпляр класса <see cref="ServerInstallationDateHelper" />.
		/// </summary>
		/// <param name="repository">Репозитоий, к БД для получения даты.</param>
		public ServerInstallationDateHelper(IEntityRepository repository)
		{
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}

			this.repository = repository;
		}
		
		/// <summary>
		/// Дата установки.
		/// </summary>
		public DateTime InstallationDate
		{
			get
			{
				if (installationDate == null)
				{
					// Only the first row is used; any further rows in the table are ignored.
					var installationDateEntity = repository.GetAll<InstallationDate>().FirstOrDefault();
					if (installationDateEntity == null)
					{
						throw new BusinessRuleException("Не удалось найти в БД информацию о дате установки приложения.");
					}

					installationDate = installationDateEntity.Date;
				}

				return installationDate.Value;
			}
		}
	}
}
