// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlParameter and its collection, and how their values become Npgsql's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;
using System.Text;
using Npgsql;
using NpgsqlTypes;

namespace Stubs.SqlServer
{
    public sealed class SqlParameter : DbParameter
    {
        private DbType? dbType;
        private SqlDbType? sqlDbType;
        private string parameterName = string.Empty;

        public SqlParameter()
        {
        }

        public SqlParameter(string parameterName, object value)
        {
            ParameterName = parameterName;
            Value = value;
        }

        public SqlParameter(string parameterName, SqlDbType dbType)
        {
            ParameterName = parameterName;
            SqlDbType = dbType;
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size)
            : this(parameterName, dbType)
        {
            Size = size;
        }

        /// <summary>As SqlClient's: the type set, or else the one of the value (an enum's by its underlying type).</summary>
        public SqlDbType SqlDbType
        {
            get { return sqlDbType ?? TypeOf(Value); }
            set { sqlDbType = value; }
        }

        /// <summary>The table type of a Structured parameter, e.g. [Ncc].[IntArray].</summary>
        public string TypeName { get; set; } = string.Empty;

        public override DbType DbType
        {
            // Unlike SqlClient, DbType neither follows SqlDbType nor is inferred from Value: until
            // it is set, it reads String.
            get { return dbType ?? DbType.String; }
            set { dbType = value; }
        }

        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;

        public override bool IsNullable { get; set; }

        public override string ParameterName
        {
            get { return parameterName; }
            set { parameterName = value ?? string.Empty; }
        }

        public override int Size { get; set; }

        public override string SourceColumn { get; set; } = string.Empty;

        public override bool SourceColumnNullMapping { get; set; }

        public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;

        public override object Value { get; set; }

        public override void ResetDbType()
        {
            dbType = null;
            sqlDbType = null;
        }

        internal string BareName
        {
            get { return ParameterName.TrimStart('@'); }
        }

        /// <summary>The Npgsql parameter that carries this one's value under the placeholder's name.</summary>
        internal NpgsqlParameter ToNpgsql(string name)
        {
            // Size is not passed on, so a string or byte value longer than Size is sent whole,
            // where SqlClient truncates it.
            var p = new NpgsqlParameter { ParameterName = name };
            object value = Value ?? DBNull.Value;
            if (sqlDbType == SqlDbType.Structured)
            {
                var table = value as DataTable;
                if ((TypeName ?? string.Empty).IndexOf("RoleLicenseInfo", StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // ncc.roleLicenseInfo[]: sent as an array literal of the composite, typed by the function's argument.
                    p.NpgsqlDbType = NpgsqlDbType.Unknown;
                    p.Value = table == null ? DBNull.Value : CompositeArrayLiteral(table);
                }
                else
                {
                    // [Ncc].[IntArray] (one column ID) -> int[].
                    p.NpgsqlDbType = NpgsqlDbType.Array | NpgsqlDbType.Integer;
                    p.Value = table == null
                        ? new int[0]
                        : table.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r[0], CultureInfo.InvariantCulture)).ToArray();
                }

                return p;
            }

            if (value is Enum)
            {
                value = Convert.ChangeType(value, Enum.GetUnderlyingType(value.GetType()), CultureInfo.InvariantCulture);
            }
            else if (value is char)
            {
                value = value.ToString();
            }

            p.Value = value;
            if (sqlDbType.HasValue && ToNpgsqlType(sqlDbType.Value).HasValue)
            {
                p.NpgsqlDbType = ToNpgsqlType(sqlDbType.Value).Value;
            }
            else if (dbType.HasValue && dbType != DbType.Object)
            {
                p.DbType = dbType.Value == DbType.Currency ? DbType.Decimal : dbType.Value;
            }

            if (p.Value is byte && p.NpgsqlDbType == NpgsqlDbType.Smallint)
            {
                p.Value = (short)(byte)p.Value;
            }

            return p;
        }

        private static SqlDbType TypeOf(object value)
        {
            if (value is Guid) return SqlDbType.UniqueIdentifier;
            if (value is byte[]) return SqlDbType.VarBinary;
            switch (Convert.GetTypeCode(value))
            {
                case TypeCode.Boolean: return SqlDbType.Bit;
                case TypeCode.Byte: return SqlDbType.TinyInt;
                case TypeCode.Int16: return SqlDbType.SmallInt;
                case TypeCode.Int32: return SqlDbType.Int;
                case TypeCode.Int64: return SqlDbType.BigInt;
                case TypeCode.Single: return SqlDbType.Real;
                case TypeCode.Double: return SqlDbType.Float;
                case TypeCode.Decimal: return SqlDbType.Decimal;
                case TypeCode.DateTime: return SqlDbType.DateTime;
                // TimeSpan and DateTimeOffset fall to NVarChar here, where SqlClient infers Time
                // and DateTimeOffset.
                default: return SqlDbType.NVarChar;
            }
        }

