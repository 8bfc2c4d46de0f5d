namespace Lantevan.WinNcc.Contracts.Settings
{
    using System.Xml.Serialization;
    using Lantevan.WinNcc.Core;

    /// <summary>
    /// Локальные настройки клиентского приложения.
    /// </summary>
    [XmlRoot("local-settings")]
    [SettingsType(SettingsType.Local)]
    public class LocalSettingsSection : SettingsSection
    {
        /// <summary>
        /// Loaded and saved as a file of its own, apart from the shared settings store, because
        /// UseOwnStorage returns true.
        /// </summary>
        private readonly string fileName = "localsettings.xml";

        private string exportDirectoryPath;

        private string exportEnvelopePath;

        private string licenseReportPath;

        private string auditJournalReportPath;

        private string envelopeJournalReportPath;

        /// <summary>
        /// Путь к папке для экспорта конвертов.
        /// </summary>
        [XmlElement(DataType = "string")]
        public string ExportDirectoryPath 
        {
            get
            {
                // Null, empty or whitespace all fall back to the default folder, so a blank
                // setting never comes back as the path.
                if (string.IsNullOrWhiteSpace(exportDirectoryPath))
                {
                    return ApplicationCatalogConstants.DefaultExportFolder;
                }

                return exportDirectoryPath;
            }

            set
            {
                exportDirectoryPath = value;
            }
        }

        /// <summary>
        /// Путь по умолчанию для сохранения отчетов о лицензии.
        /// </summary>
        [XmlElement(DataType = "string")]
        public string LicenseReportPath
        {
            get
            {
                // A blank value is resolved to the current user's desktop on each read rather than
                // being stored.
                if (string.IsNullOrWhiteSpace(licenseReportPath))
                {
                    // Получаем путь к папке "Рабочий стол"
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop);
                }

                return licenseReportPath;
            }

            set
            {
                licenseReportPath = value;
            }
        }

        /// <summary>
        /// Путь по умолчанию для сохранения отчетов о журнале аудита.
        /// </summary>
        [XmlElement(DataType = "string")]
        public string AuditJournalReportPath
        {
            get
            {
                // A blank value falls back to the user's documents folder.
                if (string.IsNullOrWhiteSpace(auditJournalReportPath))
                {
                    // Получаем путь к папке "Мои документы"
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                return auditJournalReportPath;
            }

            set
            {
                auditJournalReportPath = value;
            }
        }

        /// <summary>
        /// Путь по умолчанию для сохранения отчетов о журнале конвертов.
        /// </summary>
        [XmlElement(DataType = "string")]
        public string EnvelopeJournalReportPath
        {
            get
            {
                // A blank value falls back to the user's documents folder, the same fallback as
                // the audit journal path.
                if (string.IsNullOrWhiteSpace(envelopeJournalReportPath))
                {
                    // Получаем путь к папке "Мои документы"
                    return System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
                }

                return envelopeJournalReportPath;
            }

            set
            {
                envelopeJournalReportPath = value;
            }
        }

        /// <summary>
        /// Путь по умолчанию для экспорта файлов конвертов.
        /// </summary>
        [XmlElement(DataType = "string")]
        public string ExportEnvelopePath 
        {
            get
            {
                string path;
                // Unlike the other paths, the result is also checked on disk: a set path that no
                // longer exists falls back to the desktop, so the getter can return something
                // other than what was set.
                path = string.IsNullOrWhiteSpace(exportEnvelopePath) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) : exportEnvelopePath;

                return !System.IO.Directory.Exists(path) ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop) : path;
            }

            set
            {
                exportEnvelopePath = value;
            }
        }

        /// <summary>
        /// Возвращает значение, указывающее, должен ли текущий файл настроек храниться в отдельном файле.
        /// </summary>
        public override bool UseOwnStorage
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Загрузка параметров.
        /// </summary>
        protected override void LoadProtected()
        {
            // Reads a separate instance from the file and copies it over property by property; a
            // null result leaves the current values untouched.
            LocalSettingsSection settings = ApplicationSettingsHelper.LoadSettings<LocalSettingsSection>(this.fileName);

            if (settings != null)
            {
                // The getters apply the fallbacks, so after loading the fields hold the resolved
                // defaults instead of blanks, and a later save writes them out.
                this.ExportDirectoryPath = settings.ExportDirectoryPath;
                this.ExportEnvelopePath = settings.ExportEnvelopePath;
                this.LicenseReportPath = settings.LicenseReportPath;
                this.AuditJournalReportPath = settings.AuditJournalReportPath;
                this.EnvelopeJournalReportPath = settings.EnvelopeJournalReportPath;
            }
        }

        /// <summary>
        /// Сохранение параметров.
        /// </summary>
        protected override void SaveProtected()
        {
            // Serialises through the XML attributes on this class, with the fallbacks from the
            // getters applied to the written values.
            ApplicationSettingsHelper.SaveSettings(this, this.fileName);
        }
    }
}
