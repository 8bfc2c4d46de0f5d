// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlConnection (SqlClient's connection string mapped onto Npgsql's) and SqlTransaction.
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Npgsql;

namespace Stubs.SqlServer
{
    public sealed class SqlConnection : DbConnection, ICloneable
    {
        private string connectionString = string.Empty;
        private string dataSource = string.Empty;
        private string database = string.Empty;
        private int timeout = 15;

        public SqlConnection()
        {
            Inner = new NpgsqlConnection();
        }

        public SqlConnection(string connectionString)
            : this()
        {
            ConnectionString = connectionString;
        }

        internal NpgsqlConnection Inner { get; }

        /// <summary>The transaction begun on this connection and not yet ended.</summary>
        internal SqlTransaction CurrentTransaction { get; set; }

        public override string ConnectionString
        {
            get { return connectionString; }
            set
            {
                connectionString = value ?? string.Empty;
                Inner.ConnectionString = ToNpgsql(connectionString);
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
            get { return Inner.State; }
        }

        protected override DbProviderFactory DbProviderFactory
        {
            get { return SqlClientFactory.Instance; }
        }

        public override void Open()
        {
            try
            {
                Inner.Open();
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }

        public override void Close()
        {
            CurrentTransaction = null;
            Inner.Close();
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

        public override void EnlistTransaction(System.Transactions.Transaction transaction)
        {
            Inner.EnlistTransaction(transaction);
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
                Inner.Dispose();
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
}
