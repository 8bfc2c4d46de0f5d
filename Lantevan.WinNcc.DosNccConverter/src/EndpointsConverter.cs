/*
 * Converts endpoint records from the imported tables into repository endpoints. DoWork first
 * collects the identifiers listed in BanClir for two application codes. It then reads type 'A'
 * rows from NODENAME twice, once per On flag value, keeping only rows whose identifier is in that
 * list. Rows with the flag off are recorded in LocalCache and reported. Rows with the flag on are
 * created or updated one by one, each in its own transaction. Finally it calls DeleteSkipped for
 * endpoints.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    #region using
    using Edm;
    using Edm.Factories;
    using Edm.NHibernate.Utils;
    using Core;
    using EventHandling.Common;
    using Properties;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    #endregion

    [TempExportConvertionDescription("AboutEndpoints", "AboutEndpoints")]
    internal class EndpointsConverter : BaseConverter
    {
        public EndpointsConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        #region public methods
        /// <summary>
        /// Off endpoints are stored before any endpoint is created, so LocalCache already holds
        /// them during creation. DeleteSkipped runs last, after every creation has had its chance
        /// to call AddConvertedNetworkObjectId.
        /// </summary>
        public override void DoWork()
        {
            var endpointIdentifiers = ReadEndpointIdentifiersFromDb();

            List<EndpointInfo> endpointOff = ReadNodeDataFromDb(endpointIdentifiers, EndpointStatus.Off);
            List<EndpointInfo> endpointNotOff = ReadNodeDataFromDb(endpointIdentifiers, EndpointStatus.On);

            foreach (var endpointInfo in endpointOff)
            {
                StoreOffEndpoint(endpointInfo);
            }

            foreach (var endpointInfo in endpointNotOff)
            {
                MakeEndpoint(endpointInfo);
            }

            DeleteSkipped<Endpoint>(ConverterObjectType.Endpoint);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Uses the network-based factory overload only when there is no coordinator and the
        /// network differs from the licensed one. For example, with license network 5, endpoint
        /// network 7 and no coordinator, the network is attached and coordinatorNumber is passed.
        /// Otherwise the coordinator overload is used.
        /// </summary>
        private Endpoint CreateEndpoint(IEntityRepository repository, Coordinator coordinator, Network network, string endpointName, int coordinatorNumber, int innerNetworkIdentifier, int numberOnCoordinator)
        {
            var endpointFactory = CreateRepositoryDependentObject<EndpointFactory>(repository);

            if (coordinator == null && LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber != network.Number)
            {
                // The network is attached to this repository before the factory links the new
                // endpoint to it.
                repository.Attach(network);
                return endpointFactory.Create(endpointName, network, coordinatorNumber, true, innerNetworkIdentifier, numberOnCoordinator);
            }

            return endpointFactory.Create(endpointName, coordinator, true, innerNetworkIdentifier, numberOnCoordinator);
        }

        /// <summary>
        /// The settings are changed and then written back through SetSettings, which receives both
        /// the endpoint and the repository.
        /// </summary>
        private void DisableTcpTunnelInFirewallSettings(Endpoint endpoint, IEntityRepository repository)
        {
            var firewallSettings = endpoint.FirewallSettings.Settings;
            firewallSettings.UseTcpTunnel = false;
            endpoint.FirewallSettings.SetSettings(firewallSettings, endpoint, repository);
        }

        /// <summary>
        /// Reads two four-character slices of the address, at offsets 4 and 8, as the network
        /// number and the coordinator number. The coordinator is then looked up within that network
        /// and may be null.
        /// </summary>
        private Coordinator GetCurrentCoordinator(string vipNetAddress, IEntityRepository repository)
        {
            var networkNumber = DosNccFieldParser.ConvertToInteger(vipNetAddress, 4, 4, true);
            var coordinatorNumber = DosNccFieldParser.ConvertToInteger(vipNetAddress, 8, 4, true);
            return repository.GetCoordinatorByNumberInsideNetwork(networkNumber, coordinatorNumber);
        }

        /// <summary>
        /// Each endpoint gets its own transaction and repository, so one failure only drops that
        /// endpoint.
        /// </summary>
        private void MakeEndpoint(EndpointInfo endpointInfo)
        {
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    try
                    {
                        var network = GetNetworkByObjectInnerNetwokIdentifier(endpointInfo.InnerNetworkIdentifier);
                        ThrowIfNetworkIsNull(network, endpointInfo.InnerNetworkIdentifier);

                        var coordinator = GetCurrentCoordinator(endpointInfo.VipNetAddress, repository);
                        // A missing coordinator is tolerated only for a network other than the
                        // licensed one. In the licensed network an error is reported and the
                        // method returns without Complete, so nothing is committed.
                        if (coordinator == null && LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber == network.Number)
                        {
                            WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.Endpoint, null));
                            return;
                        }

                        var endpoint = PrepareEndpoint(endpointInfo, network, repository, coordinator);

                        // Save precedes Complete. The name push and the converted-id records below
                        // run only after both succeed.
                        repository.Save();
                        scope.Complete();

                        ObjectNameConvertor.PushNetworkNodeOrNetworkGroupName(endpoint.Name, network.Number);

                        AddConvertedNetworkObjectId(endpoint.Id);
                        AddConvertedNetworkId(network.Id);

                        WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Create, ConverterObjectType.Endpoint, MessageBuilder.Quote(endpointInfo.Name), id: endpointInfo.InnerNetworkIdentifier));
                    }
                    catch (Exception exception)
                    {
                        WinNccLogger.WriteError(exception, "Converter");
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.Endpoint, null, exception.Message));
                    }
                }
            }
        }

        /// <summary>
        /// The three address slices are at offsets 12, 8 and 4, all with length 4. The identifier
        /// string is turned into an integer so an existing endpoint can be matched by network id
        /// and inner identifier.
        /// </summary>
        private Endpoint PrepareEndpoint(EndpointInfo endpointInfo, Network network, IEntityRepository repository, Coordinator coordinator)
        {
            var numberOnCoordinator = DosNccFieldParser.ConvertToInteger(endpointInfo.VipNetAddress, 12, 4, true);
            var coordinatorNumber = DosNccFieldParser.ConvertToInteger(endpointInfo.VipNetAddress, 8, 4, true);
            var innerNetworkIdentifier = GetInnerNetwokIdentifierFromString(endpointInfo.InnerNetworkIdentifier);

            // The DOS name is converted against the licensed network number, then made valid
            // within the endpoint's network.
            var networkNodeName = ObjectNameConvertor.CreateValidNameForNetworkNodeOrNetworkGroup(ObjectNameConvertor.ConvertObjectNameFromDosToWinNcc(endpointInfo.Name, network.Number, LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber), network.Number);
            var endpoint = GetNetworkObjectByNetworkAndIdentifier<Endpoint>(network.Id, innerNetworkIdentifier, repository);
            if (endpoint == null)
            {
                endpoint = CreateEndpoint(repository, coordinator, network, networkNodeName, coordinatorNumber, innerNetworkIdentifier, numberOnCoordinator);
                // Only newly created endpoints get the TCP tunnel turned off; existing ones keep
                // their firewall settings.
                DisableTcpTunnelInFirewallSettings(endpoint, repository);                
            }
            else
            {
                UpdateEndpoint(endpoint, networkNodeName, repository, coordinator, coordinatorNumber, numberOnCoordinator);
            }
            // The original imported name is passed so a description can be set when conversion
            // changed the name.
            ObjectNameConvertor.SetDescriptionIfNameWasChangedDuringConvertion(endpoint, endpointInfo.Name);
            return endpoint;
        }

        /// <summary>
        /// Returns every Id_NO for rows whose Id_App is '0080' or '0087', keeping duplicates. The
        /// list later filters NODENAME rows.
        /// </summary>
        private List<string> ReadEndpointIdentifiersFromDb()
        {
            List<string> endpointIdentifiers = new List<string>();

            var sqlCommand = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
            sqlCommand.CommandText =
            @"SELECT Id_NO FROM [Import].BanClir WHERE [Id_App] = '0080' or [Id_App] = '0087'";

            using (var reader = sqlCommand.ExecuteReader())
            {
                // The ordinal is resolved once, outside the loop, rather than looked up by name
                // for each row.
                int innerNetworkIdentifierColumnId = reader.GetOrdinal("Id_NO");

                while (reader.Read())
                {
                    endpointIdentifiers.Add(reader.GetString(innerNetworkIdentifierColumnId));
                }
            }

            return endpointIdentifiers;
        }

        /// <summary>
        /// Any status other than On selects the rows whose On flag is '0'. Each kept row's
        /// identifier is also stored in LocalCache for both statuses.
        /// </summary>
        private List<EndpointInfo> ReadNodeDataFromDb(List<string> endpointIdentifiers, EndpointStatus status)
        {
            var nodesInfo = new List<EndpointInfo>();

            var sqlCommand = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
            if (status == EndpointStatus.On)
            {
                sqlCommand.CommandText = @"SELECT * FROM [Import].NODENAME WHERE [On] = '1' And Type = 'A'";
            }
            else
            {
                sqlCommand.CommandText = @"SELECT * FROM [Import].NODENAME WHERE [On] = '0' And Type = 'A'";
            }

            using (var reader = sqlCommand.ExecuteReader())
            {
                int nodeNameColumnId = reader.GetOrdinal("Name");
                int vipNetAddressColumnId = reader.GetOrdinal("N_Address_8");
                int innerNetwokIdentifierColumnId = reader.GetOrdinal("Ident_2");

                while (reader.Read())
                {
                    var innerNetworkIdentifier = reader.GetString(innerNetwokIdentifierColumnId);

                    // Rows whose identifier is not in the BanClir list are skipped entirely.
                    if (endpointIdentifiers.Contains(innerNetworkIdentifier))
                    {
                        var endpointInfo = ReadRowDataFromDb(reader, nodeNameColumnId, vipNetAddressColumnId, innerNetwokIdentifierColumnId);
                        // A null result means reading the row threw; the error was already
                        // reported, so the row is left out.
                        if (endpointInfo != null)
                        {
                            nodesInfo.Add(endpointInfo);
                            LocalCache.StoreEndpointIdentifier(innerNetworkIdentifier);
                        }
                    }
                }
            }

            return nodesInfo;
        }

        /// <summary>
        /// Fills an EndpointInfo from the current row, with its network looked up from the address.
        /// An exception while reading is logged and reported, and null is returned. The name is
        /// also cached by inner identifier for later lookups.
        /// </summary>
        private EndpointInfo ReadRowDataFromDb(IDataRecord reader, int nodeNameColumnId, int vipNetAddressColumnId, int innerNetwokIdentifierColumnId)
        {
            string objectName = null;
            EndpointInfo endpointInfo = new EndpointInfo();

            try
            {
                objectName = reader.GetString(nodeNameColumnId);
                endpointInfo.VipNetAddress = reader.GetString(vipNetAddressColumnId);
                endpointInfo.Network = GetNetworkFromStringField(endpointInfo.VipNetAddress);
                // A missing network is reported here, but the row is still returned.
                if (endpointInfo.Network == null)
                {
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error, ConverterObjectType.Network, null, ConverterObjectType.Endpoint, MessageBuilder.Quote(objectName)));
                }

                endpointInfo.Name = reader.GetString(nodeNameColumnId);

                endpointInfo.InnerNetworkIdentifier = reader.GetString(innerNetwokIdentifierColumnId);

                LocalCache.PutObjectNameToCacheByInnerNetworkIdentifier(endpointInfo.InnerNetworkIdentifier, endpointInfo.Name);

                return endpointInfo;
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.Endpoint, null, exception.Message));
            }
            return null;
        }

        /// <summary>
        /// Uses the same offset 4 slice that GetCurrentCoordinator reads as a network number. It
        /// records that number with the identifier in LocalCache and writes an information message;
        /// no repository object is created.
        /// </summary>
        private void StoreOffEndpoint(EndpointInfo offEndpointInfo)
        {
            var offEndpointNumberVipNet = DosNccFieldParser.ConvertToInteger(offEndpointInfo.VipNetAddress, 4, 4, true);
            var offInnerNetworkIdentifier = offEndpointInfo.InnerNetworkIdentifier;

            LocalCache.StoreOffEndpoint(offEndpointNumberVipNet, offInnerNetworkIdentifier);

            var message = string.Format(Resources.EndpointIsOff, offEndpointNumberVipNet, offInnerNetworkIdentifier);
            WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Information, message));
        }

        /// <summary>
        /// The coordinator is set even when null. The server IP address is set only with a
        /// coordinator. Without one, the explicit coordinator number from the address is kept
        /// instead.
        /// </summary>
        private void UpdateEndpoint(Endpoint endpoint, string endpointName, IEntityRepository repository, Coordinator coordinator, int coordinatorNumber, int numberOnCoordinator)
        {
            endpoint.SetName(endpointName, repository);
            endpoint.SetCoordinator(coordinator, repository);

            if (coordinator != null)
            {
                endpoint.SetIpAddressServer(coordinator, repository);
            }

            if (coordinator == null)
            {
                endpoint.CoordinatorNumber = coordinatorNumber;
            }

            endpoint.NumberOnCoordinator = numberOnCoordinator;
        }
        #endregion

        #region nested types
        /// <summary>
        /// Holds one NODENAME row. Network is filled from the address, while MakeEndpoint looks the
        /// network up again by inner identifier.
        /// </summary>
        private class EndpointInfo
        {
            public string InnerNetworkIdentifier { get; set; }

            public string Name { get; set; }

            public Network Network { get; set; }

            public string VipNetAddress { get; set; }
        }

        /// <summary>
        /// Selects which On flag value ReadNodeDataFromDb queries.
        /// </summary>
        private enum EndpointStatus
        {
            On = 0,
            Off = 1
        }
        #endregion
    }
}
