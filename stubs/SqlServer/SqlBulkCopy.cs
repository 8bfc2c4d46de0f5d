// SQL Server's replacement for this project, handing every statement on to PostgreSQL through Npgsql.
// This file: SqlBulkCopy, written with PostgreSQL's binary COPY.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using Npgsql;

namespace Stubs.SqlServer
{
    public sealed class SqlBulkCopyColumnMapping
    {
        public SqlBulkCopyColumnMapping(string sourceColumn, string destinationColumn)
        {
            SourceColumn = sourceColumn;
            DestinationColumn = destinationColumn;
        }

        public string SourceColumn { get; set; }

        public string DestinationColumn { get; set; }
    }

    public sealed class SqlBulkCopyColumnMappingCollection : Collection<SqlBulkCopyColumnMapping>
    {
        public SqlBulkCopyColumnMapping Add(string sourceColumn, string destinationColumn)
        {
            var mapping = new SqlBulkCopyColumnMapping(sourceColumn, destinationColumn);
            Add(mapping);
            return mapping;
        }
    }

    public sealed class SqlBulkCopy : IDisposable
    {
        private readonly SqlConnection connection;

        public SqlBulkCopy(SqlConnection connection)
        {
            this.connection = connection;
        }

        public string DestinationTableName { get; set; }

        /// <summary>Seconds (kept; COPY runs under the connection's own timeouts).</summary>
        public int BulkCopyTimeout { get; set; } = 30;

        public SqlBulkCopyColumnMappingCollection ColumnMappings { get; } = new SqlBulkCopyColumnMappingCollection();

        public void WriteToServer(DataTable table)
        {
            using (var reader = table.CreateDataReader())
            {
                WriteToServer(reader);
            }
        }

        /// <summary>Copies the rows, mapped by name (or by position when there are no mappings), converting
        /// each value to its destination column's type.</summary>
        public void WriteToServer(IDataReader reader)
        {
            string table = TSqlTranslator.Name(DestinationTableName);
            var pairs = ColumnMappings.Count > 0
                ? ColumnMappings.Select(m => Tuple.Create(reader.GetOrdinal(m.SourceColumn), m.DestinationColumn)).ToList()
                : null;

            // The destination's columns and types, from an empty select.
            var names = new List<string>();
            var types = new List<string>();
            var fieldTypes = new List<Type>();
            string columns = pairs == null ? "*" : string.Join(", ", pairs.Select(p => TSqlTranslator.Name(p.Item2)));
            using (var cmd = new NpgsqlCommand("select " + columns + " from " + table + " limit 0", connection.Inner, connection.CurrentTransaction?.Inner))
            using (var schema = SqlCommand.Guard(() => cmd.ExecuteReader()))
            {
                for (int i = 0; i < schema.FieldCount; i++)
                {
                    names.Add("\"" + schema.GetName(i) + "\"");
                    string type = schema.GetDataTypeName(i);
                    types.Add(type.IndexOf('(') > 0 ? type.Substring(0, type.IndexOf('(')) + type.Substring(type.IndexOf(')') + 1) : type);
                    fieldTypes.Add(schema.GetFieldType(i));
                }
            }

            if (pairs == null) pairs = Enumerable.Range(0, Math.Min(reader.FieldCount, names.Count)).Select(i => Tuple.Create(i, names[i])).ToList();

            // COPY fires the table's insert triggers and checks its constraints; SqlBulkCopy's
            // default options do neither.
            string copy = "COPY " + table + " (" + string.Join(", ", names.Take(pairs.Count)) + ") FROM STDIN (FORMAT BINARY)";
            SqlCommand.Guard(() =>
            {
                using (var importer = connection.Inner.BeginBinaryImport(copy))
                {
                    while (reader.Read())
                    {
                        importer.StartRow();
                        for (int c = 0; c < pairs.Count; c++)
                        {
                            object value = reader.GetValue(pairs[c].Item1);
                            // An empty string bound for a non-text column is written as null here;
                            // SqlBulkCopy fails to convert it instead.
                            if (value == null || value is DBNull || (value is string && ((string)value).Length == 0 && fieldTypes[c] != typeof(string)))
                            {
                                importer.WriteNull();
                            }
                            else
                            {
                                importer.Write(Convert(value, fieldTypes[c]), types[c]);
                            }
                        }
                    }

                    importer.Complete();
                    return 0;
                }
            });
        }

        private static object Convert(object value, Type type)
        {
            if (type == typeof(string)) return value is string ? value : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            if (type.IsInstanceOfType(value) || type == typeof(object) || type.IsArray) return value;
            if (type == typeof(bool) && value is string) return ((string)value).Trim() == "1" || bool.Parse(((string)value).Trim());
            return System.Convert.ChangeType(value is string ? ((string)value).Trim() : value, type, CultureInfo.InvariantCulture);
        }

        void IDisposable.Dispose()
        {
        }
    }
}
