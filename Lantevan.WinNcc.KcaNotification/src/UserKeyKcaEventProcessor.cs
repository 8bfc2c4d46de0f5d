namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.KcaNotification.Attributes;

	/// <summary>
	/// Обработчик события обновления КД.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.UserKey)]
	public class UserKeyKcaEventProcessor : KcaEventProcessorBase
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
				WinNccLogger.WriteWarning("Сообщение о создании КД из УКЦ не содержит ссылки на пользователя.", "KcaInteraction");
				return;
			}

			var user = repository.GetById<User>((int)eventToProcess.ObjectID);
			// The key disk is looked up through the repository; a user without one keeps its
			// current status.
			if (user != null && user.GetKeyDisk(repository) != null)
			{
				user.SetKeyDiskStatus(KeyInformationStatus.Loaded);
			}
		}
	}
}
