/*
 * Writes audit records to the journal repository from several kinds of input: batches of domain
 * events, single events with a session or a user login, and block operations. Each public
 * CreateRecord catches and logs exceptions under the AuditLogging category, so an auditing failure
 * does not reach the caller. The batch and session paths both end in the login-based overload,
 * which stamps the record with the current local time. Dispose releases only the journal
 * repository and leaves the session manager to its owner.
 */
using System;
using System.Collections.Generic;
using Unity;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;
using ServiceLocator = Lantevan.WinNcc.ServiceLocation.ServiceLocator;
namespace Lantevan.WinNcc.Journals.AuditLogging
{
    /// <summary>
    /// Логирует аудит
    /// </summary>
    public class AuditEventsLogger : IAuditEventsLogger, IDisposable
    {
        /// <summary>
        /// This manager is created here and turns domain events and block operations into
        /// AuditActionData.
        /// </summary>
        private readonly AuditEventsManager manager = new AuditEventsManager();
        private readonly IJournalRepository journalRepository;
        private readonly IUserSessionManager sessionManager;
        public AuditEventsLogger(IUserSessionManager sessionManager, IJournalRepository journalRepository)
        {
            this.sessionManager = sessionManager;
            this.journalRepository = journalRepository;
        }
        public void CreateRecord(int sourceId, DomainModel sourceType, Guid sessionId, IEnumerable<BaseEventData> events)
        {
            try
            {
                // A failure while building the list aborts the whole batch. A failure writing one
                // record is caught inside the called overload, so the later records are still
                // written.
                List<AuditActionData> records = GetRecords(sourceId, sourceType, sessionId, events);
                foreach (AuditActionData record in records)
                {
                    CreateRecord(sessionId, record);
                }
            }
            catch(Exception exc)
            {
                WinNccLogger.WriteError(exc, "AuditLogging");
            }
        }
        public void CreateRecord(
            Guid? sessionId, 
            string sourceName, 
            string sourceIdentifier, 
            DomainModel? sourceType,
            AuditEventType eventType, 
            AuditEventState eventState = AuditEventState.Success, 
            IEnumerable<ParticipantAuditData> participants = null)
        {
            try
            {
                // For events in the SystemConfigurationRecover group the source name is stored as
                // the user. Otherwise the session's login is looked up, and with no session the
                // login stays empty.
                string userLogin = string.Empty;
                if (IsEventGroupContainsEventType(AuditEventGroup.SystemConfigurationRecover, eventType))
                {
                    userLogin = sourceName;
                }
                else if (sessionId.HasValue)
                {
                    userLogin = sessionManager.GetUserLoginBySession(sessionId.Value);
                }
                CreateRecord(userLogin, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
            catch(Exception exc)
            {
                WinNccLogger.WriteError(exc, "AuditLogging");
            }
        }
        public void CreateRecord(
            string userLogin, 
            string sourceName, 
            string sourceIdentifier, 
            DomainModel? sourceType,
            AuditEventType eventType, 
            AuditEventState eventState = AuditEventState.Success,
            IEnumerable<ParticipantAuditData> participants = null)
        {
            try
            {
                // DateTime.Now stamps the record with local time, unlike the block-operation
                // overload, which stores the time it is given.
                journalRepository.CreateActionRecord(userLogin, sourceName, sourceIdentifier, sourceType, eventType, eventState, DateTime.Now, participants);
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "AuditLogging");
            }
        }
        public void CreateRecord(BlockOperationType blockOperationType, DateTime dateTime)
        {
            try
            {
                // A block operation that the manager does not map returns null and produces no
                // record.
                AuditActionData auditAction = manager.GetActionRecord(blockOperationType);
                if (auditAction == null)
                {
                    return;
                }
                // The user recorded is the SystemEventName resource text, and no participants are
                // passed.
                journalRepository.CreateActionRecord(
                    AuditEventsLoggerConsts.SystemEventName,
                    auditAction.SourceName,
                    auditAction.SourceIdentifier,
                    auditAction.SourceType,
                    auditAction.EventType,
                    auditAction.EventState,
                    dateTime);
            }
            catch (Exception exc)
            {
                WinNccLogger.WriteError(exc, "AuditLogging");
            }
        }
        public void Dispose()
        {
            if (journalRepository != null)
            {
                journalRepository.Dispose();
            }
        }
        private void CreateRecord(Guid sessionId, AuditActionData record)
        {
            // A Guid converts implicitly to Guid? but not to string, so this call binds to the
            // session overload and gets its login lookup and error handling.
            CreateRecord(sessionId, record.SourceName, record.SourceIdentifier, record.SourceType, record.EventType, 
                record.EventState, record.Participants);
        }
        private List<AuditActionData> GetRecords(int sourceId, DomainModel sourceType, Guid sessionId, IEnumerable<BaseEventData> events)
        {
            // The repository is resolved for this batch only and is disposed once the manager has
            // returned its fully built list.
            using (IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                return manager.GetActionRecord(sourceId, sourceType, sessionId, events, repository);
            }
        }
        private bool IsEventGroupContainsEventType(AuditEventGroup auditEventGroup, AuditEventType eventType)
        {
            var group = JournalHelper.GetAuditEventGroup(eventType);
            // GetAuditEventGroup may return no group, and in that case the event belongs to no
            // group and the result is false.
            return group.HasValue && group == auditEventGroup;
        }
    }
}
