using System;
using System.Collections.Generic;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Аудируемое событие.
    /// </summary>
    public class LogAuditData
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса LogAuditData.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="sourceName">Имя источника.</param>
        /// <param name="sourceIdentifier">Описание идентификатора источника.</param>
        /// <param name="eventType">Тип события.</param>
        public LogAuditData(Guid sessionId, string sourceName, string sourceIdentifier, AuditEventType eventType)
        {
            this.SessionId = sessionId;
            this.SourceName = sourceName;
            this.SourceIdentifier = sourceIdentifier;
            this.EventType = eventType;
            // This overload always sets the source type to User and leaves Participants null.
            this.SourceType = DomainModel.User;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса LogAuditData.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="sourceName">Имя источника.</param>
        /// <param name="sourceIdentifier">Описание идентификатора источника.</param>
        /// <param name="eventType">Тип события.</param>
        /// <param name="participants">Коллекция участников.</param>
        /// <param name="sourceType">тип источник-идентификатор.</param>
        public LogAuditData(Guid sessionId, string sourceName, string sourceIdentifier, AuditEventType eventType, IEnumerable<ParticipantAuditData> participants, DomainModel sourceType)
        {
            this.SessionId = sessionId;
            this.SourceName = sourceName;
            this.SourceIdentifier = sourceIdentifier;
            this.EventType = eventType;
            // Participants is stored as given, without copying, so later changes to the sequence
            // remain visible.
            this.Participants = participants;
            this.SourceType = sourceType;
        }

        /// <summary>
        /// Получает тип события.
        /// </summary>
        public AuditEventType EventType { get; private set; }

        /// <summary>
        /// Получает или задает участников события.
        /// </summary>
        public IEnumerable<ParticipantAuditData> Participants { get; set; }

        /// <summary>
        /// Получает идентификатор сессии.
        /// </summary>
        public Guid SessionId { get; private set; }

        /// <summary>
        /// Получает описание идентификатора источника.
        /// </summary>
        public string SourceIdentifier { get; private set; }

        /// <summary>
        /// Получает имя источника.
        /// </summary>
        public string SourceName { get; private set; }

        /// <summary>
        /// Получает или задает тип источник-идентификатор.
        /// </summary>
        public DomainModel SourceType { get; set; }
    }
}
