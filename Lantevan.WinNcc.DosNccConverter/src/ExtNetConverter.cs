/*
 * Reads lines of a text stream, keeps those made of twelve hex digits, a type digit 6 or 7 and a
 * value, and writes each value onto the matching network node in the database. DoWork pulls
 * matches lazily from ReadFile and passes each one to CreateAddressRecord. CreateAddressRecord
 * opens its own repository, resolves the node from the hex address, then sets either an MFTP
 * address (type 6) or an SMTP address (type 7) and saves. Each line is handled and saved on its
 * own, so a failure on one line is logged or reported and the next line still runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Конвертер файла extnet.doc
    /// </summary>
    [TempExportConvertionDescription("AddressesOfExternalNetworks", "AddressesOfHostsOnExternalNetworks")]
    internal class ExtNetConverter : BaseConvertingStep
    {
        /// <summary>
        /// Source stream; it may be null, in which case ReadFile logs an error and yields nothing.
        /// The StreamReader in ReadFile disposes it when enumeration ends.
        /// </summary>
        private readonly Stream fileStream;
        private readonly Regex regex;

        /// <summary>
        /// Создает новый экземпляр типа <see cref="ExtNetConverter"/>
        /// </summary>
        public ExtNetConverter(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache, Stream fileStream)
            : base(winNccConnectionString, licenseContainer, localCache)
        {
            this.fileStream = fileStream;
            // The pattern is unanchored, so a match may start mid-line. Lines with no match, such
            // as headers or a type other than 6 or 7, are skipped silently. The value group takes
            // the rest of the line, trailing spaces included.
            this.regex = new Regex(@"(?<address>[a-fA-F0-9]{12})\s+(?<type>[6-7])\s+(?<value>.+)", RegexOptions.Compiled);
        }

        /// <inheritdoc />
        public override void DoWork()
        {
            // ReadFile is lazy, so lines are read one at a time as the loop advances, and the file
            // stays open until the loop ends.
            foreach (Match match in ReadFile())
            {
                try
                {
                    CreateAddressRecord(
                        match.Groups["address"].Value,
                        match.Groups["type"].Value,
                        match.Groups["value"].Value);
                }
                catch (Exception exception)
                {
                    // Logging here keeps one bad line from ending the loop; CreateAddressRecord
                    // already catches its own failures.
                    WinNccLogger.WriteError(exception, "Converter");
                }
            }
        }

        /// <summary>
        /// Handles one matched line in a fresh repository that is disposed at the end, so each line
        /// is saved separately. An unknown node gives a warning and nothing is saved. Any exception
        /// is logged and reported as a critical error for that address.
        /// </summary>
        private void CreateAddressRecord(string networkAddress, string type, string address)
        {
            try
            {
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    // Null when no coordinator or workstation matches the address.
                    NetworkNode node = GetNodeFromNetworkAddress(networkAddress, repository);

                    string validationMessage = ValidateNetworkNode(node, networkAddress);

                    if (!string.IsNullOrEmpty(validationMessage))
                    {
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Warning, ConverterObjectType.NetworkNode, null, validationMessage, null, null));

                        return;
                    }

                    if (type == "6")
                    {
                        //если несколько адресов сетевых машин, указанных в полях имен записей, то конвертируем только первый
                        address = address.Split(';')[0].Trim();
                        SetMftpAddress(node, address);
                    }

                    if (type == "7")
                    {
                        node.SmtpAddress = address;
                        // UseSmtp is true only for a value that is not blank, so a whitespace-only
                        // value is stored as the address with SMTP use turned off.
                        node.UseSmtp = !string.IsNullOrWhiteSpace(address);
                    }

                    repository.Save();

                    // The regex admits only 6 or 7, so the label is MFTP for 6 and SMTP otherwise.
                    WriteMessage(MessageBuilder.SuccessMessage(
                        ConverterOperationType.Set,
                        ConverterObjectType.IpAddr,
                        type == "6" ? "MFTP" : "SMTP",
                        ConverterObjectType.NetworkNode,
                        MessageBuilder.ObjectWithIdentifier(node.Name, networkAddress)));
                }
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Converter");

                // GetObjectIdentifier supplies the name here, since the node may not have been
                // loaded when the exception was thrown.
                WriteMessage(MessageBuilder.ErrorMessage(
                    ConverterOperationType.Set,
                    ConverterMessageType.CriticalError,
                    ConverterObjectType.IpAddr,
                    type == "6" ? "MFTP" : "SMTP",
                    ConverterObjectType.NetworkNode,
                    MessageBuilder.ObjectWithIdentifier(GetObjectIdentifier(networkAddress), networkAddress),
                    exception.Message));
            }
        }

        /// <summary>
        /// Splits the hex address into a network number, a number inside the network and a number
        /// on the coordinator, then looks the node up in that network. A number on the coordinator
        /// of 0 means the address names a coordinator. Any other value names a workstation whose
        /// CoordinatorNumber equals the number inside the network. Returns null when nothing
        /// matches.
        /// </summary>
        private NetworkNode GetNodeFromNetworkAddress(string networkAddress, IEntityRepository repository)
        {
            int netNumber = DosNccFieldParser.GetNetworkNumberByNetworkAddress(networkAddress);
            int numberInsideNetwork = DosNccFieldParser.GetNumberInsideNetworkFromNetworkAddress(networkAddress);
            int numberOnCoordinator = DosNccFieldParser.GetNumberOnCoordinatorFromNetworkAddress(networkAddress);
            var network = LocalCache.GetNetwork(netNumber);
            // Attaches the network taken from the local cache to this repository before the
            // queries compare against its Id.
            repository.Attach(network);

            if (numberOnCoordinator == 0)
            {
                return repository.Query<Coordinator>()
                    .FirstOrDefault(x => x.Network.Id == network.Id && x.NumberInsideNetwork == numberInsideNetwork);
            }

            return repository.Query<Workstation>()
                .FirstOrDefault(x => x.Network.Id == network.Id && x.CoordinatorNumber == numberInsideNetwork && x.NumberOnCoordinator == numberOnCoordinator);
        }

        /// <summary>
        /// Yields each matching line in file order and skips the rest. As an iterator it does
        /// nothing until enumerated, so the null check and its error log happen on the first
        /// enumeration.
        /// </summary>
        private IEnumerable<Match> ReadFile()
        {
            if (fileStream != null)
            {
                using (var streamReader = new StreamReader(fileStream))
                {
                    string line;
                    while ((line = streamReader.ReadLine()) != null)
                    {
                        var match = regex.Match(line);
                        if (match.Success)
                        {
                            yield return match;
                        }
                    }
                }
            }
            else
            {
                WinNccLogger.WriteError("Отсутствует файл extnet.doc", "Converter");
            }
        }

        /// <summary>
        /// Normalizes the address text with IPAddressHelper and stores it as the node's MFTP
        /// address. A failure is reported as a critical error naming the node and is not rethrown.
        /// </summary>
        private void SetMftpAddress(NetworkNode node, string address)
        {
            try
            {
                string ipAddress = IPAddressHelper.HandleIpAddressString(address);
                node.UseMftpAddress(ipAddress);
            }
            catch (Exception exception)
            {
                WriteMessage(MessageBuilder.ErrorMessage(
                    ConverterOperationType.Set,
                    ConverterMessageType.CriticalError,
                    ConverterObjectType.IpAddr,
                    node.Name,
                    exception.Message,
                    null,
                    null));
            }
        }

        /// <summary>
        /// Returns null for a found node. Otherwise it returns a message with the network number
        /// and the full address, which CreateAddressRecord reports as a warning.
        /// </summary>
        private string ValidateNetworkNode(NetworkNode node, string networkAddress)
        {
            if (node != null)
            {
                return null;
            }

            var numberPart = DosNccFieldParser.GetNetworkNumberByNetworkAddress(networkAddress);
            return string.Format(Resources.ThereIsNoNodeInDatabaseWithNetworkAddress, numberPart, networkAddress);
        }
    }
}
