/*
 * Wraps a data reader together with the command that produced it, and forwards every data-access
 * member to the inner reader through the Reader property. After Dispose both fields are null, so
 * any forwarded call throws ObjectDisposedException. Close and IsClosed read the field directly
 * instead, so they keep working on a disposed wrapper. Close leaves the command alive, while
 * Dispose tears down the reader and then the command.
 */
using System;
using System.Data;

namespace Dapper
{ // note: not intended to be used outside of dapper

    // WrappedReader gives us a way of intercepting Dispose(), so that the
    // command is disposed together with the reader.
    internal class WrappedReader : IWrappedDataReader
    {
        /// <summary>
        /// Inner reader; null means the wrapper has been disposed, and Reader checks for that.
        /// </summary>
        private IDataReader reader;
        /// <summary>
        /// Command owned by this wrapper, released only in Dispose.
        /// </summary>
        private IDbCommand cmd;

        public IDataReader Reader
        {
            // The field is read once into a local so the null check and the returned value are the
            // same reference. The exception is named after the runtime type.
            get {var tmp = reader; if (tmp == null) throw new ObjectDisposedException(GetType().Name); return tmp; }
        }

        IDbCommand IWrappedDataReader.Command
        {
            // Same disposed guard as Reader, applied to the command.
            get {var tmp = cmd; if (tmp == null) throw new ObjectDisposedException(GetType().Name); return tmp; }
        }
        /// <summary>
        /// Neither argument is checked; a null reader makes every forwarded member throw as though
        /// already disposed.
        /// </summary>
        public WrappedReader(IDbCommand cmd, IDataReader reader)
        {
            this.cmd = cmd;
            this.reader = reader;
        }

        void IDataReader.Close() // not Dispose; the reader has the right to re-use the command
        {
            // Reads the field rather than Reader, so calling Close after Dispose does nothing
            // instead of throwing.
            if (reader != null) reader.Close();
        }

        int IDataReader.Depth
        {
            get { return Reader.Depth; }
        }

        DataTable IDataReader.GetSchemaTable()
        {
            return Reader.GetSchemaTable();
        }

        bool IDataReader.IsClosed
        {
            // Reports true once disposed instead of throwing, so callers can probe state safely
            // after Dispose.
            get { return reader == null || reader.IsClosed; }
        }

        bool IDataReader.NextResult()
        {
            return Reader.NextResult();
        }

        bool IDataReader.Read()
        {
            var result = Reader.Read();
            return result;
        }

        int IDataReader.RecordsAffected
        {
            get { return Reader.RecordsAffected; }
        }

        /// <summary>
        /// The reader is closed and disposed before its command is disposed. Each field is set to
        /// null right after its release, so a second Dispose skips everything and later member
        /// access throws.
        /// </summary>
        void IDisposable.Dispose()
        {
            if (reader != null) reader.Close();
            if (reader != null) reader.Dispose();
            reader = null;
            if (cmd != null) cmd.Dispose();
            cmd = null;
        }

        /// <summary>
        /// This member and every IDataRecord member below forward through Reader, so each throws
        /// ObjectDisposedException after Dispose.
        /// </summary>
        int IDataRecord.FieldCount
        {
            get { return Reader.FieldCount; }
        }

        bool IDataRecord.GetBoolean(int i)
        {
            return Reader.GetBoolean(i);
        }

        byte IDataRecord.GetByte(int i)
        {
            return Reader.GetByte(i);
        }

        long IDataRecord.GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return Reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        char IDataRecord.GetChar(int i)
        {
            return Reader.GetChar(i);
        }

        long IDataRecord.GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return Reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        IDataReader IDataRecord.GetData(int i)
        {
            return Reader.GetData(i);
        }

        string IDataRecord.GetDataTypeName(int i)
        {
            return Reader.GetDataTypeName(i);
        }

        DateTime IDataRecord.GetDateTime(int i)
        {
            return Reader.GetDateTime(i);
        }

        decimal IDataRecord.GetDecimal(int i)
        {
            return Reader.GetDecimal(i);
        }

        double IDataRecord.GetDouble(int i)
        {
            return Reader.GetDouble(i);
        }

        Type IDataRecord.GetFieldType(int i)
        {
            return Reader.GetFieldType(i);
        }

        float IDataRecord.GetFloat(int i)
        {
            return Reader.GetFloat(i);
        }

        Guid IDataRecord.GetGuid(int i)
        {
            return Reader.GetGuid(i);
        }

        short IDataRecord.GetInt16(int i)
        {
            return Reader.GetInt16(i);
        }

        int IDataRecord.GetInt32(int i)
        {
            return Reader.GetInt32(i);
        }

        long IDataRecord.GetInt64(int i)
        {
            return Reader.GetInt64(i);
        }

        string IDataRecord.GetName(int i)
        {
            return Reader.GetName(i);
        }

        int IDataRecord.GetOrdinal(string name)
        {
            return Reader.GetOrdinal(name);
        }

        string IDataRecord.GetString(int i)
        {
            return Reader.GetString(i);
        }

        object IDataRecord.GetValue(int i)
        {
            return Reader.GetValue(i);
        }

        int IDataRecord.GetValues(object[] values)
        {
            return Reader.GetValues(values);
        }

        bool IDataRecord.IsDBNull(int i)
        {
            return Reader.IsDBNull(i);
        }

        object IDataRecord.this[string name]
        {
            get { return Reader[name]; }
        }

        object IDataRecord.this[int i]
        {
            get { return Reader[i]; }
        }
    }
}
