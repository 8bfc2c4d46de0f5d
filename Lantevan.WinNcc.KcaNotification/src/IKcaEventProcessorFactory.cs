namespace Lantevan.WinNcc.KcaNotification
{
	using Lantevan.WinNcc.Contracts.Enumerations;

	/// <summary>
	/// Интерфейс фабрики обработчиков событий УКЦ.
	/// </summary>
	public interface IKcaEventProcessorFactory
	{
		/// <summary>
		/// Создает обработчик события УКЦ.
		/// </summary>
		/// <param name="informationType">Тип информации.</param>
		/// <returns> Обработчик события. </returns>
		IKcaEventProcessor Create(InformationType informationType);
	}
}
