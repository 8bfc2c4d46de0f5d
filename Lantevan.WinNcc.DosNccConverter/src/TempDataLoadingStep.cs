namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using directives.

    using System;
    using System.Collections.Generic;
    using System.Data.EntityClient;
    using Stubs.SqlServer;
    using System.IO;
    using System.Linq;

    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.DosNccConverter.DosNccParadoxReader;
    using Lantevan.WinNcc.DosNccConverter.Properties;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Exceptions;
    using Lantevan.WinNcc.Workflow.LicenseManager;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.KcaInteraction;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.Contracts.Enumerations;

    #endregion

    /// <summary>
    /// Шаг загрузки БД WinNcc из базы dosncc
    /// </summary>
    [TempExportConvertionDescription("AboutNetworkStructure", "AboutNetworkStructure")]
    public class TempDataLoadingStep : BaseConvertingStep
    {
        /// <summary>
        /// Путь к папке с dosncc
        /// </summary>
        private readonly string dosNccPath;
        
        /// <summary>
        /// Параметры подключения к базе WinNcc
        /// </summary>
        private readonly SqlConnection winNccConnection;

        /// <summary>
        /// Показывает, есть ли ошибки при преобразовании
        /// </summary>
        private bool hasErrors;

        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TempDataLoadingStep"/> 
        /// </summary>
        /// <param name="winNccConnectionString">
        /// Строка подключения к WinNcc
        /// </param>
        /// <param name="dosNccPath">
        /// Путь к папке с базой в формате dosncc
        /// </param>
        /// <param name="licenseContainer">
        /// Контейнер данных о лицензии
        /// </param>
        public TempDataLoadingStep(string winNccConnectionString, string dosNccPath, ILicenseContainer licenseContainer)
            : base(winNccConnectionString, licenseContainer, null)
        {
            this.dosNccPath = dosNccPath;

            // подключение к WinNcc
            var entityBuilder = new EntityConnectionStringBuilder(winNccConnectionString);
            // The entity (EDM) connection string is unwrapped to its inner provider string, since
            // SqlConnection cannot parse the metadata/provider parts. One connection is shared by
            // every loader in this step, and each loader opens and closes it in turn.
            this.winNccConnection = new SqlConnection(entityBuilder.ProviderConnectionString.Trim());
        }

        #endregion

        #region Реализация IConverterStep

        /// <summary>
        /// Запускает шаг преобразования
        /// </summary>
        public override void DoWork()
        {
            this.LoadDataFromDosNccToTempTables();
        }

        /// <summary>
        /// Определяет, нужно ли выполнять последующие шаги преобразования
        /// </summary>
        public override bool ShouldContinue()
        {
            return !this.hasErrors;
        }

        #endregion

        #region Методы

        #region Работа с БД

        /// <summary>
        /// Загружает данные из базы dosncc в БД WinNcc во временные таблицы
        /// </summary>
        protected void LoadDataFromDosNccToTempTables()
        {
            try
            {
                // Выполняем заполнение данных по Paradox-файлам
                Type type = typeof(DataLoaderFromParadox);
                // Cast throws InvalidCastException if any other attribute type is ever put on
                // DataLoaderFromParadox, so that class must carry only
                // DataLoaderFromParadoxAttribute. Tables load in the order the attributes are
                // returned by reflection.
                List<DataLoaderFromParadoxAttribute> loaderFromParadoxAttributes = type.GetCustomAttributes(true).Cast<DataLoaderFromParadoxAttribute>().ToList();

                foreach (var dataLoaderFromParadoxAttribute in loaderFromParadoxAttributes)
                {
                    DataLoaderFromParadox converter = new DataLoaderFromParadox(dataLoaderFromParadoxAttribute.ParadoxTableName, dataLoaderFromParadoxAttribute.SqlTableName, this.dosNccPath, dataLoaderFromParadoxAttribute.IsOptional);
                    converter.LoadData(this.winNccConnection);
                }

                // This runs between the Paradox tables and the text files. It writes into
                // [Import].[UserCros], the same table that ConvertAllowedLinks fills below.
                this.LoadOwnNetworkLinks();

                // Выполняем заполнение данных из файлов в виде потоков
                type = typeof(DataLoaderFromFiles);
                // The same rule applies here: DataLoaderFromFiles may carry only
                // DataLoaderFromFilesAttribute, or the Cast throws.
                List<DataLoaderFromFilesAttribute> loaderFromFilesAttributes = type.GetCustomAttributes(true).Cast<DataLoaderFromFilesAttribute>().ToList();

                foreach (var dataLoaderFromFilesAttribute in loaderFromFilesAttributes)
                {
                    string filepath = Path.Combine(this.dosNccPath, dataLoaderFromFilesAttribute.FileName);
                    DataLoaderFromFiles converter = new DataLoaderFromFiles(dataLoaderFromFilesAttribute.RegexPatternString, dataLoaderFromFilesAttribute.DestinationTableName);

                    // A missing optional file is skipped. A missing required file is still opened,
                    // so File.OpenRead throws FileNotFoundException, the catch below sets
                    // hasErrors, and later steps are stopped.
                    if (File.Exists(filepath) || !dataLoaderFromFilesAttribute.IsOptional)
                    {
                        converter.Convert(this.winNccConnection, File.OpenRead(filepath));
                    }
                }

                // Загружаем связи между разрешенными и отрицательными УГ
                this.ConvertAllowedLinks(true);
                // The allowed links are loaded twice: true reads uc*.txt from {backup}\Import at
                // the top level only, and false reads uc*.txt from {backup}\Export including
                // subfolders.
                this.ConvertAllowedLinks(false);
                this.ConvertDeniedUserUserLinks();

                // License files are loaded only when the license in the container reports
                // IsMain().
                if (this.LicenseContainer.LicenseInfo.IsMain())
                {
                    this.LoadLicenseFiles();
                }
            }
            catch (Exception e)
            {
                // Any failure aborts the rest of this method, and ShouldContinue then returns
                // false, so later steps do not run on partly filled staging tables.
                this.hasErrors = true;
                this.WriteMessage(new MessageEventArgs(ConverterOperationType.DosNccFetch, null, null, ConverterMessageType.Error, e.Message));
            }
        }

        #region Import links

        /// <summary>
        /// Конвертирует разрешенные ВСС и СВС (не попадающие в ВСС) в таблицу Import.UserCros.
        /// </summary>
        /// <param name="trustedNetworkLinks">
        /// Признак выполнения конвертирования: <c>true</c>, если ВСС <c>false</c>, если СВС, не закрепленных в ВСС.
        /// </param>
        private void ConvertAllowedLinks(bool trustedNetworkLinks)
        {
            // Allowed links from uc*.txt go to [Import].UserCros, which LoadOwnNetworkLinks has
            // already partly filled.
            this.ConvertLinksFromFilesToTable("[Import].UserCros", "uc*.txt", trustedNetworkLinks);
        }

        /// <summary>
        /// Конвертирует запрещенные ВСС и СВС (не попадающие в ВСС) в таблицу Import.DelUserCros.
        /// </summary>
        /// <param name="trustedNetworkLinks">
        /// Признак выполнения конвертирования: <c>true</c>, если ВСС; <c>false</c>, если СВС, не закрепленных в ВСС.
        /// </param>
        private void ConvertDeniedLinks(bool trustedNetworkLinks)
        {
            // Denied links from dc*.txt go to [Import].[DelUserCros].
            this.ConvertLinksFromFilesToTable("[Import].[DelUserCros]", "dc*.txt", trustedNetworkLinks);
        }

        /// <summary>
        /// Конвертирует запрещенные ВСС и СВС (не попадающие в ВСС) в таблицу Import.DelUserCros.
        /// </summary>
        private void ConvertDeniedUserUserLinks()
        {
            this.ConvertDeniedLinks(true);
            this.ConvertDeniedLinks(false);
        }

        /// <summary>
        /// Преобразует файлы со связями между УГ в таблицу из файлов.
        /// </summary>
        /// <param name="tableName">Имя таблицы.</param>
        /// <param name="fileMask">Маска файла.</param>
        /// <param name="trustedNetworkLinks">Признак выполнения конвертирования: <c>true</c>, если ВСС; <c>false</c>, если СВС, не закрепленных в ВСС.</param>
        private void ConvertLinksFromFilesToTable(string tableName, string fileMask, bool trustedNetworkLinks)
        {
            // определяем папку, где указаны файлы с разрешенными связями УГ

            // ==> {папка backup};\data
            DirectoryInfo backupDirectoryInfo = new DirectoryInfo(this.dosNccPath);

            // ==> {папка backup}
            backupDirectoryInfo = backupDirectoryInfo.Parent;

            // ==> {папка backup}\Import или {папка backup}\Export
            backupDirectoryInfo = new DirectoryInfo(Path.Combine(backupDirectoryInfo.FullName, trustedNetworkLinks ? "Import" : "Export"));

            // разбираем все файлы, разворачивая каталоги
            foreach (FileInfo linksFile in backupDirectoryInfo.EnumerateFiles(fileMask, trustedNetworkLinks ? SearchOption.TopDirectoryOnly : SearchOption.AllDirectories))
            {
                // если преобразование ВСС, то добавляем признак ВСС (<c>false</c> == "0", <c>true</c> == "1")
                string linkStatusString = string.Format(" {0}", trustedNetworkLinks ? 1 : 0);

                // The pattern requires a third field (0 or 1) after the two 8-digit hex ids. Each
                // line is given that field by appending linkStatusString, so "0001000A 0001000B"
                // becomes "0001000A 0001000B 1" for Import files and "... 0" for Export files.
                DataLoaderFromFiles converter = new DataLoaderFromFiles(
                                                                        @"(?<ID_UG_1>[0-9a-fA-F]{8})\s+(?<ID_UG_2>[0-9a-fA-F]{8})\s+(?<IsTrustedLink>[0-1]{1})", 
                                                                        tableName,
                                                                        s => s + linkStatusString);

                // The parent folder is fixed by the dosNccPath layout ({backup}\data). If the
                // Import or Export folder does not exist, EnumerateFiles throws
                // DirectoryNotFoundException, and that aborts the whole load.
                converter.Convert(this.winNccConnection, File.OpenRead(linksFile.FullName));
            }
        }

        #endregion

        #region License loading

        /// <summary>
        /// Загружает потоки бинарных данных лицензионных файлов
        /// </summary>
        private void LoadLicenseFiles()
        {
            // ==> {папка backup};\data
            DirectoryInfo backupDirectoryInfo = new DirectoryInfo(this.dosNccPath);

            // ==> {папка backup}
            backupDirectoryInfo = backupDirectoryInfo.Parent;

            // ==> {папка backup}\export
            backupDirectoryInfo = new DirectoryInfo(Path.Combine(backupDirectoryInfo.FullName, "export"));

            // разбираем все файлы, разворачивая каталоги
            foreach (FileInfo licenseFile in backupDirectoryInfo.EnumerateFiles("lantevan.reg", SearchOption.AllDirectories))
            {
                using (FileStream fileStream = File.OpenRead(licenseFile.FullName))
                {
                    // преобразуем в массив
                    var fileContents = new byte[fileStream.Length];
                    // A single Read assumes the whole file arrives in one call. The cast to int
                    // limits the file to 2 GB.
                    fileStream.Read(fileContents, 0, (int)fileStream.Length);

                    using (var command = new SqlCommand("INSERT INTO  [Import].[LicenseFiles] VALUES (@name, @binaryValue)", this.winNccConnection))
                    {
                        // The shared connection is opened and closed around each insert because
                        // the other loaders expect it to be closed between uses. An exception here
                        // leaves it open.
                        this.winNccConnection.Open();
                        command.Parameters.Add("@binaryValue", System.Data.SqlDbType.VarBinary, fileContents.Length).Value = fileContents;
                        // Every row is stored under the fixed name "LANTEVAN.REG", whatever the
                        // case of the file found. If several subfolders hold the file, one row is
                        // inserted per copy.
                        command.Parameters.Add("@name", System.Data.SqlDbType.NVarChar, 13).Value = "LANTEVAN.REG";
                        command.ExecuteNonQuery();
                        this.winNccConnection.Close();
                    }
                }
            }
        }

        #endregion

        #region Загрузка Vss-Svs связей

        /// <summary>
        /// Загружает информацию о связях ВСС-СВС из файлов ...\data\IPLINK.VSx
        /// </summary>
        private void LoadOwnNetworkLinks()
        {
            try
            {
                this.winNccConnection.Open();
                // The own network number is formatted as 4 uppercase hex digits, for example 4660
                // becomes "1234". These digits pick the IPLINK.VSx data for this network.
                string vss = this.LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber.ToString("X4");
                UserCrossParadoxDataReader reader = new UserCrossParadoxDataReader(this.dosNccPath, vss);
                DataLoaderFromParadox.MakeBulkCopy(this.winNccConnection, "[Import].[UserCros]", reader);
            }
            finally
            {
                // The connection is closed even on failure so the next loader can Open it. The
                // exception still propagates to the caller's catch.
                this.winNccConnection.Close();
            }
        }
        #endregion
        #endregion

        #endregion
    }
}
