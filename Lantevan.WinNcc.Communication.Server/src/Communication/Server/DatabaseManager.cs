/*
 * Runs maintenance and schema tasks against the application database. Each Execute method opens a
 * connection from GetIntegratedSecurityConnection and runs one statement or stored procedure. That
 * connection comes from a named Entity Framework connection string in configuration, with the
 * backup account and the timeout swapped in. UpdateStructure publishes a dacpac by running
 * sqlpackage.exe against a connection string built from the resolved SqlConnection, and throws if
 * the tool exits with a nonzero code. IsDatabaseVersionCorrect retries the version check for a
 * while, and the key methods defer to IJournalRepository.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Data.EntityClient;
using Stubs.SqlServer;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
using System.Diagnostics;
using System.Globalization;
using System.Security.Principal;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Core.Logging;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server
{
    public class DatabaseManager
    {
        /// <summary>
        /// Account name used by every connection built here, in both GetConnectionString and
        /// GetIntegratedSecurityConnection.
        /// </summary>
        private const string NccBackupUserName = "NccBackup";
        private const string NccBackupUserPassword = "NCC_BACKUP_PASSWORD_PLACEHOLDER";

        public static void ClearKeys()
        {
            using (var repository = ServiceLocator.Current.Resolve<IJournalRepository>())
            {
                repository.ClearKeys();
            }
        }

        public static void ExecuteDbRebuildAllIndexes(int connectTimeout, string context)
        {
            using (var connection = GetIntegratedSecurityConnection(connectTimeout, context))
            {
                connection.Open();

                var command = connection.CreateCommand();
                command.CommandTimeout = connectTimeout;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "Ncc.usp_RebuildAllIndexes";
                command.Parameters.AddWithValue("@FragmentationPercent", 30d);
                command.ExecuteNonQuery();
            }
        }

        public static void ExecuteDbStatisticUpdate(int connectTimeout, string context)
        {
            using (var connection = GetIntegratedSecurityConnection(connectTimeout, context))
            {
                connection.Open();

                var command = connection.CreateCommand();
                command.CommandTimeout = connectTimeout;
                command.CommandType = CommandType.Text;
                // PostgreSQL's ANALYZE updates the statistics of every table of the database,
                // table by table, as sp_MSforeachtable with UPDATE STATISTICS did on SQL Server.
                command.CommandText = "ANALYZE";
                command.ExecuteNonQuery();
            }
        }

        public static void ExecuteForceFilestreamGC(int connectTimeout, string context)
        {
            using (var connection = GetIntegratedSecurityConnection(connectTimeout, context))
            {
                connection.Open();

                var command = connection.CreateCommand();
                command.CommandTimeout = connectTimeout;
                command.CommandType = CommandType.Text;
                // PostgreSQL has no FILESTREAM: the binary contents (the GuidValue tables) are
                // bytea columns, whose freed space VACUUM reclaims.
                command.CommandText = "VACUUM journal.enveloperecordcontent, journal.networknodekeysbinary";
                command.ExecuteNonQuery();
            }
        }

        public static void ExecuteShrinkDatabase(int connectTimeout, string context)
        {
            using (var connection = GetIntegratedSecurityConnection(connectTimeout, context))
            {
                connection.Open();

                var command = connection.CreateCommand();
                command.CommandTimeout = connectTimeout;
                command.CommandType = CommandType.Text;
                // File id 2 (the log) was shrunk after a CHECKPOINT; PostgreSQL recycles its
                // write-ahead log at a checkpoint, so the CHECKPOINT alone is kept.
                command.CommandText = "CHECKPOINT";
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Returns the first result the check yields, and false counts as a result: only exceptions
        /// lead to a retry.
        /// </summary>
        public static bool IsDatabaseVersionCorrect()
        {
            Func<bool> check = () =>
                {
                    // Each attempt uses its own unit of work with no events cache and commits it
                    // after reading the version.
                    using (var unitOfWork = new UnitOfWork(eventsCache: null))
                    {
                        var repository = new EntityRepository(unitOfWork);
                        var result = repository.CheckDataBaseVersion();
                        unitOfWork.Commit();
                        return result;
                    }
                };

            var startTime = DateTime.Now;

            // Failed attempts are retried every 500 ms for 30 seconds. For example, if the
            // database is unreachable for the first 12 seconds, at most about 24 attempts fail
            // before one succeeds.
            while (DateTime.Now.Subtract(startTime) < TimeSpan.FromSeconds(30))
            {
                try
                {
                    return check();
                }
                catch
                {
                    System.Threading.Thread.Sleep(500);
                }
            }

            // This last attempt runs outside any try, so if the database is still unreachable, its
            // exception reaches the caller.
            return check();
        }

        /// <summary>
        /// Asks the journal repository whether the key set has to be cleared, using its own
        /// repository as ClearKeys does.
        /// </summary>
        public static bool IsNessesaryClearKeySet()
        {
            using (var repository = ServiceLocator.Current.Resolve<IJournalRepository>())
            {
                return repository.IsNessesaryClearKeySet();
            }
        }

        /// <summary>
        /// Publishes ViPNetAdmin.dacpac from DB\Sql beside the executing assembly, using the
        /// sqlpackage.exe found under DB\SqlPackage. Database creation, configuration and clearing
        /// are switched off. BlockOnPossibleDataLoss=False lets schema changes go ahead even where
        /// data could be lost.
        /// </summary>
        public static void UpdateStructure()
        {
            // The builder is reused further down, with its password masked, for the failure log.
            var builder = GetConnectionString();

            var lcid = CultureInfo.CurrentCulture.LCID;

            var baseDacPath = String.Format(@"{0}\DB\Sql\", FileSystemHelper.ExecutingAsemblyPath);
            var dacPacFileName = "ViPNetAdmin.dacpac";
            var databasePassword = "DATABASE_PASSWORD_PLACEHOLDER";
            // Format slots: {0} is the dacpac folder, {1} the file name, {2} the target connection
            // string, {3} the current culture's LCID, and {4} and {5} the two passwords.
            var commandLineConnection = @"/Action:Publish /v:DatabaseFileName=ViPNetAdmin.dacpac /v:ProductCulture={3} /v:FillDatabaseWithTestData=no /v:NccBackupPassword={4} /v:Password={5} " +
                @"/v:SkipDatabaseCreation=yes  /v:SkipSQLConfiguration=yes /v:UnitTestingSupport=no /v:ClearDatabase=false " +
                @"/p:IncludeCompositeObjects=true /SourceFile:""{0}\{1}"" /TargetConnectionString:""{2}"" /p:BlockOnPossibleDataLoss=False";

            var info = new ProcessStartInfo(System.IO.Path.Combine(FileSystemHelper.ExecutingAsemblyPath,"DB\\SqlPackage\\sqlpackage.exe"),
                    String.Format(commandLineConnection, baseDacPath, dacPacFileName,
                    builder.ConnectionString, lcid, NccBackupUserPassword, databasePassword))
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };

            using (System.Diagnostics.Process process = new Process() { StartInfo = info })
            {
                process.Start();

                // The handler is attached after Start but before BeginErrorReadLine, which is what
                // starts reading stderr, so no line is read before the handler exists.
                process.ErrorDataReceived += ProcessOnErrorDataReceived;
                process.BeginErrorReadLine();

                // Waits up to 15 minutes. If sqlpackage is still running after that, reading
                // ExitCode throws InvalidOperationException instead of reaching the check.
                process.WaitForExit((int)TimeSpan.FromMinutes(15).TotalMilliseconds);

                if (process.ExitCode != 0)
                {
                    // Before the command line is logged, the password is masked in the builder and
                    // both password arguments are replaced by "*". The thrown exception carries no
                    // details, so the logged stderr lines and the command line are what remain for
                    // diagnosis.
                    builder.Password = "*";

                    WinNccLogger.WriteInformation(String.Format("Параметры коммандной строки: {0}", String.Format(commandLineConnection, baseDacPath, dacPacFileName,
                    builder.ConnectionString, lcid, "*", "*")), "Database Versions");
                    throw new Exception("Ошибка обновления БД.");
                }

                process.ErrorDataReceived -= ProcessOnErrorDataReceived;
            }
        }
        /// <summary>
        /// Copies the connection string of the SqlConnection resolved from the service locator and
        /// replaces only its user and password with the backup account.
        /// </summary>
        private static SqlConnectionStringBuilder GetConnectionString()
        {
            var connection = ServiceLocator.Current.Resolve<SqlConnection>();
            var sqlBuilder = new SqlConnectionStringBuilder(connection.ConnectionString)
                                 {
                                     UserID = NccBackupUserName,
                                     Password = NccBackupUserPassword
                                 };
            return sqlBuilder;
        }
        /// <summary>
        /// context names a configuration entry holding an Entity Framework connection string; its
        /// provider part supplies the server settings. The returned connection is not opened, so
        /// the caller opens and disposes it.
        /// </summary>
        private static SqlConnection GetIntegratedSecurityConnection(int connectTimeout, string context)
        {
            string connectionString = System.Configuration.ConfigurationManager.ConnectionStrings[context].ConnectionString;

            var builderEF = new EntityConnectionStringBuilder(connectionString);

            var builder = new SqlConnectionStringBuilder(builderEF.ProviderConnectionString)
                              {
                                  ConnectTimeout = connectTimeout,
                                  UserID = NccBackupUserName,
                                  Password = NccBackupUserPassword
                              };
            string fullConnectionString = builder.ToString();
            // A copy with the password replaced by "*" is the only form of the string that gets
            // logged.
            var logBuilder = new SqlConnectionStringBuilder(fullConnectionString) { Password = "*" };
            WinNccLogger.WriteDebug(String.Format("IntegratedSecurityConnection : {0}", logBuilder.ConnectionString), "Journal");
            return new SqlConnection(fullConnectionString);
        }

        /// <summary>
        /// Skips null or empty lines, which include the null that marks the end of the stream, and
        /// logs the rest under Database Versions.
        /// </summary>
        private static void ProcessOnErrorDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            if (String.IsNullOrEmpty(dataReceivedEventArgs.Data))
            {
                return;
            }

            WinNccLogger.WriteInformation(dataReceivedEventArgs.Data, "Database Versions");
        }
    }
}
