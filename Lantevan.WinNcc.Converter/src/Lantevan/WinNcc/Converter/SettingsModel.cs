using System.ComponentModel;
using System.Configuration;
using Stubs.SqlServer;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
using System.IO;
using System.Net;
using System.Security;
using Lantevan.WinNcc.Pipelines;

namespace Lantevan.WinNcc.Converter
{
    /// <summary>
    /// Параметры конвертации: подключение к СУБД WinNcc и папка с ДОС БД.
    /// Сервер и имена баз по умолчанию берутся из строк подключения файла конфигурации.
    /// </summary>
    public class SettingsModel : INotifyPropertyChanged
    {
        private const string ConnectionStringName = "WinNccContext";

        private const string JournalsConnectionStringName = "JournalDataContext";

        private readonly string journalsDbName;

        private string winNccDbServer;

        private string dbName;

        private string userName;

        private SecureString password;

        private string dosNccFolder;

        public SettingsModel()
        {
            var connection = GetConfiguredConnection(ConnectionStringName);
            winNccDbServer = connection.DataSource;
            dbName = connection.InitialCatalog;
            journalsDbName = GetConfiguredConnection(JournalsConnectionStringName).InitialCatalog;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Строка подключения (EDM) к БД WinNcc.
        /// </summary>
        public string ConnectionString
        {
            get { return GetConnectionString(DbName); }
        }

        public string DbName
        {
            get { return dbName; }
            set { dbName = value; OnPropertyChanged("DbName"); }
        }

        /// <summary>
        /// Папка с резервной копией ДОС ЦУС (с подпапками DB, IMPORT и EXPORT).
        /// </summary>
        public string DosNccFolder
        {
            get { return dosNccFolder; }
            set { dosNccFolder = value; OnPropertyChanged("DosNccFolder"); }
        }

        /// <summary>
        /// Параметры заполнены: указаны сервер, база и существующая папка ДОС БД.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return !string.IsNullOrWhiteSpace(WinNccDbServer) && !string.IsNullOrWhiteSpace(DbName) &&
                       !string.IsNullOrWhiteSpace(DosNccFolder) && Directory.Exists(DosNccFolder);
            }
        }

        /// <summary>
        /// Строка подключения (EDM) к БД журналов на том же сервере.
        /// </summary>
        public string JournalsConnectionString
        {
            get { return GetConnectionString(journalsDbName); }
        }

        /// <summary>
        /// Пароль; при пустом имени пользователя используется проверка подлинности Windows.
        /// </summary>
        public SecureString Password
        {
            get { return password; }
            set { password = value; OnPropertyChanged("Password"); }
        }

        public string UserName
        {
            get { return userName; }
            set { userName = value; OnPropertyChanged("UserName"); }
        }

        public string WinNccDbServer
        {
            get { return winNccDbServer; }
            set { winNccDbServer = value; OnPropertyChanged("WinNccDbServer"); }
        }

        private static SqlConnectionStringBuilder GetConfiguredConnection(string name)
        {
            var settings = ConfigurationManager.ConnectionStrings[name];
            return new SqlConnectionStringBuilder(settings == null ? string.Empty : new ConnectionBuilder(settings.ConnectionString).DataBaseConnectionString);
        }

        private string GetConnectionString(string database)
        {
            var builder = new SqlConnectionStringBuilder { DataSource = WinNccDbServer, InitialCatalog = database ?? string.Empty };
            if (string.IsNullOrEmpty(UserName))
            {
                builder.IntegratedSecurity = true;
            }
            else
            {
                builder.UserID = UserName;
                builder.Password = new NetworkCredential(string.Empty, Password ?? new SecureString()).Password;
            }

            return new ConnectionBuilder(builder.ConnectionString).EntityConnectionString;
        }

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
