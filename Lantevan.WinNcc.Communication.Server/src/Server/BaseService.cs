/*
 * Base for server services that resolves shared dependencies, works out the caller's session id,
 * writes audit records under that id, and sets or clears complex blocks. The session id is read
 * from the incoming message headers. When no header id is present, an id stored earlier on the
 * instance is used instead, so work done outside a request can still be attributed.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Interfaces;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServerAuthentication;
using Lantevan.WinNcc.ServiceLocation;

using Unity;

namespace Lantevan.WinNcc.Server
{
    public abstract class BaseService
    {
        #region Фields

        protected static ILicenseContainer licenseContainer;

        protected static IServerStateService serverStateService;

        protected static IUserSessionManager sessionManager;

        /// <summary>
        /// Per-instance fallback session id; it is null until StorePersistedSessionId is called and
        /// again after ClearPersistedSessionId.
        /// </summary>
        private Guid? persistedSessionId;

        #endregion

        #region Constructors

        public BaseService()
        {
            // These fields are static, so every new instance reassigns them and all instances
            // share whatever was resolved last.
            serverStateService = ServiceLocator.Current.Resolve<IServerStateService>();
            licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            sessionManager = ServiceLocator.Current.Resolve<IUserSessionManager>();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Получает локальный идентификатор сессии
        /// </summary>
        public Guid PersistedSessionId
        {
            get
            {
                // A non-empty header id wins: header Y gives Y, an empty header with stored X
                // gives X, and with neither the result is Guid.Empty.
                Guid? restoredSessionId = GetPersistedSessionId();
                Guid currentSessionId = this.SessionId;
                if (currentSessionId != Guid.Empty)
                    restoredSessionId = null;

                return restoredSessionId ?? currentSessionId;
            }
        }

        /// <summary>
        /// Получает идентификатор сессии
        /// </summary>
        public Guid SessionId
        {
            get
            {
                var context = OperationContext.Current;

                // Outside a WCF operation there is no context, so Guid.Empty is returned without
                // reading any headers.
                if (context == null)
                {
                    return Guid.Empty;
                }

                try
                {
                    // GetHeader throws when the SessionId header in the lantevan namespace is
                    // missing or unreadable, and that case is treated as no session.
                    return context.IncomingMessageHeaders.GetHeader<Guid>("SessionId", "lantevan");
                }
                catch (Exception)
                {
                    return Guid.Empty;
                }
            }
        }

        #endregion

        public void LogAuditAction(string sourceName, string sourceIdentifier, AuditEventType eventType,
            AuditEventState eventState = AuditEventState.Success, IEnumerable<ParticipantAuditData> participants = null, 
            DomainModel sourceType = DomainModel.None)
        {
            using (var logger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                // Uses the same selection rule as PersistedSessionId; the logger is resolved for
                // each call and disposed after writing one record.
                Guid? restoredSessionId = GetPersistedSessionId();
                Guid currentSessionId = this.SessionId;
                if (currentSessionId != Guid.Empty)
                    restoredSessionId = null;

                logger.CreateRecord(restoredSessionId ?? currentSessionId, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
        }

        public void ReleaseComplexBlock()
        {
            // Clears the block through the shared static service without checking which session
            // set it.
            serverStateService.ClearComplexBlock();
        }

        public bool SetComplexBlock(Guid requestId, InternalLockState lockState, bool shouldNotifyClient = true, int timeOut = 5000)
        {
            // The block is tagged with the live header SessionId rather than the stored fallback,
            // so outside a request it carries Guid.Empty.
            return serverStateService.EnableComplexBlock(
                Communication.Server.Properties.Resources.OperationTimeoutExceedOperationWillBeCanceled,
                SessionId,
                requestId,
                lockState,
                shouldNotifyClient,
                timeOut);
        }

        #region Class private/protected methods


        protected void ClearPersistedSessionId()
        {
            this.persistedSessionId = null;
        }

        protected Guid? GetPersistedSessionId()
        {
            return this.persistedSessionId;
        }

        protected void StorePersistedSessionId(Guid sessionId)
        {
            this.persistedSessionId = sessionId;
        }

        #endregion Class private/protected methods
    }
}
