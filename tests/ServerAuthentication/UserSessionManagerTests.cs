namespace Lantevan.WinNcc.Tests.ServerAuthentication
{
    using System;
    using Lantevan.WinNcc.ServerAuthentication;
    using Xunit;

    public class UserSessionManagerTests
    {
        [Fact]
        public void OpensChecksAndClosesAUserSession()
        {
            var manager = new UserSessionManager();
            var sessionId = Guid.NewGuid();

            Assert.True(manager.TryAddUserSession("admin", sessionId));
            // A login holds one session at a time: a second add for the same login is refused, and
            // the first session id stays valid.
            Assert.False(manager.TryAddUserSession("admin", Guid.NewGuid()));
            Assert.True(manager.SessionExists(sessionId));
            Assert.Equal("admin", manager.GetUserLoginBySession(sessionId));

            manager.RemoveUsersSession(sessionId);

            Assert.False(manager.IsUserLoggedIn("admin"));
            Assert.Null(manager.GetUserLoginBySession(sessionId));
        }

        [Fact]
        public void NamesTheSystemSessionsFromItsResources()
        {
            var manager = new UserSessionManager();

            // The reserved system session ids resolve to fixed names from resources, with no
            // TryAddUserSession call before.
            Assert.Equal("RegPoint", manager.GetUserLoginBySession(UserSessionManager.RegPointSession));
            Assert.Equal("Системное событие", manager.GetUserLoginBySession(UserSessionManager.AutoUpdateDictionariesSession));
        }
    }
}
