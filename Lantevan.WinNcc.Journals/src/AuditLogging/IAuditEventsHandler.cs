using System;
using System.Collections.Generic;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;


namespace Lantevan.WinNcc.Journals.AuditLogging
{
	/// <summary>
	/// Интерфейс для обработчиков событий аудита
	/// </summary>
	internal interface IAuditEventsHandler
	{
		/// <summary>
		/// Составляет запись журнала на основе событий пакета, обработанного за сессию репликации
		/// </summary>
		/// <param name="sourceId">Идентификатор источника записи</param>
		/// <param name="mainEvent">Событие данных, определившее первостепенный источник записи.</param>
		/// <param name="sessionId">Идентификатор обрабатываемой сессии</param>
		/// <param name="events">Список событий данных, на основе которых строим запись журнала</param>
		/// <returns>Запись журнала. <see langword="Null"/> - если переданные событий не задают запись журнала</returns>
		IEnumerable<AuditActionData> GetActionRecord(int sourceId, DomainEventData mainEvent, Guid sessionId,
			IEnumerable<BaseEventData> events, IEntityRepository repository);
	}
}
