// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlCommand. Every command's text goes through TSqlTranslator; procedure calls run as
// "select * from schema.proc(...)" (see DATABASE.md).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Npgsql;

namespace Stubs.SqlServer
{
    public sealed class SqlCommand : DbCommand, ICloneable
    {
        private string commandText = string.Empty;
        private SqlConnection connection;
        private NpgsqlCommand running;

        public SqlCommand()
        {
        }

        public SqlCommand(string cmdText)
        {
            CommandText = cmdText;
        }

        public SqlCommand(string cmdText, SqlConnection connection)
            : this(cmdText)
        {
            Connection = connection;
        }

        public SqlCommand(string cmdText, SqlConnection connection, SqlTransaction transaction)
            : this(cmdText, connection)
        {
            Transaction = transaction;
        }

        public override string CommandText
        {
            get { return commandText; }
            set { commandText = value ?? string.Empty; }
        }

        public override int CommandTimeout { get; set; } = 30;

        public override CommandType CommandType { get; set; } = CommandType.Text;

        /// <summary>
        /// Starts false here, whereas SqlClient's SqlCommand starts with DesignTimeVisible true.
        /// </summary>
        public override bool DesignTimeVisible { get; set; }

        /// <summary>
        /// Starts as None here, whereas SqlClient's SqlCommand starts with UpdateRowSource.Both.
        /// </summary>
        public override UpdateRowSource UpdatedRowSource { get; set; }

        public new SqlConnection Connection
        {
            get { return connection; }
            set { connection = value; }
        }

        public new SqlTransaction Transaction { get; set; }

        public new SqlParameterCollection Parameters { get; } = new SqlParameterCollection();

        protected override DbConnection DbConnection
        {
            get { return connection; }
            set { connection = (SqlConnection)value; }
        }

        protected override DbParameterCollection DbParameterCollection
        {
            get { return Parameters; }
        }

        protected override DbTransaction DbTransaction
        {
            get { return Transaction; }
            set { Transaction = (SqlTransaction)value; }
        }

        public new SqlParameter CreateParameter()
        {
            return new SqlParameter();
        }

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        public override void Cancel()
        {
            running?.Cancel();
        }

        /// <summary>
        /// Does nothing, unlike SqlClient, which prepares the statement on the server.
        /// </summary>
        public override void Prepare()
        {
        }

        public object Clone()
        {
            // The copy shares this command's parameter objects, unlike SqlClient's Clone, which
            // adds a clone of each parameter.
            var copy = new SqlCommand(commandText, connection, Transaction) { CommandTimeout = CommandTimeout, CommandType = CommandType };
            foreach (var p in Parameters.Items) copy.Parameters.Add(p);
            return copy;
        }

        public new SqlDataReader ExecuteReader()
        {
            return ExecuteReader(CommandBehavior.Default);
        }

        public new SqlDataReader ExecuteReader(CommandBehavior behavior)
        {
            return Run(Translate(), behavior);
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            return ExecuteReader(behavior);
        }

        /// <summary>A procedure call returns the integer its function returns (the rows it changed, as SQL Server
        /// reported them), or -1; other statements return the rows they changed.</summary>
        public override int ExecuteNonQuery()
        {
            var sql = Translate();
            if (!sql.IsProcedureCall)
            {
                using (var cmd = Build(sql, null))
                {
                    return Guard(() => cmd.ExecuteNonQuery());
                }
            }

            using (var reader = Run(sql, CommandBehavior.Default))
            {
                int result = -1;
                if (reader.Read())
                {
                    TakeResults(reader);
                    object value = reader.FieldCount == 1 ? reader.GetValue(0) : null;
                    if ((value is int || value is short || value is long) && !reader.Read()) result = Convert.ToInt32(value);
                }

                return result;
            }
        }

        public override object ExecuteScalar()
        {
            using (var reader = Run(Translate(), CommandBehavior.Default))
            {
                if (!reader.Read()) return null;
                TakeResults(reader);
                return reader.GetValue(0);
            }
        }

        /// <summary>ReturnValue takes the function's (first) result; Output parameters the column of their name.</summary>
        private void TakeResults(SqlDataReader reader)
        {
            foreach (var p in Parameters.Items)
            {
                if (p.Direction == ParameterDirection.ReturnValue)
                {
                    p.Value = reader.GetValue(0);
                }
                else if (p.Direction == ParameterDirection.Output || p.Direction == ParameterDirection.InputOutput)
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        if (string.Equals(reader.GetName(i), p.BareName, StringComparison.OrdinalIgnoreCase)) p.Value = reader.GetValue(i);
                }
            }
        }

        private TranslatedSql Translate()
        {
            bool proc = CommandType == CommandType.StoredProcedure;
            var names = Parameters.Items
                .Where(p => p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput)
                .Select(p => p.BareName)
                .ToList();
            var sql = TSqlTranslator.Translate(commandText, proc, names);
            if (!proc && sql.IsProcedureCall && sql.ParameterNames.Count == 0 && names.Count > 0 && IsBareName(commandText))
            {
                // A procedure's bare name sent as text with parameters: called with them, as a stored procedure.
                sql = TSqlTranslator.Translate(commandText, true, names);
            }

            return sql;
        }

