namespace Lantevan.WinNcc.KcaNotification
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Transactions;

	using Lantevan.WinNcc.Contracts;
	using Lantevan.WinNcc.Contracts.Enumerations;
	using Lantevan.WinNcc.Core;
	using Lantevan.WinNcc.Edm;
	using Lantevan.WinNcc.EventHandling.Common;
	using Lantevan.WinNcc.KcaNotification.Attributes;
	using Lantevan.WinNcc.Journals.AuditLogging;
	using Lantevan.WinNcc.ServerAuthentication;
	using Lantevan.WinNcc.ServiceLocation;
	using Lantevan.WinNcc.Wrappers;

	using Unity;

	/// <summary>
	/// Обработчик события получения ответа на запрос изменения RPL.
	/// </summary>
	[KcaInformationTypeToEventProcessor(InformationType.RplRequest)]
	public partial class RplRequestKcaEventProcessor : KcaEventProcessorBase
	{
		/// <summary>
		/// Инициализирует новый экземпляр типа класса <see cref="RplRequestKcaEventProcessor"/>.
		/// </summary>
		/// <param name="envelopeWrapper">Экземпляр обертки для работы с конвертами.</param>
		public RplRequestKcaEventProcessor(IEnvelopeWrapper envelopeWrapper)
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
			// Without an object reference the event is only logged and then still consumed.
			if (eventToProcess.ObjectID == null)
			{
				WinNccLogger.WriteWarning("Сообщение об обработке RPL из УКЦ не содержит ссылки на запрос.", "KcaInteraction");
				return;
			}

			var response = repository.GetById<RplForKca>((int)eventToProcess.ObjectID);

			if (response != null)
			{
				// Statuses other than Approved and Rejected send no reply and delete nothing, but
				// statistics are still written.
				switch (response.RplKcaStatus)
				{
					case RplKcaStatus.Processed:
						this.ProcessApprovedStatus(response, repository);
						break;

					case RplKcaStatus.Rejected:
						this.ProcessRejectedStatus(response, repository);
						break;
				}

				// Statistics read response.RplRequest even after the request and response were
				// deleted in this call, so the loaded entities must still be readable.
				WriteStatistics(response);
			}
		}

		/// <summary>
		/// Занесение в статистики данных о конверте.
		/// </summary>
		/// <param name="response">Полученный ответ от УКЦ.</param>
		private static void WriteStatistics(RplForKca response)
		{
			// This is resolved through the service locator, not injected, so the container must
			// have it registered when the event runs.
			var statisticsController = ServiceLocator.Current.Resolve<IStatisticsController<StatisticsKeyForNccService>>();
			statisticsController.Pulse(response.RplRequest.EnvelopeName, StatisticsKeyForNccService.ReplyToRcSent);
			statisticsController.Pulse(response.RplRequest.EnvelopeName, StatisticsKeyForNccService.RplFileName, response.RplRequest.FileName);
		}

		/// <summary>
		/// Создает и отсылает ответ на запрос RPL.
		/// </summary>
		/// <param name="contentName">Имя контента.</param>
		/// <param name="content">Контект.</param>
		/// <param name="envelopeEventStatus">Статус.</param>
		/// <param name="response">Ответ от УКЦ.</param>
		private void CreateAndSendReplyToRC(string contentName, byte[] content, EnvelopeEventStatus envelopeEventStatus, RplForKca response)
		{
			this.envelopeWrapper.CreateRplResponseEnvelope(
				contentName,
				content,
				response.RplRequest.NetworkNode.Id,
				envelopeEventStatus,
				response.RplRequest.EnvelopeName);
		}

		/// <summary>
		/// Удаляет связанные с УКЦ сущности.
		/// </summary>
		/// <param name="response">Ответ УКЦ.</param>
		/// <param name="repository">Репозиторий.</param>
		private void DeleteRplRelatedEntities(RplForKca response, IEntityRepository repository)
		{
			// The request is deleted before its response; both are only staged until Save.
			repository.Delete(response.RplRequest);
			repository.Delete(response);
		}

		/// <summary>
		/// Обрабатывает вариант ответа "Подтверждается". (<see cref="RplKcaStatus.Processed"/>).
		/// </summary>
		/// <param name="response">Полученный ответ.</param>
		private void ProcessApprovedStatus(RplForKca response, IEntityRepository repository)
		{
			this.CreateAndSendReplyToRC(response.RplRequest.FileName, response.Content, EnvelopeEventStatus.SendAnswer, response);
			this.DeleteRplRelatedEntities(response, repository);

			repository.Save();
		}

		/// <summary>
		/// Обрабатывает вариант ответа "Отвергается" (<see cref="RplKcaStatus.Rejected"/>).
		/// </summary>
		/// <param name="response">Полученный ответ.</param>
		private void ProcessRejectedStatus(RplForKca response, IEntityRepository repository)
		{
			List<BaseEventData> eventsData;
			IAuditEventsLogger auditEventsLogger;

			using (var scope = new TransactionScopeDecorator(TransactionScopeOption.Required))
			{
				var request = response.RplRequest;

				// A rejection answers with empty content and the certificate-rejected status.
				this.CreateAndSendReplyToRC(
					request.FileName, new byte[0], EnvelopeEventStatus.RejectedInKCA, response);
				this.DeleteRplRelatedEntities(response, repository);

				// The first Save commits the removal of the request and response inside the
				// transaction; the owner objects are then read through the already loaded request.
				repository.Save();

				if (request.RequestType == RplRequestType.AddUser)
				{
					// For a collective owner request, the linked network object of the collective
					// is deleted.
					var collective = request.RplForKca.Collective.LinkableNetworkObject;
					repository.Delete(collective);
				}

				if (request.RequestType == RplRequestType.CreateUserAndNode)
				{
					// For an individual owner request, every network object attached to the
					// request is deleted.
					foreach (var networkObject in request.NetworkObjects)
					{
						repository.Delete(networkObject);
					}
				}

				repository.Save();
				var eventsCache = ServiceLocator.Current.Resolve<IEventsCache>();
				// Events are taken from the cache inside the scope, after the final Save, so they
				// include the deletions made above.
				eventsData = eventsCache.PopEventsData().ToList();
				auditEventsLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>();
				scope.Complete();
			}

			// Audit logging runs after the transaction completes, so a logging failure cannot roll
			// the deletions back.
			this.LogUserDeletion(eventsData, auditEventsLogger);
			this.LogNodeDeletion(eventsData, auditEventsLogger);
		}

		/// <summary>
		/// Логирует удаление пользователей.
		/// </summary>
		/// <param name="events"> The events. </param>
		/// <param name="auditEventsLogger"> The audit events logger. </param>
		private void LogUserDeletion(IEnumerable<BaseEventData> events, IAuditEventsLogger auditEventsLogger)
		{
			this.LogObjectDeletion(DomainModel.User, events, auditEventsLogger);
		}

		/// <summary>
		/// Логирует удаление узлов.
		/// </summary>
		/// <param name="events"> The events. </param>
		/// <param name="auditEventsLogger"> The audit events logger. </param>
		private void LogNodeDeletion(IEnumerable<BaseEventData> events, IAuditEventsLogger auditEventsLogger)
		{
			this.LogObjectDeletion(DomainModel.NetworkNode, events, auditEventsLogger);
		}

		/// <summary>
		/// Логирует удаление объектов заданного типа: одна запись журнала аудита на каждый удаленный объект.
		/// </summary>
		/// <param name="domainModel"> Тип объектов (для узлов - любой из типов сетевого узла). </param>
		/// <param name="events"> The events. </param>
		/// <param name="auditEventsLogger"> The audit events logger. </param>
		private void LogObjectDeletion(DomainModel domainModel, IEnumerable<BaseEventData> events, IAuditEventsLogger auditEventsLogger)
		{
			// Удаление пришло из обработки запроса РПЛ, поэтому запись идет от имени точки регистрации.
			var deleted = events.OfType<ObjectEventData>()
				.Where(x => x.EventType == DomainEventType.Deleted && (domainModel & x.EntityType) == x.EntityType)
				.Select(x => new { x.ObjectId, x.EntityType })
				.Distinct()
				.ToList();
			foreach (var item in deleted)
			{
				auditEventsLogger.CreateRecord(item.ObjectId, item.EntityType, UserSessionManager.RegPointSession, events);
			}
		}

		/// <summary>
		/// Экземпляр обертки для работы с конвертами.
		/// </summary>
		private readonly IEnvelopeWrapper envelopeWrapper;
	}
}
