/*
 * Copies DOS NCC Paradox tables into [Import] SQL tables. Each attribute on the class names one
 * Paradox table, its SQL destination and whether it is optional. LoadData checks that the .db file
 * exists, opens it with ParadoxTable, wraps its rows in a ParadoxDataReader and streams them
 * through MakeBulkCopy. The connection is opened for the copy and closed afterwards.
 */
using System;
using System.Data;
using Stubs.SqlServer;
using System.IO;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.ParadoxReader;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.DosNccConverter
{
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "Exnets", SqlTableName = "[Import].Exnets",
        IsOptional = true)]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "NodeGrp", SqlTableName = "[Import].NodeGrp")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "UserList", SqlTableName = "[Import].UserList")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "NodeName", SqlTableName = "[Import].NodeName")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "ABONAME", SqlTableName = "[Import].Aboname")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "BanClir", SqlTableName = "[Import].BanClir")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "UserName", SqlTableName = "[Import].UserName")]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "APPPARAM", SqlTableName = "[Import].AppParam",
        IsOptional = true)]
    [DataLoaderFromParadoxAttribute(ParadoxTableName = "SRV_CLNT", SqlTableName = "[Import].ServerClient")]
    class DataLoaderFromParadox
    {
        readonly string dosDbPath;
        readonly bool isOptional;
        readonly string paradoxTableName;
        readonly string sqlTableName;

        public DataLoaderFromParadox(string paradoxTableName, string sqlTableName, string dosDbPath, bool isOptional = false)
        {
            this.paradoxTableName = paradoxTableName;
            this.sqlTableName = sqlTableName;
            this.isOptional = isOptional;
            this.dosDbPath = dosDbPath;
        }

        /// <summary>
        /// Every reader field is mapped to a destination column of the same name, so the SQL table
        /// needs a column for each Paradox field. Rows are streamed from the reader rather than
        /// first collected in a DataTable.
        /// </summary>
        public static void MakeBulkCopy(SqlConnection sqlConnection, string sqlTableName, IDataReader reader)
        {
            using (SqlBulkCopy bulkCopy = new SqlBulkCopy(sqlConnection))
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    string columnName = reader.GetName(i);
                    bulkCopy.ColumnMappings.Add(columnName, columnName);
                }

                bulkCopy.DestinationTableName = sqlTableName;
                bulkCopy.BulkCopyTimeout = ConvertionConstants.BulkCopyTimeout;
                bulkCopy.WriteToServer(reader);
            }
        }

        /// <summary>
        /// For a missing file, an optional table only logs a warning and returns, while a mandatory
        /// one logs an error and throws a BusinessRuleException. That check sits outside the try,
        /// so the exception is not rewrapped. Any later failure, including opening the connection,
        /// is logged at debug level and rethrown as a plain Exception naming the table. The
        /// connection must be passed in closed.
        /// </summary>
        public void LoadData(SqlConnection sqlConnection)
        {
            IDataReader paradoxReader = null;

            // With dosDbPath "D:\Ncc" and table NodeGrp this gives D:\Ncc\NodeGrp.db; the
            // separator is always a backslash.
            string fileName = dosDbPath + @"\" + paradoxTableName + ".db";
            if (!File.Exists(fileName))
            {
                string message = string.Format(Resources.AnOptionalTableWasNotFoundInDatabaseOfDOSNcc, paradoxTableName);
                if (isOptional)
                {
                    WinNccLogger.WriteWarning(message, "Converter");
                    return;
                }

                // The optional-table message is replaced by the mandatory-table text before it is
                // logged and thrown.
                message = string.Format(Resources.MandatoryTableWasNotFoundInDatabaseDOSNcc, paradoxTableName);
                WinNccLogger.WriteError(message, "Converter");
                throw new BusinessRuleException(message);
            }

            try
            {
                using (var table = new ParadoxTable(dosDbPath, paradoxTableName))
                {
                    paradoxReader = new ParadoxDataReader(table, table.Enumerate());

                    if (paradoxReader != null)
                    {
                        sqlConnection.Open();
                        MakeBulkCopy(sqlConnection, sqlTableName, paradoxReader);
                    }
                }
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteDebug(exception.Message, "Converter");
                throw new Exception(string.Format(Resources.UnableToTransferDataFromTableDosNCC, paradoxTableName, exception.Message));
            }
            finally
            {
                if (sqlConnection.State == ConnectionState.Open)
                {
                    sqlConnection.Close();
                }

                if (paradoxReader != null)
                {
                    paradoxReader.Dispose();
                }
            }
        }
    }
}