        private static NpgsqlDbType? ToNpgsqlType(SqlDbType type)
        {
            switch (type)
            {
                case SqlDbType.Int: return NpgsqlDbType.Integer;
                case SqlDbType.BigInt: return NpgsqlDbType.Bigint;
                case SqlDbType.SmallInt:
                case SqlDbType.TinyInt: return NpgsqlDbType.Smallint;
                case SqlDbType.Bit: return NpgsqlDbType.Boolean;
                case SqlDbType.NVarChar:
                case SqlDbType.VarChar:
                case SqlDbType.NChar:
                case SqlDbType.Char:
                case SqlDbType.NText:
                case SqlDbType.Text: return NpgsqlDbType.Text;
                case SqlDbType.DateTime:
                case SqlDbType.DateTime2:
                case SqlDbType.SmallDateTime: return NpgsqlDbType.Timestamp;
                case SqlDbType.Date: return NpgsqlDbType.Date;
                case SqlDbType.UniqueIdentifier: return NpgsqlDbType.Uuid;
                case SqlDbType.VarBinary:
                case SqlDbType.Binary:
                case SqlDbType.Image: return NpgsqlDbType.Bytea;
                case SqlDbType.Decimal:
                case SqlDbType.Money: return NpgsqlDbType.Numeric;
                case SqlDbType.Float: return NpgsqlDbType.Double;
                case SqlDbType.Real: return NpgsqlDbType.Real;
                case SqlDbType.Xml: return NpgsqlDbType.Xml;
                default: return null;
            }
        }

        /// <summary>{"(1,2,\"x\",...)",...}: a PostgreSQL array literal of composite rows, column by column.</summary>
        private static string CompositeArrayLiteral(DataTable table)
        {
            var rows = table.Rows.Cast<DataRow>().Select(r =>
                "(" + string.Join(",", r.ItemArray.Select(CompositeField)) + ")");
            return "{" + string.Join(",", rows.Select(Quote)) + "}";
        }

        private static string CompositeField(object v)
        {
            if (v == null || v is DBNull) return string.Empty;
            if (v is DateTime) return Quote(((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss.ffffff", CultureInfo.InvariantCulture));
            if (v is bool) return (bool)v ? "t" : "f";
            if (v is Enum) v = Convert.ChangeType(v, Enum.GetUnderlyingType(v.GetType()), CultureInfo.InvariantCulture);
            return Quote(Convert.ToString(v, CultureInfo.InvariantCulture));
        }

        private static string Quote(string s)
        {
            return "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }

    public sealed class SqlParameterCollection : DbParameterCollection
    {
        private readonly List<SqlParameter> items = new List<SqlParameter>();

        public override int Count
        {
            get { return items.Count; }
        }

        public override object SyncRoot
        {
            get { return ((ICollection)items).SyncRoot; }
        }

        public new SqlParameter this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        public new SqlParameter this[string parameterName]
        {
            // A name that is not found throws ArgumentOutOfRangeException from the list; SqlClient
            // throws IndexOutOfRangeException.
            get { return items[IndexOf(parameterName)]; }
            set { items[IndexOf(parameterName)] = value; }
        }

        public override int Add(object value)
        {
            items.Add((SqlParameter)value);
            return items.Count - 1;
        }

        public SqlParameter Add(SqlParameter value)
        {
            // Unlike SqlClient, neither null nor a parameter already held by another collection is
            // rejected.
            items.Add(value);
            return value;
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType)
        {
            return Add(new SqlParameter(parameterName, sqlDbType));
        }

        public SqlParameter Add(string parameterName, SqlDbType sqlDbType, int size)
        {
            return Add(new SqlParameter(parameterName, sqlDbType, size));
        }

        public SqlParameter AddWithValue(string parameterName, object value)
        {
            return Add(new SqlParameter(parameterName, value ?? DBNull.Value));
        }

        public override void AddRange(Array values)
        {
            foreach (var v in values) Add(v);
        }

        public override void Clear()
        {
            items.Clear();
        }

        public override bool Contains(object value)
        {
            return items.Contains(value as SqlParameter);
        }

        public override bool Contains(string value)
        {
            return IndexOf(value) >= 0;
        }

        public override void CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public override IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        public override int IndexOf(object value)
        {
            return items.IndexOf(value as SqlParameter);
        }

        public override int IndexOf(string parameterName)
        {
            // Unlike SqlClient, a leading '@' is ignored on both sides, so "a" and "@a" find the
            // same parameter.
            string bare = (parameterName ?? string.Empty).TrimStart('@');
            int i = items.FindIndex(p => p.BareName == bare);
            return i >= 0 ? i : items.FindIndex(p => string.Equals(p.BareName, bare, StringComparison.OrdinalIgnoreCase));
        }

        public override void Insert(int index, object value)
        {
            items.Insert(index, (SqlParameter)value);
        }

        public override void Remove(object value)
        {
            items.Remove(value as SqlParameter);
        }

        public override void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public override void RemoveAt(string parameterName)
        {
            items.RemoveAt(IndexOf(parameterName));
        }

        protected override DbParameter GetParameter(int index)
        {
            return items[index];
        }

        protected override DbParameter GetParameter(string parameterName)
        {
            int i = IndexOf(parameterName);
            return i < 0 ? null : items[i];
        }

        protected override void SetParameter(int index, DbParameter value)
        {
            items[index] = (SqlParameter)value;
        }

        protected override void SetParameter(string parameterName, DbParameter value)
        {
            items[IndexOf(parameterName)] = (SqlParameter)value;
        }

        internal IEnumerable<SqlParameter> Items
        {
            get { return items; }
        }
    }
}
