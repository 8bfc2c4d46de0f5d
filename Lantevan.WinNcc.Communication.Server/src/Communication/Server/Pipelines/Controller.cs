using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Pipelines
{
    /// <summary>
    /// Базовый контроллер, получающий запросы и выполняющий их.
    /// </summary>
    public abstract class Controller
    {
        /// <summary>
        /// Запустить выполнение контроллера.
        /// </summary>
        /// <param name="sessionId"> Идентификатор сессии. </param>
        /// <param name="request"> Запрос. </param>
        public abstract void Execute(Guid sessionId, BaseRequest request);

        /// <summary>
        /// Получить тип объекта домена по сущности БД.
        /// </summary>
        /// <param name="entity"> Сущность БД. </param>
        /// <returns> Тип объекта домена. </returns>
        protected DomainModel GetDomainModel(EntityKeyObject entity)
        {
            // The domain model comes from the entity's real runtime type, not its static type, so
            // proxy or derived entity classes still map to the right domain model.
            return DomainModelMapper2.GetDomainModel(entity.GetRealType());
        }

        /// <summary>
        /// Получить данные аудита для связей узла или пользователя с другими узлами и пользователями.
        /// </summary>
        /// <typeparam name="TEntity">Тип объекта, связи которого изменялись.</typeparam>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="sourceId">Идентификатор объекта, связи которого изменялись.</param>
        /// <param name="participantIds">Идентификаторы связанных узлов и пользователей.</param>
        /// <param name="eventType">Тип события.</param>
        /// <returns>Данные для записи в аудит.</returns>
        protected LogAuditData GetLogAuditDataForNodeAndUserLinks<TEntity>(Guid sessionId, int sourceId, IList<int> participantIds, AuditEventType eventType)
            where TEntity : LinkableNetworkObject, IEntityWithInnerNetworkIdentifier
        {
            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var source = repository.GetById<TEntity>(sourceId);
                var participants = participantIds
                    .Select(id => repository.GetById<LinkableNetworkObject>(id))
                    .Where(x => x != null)
                    .Select(x => new ParticipantAuditData(
                        x.Name,
                        JournalHelper.GetIdentifier(x.NetworkNumber, ((IEntityWithInnerNetworkIdentifier)x).InnerNetworkIdentifier),
                        x.NetworkNumber,
                        this.GetDomainModel(x)))
                    .ToList();

                return new LogAuditData(
                    sessionId,
                    source.Name,
                    JournalHelper.GetIdentifier(source.NetworkNumber, source.InnerNetworkIdentifier),
                    eventType,
                    participants,
                    this.GetDomainModel(source));
            }
        }

        /// <summary>
        /// Логирует событие аудита как неуспешное.
        /// </summary>
        /// <param name="auditData"> Данные для записи в аудит. </param>
        protected void LogFaultAuditEvent(LogAuditData auditData)
        {
            // Only the state is forced to Fault here; every other field is copied from the audit
            // data unchanged.
            LogAuditAction(
                auditData.SessionId,
                auditData.SourceName,
                auditData.SourceIdentifier,
                auditData.EventType,
                AuditEventState.Fault,
                auditData.Participants,
                auditData.SourceType);
        }

        /// <summary>
        /// Логирует события аудита как неуспешные.
        /// </summary>
        /// <param name="logAuditDatas">Данные для записи в аудит.</param>
        protected void LogFaultAuditEvents(List<LogAuditData> logAuditDatas)
        {
            // Each item produces its own audit record, and an empty list writes nothing. A failure
            // partway through leaves the earlier records already written.
            foreach (var auditData in logAuditDatas)
            {
                this.LogAuditAction(
                    auditData.SessionId,
                    auditData.SourceName,
                    auditData.SourceIdentifier,
                    auditData.EventType,
                    AuditEventState.Fault,
                    auditData.Participants,
                    auditData.SourceType);
            }
        }

        /// <summary>
        /// Логирует событие аудита как успешное.
        /// </summary>
        /// <param name="auditData"> Данные для записи в аудит. </param>
        protected void LogSuccsessAuditEvent(LogAuditData auditData)
        {
            // This is the same as the fault variant except that the state is Success. Keep the two
            // in step if LogAuditData gains fields.
            LogAuditAction(
                auditData.SessionId,
                auditData.SourceName,
                auditData.SourceIdentifier,
                auditData.EventType,
                AuditEventState.Success,
                auditData.Participants,
                auditData.SourceType);
        }

        /// <summary>
        /// Логирует события аудита как успешные.
        /// </summary>
        /// <param name="logAuditDatas">Данные для записи в аудит.</param>
        protected void LogSuccsessAuditEvents(List<LogAuditData> logAuditDatas)
        {
            // One audit record is written per item in list order, and an empty list writes
            // nothing.
            foreach (var auditData in logAuditDatas)
            {
                this.LogAuditAction(
                    auditData.SessionId,
                    auditData.SourceName,
                    auditData.SourceIdentifier,
                    auditData.EventType,
                    AuditEventState.Success,
                    auditData.Participants,
                    auditData.SourceType);
            }
        }

        /// <summary>
        /// Записать событие аудита.
        /// </summary>
        /// <param name="sessionId">Идентификатор сессии.</param>
        /// <param name="sourceName">Строка идентификации субъекта события.</param>
        /// <param name="sourceIdentifier">Строка идентификации субъекта события.</param>
        /// <param name="eventType">Тип события.</param>
        /// <param name="eventState">Состояние события.</param>
        /// <param name="participants">Участники события.</param>
        /// <param name="sourceType">Модель домена, к которой относится событие.</param>
        private void LogAuditAction(
            Guid sessionId,
            string sourceName,
            string sourceIdentifier,
            AuditEventType eventType,
            AuditEventState eventState = AuditEventState.Success,
            IEnumerable<ParticipantAuditData> participants = null,
            DomainModel sourceType = DomainModel.Network)
        {
            // A fresh logger is resolved and disposed for every record, so no logger instance is
            // shared between calls or threads here.
            using (var auditLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                // Callers that pass no participants or source type get null participants and the
                // Network domain model from the parameter defaults.
                auditLogger.CreateRecord(sessionId, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
        }
    }
}
