using System.Data;
using NHibernate;

namespace Lantevan.WinNcc.Edm.NHibernate.Utils
{
    /// <summary>
    /// Сессия, связанная с созданием транзакции.
    /// </summary>
    public sealed class TransactionalSessionScope : SessionScope
    {
        private readonly ITransaction transaction;

        /// <summary>
        /// Инициализация экземпляра класса <see cref="TransactionalSessionScope"/>.
        /// </summary>
        /// <param name="session">Сессия NHibernate.</param>
        /// <param name="isolationLevel">Изоляция транзакции.</param>
        public TransactionalSessionScope(ISession session, IsolationLevel isolationLevel = IsolationLevel.ReadCommitted)
            : base(session)
        {
            // The transaction opens as soon as the scope is built and uses ReadCommitted unless
            // told otherwise.
            transaction = SessionFactory.Current.BeginTransaction(isolationLevel);
        }

        /// <summary>
        /// Фиксировать транзакцию.
        /// </summary>
        public void Complete()
        {
            // This is the only place that commits; a scope left without calling Complete disposes
            // the transaction uncommitted.
            transaction.Commit();
        }

        protected override void SessionDisposing()
        {
            // This disposes the transaction whether or not Complete ran.
            transaction.Dispose();
        }
    }
}
