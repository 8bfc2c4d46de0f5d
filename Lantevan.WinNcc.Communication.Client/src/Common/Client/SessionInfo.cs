/*
 * Holds the identifiers MessageInspector sends with each request: a client id generated once when
 * the type initializes, and a server id that stays empty until login passes its result to
 * SetServerSessionId.
 */
using System;
using Common.Client;

namespace Lantevan.WinNcc.Common.Client
{
    public class SessionInfo
    {
        public static readonly SessionInfo Current = new SessionInfo();
        private static readonly Guid sessionId = Guid.NewGuid();

        private SessionInfo()
        {
            ServerSessionId = Guid.Empty;
        }
        
        public Guid ServerSessionId { get; private set; }

        public Guid SessionId
        {
            get { return SessionInfo.sessionId; }
        }

        public void SetServerSessionId(Guid serverSessionId)
        {
            ServerSessionId = serverSessionId;
        }
    }
}
