/*
 * Wraps an NHibernate session so that disposing the scope unbinds it from the current session
 * context, runs a virtual hook, then disposes the session.
 */
namespace Lantevan.WinNcc.Edm.NHibernate.Utils
{
    using System;
    using global::NHibernate;
    using global::NHibernate.Context;

    public class SessionScope : IDisposable
    {
        private ISession session;

        public SessionScope(ISession session)
        {
            if (session == null)
            {
                throw new ArgumentNullException("session");
            }

            this.session = session;
        }

        public void Dispose()
        {
            CurrentSessionContext.Unbind(session.SessionFactory);
            // The hook runs after unbinding but before disposal, so overrides can still use the
            // session.
            SessionDisposing();
            session.Dispose();
            session = null;
        }

        protected virtual void SessionDisposing()
        {
        }
    }
}