        private static bool IsBareName(string text)
        {
            return text.Trim().All(c => char.IsLetterOrDigit(c) || c == '_' || c == '.' || c == '[' || c == ']');
        }

        private SqlDataReader Run(TranslatedSql sql, CommandBehavior behavior)
        {
            if (connection == null) throw new InvalidOperationException("ExecuteReader: Connection property has not been initialized.");
            bool closeConnection = (behavior & CommandBehavior.CloseConnection) != 0;
            if (sql.IsProcedureCall && ReturnsCursors(sql))
            {
                return RunCursors(sql, closeConnection);
            }

            var cmd = Build(sql, null);
            try
            {
                var inner = Guard(() => cmd.ExecuteReader(behavior & ~CommandBehavior.CloseConnection));
                return new SqlDataReader(connection, cmd, inner, closeConnection);
            }
            catch
            {
                cmd.Dispose();
                throw;
            }
        }

        private static readonly ConcurrentDictionary<string, bool> CursorProcedures = new ConcurrentDictionary<string, bool>();

        /// <summary>Whether the called function returns refcursors (a procedure with several result sets).</summary>
        private bool ReturnsCursors(TranslatedSql sql)
        {
            string key = connection.Inner.ConnectionString + "|" + sql.ProcedureSchema + "." + sql.ProcedureName;
            return CursorProcedures.GetOrAdd(key, k =>
            {
                using (var cmd = new NpgsqlCommand(
                    "select coalesce(bool_or(p.prorettype = 'refcursor'::regtype), false) from pg_proc p join pg_namespace n on n.oid = p.pronamespace "
                    + "where p.proname = @name and (n.nspname = @schema or (@schema = '' and n.nspname = any (current_schemas(false))))",
                    connection.Inner, connection.CurrentTransaction?.Inner))
                {
                    cmd.Parameters.AddWithValue("name", sql.ProcedureName);
                    cmd.Parameters.AddWithValue("schema", sql.ProcedureSchema);
                    return (bool)Guard(() => cmd.ExecuteScalar());
                }
            });
        }

        /// <summary>Runs a function returning refcursors inside a transaction (cursors live only there; its own one
        /// when none is open), fetches each cursor (FETCH ALL) into a table, and reads the tables as successive results.</summary>
        private SqlDataReader RunCursors(TranslatedSql sql, bool closeConnection)
        {
            NpgsqlTransaction own = null;
            if (connection.CurrentTransaction == null && connection.EnlistedTransaction == null)
            {
                own = connection.Inner.BeginTransaction();
            }

            var tables = new List<DataTable>();
            try
            {
                var names = new List<string>();
                using (var cmd = Build(sql, own))
                using (var reader = Guard(() => cmd.ExecuteReader()))
                {
                    while (Guard(() => reader.Read()))
                        if (!reader.IsDBNull(0)) names.Add(reader.GetString(0));
                }

                foreach (var name in names)
                {
                    using (var fetch = new NpgsqlCommand("FETCH ALL IN \"" + name.Replace("\"", "\"\"") + "\"", connection.Inner, own ?? connection.CurrentTransaction?.Inner) { CommandTimeout = CommandTimeout })
                    using (var reader = Guard(() => fetch.ExecuteReader()))
                    {
                        var table = new DataTable();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            string column = reader.GetName(i);
                            while (table.Columns.Contains(column)) column += "_";
                            table.Columns.Add(column, reader.GetFieldType(i));
                        }

                        var values = new object[reader.FieldCount];
                        while (Guard(() => reader.Read()))
                        {
                            reader.GetValues(values);
                            table.Rows.Add(values);
                        }

                        tables.Add(table);
                    }
                }

                if (own != null) Guard(() => { own.Commit(); return 0; });
            }
            catch
            {
                if (own != null && !own.IsCompleted) own.Rollback();
                throw;
            }

            if (tables.Count == 0) tables.Add(new DataTable());
            return new SqlDataReader(connection, null, new DataTableReader(tables.ToArray()), closeConnection);
        }

        private NpgsqlCommand Build(TranslatedSql sql, NpgsqlTransaction own)
        {
            if (connection == null) throw new InvalidOperationException("Connection property has not been initialized.");
            if (connection.State != ConnectionState.Open) throw new InvalidOperationException("The connection is not open.");
            var tx = own ?? connection.CurrentTransaction?.Inner;
            var cmd = new NpgsqlCommand(sql.Text, connection.Inner, tx) { CommandTimeout = CommandTimeout };
            for (int k = 0; k < sql.ParameterNames.Count; k++)
            {
                int index = Parameters.IndexOf(sql.ParameterNames[k]);
                if (index < 0)
                {
                    throw SqlException.Create("Must declare the scalar variable \"@" + sql.ParameterNames[k] + "\".", 137);
                }

                cmd.Parameters.Add(Parameters[index].ToNpgsql("_p" + k));
            }

            running = cmd;
            return cmd;
        }

        internal static T Guard<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (Exception e) when (SqlException.Converts(e))
            {
                throw SqlException.From(e);
            }
        }
    }
}
