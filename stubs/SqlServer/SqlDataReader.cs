// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlDataReader over Npgsql's reader. A procedure's refcursors (its several result sets)
// are fetched one after another (FETCH ALL), so NextResult moves to the next one.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using Npgsql;

namespace Stubs.SqlServer
{
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly SqlConnection connection;
        private readonly NpgsqlCommand command;
        private readonly NpgsqlTransaction own;
        private readonly bool closeConnection;
        private readonly Queue<string> cursors = new Queue<string>();
        private DbDataReader inner;
        private bool closed;

        internal SqlDataReader(SqlConnection connection, NpgsqlCommand command, DbDataReader inner, NpgsqlTransaction own, bool closeConnection)
        {
            this.connection = connection;
            this.command = command;
            this.inner = inner;
            this.own = own;
            this.closeConnection = closeConnection;
            if (inner.FieldCount == 1 && inner.GetDataTypeName(0) == "refcursor")
            {
                try
                {
                    while (SqlCommand.Guard(() => inner.Read()))
                        if (!inner.IsDBNull(0)) cursors.Enqueue(inner.GetString(0));
                    inner.Dispose();
                    this.inner = cursors.Count > 0 ? Fetch() : new DataTable().CreateDataReader();
                }
                catch
                {
                    Close();
                    throw;
                }
            }
        }

        private DbDataReader Fetch()
        {
            string name = cursors.Dequeue();
            var fetch = new NpgsqlCommand("FETCH ALL IN \"" + name.Replace("\"", "\"\"") + "\"", connection.Inner, own ?? connection.CurrentTransaction?.Inner)
            {
                CommandTimeout = command.CommandTimeout
            };
            return SqlCommand.Guard(() => fetch.ExecuteReader());
        }

        public override int Depth
        {
            get { return inner.Depth; }
        }

        public override int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public override bool HasRows
        {
            get { return inner.HasRows; }
        }

        public override bool IsClosed
        {
            get { return closed; }
        }

        public override int RecordsAffected
        {
            get { return inner.RecordsAffected; }
        }

        public override object this[int ordinal]
        {
            get { return inner[ordinal]; }
        }

        public override object this[string name]
        {
            get { return inner[name]; }
        }

        public override bool Read()
        {
            return SqlCommand.Guard(() => inner.Read());
        }

        public override bool NextResult()
        {
            if (cursors.Count > 0)
            {
                inner.Dispose();
                inner = Fetch();
                return true;
            }

            return SqlCommand.Guard(() => inner.NextResult());
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            try
            {
                inner.Dispose();
                if (own != null && !own.IsCompleted) SqlCommand.Guard(() => { own.Commit(); return 0; });
            }
            finally
            {
                command.Dispose();
                if (closeConnection) connection.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) Close();
            base.Dispose(disposing);
        }

        public override DataTable GetSchemaTable()
        {
            return inner.GetSchemaTable();
        }

        public override bool GetBoolean(int ordinal) => inner.GetBoolean(ordinal);

        public override byte GetByte(int ordinal) => inner.GetByte(ordinal);

        public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => inner.GetBytes(ordinal, dataOffset, buffer, bufferOffset, length);

        public override char GetChar(int ordinal) => inner.GetChar(ordinal);

        public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => inner.GetChars(ordinal, dataOffset, buffer, bufferOffset, length);

        public override string GetDataTypeName(int ordinal) => inner.GetDataTypeName(ordinal);

        public override DateTime GetDateTime(int ordinal) => inner.GetDateTime(ordinal);

        public override decimal GetDecimal(int ordinal) => inner.GetDecimal(ordinal);

        public override double GetDouble(int ordinal) => inner.GetDouble(ordinal);

        public override IEnumerator GetEnumerator() => new DbEnumerator(this);

        public override Type GetFieldType(int ordinal) => inner.GetFieldType(ordinal);

        public override float GetFloat(int ordinal) => inner.GetFloat(ordinal);

        public override Guid GetGuid(int ordinal) => inner.GetGuid(ordinal);

        public override short GetInt16(int ordinal) => inner.GetInt16(ordinal);

        public override int GetInt32(int ordinal) => inner.GetInt32(ordinal);

        public override long GetInt64(int ordinal) => inner.GetInt64(ordinal);

        public override string GetName(int ordinal) => inner.GetName(ordinal);

        public override int GetOrdinal(string name) => inner.GetOrdinal(name);

        public override string GetString(int ordinal) => inner.GetString(ordinal);

        public override object GetValue(int ordinal) => inner.GetValue(ordinal);

        public override int GetValues(object[] values) => inner.GetValues(values);

        public override bool IsDBNull(int ordinal) => inner.IsDBNull(ordinal);
    }
}
