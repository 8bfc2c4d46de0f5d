/*
 * Converts DOS NCC coordinator rows, staged in the [Import].NODENAME table, into WinNcc
 * Coordinator entities. DoWork first records switched-off coordinators in the local cache, then
 * reads the switched-on ones into coordinatorInfos, and only then converts each entry in its own
 * transaction scope, creating a new coordinator or renaming an existing one. Each per-row failure
 * is logged and reported through WriteMessage instead of stopping the run. DeleteSkipped is called
 * last, once every collected entry has been attempted.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.FirewallSettings;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("AboutCoordinators", "AboutCoordinators")]
    class CoordinatorsConverter : BaseConverter
    {
        /// <summary>
        /// Filled by ReadRowDataFromDb and consumed by DoWork; an entry is kept even when its
        /// network could not be resolved.
        /// </summary>
        private readonly List<CoordinatorInfo> coordinatorInfos = new List<CoordinatorInfo>();

        public CoordinatorsConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            // Off coordinators ([On] = '0') are stored before on coordinators ([On] = '1') are
            // collected, and nothing is written to the repository until both reads finish.
            ReadOffCoordinators();
            ReadDataFromDb();

            foreach (CoordinatorInfo coordinatorInfo in coordinatorInfos)
            {
                MakeCoordinator(coordinatorInfo);
            }

            DeleteSkipped<Coordinator>(ConverterObjectType.Coordinator);
        }

        /// <summary>
        /// The address is parsed before the network check, so a malformed VipNet address throws and
        /// is reported even for a row with no network. Rows whose Network is null then return early
        /// without saving. An existing coordinator is matched by network id and numeric inner
        /// identifier and is only renamed; otherwise a new one is created.
        /// </summary>
        private void MakeCoordinator(CoordinatorInfo coordinatorInfo)
        {
            // Any exception skips scope.Complete, so the scope is disposed uncompleted and the
            // catch block reports the row as an error.
            using (var scope = UnitOfWork.OpenInTransaction())
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    int address = DosNccFieldParser.ConvertToInteger(coordinatorInfo.VipNetAddress, 8, 4, true);
                    string innerNetworkIdentifier = coordinatorInfo.InnerNetworkIdentifier;
                    int innerNetworkIdentifierToNum = GetInnerNetwokIdentifierFromString(innerNetworkIdentifier);

                    if (coordinatorInfo.Network == null)
                    {
                        return;
                    }

                    // The DOS name is first converted using the coordinator's network number and
                    // the licensed network number, then made valid within that network; this final
                    // name is used for creation, renaming and PushNetworkNodeOrNetworkGroupName
                    // alike.
                    string coordinatorName = ObjectNameConvertor.CreateValidNameForNetworkNodeOrNetworkGroup(
                        ObjectNameConvertor.ConvertObjectNameFromDosToWinNcc(
                            coordinatorInfo.Name,
                            coordinatorInfo.Network.Number,
                            LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber),
                        coordinatorInfo.Network.Number);

                    Coordinator coordinator = repository.GetCoordinatorByInnerNetworkIdentifier(coordinatorInfo.Network.Id, innerNetworkIdentifierToNum);
                    if (coordinator == null)
                    {
                        Network network = repository.GetById<Network>(coordinatorInfo.Network.Id);
                        var factory = CreateRepositoryDependentObject<CoordinatorFactory>(repository);

                        coordinator = factory.Create(coordinatorName, network, true, address, innerNetworkIdentifierToNum);

                        // Only newly created coordinators get the TCP tunnel turned off; existing
                        // ones keep their firewall settings.
                        DisableTcpTunnelInFirewallSettings(coordinator, repository);
                    }
                    else
                    {
                        coordinator.SetName(coordinatorName, repository);
                    }

                    // Compares against the original DOS name, which is also what the success
                    // message and the ObjectEventProxy carry.
                    ObjectNameConvertor.SetDescriptionIfNameWasChangedDuringConvertion(coordinator, coordinatorInfo.Name);

                    repository.Save();

                    // Ids are recorded only after Save has returned without throwing.
                    AddConvertedNetworkObjectId(coordinator.Id);
                    AddConvertedNetworkId(coordinatorInfo.Network.Id);

                    scope.Complete();

                    // The name is pushed and the success message written only after Complete, so a
                    // failed row produces only the error message.
                    ObjectNameConvertor.PushNetworkNodeOrNetworkGroupName(coordinatorName, coordinatorInfo.Network.Number);
                    var proxy = new ObjectEventProxy(coordinatorInfo.Name, coordinatorInfo.InnerNetworkIdentifier, DomainModel.Coordinator);
                    WriteMessage(MessageBuilder.SuccessMessage(
                        ConverterOperationType.Create,
                        ConverterObjectType.Coordinator,
                        MessageBuilder.Quote(coordinatorInfo.Name), proxy));
                }
                catch (Exception exception)
                {
                    WinNccLogger.WriteError(exception, "Converter");
                    WriteMessage(MessageBuilder.ErrorMessage(
                        ConverterOperationType.Create,
                        ConverterMessageType.Error,
                        ConverterObjectType.Coordinator,
                        null, exception.Message, null));
                }
            }
        }

        /// <summary>
        /// Reads the current settings object, clears UseTcpTunnel on it and hands it back through
        /// SetSettings together with the coordinator and repository.
        /// </summary>
        private void DisableTcpTunnelInFirewallSettings(Coordinator coordinator, IEntityRepository repository)
        {
            BaseFirewallSettings firewallSettings = coordinator.CoordinatorFirewallSettings.Settings;
            firewallSettings.UseTcpTunnel = false;
            coordinator.CoordinatorFirewallSettings.SetSettings(firewallSettings, coordinator, repository);
        }

        /// <summary>
        /// Collects switched-on server nodes (Type 'S'). Column ordinals are looked up once, and
        /// each row is handled by ReadRowDataFromDb, which catches its own errors, so a bad row
        /// does not end the loop.
        /// </summary>
        private void ReadDataFromDb()
        {
            var cmd = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection);
            cmd.CommandText =
                "SELECT * FROM [Import].NODENAME WHERE [On] = '1' And Type = 'S'";

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                int nameColumnId = reader.GetOrdinal("Name");
                int addressColumnId = reader.GetOrdinal("N_Address_8");
                int ident2Id = reader.GetOrdinal("Ident_2");

                while (reader.Read())
                {
                    ReadRowDataFromDb(reader, nameColumnId, addressColumnId, ident2Id);
                }
            }
        }

        /// <summary>
        /// Switched-off server nodes are not converted. For each one, the network number and
        /// coordinator number are parsed from two parts of the N_Address_8 string, selected by the
        /// arguments 4 and 8. Both numbers are stored in the local cache with the inner identifier,
        /// and an information message is written.
        /// </summary>
        private void ReadOffCoordinators()
        {
            var cmd = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection);
            cmd.CommandText =
                "SELECT * FROM [Import].NODENAME WHERE [On] = '0' And Type = 'S'";

            using (SqlDataReader reader = cmd.ExecuteReader())
            {
                int addressColumnId = reader.GetOrdinal("N_Address_8");
                int ident2Id = reader.GetOrdinal("Ident_2");

                while (reader.Read())
                {
                    try
                    {
                        var vipNetAddress = reader.GetString(addressColumnId);
                        var innerNetworkIdentifier = reader.GetString(ident2Id);

                        int networkNumber = DosNccFieldParser.ConvertToInteger(vipNetAddress, 4, 4, true);
                        int coordinatorNumber = DosNccFieldParser.ConvertToInteger(vipNetAddress, 8, 4, true);

                        StoreOffCoordinator(networkNumber, coordinatorNumber, innerNetworkIdentifier);

                        string message = string.Format(Resources.CoordinatorIsOff, networkNumber, innerNetworkIdentifier);
                        WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.Create, ConverterMessageType.Information, message));
                    }
                    catch (Exception ex)
                    {
                        WinNccLogger.WriteError(ex, "Converter");
                        WriteMessage(
                            MessageBuilder.ErrorMessage(
                                ConverterOperationType.Create,
                                ConverterMessageType.Error,
                                ConverterObjectType.Coordinator,
                                null, ex.Message, null));
                    }
                }
            }
        }

        /// <summary>
        /// When GetNetworkFromStringField yields null, an error message is written, but the row is
        /// still cached and queued; MakeCoordinator later skips it. The name is cached under the
        /// inner network identifier before any conversion, so it is cached even for rows that are
        /// never converted.
        /// </summary>
        private void ReadRowDataFromDb(IDataRecord reader, int nodeNameColumnId, int vipNetAddressColumnId, int innerNetwokIdentifierColumnId)
        {
            string nodeName = null;
            CoordinatorInfo coordinatorInfo = new CoordinatorInfo();

            try
            {
                coordinatorInfo.VipNetAddress = reader.GetString(vipNetAddressColumnId);
                coordinatorInfo.Network = GetNetworkFromStringField(coordinatorInfo.VipNetAddress);
                if (coordinatorInfo.Network == null)
                {
                    WriteMessage(
                        MessageBuilder.ErrorMessage(
                            ConverterOperationType.DosNccFetch,
                            ConverterMessageType.Error,
                            ConverterObjectType.Network,
                            null,
                            ConverterObjectType.Coordinator,
                            MessageBuilder.Quote(nodeName),
                            null));
                }

                coordinatorInfo.Name = reader.GetString(nodeNameColumnId);
                coordinatorInfo.InnerNetworkIdentifier = reader.GetString(innerNetwokIdentifierColumnId);
                LocalCache.PutObjectNameToCacheByInnerNetworkIdentifier(coordinatorInfo.InnerNetworkIdentifier, coordinatorInfo.Name);

                coordinatorInfos.Add(coordinatorInfo);
            }
            catch (Exception exception)
            {
                WinNccLogger.WriteError(exception, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(
                    ConverterOperationType.Create,
                    ConverterMessageType.Error,
                    ConverterObjectType.Coordinator,
                    null, exception.Message, null));
            }
        }

        private void StoreOffCoordinator(int networkNumber, int coordinatorNumber, string innerNetworkIdentifier)
        {
            LocalCache.StoreOffCoordinator(networkNumber, coordinatorNumber, innerNetworkIdentifier);
        }

        /// <summary>
        /// Holds one NODENAME row between reading and conversion; Network is the resolved WinNcc
        /// network or null.
        /// </summary>
        private class CoordinatorInfo
        {
            public string InnerNetworkIdentifier { get; set; }
            public string Name { get; set; }

            public Network Network { get; set; }

            public string VipNetAddress { get; set; }
        }
    }
}
