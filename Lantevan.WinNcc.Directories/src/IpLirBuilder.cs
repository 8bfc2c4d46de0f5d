using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Transactions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Directories.DataFormation.IpLir.IIpLirRecordBuilders;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.Directories
{
    /// <summary>
    /// Построитель записей ipLIR для одного или нескольких запрошенных узлов.
    /// </summary>
    public class IpLirBuilder : DictionaryBuilderBase
    {
        /// <summary>
        /// Типы построителей, значение адреса, в которых запрошено у сервера подключения.
        /// </summary>
        private readonly List<Type> builderTypesWithAddressOrDns = new List<Type>
        {
            typeof (CoordinatorDynamicFirewallRecordBuilder),
            typeof (CoordinatorStaticFirewallRecordBuilder),
            typeof (CoordinatorDnsRecordBuilder),
            typeof (IpAddrRecordBuilder)
        };

        /// <summary>
        /// Кэш записей ipLIR, относящихся к исходному узлу.
        /// </summary>
        private readonly IDictionary<int, List<IplirAdrRecord>> ownRecordsCache =
            new Dictionary<int, List<IplirAdrRecord>>();

        /// <summary>
        /// Кэш записей ipLIR, относящихся к связанным узлам.
        /// </summary>
        private readonly IDictionary<int, List<IplirAdrRecord>> publicRecordsCache =
            new Dictionary<int, List<IplirAdrRecord>>();

        /// <summary>
        /// Кэшированные записи ipLIR сервера подключения.
        /// </summary>
        private readonly Dictionary<int, List<IplirAdrRecord>> recordsFromConnectionServer =
            new Dictionary<int, List<IplirAdrRecord>>();

        /// <summary>
        /// Записи ipLIR, PRID которых уже пересчитан.
        /// </summary>
        private readonly ConditionalWeakTable<IplirAdrRecord, object> processedRecords =
            new ConditionalWeakTable<IplirAdrRecord, object>();

        /// <summary>
        /// Префикс подстроки, содержащей PRID узла.
        /// </summary>
        private const string PridPattern = "PRID=";

        /// <summary>
        /// Идентификаторы AT, используемые в брандмауэрах при защите других полей.
        /// </summary>
        private List<int> nodesInFirewallSettings;

        /// <summary>
        /// Хранилище связанных AT.
        /// </summary>
        private Dictionary<int, List<int>> linkedNodes;

        /// <summary>
        /// Хранилище данных AT.
        /// </summary>
        private Dictionary<int, NetworkNodeData> networkNodeData;
        
        /// <summary>
        /// Возвращает записи в формате ipLIR для сетевого узла и связанных с ним узлов.
        /// </summary>
        /// <param name="nodeId">Идентификатор сетевого узла.</param>
        /// <returns>Записи в формате ipLIR для сетевого узла и связанных с ним узлов.</returns>
        public List<IplirAdrRecord> GetRecords(int nodeId)
        {
            var result = new List<IplirAdrRecord>();

            // Unknown nodes and nodes not registered in AllVPN get an empty list.
            // InitializeCommonData must have run first, or networkNodeData is null.
            if (!networkNodeData.ContainsKey(nodeId))
            {
                return result;
            }

            NetworkNodeData originalNode = networkNodeData[nodeId];
            if (!originalNode.IsRegisteredInAllVPN)
            {
                return result;
            }

            // The node's own records come first, then those of each linked node in link order.
            result.AddRange(GetRecordsForNodeLink(originalNode, originalNode));

            List<int> linkedNodeIds = GetNodeLinks(originalNode.Id);
            foreach (int linkedNodeId in linkedNodeIds)
            {
                result.AddRange(GetRecordsForNodeLink(originalNode, networkNodeData[linkedNodeId]));
            }

            // PRIDs are rewritten once, after all records are gathered, including the copies
            // shared with the caches.
            PostProcessIpLirRecords(result);

            return result;
        }

        /// <summary>
        /// Инициализирует общие данные, требуемые для построителей.
        /// </summary>
        /// <param name="targetNodes">Целевые AT</param>
        public void InitializeCommonData(IEnumerable<int> targetNodes)
        {
            // ReadUncommitted inside a new transaction keeps these reads apart from any ambient
            // transaction. Node data is loaded after the scope closes.
            var options = new TransactionOptions()
            {
                IsolationLevel = IsolationLevel.ReadUncommitted
            };
            using (var scope = new TransactionScopeDecorator(TransactionScopeOption.RequiresNew, options))
            using (IEntityRepository repository = new EntityRepository(new UnitOfWork((IEventsCache)null)))
            {
                linkedNodes = GetLinkedNodes(targetNodes, repository);
                nodesInFirewallSettings = GetNodesInFirewallSettings(repository);

                scope.Complete();
            }

            // The node store must hold every target, every linked node on either side of a link,
            // and every node named in firewall settings. GetRecords indexes linked ids directly
            // and throws for any id missing here.
            List<int> requiredNodes = linkedNodes
                .Select(x => x.Key)
                .Concat(linkedNodes.SelectMany(x => x.Value))
                .Concat(targetNodes)
                .Concat(nodesInFirewallSettings)
                .Distinct()
                .ToList();

            networkNodeData = GetNetworkNodeData(requiredNodes);
        }

        /// <summary>
        /// Выполняет повторное вычисление PRID в формате ipLIR.
        /// </summary>
        /// <param name="records">Список записей ipLIR.</param>
        private void PostProcessIpLirRecords(IEnumerable<IplirAdrRecord> records)
        {
            foreach (var record in records)
            {
                object marker;
                if (processedRecords.TryGetValue(record, out marker))
                {
                    continue;
                }

                processedRecords.Add(record, new object());
                record.RecordField = ReplaceIpLirString(record.RecordField);
            }
        }

        /// <summary>
        /// Выполняет повторное вычисление PRID в формате ipLIR.
        /// </summary>
        /// <param name="ipLirString">Строка IpLIR, нуждающаяся в корректировке.</param>
        /// <returns>Строка ipLIR со скорректированным PRID.</returns>
        private string ReplaceIpLirString(string ipLirString)
        {
            if (ipLirString.Contains(PridPattern))
            {
                var id = 0;
                // Replace removes every "PRID=" occurrence, so the parse succeeds only when the
                // rest of the field is an integer on its own. Any other text leaves the field as
                // it is.
                if (int.TryParse(ipLirString.Replace(PridPattern, string.Empty), out id))
                {
                    // An id found in a record but not loaded by InitializeCommonData is fetched on
                    // its own and added to the shared store. First throws if the procedure returns
                    // no data for it.
                    if (!networkNodeData.ContainsKey(id))
                    {
                        var data = GetNetworkNodeData(new List<int> {id});
                        var element = data.First(x => x.Key == id);
                        networkNodeData[element.Key] = element.Value;
                    }

                    var triggerNode = networkNodeData[id];
                    if (triggerNode != null)
                    {
                        // Both parts are written as uppercase hex padded to at least four digits.
                        // NetworkNumber 418 and InnerNetworkIdentifier 5 give "PRID=01A20005". A
                        // value above 0xFFFF gives a longer part.
                        var networkNumber = networkNodeData[id].NetworkNumber.ToString("X4");
                        var innerNetworkIdentifier = networkNodeData[id].InnerNetworkIdentifier.ToString("X4");
                        var prID = $"{networkNumber}{innerNetworkIdentifier}";
                        return $"{PridPattern}{prID}";
                    }
                }
            }

            return ipLirString;
        }

        /// <summary>
        /// В зависимости от типа AT возвращает его модель в рамках текущей ViPNet-сети.
        /// </summary>
        /// <param name="linkedNode">Сетевой узел.</param>
        /// <returns>Модель сетевого узла в рамках текущей ViPNet-сети.</returns>
        private static DomainModel DetermineDomainModel(NetworkNodeData linkedNode)
        {
            // Endpoint is checked last, so a node flagged as both coordinator and endpoint is
            // treated as an endpoint.
            DomainModel linkedNodeModel = DomainModel.Workstation;
            if (linkedNode.IsCoordinator)
            {
                linkedNodeModel = DomainModel.Coordinator;
            }

            if (linkedNode.IsEndpoint)
            {
                linkedNodeModel = DomainModel.Endpoint;
            }

            return linkedNodeModel;
        }

        /// <summary>
        /// Возвращает все комбинации ключей для набора построителей.
        /// </summary>
        /// <param name="nodeType">Тип AT в рамках ViPNet-сети.</param>
        /// <param name="firewallTypes">Типы брандмауэров, которые запрашиваются в настройках брандмауэра.</param>
        /// <returns>Набор комбинации ключей для обращения к построителям.</returns>
        private static IEnumerable<Tuple<DomainModel, FirewallType?>> GetAllBuilderKeyCombinations(
            DomainModel nodeType,
            IEnumerable<FirewallType> firewallTypes)
        {
            // Produces every pair of the node's own model or Any with each firewall type or null.
            // For a Coordinator with types {Dynamic, Static} that gives six keys: (Coordinator,
            // Dynamic), (Coordinator, Static), (Coordinator, null), (Any, Dynamic), (Any, Static),
            // (Any, null). With no firewall types it still gives two keys, (model, null) and (Any,
            // null).
            IEnumerable<DomainModel> domainModels = new[]
            {
                nodeType,
                DomainModel.NetworkNode
            };
            IEnumerable<FirewallType?> allFirewallTypes = firewallTypes
                .Select(item => new FirewallType?(item)).Concat(new FirewallType?[] {null});

            IEnumerable<Tuple<DomainModel, FirewallType?>> keys = domainModels
                .SelectMany(domainModel => allFirewallTypes, Tuple.Create);
            return keys;
        }

        /// <summary>
        /// Добавляет в хранилище координаторов.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddCoordinators(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalId = reader.GetOrdinal("ID");
            int ordinalCoordinatorSettings = reader.GetOrdinal("CoordinatorFirewallSettings");
            int ordinalWorkstationSettings = reader.GetOrdinal("WorkstationFirewallSettings");
            int ordinalIsCoordinator = reader.GetOrdinal("IsCoordinator");
            int ordinalNetworkNumber = reader.GetOrdinal("NetworkNumber");
            int ordinalInnerNetworkIdentifier = reader.GetOrdinal("InnerNetworkIdentifier");
            var useDnsOrdinal = reader.GetOrdinal("UseDns");
            var numberInsideNetworkOrdinal = reader.GetOrdinal("NumberInsideNetwork");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalId);
                if (!result.ContainsKey(id))
                {
                    result.Add(id, new NetworkNodeData(id));
                }

                NetworkNodeData current = result[id];

                if (!reader.IsDBNull(ordinalCoordinatorSettings))
                {
                    current.CoordinatorFirewallSettings = reader.GetString(ordinalCoordinatorSettings);
                }

                if (!reader.IsDBNull(ordinalWorkstationSettings))
                {
                    current.WorkstationFirewallSettings = reader.GetString(ordinalWorkstationSettings);
                }

                current.IsCoordinator = reader.GetBoolean(ordinalIsCoordinator);
                current.NetworkNumber = reader.GetInt32(ordinalNetworkNumber);
                current.InnerNetworkIdentifier = reader.GetInt32(ordinalInnerNetworkIdentifier);
                current.UseDns = reader.GetBoolean(useDnsOrdinal);
                current.NumberInsideNetwork = reader.GetInt32(numberInsideNetworkOrdinal);
            }
        }

        /// <summary>
        /// Добавляет в хранилище DNS-имена.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddDnsNames(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalNetworkNodeId = reader.GetOrdinal("NetworkNodeId");
            int ordinalValue = reader.GetOrdinal("Value");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalNetworkNodeId);
                string dnsName = reader.GetString(ordinalValue);

                result[id].DnsNames.Add(dnsName);
            }
        }

        /// <summary>
        /// Добавляет в хранилище конечные пользовательские AT.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddEndpoints(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalId = reader.GetOrdinal("ID");
            int ordinalIsCoordinator = reader.GetOrdinal("IsCoordinator");
            int ordinalServerIpAddressId = reader.GetOrdinal("ServerIPAddressID");
            int ordinalUseDns = reader.GetOrdinal("UseDns");
            int ordinalCoordinatorId = reader.GetOrdinal("CoordinatorID");
            int ordinalCoordinatorNumber = reader.GetOrdinal("CoordinatorNumber");
            int ordinalNetworkNumber = reader.GetOrdinal("NetworkNumber");
            int ordinalNumberOnCoordinator = reader.GetOrdinal("NumberOnCoordinator");
            int ordinalCoordinatorFirewallSettings = reader.GetOrdinal("CoordinatorFirewallSettings");
            int ordinalInnerNetworkIdentifier = reader.GetOrdinal("InnerNetworkIdentifier");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalId);
                if (!result.ContainsKey(id))
                {
                    result.Add(id, new NetworkNodeData(id));
                }

                NetworkNodeData current = result[id];
                current.IsCoordinator = reader.GetBoolean(ordinalIsCoordinator);

                if (!reader.IsDBNull(ordinalServerIpAddressId))
                {
                    // The referenced node must already be loaded. A missing id throws
                    // KeyNotFoundException.
                    current.ServerIPAddress = result[reader.GetInt32(ordinalServerIpAddressId)];
                }

                current.UseDns = reader.GetBoolean(ordinalUseDns);

                if (!reader.IsDBNull(ordinalCoordinatorId))
                {
                    current.Coordinator = result[reader.GetInt32(ordinalCoordinatorId)];
                }

                if (!reader.IsDBNull(ordinalCoordinatorNumber))
                {
                    current.CoordinatorNumberInternal = reader.GetInt32(ordinalCoordinatorNumber);
                }

                if (!reader.IsDBNull(ordinalCoordinatorFirewallSettings))
                {
                    current.CoordinatorFirewallSettings = reader.GetString(ordinalCoordinatorFirewallSettings);
                }

                current.NetworkNumber = reader.GetInt32(ordinalNetworkNumber);
                current.NumberOnCoordinator = reader.GetInt32(ordinalNumberOnCoordinator);
                current.InnerNetworkIdentifier = reader.GetInt32(ordinalInnerNetworkIdentifier);

                // Fields read here overwrite any values set by the coordinator or workstation sets
                // for the same id.
                current.IsEndpoint = true;
            }
        }

        /// <summary>
        /// Добавляет в хранилище настройки брандмауэра.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddFirewallSettings(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalId = reader.GetOrdinal("ID");
            int ordinalSettings = reader.GetOrdinal("Settings");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalId);
                if (!result.ContainsKey(id))
                {
                    result.Add(id, new NetworkNodeData(id));
                }

                // Interning lets identical settings strings read across many nodes share one
                // instance.
                string setting = string.Intern(reader.GetString(ordinalSettings));

                result[id].FirewallSettings.Add(setting);
            }
        }

        /// <summary>
        /// Добавляет в хранилище IP-адреса.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddIpAddresses(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalNetworkNodeId = reader.GetOrdinal("NetworkNodeId");
            int ordinalValue = reader.GetOrdinal("Value");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalNetworkNodeId);
                string ipAddress = reader.GetString(ordinalValue);

                result[id].IPAddresses.Add(ipAddress);
            }
        }

        /// <summary>
        /// Добавляет в хранилище Ip-диапазоны.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddIpRanges(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalNetworkNodeId = reader.GetOrdinal("NetworkNodeId");
            int ordinalLeftValue = reader.GetOrdinal("IPLeft");
            int ordinalRightValue = reader.GetOrdinal("IPRight");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalNetworkNodeId);
                string leftValue = reader.GetString(ordinalLeftValue);
                // The right bound may be absent and is then stored as null.
                string rightValue = null;
                if (!reader.IsDBNull(ordinalRightValue))
                {
                    rightValue = reader.GetString(ordinalRightValue);
                }

                result[id].IPRanges.Add(new IPRange(leftValue, rightValue));
            }
        }

        /// <summary>
        /// Добавляет в хранилище регистрации AT.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddRoleRegistrations(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            int ordinalId = reader.GetOrdinal("ID");
            int ordinalIsRegisteredInAllVpn = reader.GetOrdinal("IsRegisteredInAllVPN");
            int ordinalIsRegisteredInVipNetTerminalRole = reader.GetOrdinal("IsRegisteredInVipNetTerminalRole");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalId);
                if (!result.ContainsKey(id))
                {
                    result.Add(id, new NetworkNodeData(id));
                }

                result[id].IsRegisteredInAllVPN = reader.GetBoolean(ordinalIsRegisteredInAllVpn);
                result[id].IsRegisteredInVipNetTerminalRole = reader.GetBoolean(ordinalIsRegisteredInVipNetTerminalRole);
            }
        }

        /// <summary>
        /// Добавляет в хранилище конфигурационные параметры клиента.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddTerminalSettings(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalNetworkNodeID = reader.GetOrdinal("NetworkNodeID");
            int ordinalSettings = reader.GetOrdinal("Settings");
            int ordinalConfigSettingsTypeID = reader.GetOrdinal("ConfigSettingsTypeID");

            while (reader.Read())
            {
                var networkNodeID = reader.GetInt32(ordinalNetworkNodeID);

                var settings = reader.GetString(ordinalSettings);
                var settignType = reader.GetInt32(ordinalConfigSettingsTypeID);

                result[networkNodeID].TerminalSettings.Add(new TerminalSetting(settings, settignType));
            }
        }

        /// <summary>
        /// Добавляет в хранилище рабочие станции.
        /// </summary>
        /// <param name="reader">Обработчик данных результирующей выборки.</param>
        /// <param name="result">Хранилище данных AT.</param>
        private void AddWorkstations(Reader reader, Dictionary<int, NetworkNodeData> result)
        {
            reader.NextResult();

            int ordinalId = reader.GetOrdinal("ID");
            int ordinalIsCoordinator = reader.GetOrdinal("IsCoordinator");
            int ordinalServerIpAddressId = reader.GetOrdinal("ServerIPAddressID");
            int ordinalUseDns = reader.GetOrdinal("UseDns");
            int ordinalCoordinatorId = reader.GetOrdinal("CoordinatorID");
            int ordinalCoordinatorNumber = reader.GetOrdinal("CoordinatorNumber");
            int ordinalNetworkNumber = reader.GetOrdinal("NetworkNumber");
            int ordinalNumberOnCoordinator = reader.GetOrdinal("NumberOnCoordinator");

            while (reader.Read())
            {
                int id = reader.GetInt32(ordinalId);
                if (!result.ContainsKey(id))
                {
                    result.Add(id, new NetworkNodeData(id));
                }

                NetworkNodeData current = result[id];
                current.IsCoordinator = reader.GetBoolean(ordinalIsCoordinator);

                if (!reader.IsDBNull(ordinalServerIpAddressId))
                {
                    // The referenced node must already be loaded. A missing id throws
                    // KeyNotFoundException.
                    current.ServerIPAddress = result[reader.GetInt32(ordinalServerIpAddressId)];
                }

                current.UseDns = reader.GetBoolean(ordinalUseDns);

                if (!reader.IsDBNull(ordinalCoordinatorId))
                {
                    current.Coordinator = result[reader.GetInt32(ordinalCoordinatorId)];
                }

                if (!reader.IsDBNull(ordinalCoordinatorNumber))
                {
                    current.CoordinatorNumberInternal = reader.GetInt32(ordinalCoordinatorNumber);
                }

                current.NetworkNumber = reader.GetInt32(ordinalNetworkNumber);
                current.NumberOnCoordinator = reader.GetInt32(ordinalNumberOnCoordinator);
            }
        }

        /// <summary>
        /// Вычисляет записи ipLIR, относящиеся к брандмауэру сервера подключения.
        /// </summary>
        /// <param name="originalNode">Данные исходного узла.</param>
        /// <param name="linkedNode">Данные связанного узла.</param>
        /// <returns>Набор записей ipLIR.</returns>
        private List<IplirAdrRecord> CalculateRecordsFromConnectionServer(
            NetworkNodeData originalNode,
            NetworkNodeData linkedNode)
        {
            var result = new List<IplirAdrRecord>();
            // Null when the server id from the dynamic NAT settings is not among the loaded nodes.
            // The method then returns an empty list.
            NetworkNodeData connectionServer = GetConnectionServer(linkedNode);
            if (connectionServer == null)
            {
                return new List<IplirAdrRecord>();
            }

            DomainModel connectionServerModel = DetermineDomainModel(connectionServer);

            List<IIpLirRecordBuilder> builders = GetBuilders(connectionServer, connectionServerModel);

            result.AddRange(GetRecordsWithAddressOrDns(builders, originalNode, connectionServer));
            // Borrowed records keep the server's address and DNS fields but are re-addressed to
            // the linked coordinator.
            result.ForEach(record => record.Address = linkedNode.NetworkAddress);

            return result;
        }

        /// <summary>
        /// Возвращает наличие в брандмауэрах AT нужного типа брандмауэра.
        /// </summary>
        /// <param name="linkedNode">Сетевой узел.</param>
        /// <param name="firewallType">Тип брандмауэра.</param>
        /// <returns>Признак наличия в брандмауэрах AT нужного типа брандмауэра.</returns>
        private bool ContainsFirewallType(NetworkNodeData linkedNode, FirewallType firewallType)
        {
            return GetFirewallTypes(linkedNode).Any(x => x == firewallType);
        }

        /// <summary>
        /// Возвращает построители записей на основании типа связанного сетевого узла и типа ViPNet-клиента.
        /// </summary>
        /// <param name="linkedNode">Сетевой узел.</param>
        /// <param name="linkedNodeModel">Модель сетевого узла в рамках текущей ViPNet-сети.</param>
        /// <returns>Модели построителей записей.</returns>
        private List<IIpLirRecordBuilder> GetBuilders(NetworkNodeData linkedNode, DomainModel linkedNodeModel)
        {
            IEnumerable<FirewallType> firewallTypes = GetFirewallTypes(linkedNode);
            IEnumerable<Tuple<DomainModel, FirewallType?>> builderKeys =
                GetAllBuilderKeyCombinations(linkedNodeModel, firewallTypes);

            List<IIpLirRecordBuilder> builders = builderKeys
                .SelectMany(key => IpLirRecordBuilderFactory.GetBuilders(key.Item1, key.Item2))
                .ToList();
            return builders;
        }

        /// <summary>
        /// Возвращает записи ipLIR для сервера подключения произвольного узла.
        /// </summary>
        /// <param name="originalNode">Данные исходного узла.</param>
        /// <param name="linkedNode">Данные связанного узла.</param>
        /// <returns>Записи ipLIR для сервера подключения произвольного узла.</returns>
        private IEnumerable<IplirAdrRecord> GetCachedRecordsFromConnectionServer(
            NetworkNodeData originalNode,
            NetworkNodeData linkedNode)
        {
            // Connection-server records apply only when the original node is a workstation and the
            // linked node is its own coordinator. Every other pair gets nothing.
            bool isCoordinatorOfWorkstation = IsCoordinatorOfWorkstation(originalNode, linkedNode);
            if (!isCoordinatorOfWorkstation)
            {
                return Enumerable.Empty<IplirAdrRecord>();
            }

            // Cached per coordinator id. A copy of the list is returned so callers cannot change
            // the cached list.
            if (!recordsFromConnectionServer.ContainsKey(linkedNode.Id))
            {
                List<IplirAdrRecord> records = GetRecordsFromConnectionServer(originalNode, linkedNode);
                recordsFromConnectionServer[linkedNode.Id] = records;
            }
            return recordsFromConnectionServer[linkedNode.Id].ToList();
        }

        /// <summary>
        /// Возвращает сервер подключения для связанного узла.
        /// </summary>
        /// <param name="linkedNode">Сетевой узел.</param>
        /// <returns>Сетевой узел.</returns>
        /// <remarks>Может быть NULL</remarks>
        private NetworkNodeData GetConnectionServer(NetworkNodeData linkedNode)
        {
            // First throws when the node has no DynamicNATCoordinatorSettings. The only caller
            // reaches this after checking that a Dynamic firewall type is present.
            var outfield = linkedNode.GetFirewallSettings()
                .OfType<DynamicNATCoordinatorSettings>()
                .First().InputConnectionsCoordinatorId;

            NetworkNodeData result;
            networkNodeData.TryGetValue(outfield, out result);

            return result;
        }

        /// <summary>
        /// Возвращает идентификаторы AT используемые в брандмауэрах при защите других полей.
        /// </summary>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Идентификаторы AT.</returns>
        private List<int> GetNodesInFirewallSettings(IEntityRepository repository)
        {
            // Only the linked side of each link is passed. Keys without links of their own are not
            // included.
            List<int> ids = linkedNodes
                .SelectMany(x => x.Value)
                .Distinct()
                .ToList();
            return repository.GetNodesInFirewallSettings(ids);
        }

        /// <summary>
        /// Возвращает типы брандмауэров из настроек AT.
        /// </summary>
        /// <param name="nodeData">Данные AT.</param>
        /// <returns>Типы брандмауэров.</returns>
        private IEnumerable<FirewallType> GetFirewallTypes(NetworkNodeData nodeData)
        {
            IEnumerable<FirewallType> firewallTypes = nodeData.GetFirewallSettingsTypes().Distinct();
            return firewallTypes;
        }

        /// <summary>
        /// Возвращает идентификаторы AT, связанных с запрошенными AT.
        /// </summary>
        /// <param name="nodeIds">Идентификаторы AT.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Идентификаторы AT.</returns>
        private Dictionary<int, List<int>> GetLinkedNodes(IEnumerable<int> nodeIds, IEntityRepository repository)
        {
            var linkedNodeIDs = new Dictionary<int, List<int>>();

            NetworkNodeIDsForLinking[] result = repository.GetNetworkNodesForIplirCreation(nodeIds);

            foreach (NetworkNodeIDsForLinking item in result)
            {
                // Links are grouped by the first node. A repeated pair is kept twice and yields
                // its records twice.
                if (!linkedNodeIDs.ContainsKey(item.FirstNetworkNodeId))
                {
                    linkedNodeIDs.Add(item.FirstNetworkNodeId, new List<int> {item.SecondNetworkNodeId});
                }
                else
                {
                    linkedNodeIDs[item.FirstNetworkNodeId].Add(item.SecondNetworkNodeId);
                }
            }

            return linkedNodeIDs;
        }

        /// <summary>
        /// Возвращает дополнительные данные, необходимые для построения ipLIR.
        /// </summary>
        /// <param name="nodeIds">Идентификаторы AT.</param>
        /// <returns>Данные AT.</returns>
        private Dictionary<int, NetworkNodeData> GetNetworkNodeData(List<int> nodeIds)
        {
            var data = new Dictionary<int, NetworkNodeData>();

            // The Add* calls must follow the order of the result sets the procedure returns. Only
            // AddRoleRegistrations reads the first set without calling NextResult; every later
            // call advances the reader first, so moving or dropping one shifts all sets after it.
            using (Reader reader = CreateReader("[Ncc].[usp_GetNodeDataForIpLir]", nodeIds, "@NodeList"))
            {
                AddRoleRegistrations(reader, data);
                AddFirewallSettings(reader, data);

                // Coordinators are loaded before workstations and endpoints because those look up
                // ServerIPAddressID and CoordinatorID directly in the dictionary. A referenced
                // node that is not yet present throws KeyNotFoundException.
                AddCoordinators(reader, data);
                AddWorkstations(reader, data);
                AddEndpoints(reader, data);

                // Addresses, ranges, DNS names and terminal settings index the dictionary by node
                // id without adding entries, so each node they mention must already come from an
                // earlier result set.
                AddIpAddresses(reader, data);
                AddIpRanges(reader, data);
                AddDnsNames(reader, data);

                AddTerminalSettings(reader, data);

            }

            return data;
        }

        /// <summary>
        /// Возвращает связанные узлы.
        /// </summary>
        /// <param name="id">Идентификатор AT.</param>
        /// <returns>Идентификаторы AT.</returns>
        private List<int> GetNodeLinks(int id)
        {
            // A node with no links gets a new empty list. An existing entry is returned as the
            // stored list itself.
            if (!linkedNodes.ContainsKey(id))
            {
                return new List<int>();
            }

            return linkedNodes[id];
        }

        /// <summary>
        /// Возвращает записи в формате ipLIR для связки шлюза и запрошенного узла.
        /// </summary>
        /// <param name="originalNode">Исходный узел.</param>
        /// <param name="linkedNode">Связанный узел.</param>
        /// <returns>Записи в формате ipLIR для связки шлюза и запрошенного узла.</returns>
        /// <remarks>
        /// Adds records from connection server of coordinator.
        /// Adds dynamic/static firewall records and ip address/dns name to records.
        /// </remarks>
        private IEnumerable<IplirAdrRecord> GetRecordsForNodeLink(
            NetworkNodeData originalNode,
            NetworkNodeData linkedNode)
        {
            // A node's records about itself and its records about other nodes are cached apart.
            // Each cache is keyed only by the linked node's id, so records built with the first
            // original node are reused for every later original node that links to the same node.
            IDictionary<int, List<IplirAdrRecord>> cache = originalNode.Id == linkedNode.Id
                ? ownRecordsCache
                : publicRecordsCache;

            if (!cache.ContainsKey(linkedNode.Id))
            {
                DomainModel linkedNodeModel = DetermineDomainModel(linkedNode);

                List<IIpLirRecordBuilder> builders = GetBuilders(linkedNode, linkedNodeModel);
                List<IplirAdrRecord> records = builders
                    .SelectMany(builder => builder.GetRecords(originalNode, linkedNode))
                    .ToList();

                cache.Add(linkedNode.Id, records);
            }

            // The list is copied so that AddRange below does not grow the cached list. The record
            // objects themselves are shared, so the later PRID rewrite changes the cached records
            // too.
            var result = new List<IplirAdrRecord>(cache[linkedNode.Id]);

            // Records taken from the connection server are added after the cached part and are not
            // stored in either of these caches.
            IEnumerable<IplirAdrRecord> recordsFromConnectionServer = GetCachedRecordsFromConnectionServer(originalNode, linkedNode);
            result.AddRange(recordsFromConnectionServer);
            return result;
        }

        /// <summary>
        /// Вычисляет записи ipLIR, относящиеся к брандмауэру сервера подключения.
        /// </summary>
        /// <param name="originalNode">Данные исходного узла.</param>
        /// <param name="linkedNode">Данные связанного узла.</param>
        /// <returns>Набор записей ipLIR.</returns>
        private List<IplirAdrRecord> GetRecordsFromConnectionServer(
            NetworkNodeData originalNode,
            NetworkNodeData linkedNode)
        {
            // Only a coordinator with a dynamic firewall setting can borrow records. It borrows
            // them only when its own address and DNS builders produce nothing.
            DomainModel domainModel = DetermineDomainModel(linkedNode);
            if (domainModel != DomainModel.Coordinator)
            {
                return new List<IplirAdrRecord>();
            }

            bool isSupportDynamicFirewall = ContainsFirewallType(linkedNode, FirewallType.DynamicNAT);

            if (!isSupportDynamicFirewall)
            {
                return new List<IplirAdrRecord>();
            }

            List<IIpLirRecordBuilder> builders = GetBuilders(linkedNode, domainModel);

            // This builds the full address and DNS records only to test whether there are any.
            // When there are, the coordinator has its own addresses and no borrowed records are
            // needed.
            bool hasRecords = HasRecordsWithAddressOrDns(originalNode, linkedNode, builders);
            if (hasRecords)
            {
                return new List<IplirAdrRecord>();
            }

            return CalculateRecordsFromConnectionServer(originalNode, linkedNode);
        }

        /// <summary>
        /// Возвращает записи ipLIR, в которых запрашиваются IP-адреса или DNS-имена.
        /// </summary>
        /// <param name="builders">Построители записей ipLIR.</param>
        /// <param name="originalNode">Данные ААТ.</param>
        /// <param name="linkedNode">Данные целевого АТ.</param>
        /// <returns>Записи ipLIR, с полями по IP-адресам и DNS-именам.</returns>
        private List<IplirAdrRecord> GetRecordsWithAddressOrDns(
            List<IIpLirRecordBuilder> builders,
            NetworkNodeData originalNode,
            NetworkNodeData linkedNode)
        {
            // Builders are matched by their exact runtime type, so a subclass of a listed builder
            // is not treated as an address or DNS builder.
            return builders
                .Where(builder => builderTypesWithAddressOrDns.Contains(builder.GetType()))
                .SelectMany(builder => builder.GetRecords(originalNode, linkedNode))
                .ToList();
        }

        /// <summary>
        /// Определяет наличие записей ipLIR, в которых запрашивается IP-адреса и DNS-имена.
        /// </summary>
        /// <param name="originalNode">Данные ААТ.</param>
        /// <param name="linkedNode">Данные целевого АТ.</param>
        /// <param name="builders">Построители записей ipLIR.</param>
        /// <returns>Признак наличия записей ipLIR, в которых запрашивается IP-адреса и DNS-имена.</returns>
        private bool HasRecordsWithAddressOrDns(NetworkNodeData originalNode,
            NetworkNodeData linkedNode,
            List<IIpLirRecordBuilder> builders)
        {
            return GetRecordsWithAddressOrDns(builders, originalNode, linkedNode).Any();
        }

        /// <summary>
        /// Определяет, является ли координатор координатором рабочей станции.
        /// </summary>
        /// <param name="workstation">Данные рабочей станции.</param>
        /// <param name="coordinator">Данные координатора.</param>
        /// <returns>
        /// Признак того, что координатор является координатором рабочей станции.
        /// </returns>
        private bool IsCoordinatorOfWorkstation(NetworkNodeData workstation, NetworkNodeData coordinator)
        {
            return (DetermineDomainModel(workstation) == DomainModel.Workstation) &&
                   (workstation.Coordinator != null) &&
                   (workstation.Coordinator.Id == coordinator.Id);
        }
    }
}
