/*
 * Reads a text stream of node settings and applies them to existing network nodes through a set of
 * parsers discovered by reflection. The constructor instantiates every type in the attribute's
 * assembly that carries IpLirRecordAttribute, passing it that type's patterns, and forwards the
 * parser's messages through RaiseConversionGeneratedEvent. DoWork splits each line into tokens,
 * groups the lines by their first token, and treats that token as a node address. For each group
 * it finds the node in its own repository and runs every parser over the group's values. A failure
 * on one node is logged and only that node is skipped.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.EntityClient;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Attributes;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.ServiceLocation;
using Lantevan.WinNcc.Workflow.IpLirConverter;

#endregion

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Конвертер настроек узлов
    /// </summary>
    [TempExportConvertionDescription("OnSettingsOfITUAndAddressesExternalNetworks", "OnSettingsOfITUAndAddressesExternalNetworks")]
    internal class IpLirConverter : BaseConvertingStep
    {
        /// <summary>
        /// Коллекция парсеров
        /// </summary>
        private readonly IList<IplirStringConverterBase> converters = new List<IplirStringConverterBase>();

        /// <summary>
        /// May be null, in which case DoWork logs and returns. DoWork rewinds the stream to
        /// position 0 before reading it.
        /// </summary>
        private readonly Stream fileStream;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public IpLirConverter(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache, Stream fileStream)
            : base(winNccConnectionString, licenseContainer, localCache)
        {
            this.fileStream = fileStream;
            // Parsers are built in the constructor, so every instance repeats the reflection scan.
            this.InitParsers();
        }

        /// <summary>
        /// Процесс загрузки.
        /// </summary>
        public override void DoWork()
        {
            var nodeData = new List<string>();
            string line;

            if (this.fileStream == null)
            {
                WinNccLogger.WriteError("Отсутствует файл ipliradr.doc", "Converter");
                return;
            }

            this.fileStream.Position = 0;
            // Code page 1251 is the Windows Cyrillic encoding used to decode the file.
            var stream = new StreamReader(this.fileStream, Encoding.GetEncoding(1251));
            // Reading stops at the first empty line or at the end of the stream, so for the lines
            // "a", "", "b" only "a" is collected.
            while (!string.IsNullOrEmpty(line = stream.ReadLine()))
            {
                // Trimming prevents Regex.Split from producing an empty first token when a line
                // starts with whitespace, which would otherwise become the group key.
                nodeData.Add(line.Trim());
            }

            // Lines with fewer than three tokens are dropped. The key is token 0 and the grouped
            // value is token 2, while token 1 is discarded; for "000100020003 X val", key
            // "000100020003" receives "val".
            var groups = nodeData.Select(s => Regex.Split(s, @"\s+"))
                                 .Where(x => x.Length > 2)
                                 .GroupBy(s => s[0], strings => strings[2]);

            foreach (var @group in groups)
            {
                // каждый блок содержит адрес устройства и информацию о незаполненых настройках ФС
                string nodeAddress = @group.Key;
                var nodeSettings = @group.ToList();

                // Each address is processed independently, so one bad address does not stop the
                // remaining groups.
                this.ProcessNetworkNode(nodeAddress, nodeSettings);
            }
        }

        /// <summary>
        /// Returns null when the address cannot be parsed or the lookup throws; ProcessNetworkNode
        /// treats that as a node that was not found.
        /// </summary>
        private NetworkNode GetNodeByNetworkAddress(string address, IEntityRepository repository)
        {
            NetworkNode result = null;
            try
            {
                // The first four characters give the network number and the next four give the
                // number inside the network.
                int netNumber = DosNccFieldParser.ConvertToInteger(address, 0, 4);
                int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(address, 4, 4);
                int numberOnCoordinator = 0;

                // The coordinator part is read only for an address of exactly 12 characters. Any
                // other length leaves it 0, which makes GetTargetNode look up a coordinator.
                if (address.Length == 12)
                {
                    numberOnCoordinator = DosNccFieldParser.ConvertToInteger(address, 8, 4);
                }

                // находим сеть
                Network network = repository.GetNetworkByNumber(netNumber);

                // находим узел
                result = this.GetTargetNode(network, numberInsideNetwork, numberOnCoordinator, repository);
            }
            catch (Exception error)
            {
                WinNccLogger.WriteError(error, "Converter");
            }

            return result;
        }

        /// <summary>
        /// Takes the pattern of the method's first RegexRuleAttribute and binds the method by name
        /// to this instance. A method without the attribute throws, and so does one whose signature
        /// does not match the delegate type.
        /// </summary>
        private KeyValuePair<Regex, Action<Network, NetworkNode, string, IEntityRepository>> GetPair(MethodInfo method)
        {
            string rule = ((RegexRuleAttribute)method.GetCustomAttributes(typeof(RegexRuleAttribute), true)[0]).Pattern;
            var action =
                Delegate.CreateDelegate(typeof(Action<Network, NetworkNode, string, IEntityRepository>), this, method.Name) as
                Action<Network, NetworkNode, string, IEntityRepository>;
            return new KeyValuePair<Regex, Action<Network, NetworkNode, string, IEntityRepository>>(
                new Regex(rule, RegexOptions.Compiled),
                action);
        }

        /// <summary>
        /// Метод, возвращающий узел сети по номеру сети, номеру узла в сети
        /// и номеру узла на координаторе.
        /// </summary>
        /// <param name="network">Сеть, в которой лежит узел.</param>
        /// <param name="numberInsideNetwork">Номер узла в сети.</param>
        /// <param name="numberOnCoordinator">Номер узла на координаторе.</param>
        private NetworkNode GetTargetNode(Network network, int numberInsideNetwork, int numberOnCoordinator, IEntityRepository repository)
        {
            // A nonzero coordinator number selects the Workstation in the same network whose
            // CoordinatorNumber equals numberInsideNetwork. For fields parsed as 1, 2 and 3, this
            // is workstation 3 under coordinator 2 in network 1. A null network throws here and is
            // caught by the caller.
            return numberOnCoordinator != 0
                       ? repository.Query<Workstation>().FirstOrDefault(
                           x =>
                           x.Network.Id == network.Id && x.CoordinatorNumber == numberInsideNetwork &&
                           x.NumberOnCoordinator == numberOnCoordinator)
                       : repository.GetCoordinatorByNumberInsideNetworkAndNetworkId(network.Id, numberInsideNetwork);
        }

        private void InitParsers()
        {
            // Список классов, с указанным аттрибутом
            var targetClasses = Assembly.GetAssembly(typeof(IpLirRecordAttribute))
                                        .GetTypes()
                                        .Where(type => type.GetCustomAttributes<IpLirRecordAttribute>(false).Any());

            foreach (Type targetClass in targetClasses)
            {
                // Each attributed type must have a constructor that accepts the sequence of its
                // attribute patterns.
                var parser = Activator.CreateInstance(targetClass, targetClass.GetCustomAttributes<IpLirRecordAttribute>(false).Select(attr => attr.Pattern)) as IplirStringConverterBase;

                this.converters.Add(parser);

                // подписываемся на ошибки
                parser.ConvertorMessageGenerated += this.OnParserMessageGenerated;
            }
        }

        /// <summary>
        /// Relays parser messages to this step's own listeners unchanged.
        /// </summary>
        private void OnParserMessageGenerated(object sender, MessageEventArgs messageEventArgs)
        {
            this.RaiseConversionGeneratedEvent(messageEventArgs);
        }

        /// <summary>
        /// Обработать настройки для узла.
        /// </summary>
        /// <param name="nodeAddress"> The node address. </param>
        /// <param name="nodeSettings"> The node settings. </param>
        private void ProcessNetworkNode(string nodeAddress, IEnumerable<string> nodeSettings)
        {
            try
            {
                // A separate repository is created for each node and disposed after all parsers
                // have run on it.
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    // находим узел        
                    NetworkNode targetNode = this.GetNodeByNetworkAddress(nodeAddress, repository);

                    if (targetNode == null)
                    {
                        WinNccLogger.WriteError(string.Format("Не найден узел с сетевым адресом '{0}'", nodeAddress), "Converter");
                        return;
                    }

                    // запускаем парсеры
                    foreach (var converter in this.converters)
                    {
                        // Every parser receives the node's full list of values and picks out what
                        // it handles.
                        converter.Parse(nodeSettings, targetNode, repository, true, true);
                    }
                }
            }
            catch (Exception error)
            {
                // Logged only, so DoWork continues with the next address group.
                WinNccLogger.WriteError(error, "Converter");
            }
        }

        private void SetDefaultSettings(List<NetworkNode> networkNodes, IEntityRepository repository)
        {
            foreach (NetworkNode networkNode in networkNodes)
            {
                // Each node in the list gets default firewall settings through the same
                // repository.
                networkNode.SetDefaultFirewallSettings(repository, true);
            }
        }
    }
}
