using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Journals.AuditLogging
{
	/// <summary>
	/// Интерфейс предостваляюший возможность регистрации в журнале аудита
	/// </summary>
	public interface IAuditEventsLogger : IDisposable
	{
		/// <summary>
		/// Метод составлеят запись журнала аудита на основе набора переданных событий для источника, которому они соотносятся
		/// </summary>
		/// <param name="sourceId">Id источника на котороый указыают собятия</param>
		/// <param name="sourceType">Тип модели что регистрирует событие</param>
		/// <param name="sessionId">Id сессии</param>
		/// <param name="events">Список событий</param>
		void CreateRecord(int sourceId, DomainModel sourceType,
			Guid sessionId, IEnumerable<BaseEventData> events);


		/// <summary>
		/// Создание записи журнала аудита
		/// </summary>
		/// <param name="sessionId">Id сессии</param>
		/// <param name="sourceName">Имя источника события</param>
		/// <param name="sourceIdentifier">Id источника события</param>
		/// <param name="sourceType">Тип доменной модели источника</param>
		/// <param name="eventType">Тип события</param>
		/// <param name="eventState">Статус события</param>
		/// <param name="participants">Список участников события</param> 
		void CreateRecord(Guid? sessionId, string sourceName, string sourceIdentifier, DomainModel? sourceType,
			AuditEventType eventType, AuditEventState eventState = AuditEventState.Success,
			IEnumerable<ParticipantAuditData> participants = null);


		/// <summary>
		/// Создание записи журнала аудита
		/// </summary>
		/// <param name="userLogin">логин пользователя-участника</param>
		/// <param name="sourceName">Имя источника события</param>
		/// <param name="sourceIdentifier">Id источника события</param>
		/// <param name="sourceType">Тип доменной модели источника</param>
		/// <param name="eventType">Тип события</param>
		/// <param name="eventState">Статус события</param>
		/// <param name="participants">Список участников события</param> 
		void CreateRecord(string userLogin, string sourceName, string sourceIdentifier, DomainModel? sourceType,
			AuditEventType eventType, AuditEventState eventState = AuditEventState.Success,
			IEnumerable<ParticipantAuditData> participants = null);


		/// <summary>
		/// Создать запись журнала аудита об блокировке сервера.
		/// </summary>
		/// <param name="blockOperationType">Тип блокировки.</param>
		/// <param name="dateTime">Время создания блокировки.</param>
		void CreateRecord(BlockOperationType blockOperationType, DateTime dateTime);
	}
}
