namespace Lantevan.WinNcc.Tests.ServerAuthentication
{
    using System;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.ServerAuthentication;
    using Xunit;

    public class SecurityUserProcessorTests
    {
        [Fact]
        public void ValidatesAClientSessionAgainstTheServerSession()
        {
            var manager = new UserSessionManager();
            var processor = new SecurityUserProcessor(manager);
            var sessionId = Guid.NewGuid();
            manager.TryAddUserSession("admin", sessionId);

            // A client session passes only if it exists and belongs to the given login. An unknown
            // id and another login's session both give UsersSessionInvalid.
            Assert.Equal(AuthenticationResult.AuthenticationSucceeded, processor.ValidateSystemUserSession(sessionId, manager.GetServerSessionId(), "admin"));
            Assert.Equal(AuthenticationResult.UsersSessionInvalid, processor.ValidateSystemUserSession(Guid.NewGuid(), manager.GetServerSessionId(), "admin"));
            var otherSessionId = Guid.NewGuid();
            manager.TryAddUserSession("operator", otherSessionId);
            Assert.Equal(AuthenticationResult.UsersSessionInvalid, processor.ValidateSystemUserSession(otherSessionId, manager.GetServerSessionId(), "admin"));
        }

        [Fact]
        public void ServerRestartDropsTheUsersSession()
        {
            var manager = new UserSessionManager();
            var processor = new SecurityUserProcessor(manager);
            var sessionId = Guid.NewGuid();
            manager.TryAddUserSession("admin", sessionId);

            // A server session id other than the manager's current one gives ServerSessionAbort,
            // and the user's stored session is removed as well.
            Assert.Equal(AuthenticationResult.ServerSessionAbort, processor.ValidateSystemUserSession(sessionId, Guid.NewGuid(), "admin"));
            Assert.False(manager.IsUserLoggedIn("admin"));
        }
    }
}
