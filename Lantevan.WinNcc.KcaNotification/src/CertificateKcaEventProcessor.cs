namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Contracts;
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Contracts.QueryObjects;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.KcaNotification.Attributes;

	/// <summary>
	/// Обработчик события обновления сертификата.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.Certificate)]
	public class CertificateKcaEventProcessor : KcaEventProcessorBase
	{
		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository"> Репозиторий. </param>
		protected override void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository)
		{
			// Only foreign networks are fetched; the own network never has its export status
			// changed here.
			var query = new QueryObject(DomainModel.Network, false, false);
			query.Filters["IsOwnNetwork"] = false;
			var networks = repository.GetEntityObjectsByQuery<Network>(query);

			foreach (var network in networks)
			{
				// Among foreign networks, only trusted ones are marked for export recreation;
				// untrusted ones are left as they are.
				if (network.IsTrusted)
				{
					network.ChangeExportStatusToRequireCreating();
				}
			}
		}
	}
}
