/*
 * Loads DOS NCC text files into [Import] SQL tables. Each file is described by a regex whose named
 * groups double as the column names of an in-memory DataTable and of the destination table.
 * Convert rewinds the stream, reads matching lines into the table and bulk-copies the rows only
 * when at least one line matched. Lines that fail to match or to convert are logged and skipped.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Only named groups become columns, so ALIAS.TXT yields Id_Abn and Alias. In TUNNEL.REG the id
    /// is the first eight hex digits, and a literal 0 must follow them before the count. ALIAS.TXT
    /// and TUNNEL.REG are marked optional; CHANNELS.TXT is not.
    /// </summary>
    [DataLoaderFromFiles(
           //233752F0    172.29.15.1
        RegexPatternString = @"(?<Id_Abn>[0-9a-fA-F]+)\s+(?<Alias>.+)", FileName = "ALIAS.TXT",
        DestinationTableName = "[Import].[UserAlias]", IsOptional = true)]
    [DataLoaderFromFiles(
           //1   1   2   1
        RegexPatternString = @"(?<FirstNetworkNumber>[0-9]+)\s+(?<FirstCoordinatorkNumber>[0-9]+)\s+(?<SecondNetworkNumber>[0-9]+)\s+(?<SecondCoordinatorNumber>[0-9]+)", 
        FileName = "CHANNELS.TXT",
        DestinationTableName = "[Import].[Channels]")]
    [DataLoaderFromFiles(
        RegexPatternString = @"(?<Id_NO>[0-9a-fA-F]{8})0\s+(?<Count>[0-9]+)", FileName = "TUNNEL.REG",
        DestinationTableName = "[Import].[Tunnel]", IsOptional = true)]
    public class DataLoaderFromFiles
    {
        #region constants

        /// <summary>
        /// Static, so it is shared by all instances; every file is decoded with it in ReadFromFile.
        /// </summary>
        private static readonly Encoding internetworkInfoEncoding = EncodingHelper.GetInternetworkInfoEncoding();

        #endregion

        #region fields

        /// <summary>
        /// Named regex groups without "0". This same list drives the DataTable columns, row filling
        /// and bulk-copy mappings, so each name must match a destination column.
        /// </summary>
        protected IList<string> columnsNames;

        protected string destinationTableName;

        protected Regex regex;

        /// <summary>
        /// Per-line transform applied before matching; identity by default.
        /// </summary>
        protected Func<string, string> convertFileString = (line) => line;

        #endregion

        /// <summary>
        /// GetGroupNames includes "0" for the whole match, and it is removed so only the named
        /// groups remain; for example, the ALIAS.TXT pattern gives ["0", "Id_Abn", "Alias"] and
        /// leaves Id_Abn and Alias. A null convertFileString is replaced by the identity function.
        /// </summary>
        public DataLoaderFromFiles(string regexPatternString, string destinationTableName, Func<string, string> convertFileString = null)
        {
            regex = new Regex(regexPatternString, RegexOptions.Compiled);
            columnsNames = regex.GetGroupNames().ToList();
            columnsNames.Remove("0");
            this.convertFileString = convertFileString ?? ((s) => s);
            this.destinationTableName = destinationTableName;
        }

        /// <summary>
        /// The setter accepts null; ReadFromFile then uses each line unchanged.
        /// </summary>
        public Func<string, string> ConvertFileString
        {
            get
            {
                return convertFileString;
            }
            set
            {
                convertFileString = value;
            }
        }

        #region methods

        /// <summary>
        /// Rewinds the stream first, so it must be seekable, and a stream that has already been
        /// read can be loaded again.
        /// </summary>
        public virtual void Convert(SqlConnection connection, Stream fileStream)
        {
            fileStream.Position = 0;

            WriteExportToDb(CreateDataTable(), fileStream, connection);
        }

        #endregion

        protected DataTable CreateDataTable()
        {
            var dataTable = new DataTable(destinationTableName);

            foreach (var name in columnsNames)
            {
                var column = new DataColumn
                {
                    DataType = typeof(string),
                    ColumnName = name,
                    Unique = false
                };
                dataTable.Columns.Add(column);
            }
            return dataTable;
        }

        protected void WriteExportToDb(DataTable dataTable, Stream fileStream, SqlConnection connection)
        {
            ReadFromFile(fileStream, dataTable);
            WriteToDataBase(dataTable, connection);
        }

        /// <summary>
        /// Maps each column to the destination column with the same name. Any failure, including a
        /// missing column, is wrapped in a BusinessRuleException with the original as the inner
        /// exception, and the bulk copy is disposed in finally.
        /// </summary>
        private void MakeBulkCopy(SqlConnection connection, DataTable dataFromFile)
        {
            SqlBulkCopy bulkCopy = null;

            try
            {
                bulkCopy = new SqlBulkCopy(connection);

                bulkCopy.DestinationTableName = destinationTableName;

                bulkCopy.BulkCopyTimeout = ConvertionConstants.BulkCopyTimeout;
                foreach (var columnsName in columnsNames)
                {
                    bulkCopy.ColumnMappings.Add(columnsName, columnsName);
                }

                bulkCopy.WriteToServer(dataFromFile);
            }
            catch (Exception exception)
            {
                throw new BusinessRuleException(Resources.ThereWasAnErrorProcessingData, exception);
            }
            finally
            {
                if (bulkCopy != null)
                {
                    ((IDisposable)bulkCopy).Dispose();
                }
            }
        }

        /// <summary>
        /// Reading stops at the end of the stream or at the first empty line, so lines after a
        /// blank line are not loaded. An error in a single line is logged at debug level and the
        /// loop moves on. The StreamReader is not disposed, so the caller's stream is not closed by
        /// it.
        /// </summary>
        private void ReadFromFile(Stream fileStream, DataTable dataTable)
        {
            var streamRead = new StreamReader(fileStream, internetworkInfoEncoding);
            string line = string.Empty;
            while (!string.IsNullOrEmpty(line = streamRead.ReadLine()))
            {
                try
                {
                    string lineToWrite = convertFileString != null ? convertFileString(line) : line;
                    WriteRowToTable(dataTable, regex.Match(lineToWrite), lineToWrite);
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteDebug(string.Format("Не удалось обработать строчку: {0}. Из файла: {1}. Текст ошибки: {2}", line, fileStream, exception), "Converter");
                }
            }
        }

        /// <summary>
        /// Unmatched lines are logged as errors and add no row. Group values are trimmed, and a
        /// group that took no part in the match yields an empty string.
        /// </summary>
        private void WriteRowToTable(DataTable dataTable, Match match, string lineToWrite)
        {
            if (match.Success)
            {
                DataRow row = dataTable.NewRow();
                foreach (var name in columnsNames)
                {
                    row.SetField(name, match.Groups[name].Value.Trim());
                }
                dataTable.Rows.Add(row);
            }
            else
            {
                WinNccLogger.WriteError(string.Format("Не удалось разобрать строчку из файла: {0}", lineToWrite), "Converter");
            }
        }

        /// <summary>
        /// The connection is opened here and closed in finally, so it must be passed in closed;
        /// with no rows the database is never contacted.
        /// </summary>
        private void WriteToDataBase(DataTable dataTable, SqlConnection connection)
        {
            if (dataTable.Rows.Count > 0)
            {
                try
                {
                    connection.Open();
                    MakeBulkCopy(connection, dataTable);
                }
                finally
                {
                    if (connection.State == ConnectionState.Open)
                    {
                        connection.Close();
                    }
                }
            }
        }
    }
}
