using Stubs.SqlServer;
using SqlConnectionStringBuilder = System.Data.SqlClient.SqlConnectionStringBuilder;

namespace Lantevan.WinNcc.Edm.Connections
{
    /// <summary>
    /// Класс (фабрика), создающий объекты классов <see cref="SqlConnection"/>.
    /// </summary>
    public sealed class ConnectionFactory
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        public ConnectionFactory(string connectionString)
        {
            // Passing the string through SqlConnectionStringBuilder parses and normalizes it, so a
            // malformed string fails here and not on first use.
            ConnectionString = new SqlConnectionStringBuilder(connectionString).ConnectionString;
        }

        /// <summary>
        /// Строка подключения.
        /// </summary>
        public string ConnectionString { get; private set; }

        /// <summary>
        /// Создание объекта.
        /// </summary>
        /// <returns>Объект класса <see cref="SqlConnection"/>.</returns>
        public SqlConnection Create()
        {
            // Each call returns a new, unopened connection; the caller opens it and must dispose
            // it.
            return new SqlConnection(ConnectionString);
        }
    }
}
