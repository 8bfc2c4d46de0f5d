using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Workflow.Properties;
using Unity;
using Unity.Resolution;

namespace Lantevan.WinNcc.Workflow.IpLirConverter
{
    /// <summary>
    /// Base class for converter of IP_LIR file records.
    /// Contains all shared logic.
    /// For every new type of IP_LIR file record family should be developed its own inheritor (<see cref="ParseStringsProtected"/>)
    /// </summary>
    public abstract class IplirStringConverterBase
    {
        #region Constants

        /// <summary>
        /// Config type for K0 from file.
        /// Containts in each record.
        /// </summary>
        private const string K0ConfigType = "K0:";

        /// <summary>
        /// Config type for K1 from file.
        /// Containts in each record.
        /// </summary>
        private const string K1ConfigType = "K1:";

        #endregion

        #region Fields

        /// <summary>
        /// Pattren for ip address.
        /// </summary>
        private static readonly string ipPattern =
            @"^(?<prefix>.+:)?(?<ip>((\d{1,3}\.){3}\d{1,3}[-;])*(\d{1,3}\.){3}\d{1,3});?(?<postfix>:.+)?$";


        /// <summary>
        /// Groups: optional prefix ending in a colon, one or more addresses joined by '-' or ';',
        /// optional postfix starting with a colon.
        /// </summary>
        private static readonly Regex regexIpLirRecord = new Regex(ipPattern, RegexOptions.Compiled);

        /// <summary>
        /// Patterns for select required strings.
        /// </summary>
        protected readonly IEnumerable<string> Patterns;

        #endregion

        #region Events

        /// <summary>
        /// Генерируется, когда происходит ошибка преобразования записи
        /// </summary>
        public event EventHandler<MessageEventArgs> ConvertorErrorMessageGenerated;
        /// <summary>
        /// Генерируется, когда происходит обработка записи
        /// </summary>
        public event EventHandler<MessageEventArgs> ConvertorMessageGenerated;

        #endregion

        #region Private Methods

        private static string HandleIpGroupValue(string ipString)
        {
            // Each ';' item is a single address or a from-to range; an item with more than one '-'
            // makes the whole group come back unchanged.
            string[] strings = ipString.Split(';');
            for (int i = 0; i < strings.Length; i++)
            {
                string[] s = strings[i].Split('-');
                if (s.Length == 1)
                    strings[i] = IPAddressHelper.HandleIpAddressString(strings[i]);
                else if (s.Length == 2)
                    strings[i] = HandleIpRangeString(strings[i]);
                else
                    return ipString;
            }
            return string.Join(";", strings);
        }

        private static string HandleIpLirRecord(string ipLirRecord)
        {
            ipLirRecord = Regex.Replace(ipLirRecord, @"\s+", string.Empty);
            Match match = regexIpLirRecord.Match(ipLirRecord);
            string result = string.Empty;
            if (match.Success)
            {
                // Prefix and postfix are copied unchanged around the normalised address group.
                if (match.Groups["prefix"].Success)
                    result += match.Groups["prefix"].Value;
                result += HandleIpGroupValue(match.Groups["ip"].Value);
                if (match.Groups["postfix"].Success)
                    result += match.Groups["postfix"].Value;
            }
            else
                return ipLirRecord;
            return result;
        }

        private static string HandleIpRangeString(string ipRangeString)
        {
            // Called only for items with exactly one '-', so both halves exist.
            string[] strings = ipRangeString.Split('-');
            return String.Format("{0}-{1}", IPAddressHelper.HandleIpAddressString(strings[0]),
                IPAddressHelper.HandleIpAddressString(strings[1]));
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Parse enumeration of strings from file with repository without merging.
        /// <see cref="Parse"/>
        /// </summary>
        public void Parse(IEnumerable<string> strings, NetworkNode node, IEntityRepository repository)
        {
            Parse(strings, node, repository, false, true);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Parse enumeration of strings from file with repository, connected with import.
        /// </summary>
        /// <param name="strings">Enumeration of strings from file</param>
        /// <param name="node">Network node</param>
        /// <param name="repository">Repository</param>
        /// <param name="mergingFlag">Merging flag. Need for merging updated ip groups with already saved ip groups in scope of node or network.</param>
        /// <param name="preParse">Whether ip addresses in records are normalized before parsing.</param>
        public void Parse(IEnumerable<string> strings, NetworkNode node, IEntityRepository repository, bool mergingFlag, bool preParse = true)
        {
            // Only lines matching at least one pattern, case-insensitively, are processed; no
            // match means no save and no message.
            var selectedStrings = strings.Where(item => Patterns.Any(pattern => Regex.IsMatch(item, pattern, RegexOptions.IgnoreCase))).ToList();;
            if (!selectedStrings.Any())
                return; 
            try
            {
                // With preParse set, each record is normalised before the inheritor parses it.
                var handledStrings = preParse ? selectedStrings.Select(x => HandleIpLirRecord(x)).ToList() : selectedStrings;
                ParseStringsProtected(handledStrings, node, repository, mergingFlag);
                // Save runs only when parsing succeeds; any exception is reported as an error
                // naming the node and nothing more is saved.
                repository.Save();
            }
            catch (Exception ex)
            {
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error,
                    ConverterObjectType.IplirRecord, null, ConverterObjectType.NetworkNode,
                    MessageBuilder.Quote(node.Name), ex.Message));
            }
        }

