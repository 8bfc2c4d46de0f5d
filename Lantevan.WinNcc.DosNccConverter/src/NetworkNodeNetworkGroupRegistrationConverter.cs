using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    ///     Конвертер, который по связям из базы Дос Ncc может отредактировать информацию о принадлежности объектов сетей к
    ///     объединениям в базе WinNcc.
    /// </summary>
    /// <remarks>
    ///     Из-за особенностей переноса сетей на конвертеры копирующие сети должны использовать рабочий или тестируемый
    ///     классификатор!
    ///     (Т.к. наш НСК не обновляется и не редактируется)
    /// </remarks>
    [TempExportConvertionDescription("ToJoinNetworkNodesInNodeGroup", "ToJoinNodesInGroup")]
    internal sealed class NetworkNodeNetworkGroupRegistrationConverter : BaseConverter
    {
        /// <summary>
        ///     Номера групп, которые не удалось найти в нашей базе.
        /// </summary>
        private readonly HashSet<int> nonExistenGroupIds = new HashSet<int>();
        /// <summary>
        /// Коллекция групп, в которые были добавлены узлы в ходе конвертации (без дубликатов).
        /// </summary>
        private readonly List<int> groupIds = new List<int>();
        /// <summary>
        /// Множество элементарных связей, которые были созданы между узлами в ходе конвертации (без дубликатов).
        /// </summary>
        private readonly HashSet<long> links = new HashSet<long>();

       

        /// <summary>
        ///     Создает объект <see cref="NetworkNodeNetworkGroupRegistrationConverter" />.
        /// </summary>
        /// <param name="winNccConnectionString">Строка подключения к таблице результатов в базе WinNcc.</param>
        /// <param name="winNccConnection">Логическое соединение с базой данных WinNcc.</param>
        /// <param name="licenseContainer">Контейнер с информацией о файле лицензии.</param>
        /// <param name="localCache">Локальный кэш сетей и номенклатуры для конвертеров.</param>
        public NetworkNodeNetworkGroupRegistrationConverter(
            string winNccConnectionString,
            SqlConnection winNccConnection,
            ILicenseContainer licenseContainer,
            ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        /// <summary>
        ///     Выполняет основную работу конвертера.
        /// </summary>
        /// <remarks>Метод должен называться DoWork</remarks>
        public override void DoWork()
        {
            // All registrations are read into memory first, so the reader is closed before any
            // write transaction opens on the same connection.
            var registrationDbIds = GetRegistrationsFromDb();
            
            foreach (var pair in registrationDbIds)
            {
                RegisterNodeInNetworkGroup(pair.Key, pair.Value);
            }

            //создать связи между членами групп в конце конвертации
            foreach (var groupId in groupIds)
            {
                CreateNetworkGroupLink(groupId);
            }
        }

        /// <summary>
        /// Создает связь между члена группы.
        /// </summary>
        /// <param name="groupId">Идентификатор группы.</param>
        private void CreateNetworkGroupLink(int groupId)
        {
            // This is declared outside the try block so the error message can name the group when
            // the failure happens after it was loaded. If the failure happens before that, the
            // message carries null.
            string networkGroupName = null;
            try
            {
                List<int> networkNodesIds;
                using (var outerScope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    var group = repository.GetById<NetworkGroup>(groupId);
                    networkGroupName = group.Name;
                    // Adding the group as a link of itself happens once per group. It runs before
                    // the node-to-node links are created, inside the same transaction that reads
                    // the member list.
                    group.AddNetworkGroupLink(group);
                    networkNodesIds = group.NetworkNodes.Select(x => x.Id).ToList();
                    repository.Save();

                    outerScope.Complete();
                }

                // This runs after the outer scope is disposed. Each pairwise link is then saved in
                // its own repository, so one failing pair does not roll back the group's
                // self-link.
                CreateNetworkNodeLinks(networkNodesIds);
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                WriteMessage(
                    MessageBuilder.ErrorMessage(
                        ConverterOperationType.Link,
                        ConverterMessageType.Error,

                        ConverterObjectType.NetworkGroup,
                        networkGroupName,

                        ex.Message));
            }
        }

        /// <summary>
        /// Создает связи между членами группы.
        /// </summary>
        /// <param name="networkNodesIds">Идентификаторы номенклатур.</param>
        private void CreateNetworkNodeLinks(List<int> networkNodesIds)
        {
            // The loops visit every ordered pair of distinct members. A group of n nodes gives
            // n*(n-1) candidate pairs, for example 4 nodes give 12 pairs. A group with zero or one
            // node creates no links.
            foreach (var node1Id in networkNodesIds)
            {
                foreach (var node2Id in networkNodesIds)
                {
                    if (node2Id != node1Id)
                    {
                        // The pair is keyed by the two identifiers in the order given, so the set
                        // only skips a pair already linked in that same order. Because the loops
                        // visit both orders, every unordered pair reaches this check twice.
                        var linkHash = GetLinkHash(node1Id, node2Id);
                        if (!links.Contains(linkHash))
                        {
                            using (var repository = RepositoryFactory.CreateWithoutEvents())
                            {
                                // The node fetched for the second loop variable becomes the link
                                // source, and the node fetched for the first becomes the target.
                                // The success message follows this same order.
                                var node1 = repository.GetById<NetworkNode>(node2Id);
                                var node2 = repository.GetById<NetworkNode>(node1Id);
                                node1.CreateLinkWithNetworkNode(node2, repository, TechnicalLinkReasons.NetworkGroup);
                                repository.Save();

                                WriteMessage(MessageBuilder.SuccessMessage(
                                    ConverterOperationType.Link,
                                    ConverterObjectType.NetworkNode,
                                    MessageBuilder.Quote(node1.Name) + $" ({node1.InnerNetworkIdentifier:X4})",
                                    ConverterObjectType.NetworkNode,
                                    MessageBuilder.Quote(node2.Name) + $" ({node2.InnerNetworkIdentifier:X4})"));
                            }

                            // The hash is recorded only after a successful save. A pair whose save
                            // throws is not remembered, and the exception leaves the whole group's
                            // loop.
                            links.Add(linkHash);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Возвращает информацию о группе узлов по входным параметрам.
        /// </summary>
        /// <param name="groupIdentifier">Идентификатор группы сети.</param>
        /// <param name="network">Сеть.</param>
        /// <param name="groupInnerNetworkIdentifier">Уникального внутреннего сетевого идентификатор группы.</param>
        /// <returns>Возвращает информацию о группе узлов.</returns>
        private NetworkGroup GetNetworkGroup(string groupIdentifier, Network network, int groupInnerNetworkIdentifier, IEntityRepository repository)
        {
            NetworkGroup networkGroup = repository.Query<NetworkGroup>()
                .FirstOrDefault(x => x.InnerNetworkIdentifier == groupInnerNetworkIdentifier &&
                                     x.Network.Id == network.Id);

            if (networkGroup == null)
            {
                // This remembers a missing group so later rows for the same group skip the query
                // and do not log the same error again. The key is the group's inner identifier
                // alone.
                nonExistenGroupIds.Add(groupInnerNetworkIdentifier);
                WriteMessage(
                    MessageBuilder.ErrorMessage(
                        ConverterOperationType.Find,
                        ConverterMessageType.Warning,

                        ConverterObjectType.NetworkGroup,
                        MessageBuilder.Quote(groupIdentifier),

                        null));
            }
            return networkGroup;
        }

        /// <summary>
        ///     Возвращает информацию о номенклатуре по входным параметрам.
        /// </summary>
        /// <param name="nodeIdentifier">Идентификатор номенклатуры.</param>
        /// <param name="network">Сеть.</param>
        /// <returns>Возвращает информацию о номенклатуре.</returns>
        private NetworkNode GetNetworkNode(string nodeIdentifier, Network network, IEntityRepository repository)
        {
            // The node identifier is parsed with the same arguments as the group's inner
            // identifier, and it is looked up only within the group's network.
            int innerNodeIdentifier = DosNccFieldParser.ConvertToInteger(nodeIdentifier, 4, 4, true);
            var networkNode = GetNetworkObjectByNetworkAndIdentifier<NetworkNode>(network.Id, innerNodeIdentifier,
                repository);
            if (networkNode == null)
            {
                WriteMessage(
                    MessageBuilder.ErrorMessage(
                        ConverterOperationType.Find,
                        ConverterMessageType.Error,

                        ConverterObjectType.NetworkNode,
                        MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(nodeIdentifier), nodeIdentifier),

                        null));
            }
            return networkNode;
        }

        /// <summary>
        ///     Возвращает связи между узлами и группами из DosNcc-овской базы.
        /// </summary>
        /// <returns>Связи между узлами и группами из DosNcc-овской базы.</returns>
        private IEnumerable<KeyValuePair<string, string>> GetRegistrationsFromDb()
        {
            var registrations = new List<KeyValuePair<string, string>>();

            // A 600-second timeout is set because the whole import table is read in one query.
            SqlCommand sqlCommand = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);

            // Only rows whose element type is 'A' are taken as node-to-group registrations.
            sqlCommand.CommandText = "SELECT IdGroup,IdElement FROM [Import].NODEGRP WHERE TypElement='A'";

            using (var reader = sqlCommand.ExecuteReader())
            {
                try // обработка ошибок на внутреннем уровне
                {
                    int groupColumnId = reader.GetOrdinal("IdGroup");
                    int nodeColumnId = reader.GetOrdinal("IdElement");
                    while (reader.Read())
                    {
                        // A row that cannot be read as two strings, for example because it holds a
                        // null, is logged and skipped. The rest of the rows are still collected.
                        try
                        {
                            string groupIdentifier = reader.GetString(groupColumnId);
                            string nodeIdentifier = reader.GetString(nodeColumnId);

                            registrations.Add(new KeyValuePair<string, string>(groupIdentifier, nodeIdentifier));
                        }
                        catch (Exception ex)
                        {
                            WinNccLogger.WriteError(ex, "Converter");
                        }
                    }

                    return registrations;
                }
                catch (Exception ex)
                {
                    WriteMessage(
                        MessageBuilder.ErrorMessage(
                            ConverterOperationType.DosNccFetch,
                            ConverterMessageType.Error,

                            ConverterObjectType.NetworkGroup,
                            null,

                            ex.Message));
                    WinNccLogger.WriteError(ex, "Converter");
                }

                // This is reached only when the outer try fails. Rows already collected are then
                // discarded and an empty sequence is returned.
                return new KeyValuePair<string, string>[0];
            }
        }

        /// <summary>
        ///     Регистрирует узел в группе.
        /// </summary>
        /// <param name="groupIdentifier">Идентификатор группы.</param>
        /// <param name="nodeIdentifier">Идентификатор узла.</param>
        private void RegisterNodeInNetworkGroup(string groupIdentifier, string nodeIdentifier)
        {
            using (var outerScope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    int groupInnerNetworkIdentifier = DosNccFieldParser.ConvertToInteger(groupIdentifier, 4, 4, true);
                    // This skip happens before the network lookup, so rows for a group already
                    // known to be missing cost no database query. Returning here leaves the scope
                    // uncompleted, which means nothing is committed.
                    if (nonExistenGroupIds.Contains(groupInnerNetworkIdentifier))
                    {
                        return;
                    }

                    // The same group string supplies both the network number (arguments 0, 4) and
                    // the group's inner identifier (arguments 4, 4).
                    var network = LocalCache.GetNetwork(DosNccFieldParser.ConvertToInteger(groupIdentifier, 0, 4, true));
                    // Only networks present in the local cache and marked as the own network are
                    // edited. Rows for any other network are silently ignored.
                    if (network == null || !network.IsOwnNetwork)
                    {
                        return;
                    }

                    NetworkGroup networkGroup = GetNetworkGroup(groupIdentifier, network, groupInnerNetworkIdentifier,
                        repository);
                    NetworkNode networkNode = GetNetworkNode(nodeIdentifier, network, repository);

                    // Both lookups run before this check, so a row missing both the group and the
                    // node writes two error messages.
                    if (networkGroup == null || networkNode == null)
                    {
                        return;
                    }

                    networkNode.AddNetworkGroup(networkGroup);

                    // This is a list, not a set, so the explicit check keeps each group once. The
                    // list preserves first-seen order for the linking pass.
                    if (!groupIds.Contains(networkGroup.Id))
                    {
                        groupIds.Add(networkGroup.Id);
                    }
                    // Saving and completing happen only on the success path. Any exception leaves
                    // the scope uncompleted, so that row's change is discarded.
                    repository.Save();
                    outerScope.Complete();

                    WriteMessage(
                        MessageBuilder.SuccessMessage(
                            ConverterOperationType.Add,
                            ConverterObjectType.NetworkNode,
                            MessageBuilder.Quote(networkNode.Name) + $" ({networkNode.InnerNetworkIdentifier:X4})",
                            ConverterObjectType.NetworkGroup,
                            MessageBuilder.Quote(networkGroup.Name) + $" ({networkGroup.InnerNetworkIdentifier:X4})"));
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "Converter");
                    WriteMessage(
                        MessageBuilder.ErrorMessage(
                            ConverterOperationType.Add,
                            ConverterMessageType.Error,

                            ConverterObjectType.NetworkNode,
                            MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(nodeIdentifier), nodeIdentifier),
                            ConverterObjectType.NetworkGroup,
                            MessageBuilder.Quote(groupIdentifier),

                            ex.Message));
                }
            }
        }
    }

    /// <summary>
    ///     Конвертер сетей
    /// </summary>
    [TempExportConvertionDescription("AboutNetworks", "AboutNetworks")]
    internal class NetworksConverter : BaseConverter
    {
		private readonly NetworkFactory networkFactory = new NetworkFactory();

        /// <summary>
        ///     Содержит информацию о всех считанных из Инфо 6 сетях.
        /// </summary>
        private readonly IList<NetworkInfo> networkInfos = new List<NetworkInfo>();

        /// <summary>
        ///     Номер столбца с наименованием сети
        /// </summary>
        private int netNameColumnId = -1;

        /// <summary>
        ///     Номер столбца с номером сети
        /// </summary>
        private int netNumberColumnId = -1;

        /// <summary>
        ///     Создает экземпляр объекта <see cref="NetworksConverter" />
        /// </summary>
        /// <param name="winNccConnectionString"> Строка подключения для коннектора по работе с БД WinNcc </param>
        /// <param name="winNccConnection"> Логическое подключение к БД WinNcc </param>
        /// <param name="licenseContainer"> Контейнер информации о лицензии </param>
        /// <param name="localCache"> Локальный кэш сетей и номенклатуры для конвертеров </param>
        public NetworksConverter(string winNccConnectionString, SqlConnection winNccConnection,
            ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        /// <summary>
        ///     Производит чтение информации о сетях из результирующей БД и сохранение её в локальный кэш.
        /// </summary>
        public override void DoWork()
        {
            // The main network is processed first, so an external record with the same number
            // overwrites it in the cache.
            var networks = LoadNetworks();
            // Later converters read networks from this cache, so a network missing here is skipped
            // by them.
            LocalCache.InitializeNetworks(networks);
        }

        /// <summary>
        ///     Проверяет, существует ли хотя бы одна сеть, запись данных в которую поддерживается
        /// </summary>
        public override bool ShouldContinue()
        {
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                // Continuing requires an own network whose number matches the licensed network
                // number.
                Network networkFromDb =
                    repository.Query<Network>()
                        .FirstOrDefault(
                            item => item.IsOwnNetwork && item.Number == LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber);
                if (networkFromDb != null) return true;
                WriteMessage(new MessageEventArgs(ConverterOperationType.General, null, null,
                    ConverterMessageType.Information, Properties.Resources.FailedToCreateNetwork));
                return false;
            }
        }

        /// <summary>
        ///     Получает наименование сети
        /// </summary>
        private string GetNetworkName(IDataRecord dataRecord, int networkNumber)
        {
            // A null name falls back to a generated description built from the network number. A
            // name that is present is trimmed.
            bool isNull = dataRecord.IsDBNull(netNameColumnId);
            return isNull
                ? string.Format(Properties.Resources.NetworkNumberDescription, networkNumber)
                : dataRecord.GetString(netNameColumnId).Trim();
        }

        /// <summary>
        ///     Производит загрузку данных о сетях из базы данных
        /// </summary>
        private IDictionary<int, Network> LoadNetworks()
        {
            var networkCache = new Dictionary<int, Network>();

            // получаем информацию об основной сети
            ProcessMainNetwork(networkCache);


            // получаем информацию о внешних сетях 
            ProcessExternalNetworks(networkCache);


            return networkCache;
        }

        /// <summary>
        ///     Производит загрузку данных о внешних сетях
        /// </summary>
        private void ProcessExternalNetworks(IDictionary<int, Network> networkCache)
        {
            // загружаем все значения из таблицы (только в 4 DosNcc)
            SqlCommand sqlCommand = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);

            sqlCommand.CommandText = "SELECT * FROM [Import].Exnets";

            using (SqlDataReader reader = sqlCommand.ExecuteReader())
            {
                // The column ordinals are stored in fields because ProcessRecordFromDosNcc and
                // GetNetworkName read them for every row. They must be set before the loop starts.
                netNumberColumnId = reader.GetOrdinal("NetNumber");
                netNameColumnId = reader.GetOrdinal("NetName");

                while (reader.Read())
                {
                    ProcessRecordFromDosNcc(reader);
                }
            }

            // Networks are written only after the reader is closed, and each one is written in its
            // own transaction.
            foreach (NetworkInfo networkInfo in networkInfos)
            {
                ProcessNetwork(networkCache, networkInfo);
            }
        }

        /// <summary>
        ///     Производит загрузку данных об основной сети
        /// </summary>
        private void ProcessMainNetwork(IDictionary<int, Network> networkCache)
        {
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    Network ownNetwork = repository.GetOwnNetwork();
                    if (ownNetwork == null)
                    {
                        // This exception is caught just below and reported as a message. The cache
                        // is then left without the main network, and conversion continues.
                        throw new Exceptions.BusinessRuleException(
                            Properties.Resources.InDatabaseThereIsNoInformationAboutItsNetwork);
                    }

                    networkCache.Add(ownNetwork.Number, ownNetwork);

                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General,
                        ConverterObjectType.OwnNetwork, null));
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General,
                        ConverterMessageType.Error,
                        ConverterObjectType.OwnNetwork, null, ex.Message));
                }
            }
        }

        /// <summary>
        ///     Производит запись 1 сети в промежуточный кэш
        /// </summary>
        private void ProcessNetwork(IDictionary<int, Network> networkCache, NetworkInfo networkInfo)
        {
            using (var outerScope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    var filters = new QueryObject(DomainModel.Network, false, false);
					// The lookup is by number only. An existing network is reused and renamed when
					// its name differs, and a new trusted network is created otherwise.
					filters.Filters["Number"] = networkInfo.NetworkNumber;
		            Network network = repository.GetEntityObjectsByQuery(filters).OfRealType<Network>().FirstOrDefault();
		            if (network == null)
		            {
			            network = networkFactory.CreateTrustedNetwork(networkInfo.NetworkName, networkInfo.NetworkNumber, repository, false);
			            repository.Add(network);
		            }
		            else if (network.Name != networkInfo.NetworkName)
		            {
			            network.SetName(networkInfo.NetworkName, repository, false);
		            }
		            
                    repository.Save();
					// The network is detached before it enters the cache, so later repositories
					// use it as a detached object rather than through this session.
					repository.Detach(network);
                    // Duplicate numbers in the source replace the earlier cache entry, so the last
                    // record read wins.
                    if (!networkCache.ContainsKey(networkInfo.NetworkNumber))
                    {
                        networkCache.Add(network.Number, network);
                    }
                    else
                    {
                        networkCache[network.Number] = network;
                    }

                    outerScope.Complete();

                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General,
                        ConverterObjectType.Network,
                        MessageBuilder.Quote(networkInfo.NetworkNumber.ToString())));
                }
                catch (Exception ex)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General,
                        ConverterMessageType.Error,
                        ConverterObjectType.Network, null, ex.Message));
                }
            }
        }

        /// <summary>
        ///     Обрабатывает запись, прочитанную из Инфо6
        /// </summary>
        /// <param name="reader">Считыватель результатов запроса к Инфо6</param>
        private void ProcessRecordFromDosNcc(IDataRecord reader)
        {
            try
            {
                string netNumberStr = reader.GetString(netNumberColumnId);
                int netNumber;
                // A number that cannot be parsed goes only to the log as a warning, not to the
                // converter messages.
                if (!DosNccFieldParser.TryConvertToInteger(netNumberStr, out netNumber, false))
                {
                    WinNccLogger.WriteWarning(string.Format("<{0}> не является номером сети", netNumberStr), "Converter");
                    return;
                }

                string netName = GetNetworkName(reader, netNumber);
                networkInfos.Add(new NetworkInfo(netNumber, netName));
            }
            catch (Exception ex)
            {
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General,
                    ConverterMessageType.Error,
                    ConverterObjectType.Network, null, ex.Message));
            }
        }

        /// <summary>
        ///     Содержит информацию о сети
        /// </summary>
        private class NetworkInfo
        {
            /// <summary>
            ///     Наименование сети
            /// </summary>
            public readonly string NetworkName;

            /// <summary>
            ///     Номер сети
            /// </summary>
            public readonly int NetworkNumber;

            /// <summary>
            ///     Создает экземпляр объекта <see cref="NetworkInfo" />
            /// </summary>
            public NetworkInfo(int networkNumber, string networkName)
            {
                NetworkName = networkName;
                NetworkNumber = networkNumber;
            }
        }
    }
}
