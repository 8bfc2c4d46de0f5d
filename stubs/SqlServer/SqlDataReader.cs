// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlDataReader over Npgsql's reader (or over the fetched result sets of a procedure's refcursors).
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace Stubs.SqlServer
{
    public sealed class SqlDataReader : DbDataReader
    {
        private readonly SqlConnection connection;
        private readonly IDisposable command;
        private readonly bool closeConnection;
        private readonly DbDataReader inner;
        private bool closed;

        internal SqlDataReader(SqlConnection connection, IDisposable command, DbDataReader inner, bool closeConnection)
        {
            this.connection = connection;
            this.command = command;
            this.inner = inner;
            this.closeConnection = closeConnection;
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
            return SqlCommand.Guard(() => inner.NextResult());
        }

        public override void Close()
        {
            if (closed) return;
            closed = true;
            try
            {
                inner.Dispose();
            }
            finally
            {
                // SqlClient's reader leaves its command undisposed; this one disposes it on Close.
                command?.Dispose();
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

        /// <summary>
        /// Type names, field types and the schema table all come from Npgsql, so they are
        /// PostgreSQL's (e.g. integer, text), not SQL Server's.
        /// </summary>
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
