/*
 * Handles a compromise event from the KCA by resolving its ObjectID first as a network node and,
 * failing that, as a user. The matched object gets a new key status and every network it is
 * exported to is flagged for re-creation. For a node of the own network, forbidden collectives
 * tied to its inner identifier are also deleted.
 */
namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.KcaNotification.Attributes;

	/// <summary>
	/// Обработчик события компрометации.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.Compromise)]
	public class CompromiseKcaEventProcessor : KcaEventProcessorBase
	{
		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository"> The repository. </param>
		protected override void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository)
		{
			if (eventToProcess.ObjectID == null)
			{
				WinNccLogger.WriteWarning("Сообщение о компрометации из УКЦ не содержит ссылки на сетевой объект.",
					"KcaInteraction");
				return;
			}

			// The same ID is tried as a node before a user, so a node match wins and the user
			// lookup is skipped.
			var nodeToCompromise = repository.GetById<NetworkNode>((int)eventToProcess.ObjectID);
			if (nodeToCompromise != null)
			{
				nodeToCompromise.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, false);
				foreach (var network in nodeToCompromise.ExportedNetworks)
				{
					network.ChangeExportStatusToRequireCreating();
				}

				ForbidCollectives(nodeToCompromise, repository);
			}
			else
			{
				var user = repository.GetById<User>((int)eventToProcess.ObjectID);
				if (user != null)
				{
					user.SetKeyDiskStatus(KeyInformationStatus.FilledIn);
					foreach (var network in user.ExportedNetworks)
					{
						network.ChangeExportStatusToRequireCreating();
					}
				}
			}
		}

		/// <summary>
		/// Acts only on nodes whose network is the own network; nodes of other networks leave
		/// collectives untouched.
		/// </summary>
		private void ForbidCollectives(NetworkNode node, IEntityRepository repository)
		{
			if (!node.Network.IsOwnNetwork)
			{
				return;
			}

			var forbidden = repository.GetForbiddenCollectives(node.InnerNetworkIdentifier);
			forbidden.ForEach(repository.Delete);
		}
	}
}
