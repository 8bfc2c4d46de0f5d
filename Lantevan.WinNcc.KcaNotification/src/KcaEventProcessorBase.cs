namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;

	/// <summary>
	/// Обработчик события от УКЦ.
	/// </summary>
	public abstract class KcaEventProcessorBase : IKcaEventProcessor
	{
		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository"> Репозиторий. </param>
		protected abstract void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository);

		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// <para> Исключения: </para>
		/// <para> <see cref="System.ComponentModel.DataAnnotations.ValidationException"/> </para>
		/// <para> <see cref="WinNccOperationCommitToDbException"/> </para>
		/// <para> <see cref="UpdateException"/> </para>
		/// <para> <see cref="ArgumentException"/> </para>
		/// <para> <see cref="DataAnnotationsValidationException"/> </para>
		/// <para> <see cref="InvalidOperationException"/> </para>
		/// <para> <see cref="NccDatabaseException"/> </para>
		/// </summary>
		/// <param name="eventToProcess"> Событие для обработки. </param>
		/// <param name="repository"> Репозиторий. </param>
		public void ProcessEvent(KcaToNcc eventToProcess, IEntityRepository repository)
		{
            // Subclass work runs first; if it throws, the event row is neither deleted nor saved,
            // so it stays in the repository.
            ProcessEventProtected(eventToProcess, repository);
		    WinNccLogger.WriteDebug(string.Format("Обработано событие от УКЦ {0}", eventToProcess), "KcaInteraction");

            // The event is deleted even when the subclass returned early for a missing object
            // reference or a missing entity, so such events are consumed and not retried.
            repository.Delete(eventToProcess);
			repository.Save();
		}
	}
}
