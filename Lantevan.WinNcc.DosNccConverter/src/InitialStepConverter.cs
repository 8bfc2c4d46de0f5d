/*
 * Prepares a conversion run by checking the source folder for the seven required files and then
 * emptying the target database through a stored procedure. Clearing runs only if the file check
 * passed. Either step reports a failure by setting hasErrors and sending an Error message through
 * WriteMessage instead of throwing. ShouldContinue then returns false, so the caller stops.
 * LinkFilesExists separately looks in sibling import and export folders for link export files.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.IO;
using System.Linq;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Pipelines;
using System.Resources;

#endregion

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Класс, производящий начальные действия для пошагового конвертера.
    /// Проверку наличия необходимых файлов и очистку БД.
    /// </summary>
    public class InitialStepConverter : BaseConvertingStep
    {
        /// <summary>
        /// Folder that holds the source files. Only its top level is searched for them.
        /// </summary>
        private readonly string dosNccPath;

        /// <summary>
        /// Set by either step on failure and never cleared, so once set this instance keeps
        /// reporting that the run should not continue.
        /// </summary>
        private bool hasErrors;

        /// <summary>
        /// The base class receives null for the license container and local cache; this step only
        /// uses the connection string.
        /// </summary>
        public InitialStepConverter(string winNccConnectionString, string dosNccPath)
            : base(winNccConnectionString, null, null)
        {
            this.dosNccPath = dosNccPath;
        }

        public override void DoWork()
        {
            // Шаги для проверки наличия необходимых файлов и очистки базы
            this.CheckNesseccaryFiles();
            // Skipping the clear when files are missing keeps existing data in the database for a
            // run that cannot be completed.
            if (!this.hasErrors)
            {
                this.ClearDatabase();
            }
        }

        public override bool ShouldContinue()
        {
            return !this.hasErrors;
        }

        private void CheckNesseccaryFiles()
        {
            try
            {
                // Names are compared in upper case, so a file on disk named "abonamE.db" matches
                // "ABONAME.DB".
                string[] fileNames = { "ABONAME.DB", "BANCLIR.DB", "NODENAME.DB", "USERCROS.DB", "USERLIST.DB", "USERNAME.DB", "CHANNELS.TXT" };
                var existingFiles = new List<string>();

                //  Перебираем объекты в папке с исходными файлами
                foreach (string filePath in Directory.EnumerateFiles(this.dosNccPath, "*.*", SearchOption.TopDirectoryOnly))
                {
                    var file = new FileInfo(filePath);

                    //  Если объект является файлом, проверяем есть ли его имя в массиве нужных файлов
                    if (fileNames.Contains(file.Name.ToUpper()))
                    {
                        existingFiles.Add(file.Name.ToUpper());
                    }
                }

                //  Смотрим есть ли все файлы, если нет - сообщаем какие отсутсвуют
                if (fileNames.Length != existingFiles.Count)
                {
                    // Except yields the missing names, which are joined with ";"; if BANCLIR.DB
                    // and CHANNELS.TXT are absent the text "BANCLIR.DB;CHANNELS.TXT" is put into
                    // the resource format string.
                    string result = string.Format(Properties.Resources.LackNecessaryFiles, fileNames.Except(existingFiles)
                        .Aggregate((joinedNames, fileName) => joinedNames + ";" + fileName));
                    this.hasErrors = true;
                    this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, result));
                }
            }
            catch (Exception error)
            {
                // Catches failures such as a missing or unreadable folder thrown by
                // EnumerateFiles, and appends the exception text to the resource message.
                this.hasErrors = true;
                string message = Properties.Resources.FailedToCheckRequiredFiles + error.Message;
                this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, message));
            }
        }

        private void ClearDatabase()
        {
            try
            {
                // The using block disposes the connection whether the procedure succeeds or
                // throws.
                using (var sqlConnection = new ConnectionBuilder(this.WinNccConnectionString, null).GetDbConnection())
                {
                    sqlConnection.Open();
                    // A timeout of 600 is passed to the helper because emptying the database can
                    // take longer than the default command timeout.
                    var command = SqlHelper.CreateCommandWithSpecificTimeout(sqlConnection, 600);
                    command.CommandText = "[Ncc].[usp_UT_ClearDatabase]";
                    command.CommandType = CommandType.StoredProcedure;
                    // The ReturnValue direction makes the parameter receive the procedure's RETURN
                    // value after execution.
                    var returnParam = new SqlParameter("@Return_Value", SqlDbType.Int)
                                          {
                                              Value = -1,
                                              Direction =
                                                  ParameterDirection.ReturnValue
                                          };
                    command.Parameters.Add(returnParam);
                    command.ExecuteNonQuery();
                    int value = (int)returnParam.Value;

                    // Only a positive return value counts as success; zero or any negative value
                    // sets hasErrors and reports an error.
                    if (value > 0)
                    {
                        this.WriteMessage(new MessageEventArgs(
                            ConverterOperationType.General,
                            null,
                            null,
                            ConverterMessageType.Information,
                            Properties.Resources.RemovedCurrentContentsOfDatabase));
                    }
                    else
                    {
                        this.hasErrors = true;
                        string message = Properties.Resources.ErrorDeletingCurrentContentsOfDatabase;
                        this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, message));
                    }
                }
            }
            catch (Exception error)
            {
                // Connection, timeout or cast failures land here and use a separate resource
                // message followed by the exception text.
                this.hasErrors = true;
                string message = Properties.Resources.ErrorDeletingCurrentContentsOfDatabase2 + error.Message;
                this.WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null, ConverterMessageType.Error, message));
            }
        }

        private bool LinkFilesExists()
        {
            // Looks in the parent of the source folder for subfolders named "import" and "export";
            // either one may be absent and is then null.
            DirectoryInfo generalDirectory = new DirectoryInfo(this.dosNccPath).Parent.GetDirectories("import").FirstOrDefault();
            DirectoryInfo fakeGeneralDirectory = new DirectoryInfo(this.dosNccPath).Parent.GetDirectories("export").FirstOrDefault();
            // The import folder is checked first. Finding any uc*.txt or dc*.txt file in either
            // folder is enough to return true.
            if (generalDirectory != null)
            {
                //  Смотрим есть ли файлы выгрузки связей в головной сети (сети 1-го уровня)
                if (generalDirectory.GetFiles("uc*.txt", SearchOption.TopDirectoryOnly).Any()
                    || generalDirectory.GetFiles("dc*.txt", SearchOption.TopDirectoryOnly).Any())
                {
                    return true;
                }
            }

            if (fakeGeneralDirectory != null)
            {
                //  Смотрим есть ли файлы выгрузки связей в подсетях.
                if (fakeGeneralDirectory.GetFiles("uc*.txt").Any() || fakeGeneralDirectory.GetFiles("dc*.txt").Any())
                {
                    return true;
                }
            }

            // Returns false when neither folder exists or neither holds a matching file.
            return false;
        }
    }
}
