/*
 * Reads the stored state of one trusted network from the database through stored procedures in the
 * Import schema, and turns each result set into in-memory cache objects: id pairs, nodes, linkable
 * objects and link statuses. Every read runs on one shared connection that the Connection property
 * creates and opens as needed. Each Get method builds a stored-procedure command on that
 * connection and, except the legacy collectives read, passes @TrustedNetworkId. It reads every row
 * inside a using block and returns a fully built collection, not a lazy sequence. Callers release
 * the connection with CloseConnection or Dispose once they have finished reading.
 */
namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using System.Linq;

    using Lantevan.WinNcc.Communication.Server.NetworkImportManager.DbStateChache;
    using Lantevan.WinNcc.Contracts.Enumerations;

    /// <summary>
    /// Загрузчик данных для импорта.
    /// Считывает из БД текущее состояние сети с помощью хранимых процедур.
    /// </summary>
    /// <remarks>
    /// См. СКПФ-40834
    /// См. СКПФ-10197
    /// </remarks>
    public class ImportDataLoader : IDisposable
    {
        /// <summary>
        /// Имя процедуры для получения данных о тракте.
        /// </summary>
        private const string GetApplicationTaskRegistrationForImportProcedureName = "[Import].[usp_GetApplicationTaskRegistrationForImport]";

        /// <summary>
        /// Имя процедуры для получения данных о колективах.
        /// </summary>
        private const string GetCollectivesForImportProcedureName = "[Import].usp_GetCollectivesForImport";

        /// <summary>
        /// Имя процедуры для получения данных о прошлых колективах.
        /// </summary>
        private const string GetLegacyCollectivesForNetworkProcedureName = "[Import].[usp_GetLegacyCollectivesForNetwork]";

        /// <summary>
        /// Имя процедуры для получения данных об управляемых объектах.
        /// </summary>
        private const string GetLinkableNetworkObjectsForImportProcedureName = "[Import].usp_GetLinkableNetworkObjectsForImport";

        /// <summary>
        /// Имя процедуры для получения данных о связях.
        /// </summary>
        private const string GetLinksForImportProcedureName = "[Import].usp_GetLinksForImport";

        /// <summary>
        /// Имя процедуры для получения данных о узлах.
        /// </summary>
        private const string GetNetworkNodesForImportProcedureName = "[Import].usp_GetNetworkNodesForImport";

        /// <summary>
        /// Имя процедуры для получения данных о доступе.
        /// </summary>
        private const string GetUserDivisionRegistrationsForImportProcedureName = "[Import].usp_GetUserDivisionRegistrationsForImport";

        /// <summary>
        /// Строка подключения.
        /// </summary>
        private readonly string connectionString;

        /// <summary>
        /// Подключение.
        /// </summary>
        private SqlConnection connection;

        /// <summary>
        /// Класс для загрузки данных для импорта.
        /// </summary>
        /// <param name="connectionString">Строка подключения.</param>
        public ImportDataLoader(string connectionString)
        {
            // Only null is rejected here; an empty or malformed connection string is accepted and
            // fails only on the first access to Connection.
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }

            this.connectionString = connectionString;
        }

        /// <summary>
        /// Возвращает подключение.
        /// </summary>
        protected SqlConnection Connection
        {
            // Every Get method goes through this getter, so all reads share one connection object
            // and open it only when first needed.
            get
            {
                // The connection object is created once and then reused; it is not recreated after
                // CloseConnection.
                if (this.connection == null)
                {
                    this.connection = new SqlConnection(this.connectionString);
                }

                // Any state other than Open leads to another Open call, so reads can continue
                // after CloseConnection without building a new loader.
                if (this.connection.State != ConnectionState.Open)
                {
                    this.connection.Open();
                }

                return this.connection;
            }
        }

        /// <summary>
        /// Закрывает подключение.
        /// </summary>
        public void CloseConnection()
        {
            // Does nothing if no read has happened yet; the object is kept so that Connection can
            // open it again later.
            if (this.connection != null)
            {
                this.connection.Close();
            }
        }

        /// <summary>
        /// Освобождает занятые ресурсы.
        /// </summary>
        public void Dispose()
        {
            // The field keeps pointing at the disposed connection, so Connection will not create a
            // new one afterwards.
            if (this.connection != null)
            {
                this.connection.Dispose();
            }
        }

        /// <summary>
        /// Возвращает данные о тракте.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Словарь.</returns>
        /// <remarks> 
        /// См. СКПФ-28683 
        /// </remarks>
        public IDictionary<LinkDbCacheObject, bool> GetApplicationTaskRegistrationsForImport(int trustedNetworkId)
        {
            // Each row becomes a key, and every value starts as false. A repeated pair makes Add
            // throw only if LinkDbCacheObject equality treats the two keys as equal.
            var registrations = new Dictionary<LinkDbCacheObject, bool>();
            SqlCommand cmd = new SqlCommand(GetApplicationTaskRegistrationForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                // Ordinals are resolved once, before the loop. A result set without these columns
                // fails here, before any row is read.
                int firstValueColumnIndex = reader.GetOrdinal("FirstValue");
                int secondValueColumnIndex = reader.GetOrdinal("SecondValue");
                while (reader.Read())
                {
                    registrations.Add(
                        new LinkDbCacheObject
                        {
                            FirstId = reader.GetInt32(firstValueColumnIndex),
                            SecondId = reader.GetInt32(secondValueColumnIndex)
                        },
                        false);
                }
            }

            return registrations;
        }

        /// <summary>
        /// Возвращает данные о коллективах.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Словарь.</returns>
        /// <remarks> 
        /// См. СКПФ-28683 
        /// </remarks>
        public IDictionary<LinkDbCacheObject, bool> GetCollectivesForImport(int trustedNetworkId)
        {
            // Same pattern as GetApplicationTaskRegistrationsForImport: FirstValue and SecondValue
            // form the key, and every flag starts as false.
            var registrations = new Dictionary<LinkDbCacheObject, bool>();
            SqlCommand cmd = new SqlCommand(GetCollectivesForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                int firstValueColumnIndex = reader.GetOrdinal("FirstValue");
                int secondValueColumnIndex = reader.GetOrdinal("SecondValue");
                while (reader.Read())
                {
                    registrations.Add(
                        new LinkDbCacheObject
                            {
                                FirstId = reader.GetInt32(firstValueColumnIndex),
                                SecondId = reader.GetInt32(secondValueColumnIndex)
                            },
                        false);
                }
            }

            return registrations;
        }

        /// <summary>
        /// Получает унаследованные коллективы для данной сети
        /// </summary>
        /// <returns>Кортеж <c>Tuple&lt;HashCodeWithNetworkNumber, CollectiveId&gt;</c></returns>
        public IEnumerable<Tuple<string, int>> GetExistingLegacyCollectives()
        {
            // Unlike the other reads, no @TrustedNetworkId parameter is passed, so the rows are
            // whatever the procedure returns without it.
            var collectives = new List<Tuple<string, int>>();
            SqlCommand cmd = new SqlCommand(GetLegacyCollectivesForNetworkProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            using (var reader = cmd.ExecuteReader())
            {
                int collectiveTypeIdentifierColumnIndex = reader.GetOrdinal("CollectiveTypeIdentifier");
                int collectiveIdentifierColumnIndex = reader.GetOrdinal("CollectiveIdentifier");
                int networkNumberColumnIndex = reader.GetOrdinal("NetworkNumber");
                while (reader.Read())
                {
                    // The key is the network number and then the collective type, each written as
                    // at least four uppercase hex digits. For example, network 10 with type 255
                    // gives "000A00FF". A value above 0xFFFF gets more digits, so network 0x12345
                    // with type 1 gives "1234500001" and the boundary between the two parts moves.
                    var hashCodeWithNetworkNumber = string.Format(
                        "{0:X4}{1:X4}",
                        reader.GetInt32(networkNumberColumnIndex),
                        reader.GetInt32(collectiveTypeIdentifierColumnIndex));
                    // The collective identifier is paired with the composed key. The list keeps
                    // the reader's order and keeps duplicates, because nothing here checks for
                    // repeated keys.
                    collectives.Add(new Tuple<string, int>(
                        hashCodeWithNetworkNumber,
                        reader.GetInt32(collectiveIdentifierColumnIndex)));
                }
            }

            return collectives;
        }

        /// <summary>
        /// Возвращает управляемые объекты.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Перечисление.</returns>
        /// <remarks> 
        /// См. СКПФ-28683 
        /// </remarks>
        public IEnumerable<LinkableDbCacheObject> GetLinkableNetworkObjectsForImport(int trustedNetworkId)
        {
            // Objects are collected in reader order, one per row, and no deduplication is done.
            var networkObject = new List<LinkableDbCacheObject>();
            SqlCommand cmd = new SqlCommand(GetLinkableNetworkObjectsForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                int idColumnIndex = reader.GetOrdinal("Id");
                int nameColumnIndex = reader.GetOrdinal("Name");
                int networkNumberColumnIndex = reader.GetOrdinal("NetworkNumber");
                int innerNetworkIdentifierColumnIndex = reader.GetOrdinal("InnerNetworkIdentifier");
                int collectiveTypeIdentifierColumnIndex = reader.GetOrdinal("CollectiveTypeIdentifier");
                while (reader.Read())
                {
                    // The constructor takes the values in the order id, network number, inner
                    // network identifier, name and collective type; this differs from the order of
                    // the ordinal lookups above.
                    var obj = new LinkableDbCacheObject(
                        reader.GetInt32(idColumnIndex),
                        reader.GetInt32(networkNumberColumnIndex),
                        reader.GetInt32(innerNetworkIdentifierColumnIndex),
                        reader.GetString(nameColumnIndex),
                        reader.GetInt32(collectiveTypeIdentifierColumnIndex));
                    networkObject.Add(obj);
                }
            }

            return networkObject;
        }

        /// <summary>
        /// Возвращает данные о связях.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Словарь.</returns>
        /// <remarks> 
        /// См. СКПФ-93728 
        /// </remarks>
        public IDictionary<LinkDbCacheObject, LinkStatusDbCacheObject> GetLinksForImport(int trustedNetworkId)
        {
            // Keys are ordered object-id pairs taken from FirstObjectId and SecondObjectId. Each
            // value carries the stored status and an IsUsed flag that starts as false.
            var links = new Dictionary<LinkDbCacheObject, LinkStatusDbCacheObject>();
            SqlCommand cmd = new SqlCommand(GetLinksForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                int firstObjectIdColumnIndex = reader.GetOrdinal("FirstObjectId");
                int secondObjectColumnIndex = reader.GetOrdinal("SecondObjectId");
                int linkStatusColumnIndex = reader.GetOrdinal("LinkStatusID");
                while (reader.Read())
                {
                    // LinkStatusID is cast to LinkStatus without a range check, so a number
                    // outside the enum becomes an undefined LinkStatus value instead of causing an
                    // error.
                    links.Add(
                        new LinkDbCacheObject
                        {
                            FirstId = reader.GetInt32(firstObjectIdColumnIndex),
                            SecondId = reader.GetInt32(secondObjectColumnIndex)
                        },
                        new LinkStatusDbCacheObject
                        {
                            LinkStatus = (LinkStatus)reader.GetInt32(linkStatusColumnIndex),
                            IsUsed = false
                        });
                }
            }

            return links;
        }

        /// <summary>
        /// Возвращает данные об узлах сети.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Данные об узлах.</returns>
        /// <remarks> 
        /// См. СКПФ-20044
        /// </remarks>
        public IEnumerable<NodeDbCacheObject> GetNetworkNodesForImport(int trustedNetworkId)
        {
            // One NodeDbCacheObject is built per row, in reader order.
            var networkObject = new List<NodeDbCacheObject>();
            SqlCommand cmd = new SqlCommand(GetNetworkNodesForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                int idColumnIndex = reader.GetOrdinal("Id");
                int nameColumnIndex = reader.GetOrdinal("Name");
                int networkNumberColumnIndex = reader.GetOrdinal("NetworkNumber");
                int innerNetworkIdentifierColumnIndex = reader.GetOrdinal("InnerNetworkIdentifier");
                int numberInsideNetworkColumnIndex = reader.GetOrdinal("NumberInsideNetwork");
                int numberOnCoordinatorColumnIndex = reader.GetOrdinal("NumberOnCoordinator");
                int keyVariantColumnIndex = reader.GetOrdinal("KeyVariant");
                int domainModelColumnIndex = reader.GetOrdinal("DomainModelType");
                // TunnelCount and KeyVariant are the only columns checked for NULL below; every
                // other column is read directly.
                int tunnelCountIndex = reader.GetOrdinal("TunnelCount");

                while (reader.Read())
                {
                    int id = reader.GetInt32(idColumnIndex);
                    int networkNumber = reader.GetInt32(networkNumberColumnIndex);
                    int networkNodeID = reader.GetInt32(innerNetworkIdentifierColumnIndex);
                    string name = reader.GetString(nameColumnIndex);
                    int numberInsideNetwork = reader.GetInt32(numberInsideNetworkColumnIndex);
                    int numberInCoordinator = reader.GetInt32(numberOnCoordinatorColumnIndex);
                    // A NULL key variant becomes 0, so a missing value cannot be told apart from a
                    // stored 0 once the node is cached.
                    int keyVariant = reader.IsDBNull(keyVariantColumnIndex) ? 0 : reader.GetInt32(keyVariantColumnIndex);
                    // DomainModelType is read as a 64-bit integer and then cast to
                    // Contracts.DomainModel for the constructor.
                    long domainModel = reader.GetInt64(domainModelColumnIndex);
                    // Unlike KeyVariant, a NULL tunnel count stays null, so the node can keep "no
                    // value" apart from a count of zero.
                    int? tunnelCount = reader.IsDBNull(tunnelCountIndex) ? null : reader.GetInt32(tunnelCountIndex);

                    // The arguments follow the constructor's order, which places name after the
                    // inner network identifier rather than in the order of the ordinal lookups.
                    var obj = new NodeDbCacheObject(
                        id, networkNumber, networkNodeID, name, numberInsideNetwork, numberInCoordinator, keyVariant, (Contracts.DomainModel)domainModel, tunnelCount);
                    networkObject.Add(obj);
                }
            }

            return networkObject;
        }

        /// <summary>
        /// Возвращает данные о доступе.
        /// </summary>
        /// <param name="trustedNetworkId">Идентификатор сети <see cref="TrustedNetwork"/>.</param>
        /// <returns>Словарь.</returns>
        /// <remarks> 
        /// См. СКПФ-28683 
        /// </remarks>
        public IDictionary<int, Dictionary<LinkDbCacheObject, bool>> GetUserDivisionRegistrationsForImport(int trustedNetworkId)
        {
            // Raw pairs are collected first, so that they can be grouped by their first value once
            // the reader is closed.
            List<Tuple<int, int>> registrations = new List<Tuple<int, int>>();
            SqlCommand cmd = new SqlCommand(GetUserDivisionRegistrationsForImportProcedureName, this.Connection);
            cmd.CommandType = CommandType.StoredProcedure;

            cmd.Parameters.Add(new SqlParameter("@TrustedNetworkId", trustedNetworkId));
            using (var reader = cmd.ExecuteReader())
            {
                int firstValueColumnIndex = reader.GetOrdinal("FirstValue");
                int secondValueColumnIndex = reader.GetOrdinal("SecondValue");
                while (reader.Read())
                {
                    int firstValue = reader.GetInt32(firstValueColumnIndex);
                    int secondValue = reader.GetInt32(secondValueColumnIndex);
                    registrations.Add(new Tuple<int, int>(firstValue, secondValue));
                }
            }

            // Rows are grouped by FirstValue, and each group becomes an inner dictionary keyed by
            // the full pair, with every value false. For example, rows (5,1), (5,2) and (7,1) give
            // {5: {(5,1), (5,2)}, 7: {(7,1)}}. No rows give an empty dictionary. A pair that
            // appears twice within one group makes ToDictionary throw if LinkDbCacheObject
            // equality treats the two keys as equal.
            return registrations.GroupBy(x => x.Item1).ToDictionary(x => x.Key, x => x.ToDictionary(item => new LinkDbCacheObject { FirstId = item.Item1, SecondId = item.Item2 }, item => false));
        }
    }
}
