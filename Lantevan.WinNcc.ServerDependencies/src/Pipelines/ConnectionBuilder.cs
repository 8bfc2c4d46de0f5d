using System;
using System.Data.Entity.Core.EntityClient;
using Stubs.SqlServer;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;
using Lantevan.WinNcc.ServerDependencies.Properties;

namespace Lantevan.WinNcc.Pipelines
{
    /// <summary>
    /// Вспомогательный класс для формирования строк подключения к БД и EDM-модели
    /// </summary>
    public sealed class ConnectionBuilder
    {
        const String ConnectionStringParameterName = "connectionString";

        /// <summary>
        /// Провайдер по умолчанию
        /// </summary>
        private const string DefaultProvider = "System.Data.SqlClient";

        /// <summary>
        /// Метаданные EDM-модели по умолчанию
        /// </summary>
        private const string DefaultMetadata = @"res://*/WinNccModel.csdl|res://*/WinNccModel.ssdl|res://*/WinNccModel.msl";

        /// <summary>
        /// Метаданные для доступа к БД журналов событий
        /// </summary>
        private const string DefaultJournalsMetadata = @"res://*/JournalDataContext.csdl|res://*/JournalDataContext.ssdl|res://*/JournalDataContext.msl";

        public ConnectionBuilder(String connectionString, String journalsConnectionString = null)
        {
            // Проверка строки на Null и пустую строку
            if (String.IsNullOrWhiteSpace(connectionString))
            {
                // Whitespace-only input is rejected here as well, before either parser sees it.
                throw new ArgumentException(Resources.ConnectionParamsNotSpecified, ConnectionStringParameterName);
            }

            // The entity form is tried first. Each builder throws ArgumentException on a keyword
            // it does not know, so an entity string fails the SqlClient parse and a plain SQL
            // Server string fails the entity parse. That exception is the only signal the two Try
            // methods use.
            if (TryParseEntityConnectionString(connectionString, journalsConnectionString))
            {
                return; // Успешно спарсили строку подключения к EDM-модели
            }

            if (TryParseDbConnectionString(connectionString, journalsConnectionString))
            {
                return; // Успешно спарсили строку подключения к БД
            }

            // Reached only when the string fits neither form. Emptiness was already reported with
            // its own message above.
            throw new FormatException(Resources.ConnectionStringFormatIsIncorrect);
        }

        /// <summary>
        /// Строка подключения к EDM-модели
        /// </summary>
        public String EntityConnectionString { get; private set; }

        /// <summary>
        /// Строка подключения к журналам событий
        /// </summary>
        public String JournalsEntityConnectionString { get; private set; }

        /// <summary>
        /// Строка подключения к БД
        /// </summary>
        public String DataBaseConnectionString { get; private set; }

        /// <summary>
        /// Строка подключения к БД журналов событий
        /// </summary>
        public String JournalsDataBaseConnectionString { get; private set; }

        /// <summary>
        /// Создает подключение к EDM-модели
        /// </summary>
        /// <returns>Экземпляр подключения к EDM-модели</returns>
        public EntityConnection CreateEntityConnection()
        {
            // Uses whichever entity string the constructor produced, either the one given or one
            // derived from a plain SQL Server string.
            return new EntityConnection(EntityConnectionString);
        }

        /// <summary>
        /// Создает подключение к БД
        /// </summary>
        /// <returns>Экземпляр подключения к БД</returns>
        public SqlConnection GetDbConnection()
        {
            // Uses the SQL Server string, either given directly or taken from the entity string's
            // provider part.
            return new SqlConnection(DataBaseConnectionString);
        }

        /// <summary>
        /// Создает построитель строки подключения к EDM-модели из строки подключения к БД
        /// </summary>
        /// <param name="dataBaseConnectionString">Строка подключения к БД</param>
        /// <param name="metadata">Метаданные EDM-модели</param>
        /// <returns>Построитель строки подключения к EDM-модели</returns>
        static EntityConnectionStringBuilder CreateEntityConnectionStringBuilderFromDbConnectionString(string dataBaseConnectionString, string metadata)
        {
            // The provider is always SqlClient, whatever the input. Metadata chooses between the
            // main model and the journal model resources.
            return new EntityConnectionStringBuilder
            {
                ProviderConnectionString = dataBaseConnectionString,
                Provider = DefaultProvider,
                Metadata = metadata
            };
        }

        /// <summary>
        /// Разбор строки подключения к БД
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="journalsConnectionString">Строка подключения к БД журналов</param>
        /// <returns>Возвращает True, если получилось спарсить строку подключения в строку подключения к БД</returns>
        private Boolean TryParseDbConnectionString(String connectionString, String journalsConnectionString)
        {
            try
            {
                // Проверяем строку на корректность
                var dataBaseConnectionStringBuilder = new SqlConnectionStringBuilder(connectionString);

                // The builder's normalized output is stored rather than the input text, so both
                // derived strings use the same keyword spelling.
                DataBaseConnectionString = dataBaseConnectionStringBuilder.ConnectionString;

                var entityConnectionStringBuilder =
                    CreateEntityConnectionStringBuilderFromDbConnectionString(DataBaseConnectionString, DefaultMetadata);

                EntityConnectionString = entityConnectionStringBuilder.ConnectionString;

                // Only null skips the journal strings. A journal string that is not valid SQL
                // Server syntax throws ArgumentException, and the whole call returns false even
                // though the main string parsed.
                if (journalsConnectionString != null)
                {
                    // The builder variable is reused. The main strings were already copied into
                    // the properties, so they are not affected.
                    dataBaseConnectionStringBuilder = new SqlConnectionStringBuilder(journalsConnectionString);
                    JournalsDataBaseConnectionString = dataBaseConnectionStringBuilder.ConnectionString;

                    entityConnectionStringBuilder = CreateEntityConnectionStringBuilderFromDbConnectionString(
                        JournalsDataBaseConnectionString, DefaultJournalsMetadata);
                    JournalsEntityConnectionString = entityConnectionStringBuilder.ConnectionString;
                }

                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Разбор строки подключения к EDM-модели
        /// </summary>
        /// <param name="connectionString">Строка подключения</param>
        /// <param name="journalsConnectionString">Строка подключения к БД журналов</param>
        /// <returns>Возвращает True, если получилось спарсить строку подключения в строку подключения к EDM-модели</returns>
        private Boolean TryParseEntityConnectionString(String connectionString, String journalsConnectionString)
        {
            try
            {
                // Проверяем строку на корректность
                var builderEfConnectionString = new EntityConnectionStringBuilder(connectionString);

                EntityConnectionString = builderEfConnectionString.ConnectionString;
                // The embedded SQL Server string is taken as is. This keeps
                // DataBaseConnectionString and GetDbConnection consistent with the entity string.
                DataBaseConnectionString = builderEfConnectionString.ProviderConnectionString;

                // Only null skips the journal strings, and they then stay null. An empty string is
                // still handed to the parser.
                if (journalsConnectionString != null)
                {
                    builderEfConnectionString = new EntityConnectionStringBuilder(journalsConnectionString);
                    JournalsEntityConnectionString = builderEfConnectionString.ConnectionString;
                    JournalsDataBaseConnectionString = builderEfConnectionString.ProviderConnectionString;
                }

                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }
    }
}
