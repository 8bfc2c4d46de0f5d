// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlConnection (SqlClient's connection string mapped onto Npgsql's), SqlTransaction and SqlEnlistment
// (a connection opened inside an ambient System.Transactions transaction joins it as SqlClient's local enlistment does).
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Transactions;
using Npgsql;
using IsolationLevel = System.Data.IsolationLevel;

namespace Stubs.SqlServer
{
    public sealed class SqlConnection : DbConnection, ICloneable
    {
        private string connectionString = string.Empty;
        private string dataSource = string.Empty;
        private string database = string.Empty;
        private int timeout = 15;
        private readonly NpgsqlConnection own = new NpgsqlConnection();

        /// <summary>The ambient transaction's physical connection that this one uses while it is open (see SqlEnlistment).</summary>
        private SqlEnlistment.Link link;

        public SqlConnection()
        {
            // EF6 follows the connection through StateChange (EntityConnection checks the store connection state).
            own.StateChange += (sender, e) => OnStateChange(e);
        }

        public SqlConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        internal NpgsqlConnection Inner
        {
            get { return link != null ? link.Physical : own; }
        }

        /// <summary>The transaction begun on this connection and not yet ended.</summary>
        internal SqlTransaction CurrentTransaction { get; set; }

        /// <summary>The local transaction of the ambient transaction this connection joined, until that one ends.</summary>
        internal NpgsqlTransaction EnlistedTransaction
        {
            get { return link?.Transaction; }
        }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? string.Empty;
                own.ConnectionString = ToNpgsql(connectionString);
            }
        }

        public override int ConnectionTimeout
        {
            get { return timeout; }
        }

        public override string Database
        {
            get { return State == ConnectionState.Open ? Inner.Database : database; }
        }

        public override string DataSource
        {
            get { return dataSource; }
        }

        public override string ServerVersion
        {
            get { return Inner.ServerVersion; }
        }

        public override ConnectionState State
        {
            get { return link != null ? ConnectionState.Open : own.State; }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return SqlClientFactory.Instance; }
        }

        /// <summary>Inside an ambient transaction the connection joins it (SqlClient's auto-enlistment).</summary>
        public override void Open()
        {
            var transaction = System.Transactions.Transaction.Current;
            try
            {
                if (transaction == null || State != ConnectionState.Closed)
                {
                    Inner.Open();
                    return;
                }

                link = SqlEnlistment.Join(transaction, own.ConnectionString);
                OnStateChange(new StateChangeEventArgs(ConnectionState.Closed, ConnectionState.Open));
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }

        public override void Close()
        {
            CurrentTransaction = null;
            if (link != null)
            {
                link.Release();
                link = null;
                if (own.State == ConnectionState.Closed) OnStateChange(new StateChangeEventArgs(ConnectionState.Open, ConnectionState.Closed));
            }

            own.Close();
        }

        public override void ChangeDatabase(string databaseName)
        {
            Inner.ChangeDatabase(databaseName);
        }

        public new SqlTransaction BeginTransaction()
        {
            return BeginTransaction(IsolationLevel.ReadCommitted);
        }

        public new SqlTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return (SqlTransaction)BeginDbTransaction(isolationLevel);
        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
        {
            try
            {
                var inner = Inner.BeginTransaction(isolationLevel == IsolationLevel.Unspecified ? IsolationLevel.ReadCommitted : isolationLevel);
                CurrentTransaction = new SqlTransaction(this, inner);
                return CurrentTransaction;
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }

        public new SqlCommand CreateCommand()
        {
            return new SqlCommand { Connection = this };
        }

        protected override DbCommand CreateDbCommand()
        {
            return CreateCommand();
        }

        /// <summary>An open connection joins the transaction (its own session stays idle until Close); joining the one it is
        /// in, or none, changes nothing.</summary>
        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            if (transaction == null || State != ConnectionState.Open || (link != null && link.Serves(transaction))) return;
            link?.Release();
            link = SqlEnlistment.Join(transaction, own.ConnectionString);
        }

        public object Clone()
        {
            return new SqlConnection(connectionString);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CurrentTransaction = null;
                if (link != null) Close();
                own.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>Data Source (host[,port]), Initial Catalog, User ID, Password, Connect Timeout -> Npgsql's keys;
        /// SqlClient-only keys (MultipleActiveResultSets, Integrated Security, ...) are dropped.</summary>
        private string ToNpgsql(string sqlClient)
        {
            var source = new DbConnectionStringBuilder { ConnectionString = sqlClient };
            var target = new NpgsqlConnectionStringBuilder();
            foreach (string key in source.Keys)
            {
                string value = Convert.ToString(source[key], CultureInfo.InvariantCulture);
                switch (key.ToLowerInvariant().Replace(" ", string.Empty))
                {
                    case "datasource":
                    case "server":
                    case "address":
                    case "addr":
                    case "networkaddress":
                        dataSource = value;
                        string host = value.StartsWith("tcp:", StringComparison.OrdinalIgnoreCase) ? value.Substring(4) : value;
                        int comma = host.IndexOf(',');
                        if (comma >= 0)
                        {
                            target.Port = int.Parse(host.Substring(comma + 1).Trim(), CultureInfo.InvariantCulture);
                            host = host.Substring(0, comma);
                        }

                        int slash = host.IndexOf('\\');
                        if (slash >= 0) host = host.Substring(0, slash);
                        host = host.Trim();
                        target.Host = host == "." || host.Equals("(local)", StringComparison.OrdinalIgnoreCase) ? "localhost" : host;
                        break;
                    case "initialcatalog":
                    case "database":
                        database = value;
                        target.Database = value;
                        break;
                    case "userid":
                    case "uid":
                    case "user":
                        target.Username = value;
                        break;
                    case "password":
                    case "pwd":
                        target.Password = value;
                        break;
                    case "connecttimeout":
                    case "connectiontimeout":
                    case "timeout":
                        timeout = int.Parse(value, CultureInfo.InvariantCulture);
                        target.Timeout = Math.Min(timeout, 1024);
                        break;
                    case "pooling":
                        target.Pooling = bool.Parse(value);
                        break;
                    case "maxpoolsize":
                        target.MaxPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "minpoolsize":
                        target.MinPoolSize = int.Parse(value, CultureInfo.InvariantCulture);
                        break;
                    case "applicationname":
                        target.ApplicationName = value;
                        break;
                }
            }

            // The stand-in joins ambient transactions itself (SqlEnlistment), not through Npgsql's enlistment.
            target.Enlist = false;
            return target.ConnectionString;
        }
    }

    public sealed class SqlTransaction : DbTransaction
    {
        private readonly SqlConnection connection;

        internal SqlTransaction(SqlConnection connection, NpgsqlTransaction inner)
        {
            this.connection = connection;
            Inner = inner;
        }

        internal NpgsqlTransaction Inner { get; }

        public new SqlConnection Connection
        {
            get { return connection; }
        }

        public override IsolationLevel IsolationLevel
        {
            get { return Inner.IsolationLevel; }
        }

        protected override DbConnection DbConnection
        {
            get { return connection; }
        }

        public override void Commit()
        {
            End();
            try
            {
                Inner.Commit();
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }

        public override void Rollback()
        {
            End();
            try
            {
                Inner.Rollback();
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                End();
                Inner.Dispose();
            }

            base.Dispose(disposing);
        }

        private void End()
        {
            if (connection.CurrentTransaction == this) connection.CurrentTransaction = null;
        }
    }

    /// <summary>
    /// An ambient (System.Transactions) transaction's work on the database, as SqlClient's local (non-distributed)
    /// enlistment does it: one durable single-phase enlistment of the transaction; the SqlConnections opened inside it
    /// share a physical connection of the same connection string (one that no reader is busy on, else a new one), each
    /// physical connection with a local transaction at the transaction's isolation level. The local transactions commit
    /// when the transaction commits (after its volatile enlistments, NHibernate's flush among them, have prepared) and
    /// roll back when it aborts; a physical connection is closed when the transaction has ended and no SqlConnection uses it.
    /// </summary>
    internal sealed class SqlEnlistment : ISinglePhaseNotification
    {
        private static readonly Guid ResourceManagerId = new Guid("5d1c7a4e-8f0b-4b7e-9a3c-2e6f1b0d9c41");

        /// <summary>The transactions not yet ended, by their local identifier (clones of a transaction share it).</summary>
        private static readonly Dictionary<string, SqlEnlistment> Active = new Dictionary<string, SqlEnlistment>();

        private readonly string id;
        private readonly IsolationLevel isolationLevel;
        private readonly List<Link> links = new List<Link>();

        private SqlEnlistment(string id, System.Transactions.IsolationLevel isolationLevel)
        {
            this.id = id;
            // The two enums name the same levels.
            this.isolationLevel = (IsolationLevel)Enum.Parse(typeof(IsolationLevel), isolationLevel.ToString());
        }

        internal static Link Join(System.Transactions.Transaction transaction, string connectionString)
        {
            SqlEnlistment enlistment;
            string id = transaction.TransactionInformation.LocalIdentifier;
            lock (Active)
            {
                if (!Active.TryGetValue(id, out enlistment))
                {
                    enlistment = new SqlEnlistment(id, transaction.IsolationLevel);
                    transaction.EnlistDurable(ResourceManagerId, enlistment, EnlistmentOptions.None);
                    Active.Add(id, enlistment);
                }
            }

            lock (enlistment)
            {
                var link = enlistment.links.FirstOrDefault(l => l.Transaction != null && l.ConnectionString == connectionString && l.Physical.FullState == ConnectionState.Open);
                if (link == null)
                {
                    var physical = new NpgsqlConnection(connectionString);
                    physical.Open();
                    try
                    {
                        link = new Link(enlistment, physical, physical.BeginTransaction(enlistment.isolationLevel), connectionString);
                    }
                    catch
                    {
                        physical.Close();
                        throw;
                    }

                    enlistment.links.Add(link);
                }

                link.Users++;
                return link;
            }
        }

        public void Prepare(PreparingEnlistment preparingEnlistment)
        {
            preparingEnlistment.Prepared();
        }

        public void SinglePhaseCommit(SinglePhaseEnlistment singlePhaseEnlistment)
        {
            Exception failure = End(true);
            if (failure == null)
            {
                singlePhaseEnlistment.Committed();
            }
            else
            {
                singlePhaseEnlistment.Aborted(SqlException.Converts(failure) ? SqlException.From(failure) : failure);
            }
        }

        public void Commit(Enlistment enlistment)
        {
            End(true);
            enlistment.Done();
        }

        /// <summary>Mono's System.Transactions may call it more than once (and after the commit): only the first call acts.</summary>
        public void Rollback(Enlistment enlistment)
        {
            End(false);
            enlistment.Done();
        }

        public void InDoubt(Enlistment enlistment)
        {
            End(false);
            enlistment.Done();
        }

        /// <summary>Commits (or rolls back) every local transaction, rolling back the rest once one fails; the first failure.</summary>
        private Exception End(bool commit)
        {
            lock (Active)
            {
                Active.Remove(id);
            }

            Exception failure = null;
            lock (this)
            {
                foreach (var link in links.Where(l => l.Transaction != null))
                {
                    try
                    {
                        if (commit && failure == null) link.Transaction.Commit();
                        else link.Transaction.Rollback();
                    }
                    catch (Exception e)
                    {
                        failure = failure ?? e;
                    }
                    finally
                    {
                        link.Transaction = null;
                        if (link.Users == 0) link.Physical.Close();
                    }
                }
            }

            return failure;
        }

        /// <summary>A physical connection of the transaction and its local transaction (null once ended).</summary>
        internal sealed class Link
        {
            private readonly SqlEnlistment enlistment;

            internal Link(SqlEnlistment enlistment, NpgsqlConnection physical, NpgsqlTransaction transaction, string connectionString)
            {
                this.enlistment = enlistment;
                Physical = physical;
                Transaction = transaction;
                ConnectionString = connectionString;
            }

            internal NpgsqlConnection Physical { get; }

            internal NpgsqlTransaction Transaction { get; set; }

            internal string ConnectionString { get; }

            /// <summary>The SqlConnections open on it.</summary>
            internal int Users { get; set; }

            internal bool Serves(System.Transactions.Transaction transaction)
            {
                return Transaction != null && enlistment.id == transaction.TransactionInformation.LocalIdentifier;
            }

            internal void Release()
            {
                lock (enlistment)
                {
                    Users--;
                    if (Users == 0 && Transaction == null) Physical.Close();
                }
            }
        }
    }
}
