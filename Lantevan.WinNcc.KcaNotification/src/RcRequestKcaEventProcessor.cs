namespace Lantevan.WinNcc.KcaNotification
{
	using System;

	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.KcaNotification.Attributes;
	using Lantevan.WinNcc.Wrappers;

	/// <summary>
	/// Обработчик события получения ответа на запрос списка отозванных сертификатов.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.RcRequest)]
	public class RcRequestKcaEventProcessor : KcaEventProcessorBase
	{
		/// <summary>
		/// Инициализирует новый экземпляр типа класса <see cref="RcRequestKcaEventProcessor"/>.
		/// </summary>
		/// <param name="envelopeWrapper">Экземпляр обертки для работы с конвертами.</param>
		public RcRequestKcaEventProcessor(IEnvelopeWrapper envelopeWrapper)
		{
			if (envelopeWrapper == null)
			{
				throw new ArgumentNullException("envelopeWrapper");
			}

			this.envelopeWrapper = envelopeWrapper;
		}

		/// <summary>
		/// Обрабатывает событие получаемое от УКЦ.
		/// </summary>
		/// <param name="eventToProcess">Событие для обработки.</param>
		/// <param name="repository">Экземпляр репозитория.</param>
		protected override void ProcessEventProtected(KcaToNcc eventToProcess, IEntityRepository repository)
		{
			// Without an object reference no response envelope is produced and the event is still
			// consumed.
			if (eventToProcess.ObjectID == null)
			{
				WinNccLogger.WriteWarning("Сообщение об обработанном запросе не содержит ссылки результат обработки.", "KcaInteraction");
				return;
			}

			var response = repository.GetById<RcResponse>((int)eventToProcess.ObjectID);

			if (response == null)
			{
				return;
			}

			var request = response.Request;
			var node = request.NetworkNode;

			// A rejected certificate gives the envelope a different event status, but the response
			// content is sent either way.
			if (repository.IsCertificateRejectedInKCA(request.Id))
			{
				this.envelopeWrapper.CreateRcRensponseEnvelope(
					request.FileName, response.Content, node.Id, EnvelopeEventStatus.RejectedInKCA, request.EnvelopeName);
			}
			else
			{
				this.envelopeWrapper.CreateRcRensponseEnvelope(
						request.FileName, response.Content, node.Id, EnvelopeEventStatus.Published, request.EnvelopeName);
			}

			// The request is deleted and saved here, before the base class deletes the event and
			// saves a second time.
			repository.Delete(request);
			repository.Save();
		}

		/// <summary>
		/// Экземпляр обертки для работы с конвертами.
		/// </summary>
		private readonly IEnvelopeWrapper envelopeWrapper;
	}
}
