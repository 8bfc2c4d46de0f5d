using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.License.Sections;
using Lantevan.WinNcc.Core;

namespace Lantevan.WinNcc.Edm
{
	/// <summary>
	/// Предоставляет функциональность для формирования статистики по узлу и сети.
	/// </summary>
	public class NetworkStatisticsBuilder
	{
		protected readonly ILicenseContainer LicenseContainer;

		protected readonly int NetworkId;

		protected readonly IEntityRepository Repository;

		/// <summary>
		/// Инициализация класса Statistics
		/// </summary>
		/// <param name="repository"> Репозиторий объектов </param>
		/// <param name="licenseContainer">Контекст лицензии.</param>
		/// <param name="networkId"> Идентификатор сети </param>
		public NetworkStatisticsBuilder(IEntityRepository repository, ILicenseContainer licenseContainer, int networkId)
		{
			if (repository == null)
			{
				throw new ArgumentNullException("repository");
			}

			if (licenseContainer == null)
			{
				throw new ArgumentNullException("licenseContainer");
			}

			Repository = repository;
			LicenseContainer = licenseContainer;
			NetworkId = networkId;
		}

		/// <summary>
		/// Строит статистику по узлу и сети на основании информации о лицензии и запись в БД.
		/// </summary>
		/// <returns>Статистика по сети и узлу.</returns>
		public NetworkStatisticsDto BuildNetworkStatistics()
		{
			// The repository supplies the base counters; the fields below are overwritten on that
			// object.
			var statistics = Repository.GetNetworkObjectsCount(NetworkId);

			statistics.TunnelsCount = GetTunnelsCountInNetwork();
			statistics.UsersOnNodesCount = GetUsersCollectivesCount();
			statistics.AppliedTaskRegistrationsCount =
				GetAppliedTaskStatistics().ToDictionary(x => x.Key, x => x.Value.MaxInstallations);

			return statistics;
		}

		protected Dictionary<int, RoleLicenseInfo> GetAppliedTaskStatistics()
		{
			var rolesSection = LicenseContainer.LicenseInfo.ApplicationTaskRegistration;
			// A task is kept if the licence has an entry for it, if it needs no licence, or if any
			// installations are allowed.
			var roles =
				Repository.GetAppliedTasksLicenseCountForNetwork(NetworkId)
					.Where(
						item =>
								rolesSection.GetRoleLicenseInfo(item.Value.AppliedTaskNumber, item.Value.LicenseObjectAttributes) != null ||
								!item.Value.AppliedTaskNumber.IsLicensed(LicenseContainer.LicenseInfo) ||
								item.Value.MaxInstallations > 0)
					.ToDictionary(x => x.Key, x => x.Value);

			return roles;
		}

		protected int GetIssuedInnerCertificates()
		{
			return Repository.GetIssuedInnerCertificates();
		}

		protected int GetIssuedOuterCertificatesCount()
		{
			return Repository.GetIssuedOuterCertificates();
		}

		/// <summary>
		/// Получает количество подвисших туннелей узла
		/// </summary>
		/// <returns> Количество туннелей узла </returns>
		protected int GetTunnelsCountInNetwork()
		{			
			// Not filtered by NetworkId, unlike the other counts.
			return Repository.GetAmountOfNotFixedTunnels();
		}

		/// <summary>
		/// Получает количество пользователей на узлах
		/// </summary>
		/// <returns> Количество пользователей на узлах </returns>
		private int GetUsersCollectivesCount()
		{			
			return Repository.GetUsersRegistrationsOnNodesCount(NetworkId);
		}
	}
}