        /// <summary>
        /// Create dependent object of T with repository as dependency (<see cref="IpLirFilterStringConverter"/> or <see cref="IpLirGroupStringConverter"/>).
        /// </summary>
        protected T CreateRepositoryDependentObject<T>(IEntityRepository repository)
        {
            // The given repository replaces the container's IEntityRepository, so the resolved
            // object shares it.
            return ServiceLocation.ServiceLocator.Current.Resolve<T>(
                new DependencyOverride(typeof (IEntityRepository), repository));
        }

        /// <summary>
        /// Get configuration type for record.
        /// Depends by readed config type (k0 or k1).
        /// </summary>
        protected ConfigurationType GetConfigurationTypeForRecord(string record)
        {
            // The checks ignore case, so "k0:" also gives KT; anything else is NotDefined.
            if (record.StartsWith(K0ConfigType, StringComparison.InvariantCultureIgnoreCase))
                return ConfigurationType.K0;
            if (record.StartsWith(K1ConfigType, StringComparison.InvariantCultureIgnoreCase))
                return ConfigurationType.K1;
            return ConfigurationType.Any;
        }

        /// <summary>
        /// Get network node by network address.
        /// </summary>
        /// <param name="address">Network address</param>
        /// <param name="repository">Repository</param>
        protected NetworkNode GetNodeByNetworkAddress(string address, IEntityRepository repository)
        {
            NetworkNode node = null;
            try
            {
                // Address is 8 hex digits plus optional 4-digit blocks; the range "A-f" also lets
                // through characters that lie between 'Z' and 'a' in ASCII.
                if (!Regex.IsMatch(address, @"^[0-9a-fA-f]{8}([0-9a-fA-f]{4})*$"))
                {
                    WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Parse,
                        ConverterMessageType.Warning,
                        String.Format(Resources.InvalidFormatStringAddress, address)));
                    return null;
                }
                // Digits 0-3 hold the network number, 4-7 the station on it; for "000A0001" the
                // parts are read from "000A" and "0001".
                int netNumber = DosNccFieldParser.ConvertToInteger(address, 0, 4);
                int stationNumber = DosNccFieldParser.ConvertToInteger(address, 4, 4);
                int record = 0;
                // Only a 12-digit address has a record number; longer addresses are accepted but
                // the extra digits are ignored and record stays 0.
                if (address.Length == 12)
                    record = DosNccFieldParser.ConvertToInteger(address, 8, 4);
                Network network = repository.GetNetworkByNumber(netNumber);

                // A missing network or coordinator gives null, not an exception; errors are logged
                // and also give null.
                node = GetNetworkNode(network, stationNumber, record, repository);
            }
            catch (Exception ex)
            {
                WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Find,
                    ConverterMessageType.Error,
                    String.Format(Resources.FailureToGetNetworkNodeToNetworkAddress, ex.Message)));
            }
            return node;
        }

        /// <summary>
        /// Set settings for network node (also for any inheritor of <see cref="NetworkNode"/>).
        /// </summary>
        protected void SetSettingsForNetworkNode(NetworkNode node, BaseFirewallSettings settings, string record,
            IEntityRepository repository, bool isWorkstationFirewallSettings = false)
        {
            ConfigurationType configurationType = GetConfigurationTypeForRecord(record);
            settings.ConfigurationType = configurationType;
            // The configuration type is always written to settings, even when there is no node to
            // apply them to.
            if (node != null)
                node.SetFirewallSettings(settings, repository, isWorkstationFirewallSettings);
        }

        #endregion

        #region Methods

        protected IplirStringConverterBase(IEnumerable<string> patterns)
        {
            Patterns = patterns;
            MessageBuilder = new ConverterMessageBuilder();
        }

        protected ConverterMessageBuilder MessageBuilder { get; private set; }

        protected abstract void ParseStringsProtected(IEnumerable<string> stringsToParse,
            NetworkNode node, IEntityRepository repository, bool mergingFlag);

        protected void WriteMessage(MessageEventArgs message)
        {
            // Errors go to both the error log and the error event; every message, of any type,
            // also goes to the general event.
            if (message.MessageType == ConverterMessageType.Error)
            {
                WinNccLogger.WriteError(message.ToString(), "Converter");
                if (ConvertorErrorMessageGenerated != null)
                    ConvertorErrorMessageGenerated(this, message);
            }
            if (message.MessageType == ConverterMessageType.Information)
            {
                WinNccLogger.WriteDebug(message.ToString(), "Converter");
            }

            if (ConvertorMessageGenerated != null)
                ConvertorMessageGenerated(this, message);
        }

        /// <summary>
        /// This overload always logs as an error and raises only the general event, whatever the
        /// message type.
        /// </summary>
        protected void WriteMessage(MessageEventArgs message, string exceptionMessage)
        {
            string logMessage = string.Format("{0},Текст ошибки:{1}", message, exceptionMessage);
            WinNccLogger.WriteError(logMessage, "Converter");

            if (ConvertorMessageGenerated != null)
                ConvertorMessageGenerated(this, message);
        }

        private NetworkNode GetNetworkNode(Network network, int innerNetworkIdentifier, int numberOnCoordinator,
            IEntityRepository repository)
        {
            NetworkNode result = null;
            Coordinator coordinator = repository.GetCoordinatorByInnerNetworkIdentifier(network.Id,
                innerNetworkIdentifier);
            if (coordinator == null)
                return null;
            // Record number 0 means the coordinator itself; any other number looks up a
            // workstation on that coordinator.
            result = numberOnCoordinator == 0
                ? coordinator
                : repository.GetWorkstationByCoordinatorAndNumberOnCoordinator(coordinator, numberOnCoordinator);
            return result;
        }

        #endregion
    }
}
