using System;
using System.ServiceModel;

namespace Lantevan.WinNcc.ServerAuthentication
{
    /// <summary>
    /// The login of the caller of the current WCF operation.
    /// </summary>
    public static class CallerLogin
    {
        private static readonly bool IsMono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Returns the WCF user name of the caller's security context (null without one); on Mono, whose bindings have
        /// security None and where reading the context throws, the login of the caller's session, given by its
        /// SessionId header, or null without one.
        /// </summary>
        public static string GetCallerLogin(this IUserSessionManager sessionManager)
        {
            var context = OperationContext.Current;
            if (!IsMono)
            {
                var security = context.ServiceSecurityContext;
                return security == null ? null : security.PrimaryIdentity.Name;
            }

            var index = context.IncomingMessageHeaders.FindHeader("SessionId", "lantevan");
            return index < 0 ? null : sessionManager.GetUserLoginBySession(context.IncomingMessageHeaders.GetHeader<Guid>(index));
        }
    }
}
