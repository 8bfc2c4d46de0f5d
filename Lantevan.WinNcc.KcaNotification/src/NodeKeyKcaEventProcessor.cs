namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.Edm.Repositories;
	using Lantevan.WinNcc.KcaNotification.Attributes;

	/// <summary>
	/// Обработчик события создания КН.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.NodeKey)]
	public class NodeKeyKcaEventProcessor : KcaEventProcessorBase
	{
		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository">The repository.</param>
		protected override void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository)
		{
			// Without an object reference the event is only logged and then still deleted by the
			// base class.
			if (eventToProcess.ObjectID == null)
			{
				WinNccLogger.WriteWarning("Сообщение о КН из УКЦ не содержит ссылки на СУ.", "KcaInteraction");
				return;
			}

			var node = repository.GetById<NetworkNode>((int)eventToProcess.ObjectID);

			// Если у СУ нет данных КН, то не проставляем статус.
			if (node != null && !node.IsKeySetNull())
			{
				// The status is set only for an existing node that has key set data.
				node.SetKeySetStatus(KeyInformationStatus.Loaded, true);
			}
		}
	}
}
