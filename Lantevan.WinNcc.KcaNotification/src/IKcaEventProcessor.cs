namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Edm;

	/// <summary>
	/// Контракт обработчика события от УКЦ
	/// </summary>
	public interface IKcaEventProcessor
	{
		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository"> The repository. </param>
		void ProcessEvent(KcaToNcc eventToProcess, IEntityRepository repository);
	}
}
