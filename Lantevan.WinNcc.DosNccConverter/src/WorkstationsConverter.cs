/*
 * Converts workstation rows of the imported NODENAME table (Type 'A') into Workstation entities.
 * DoWork runs in a fixed order. First every switched-off row is only recorded in the local cache
 * and reported. Then each switched-on row that the cache does not mark as an endpoint is created
 * or updated in its own transaction. DeleteSkipped is called last. Each row's VipNetAddress string
 * is parsed with DosNccFieldParser.ConvertToInteger at length 4 and offsets 4 (network number), 8
 * (number inside the network) and 12 (number on the coordinator). ReadDataFromDb caches every read
 * row's name by its inner identifier, whether the row is on or off.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("AboutClients", "AboutClients")]
    internal class WorkstationsConverter : BaseConverter
    {
        /// <summary>
        /// Selects which rows GetWorkstationInfos queries: On matches [On] = '1' and Off matches
        /// [On] = '0'.
        /// </summary>
        private enum WorkstationStatus
        {
            On,
            Off
        }

        /// <summary>
        /// Raw strings from one NODENAME row. VipNetAddress is kept unparsed and sliced later
        /// wherever a number is needed.
        /// </summary>
        private class WorkstationInfo
        {
            public readonly string InnerNetworkIdentifier;
            public readonly string VipNetAddress;
            public readonly string WorkstationName;

            public WorkstationInfo(string workstationName, string innerNetworkIdentifier, string vipNetAddress)
            {
                WorkstationName = workstationName;
                InnerNetworkIdentifier = innerNetworkIdentifier;
                VipNetAddress = vipNetAddress;
            }
        }

        public WorkstationsConverter(
            string winNccConnectionString,
            SqlConnection winNccConnection,
            ILicenseContainer licenseContainer,
            ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        public override void DoWork()
        {
            // The Off query is fully handled before the On query runs, so every off workstation is
            // already in the cache before any workstation entity is written.
            List<WorkstationInfo> offWorkstationInfos = GetWorkstationInfos(WorkstationStatus.Off);
            foreach (var workstationInfo in offWorkstationInfos)
            {
                StoreOffWorkstation(workstationInfo);
            }

            List<WorkstationInfo> workstationInfos = GetWorkstationInfos(WorkstationStatus.On);
            foreach (WorkstationInfo workstationInfo in workstationInfos)
            {
                // Rows whose inner identifier the cache reports as an endpoint are skipped, so
                // such a node is not also created as a workstation. The cache must already hold
                // those identifiers when DoWork runs.
                if (LocalCache.IsEndpoint(workstationInfo.InnerNetworkIdentifier))
                {
                    continue;
                }

                MakeWorkStation(workstationInfo);
            }

            // Runs once, only after every On row has been tried.
            DeleteSkipped<Workstation>(ConverterObjectType.Workstation);
        }

        /// <summary>
        /// Chooses between two factory overloads. When no coordinator was found and the row's
        /// network is not the licensed own network, the workstation is tied directly to the network
        /// with the coordinator number from the address. Example: own network 5, row network 7,
        /// coordinator null gives the first branch. Called only through MakeWorkStation, which
        /// returns early for a null coordinator in the own network, so the second branch gets a
        /// non-null coordinator.
        /// </summary>
        private Workstation CreateWorkstation(
            IEntityRepository repository,
            Coordinator coordinator,
            Network network,
            string workstationName,
            int coordinatorNumber,
            int innerNetworkIdentifier,
            int numberOnCoordinator)
        {
            var workstationFactory = CreateRepositoryDependentObject<WorkstationFactory>(repository);

            if (coordinator == null &&
                LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber != network.Number)
            {
                // The network is obtained without this repository, so it is attached before the
                // factory links the new workstation to it.
                repository.Attach(network);
                return workstationFactory.Create(
                    workstationName,
                    network,
                    coordinatorNumber,
                    true,
                    innerNetworkIdentifier,
                    numberOnCoordinator);
            }

            return workstationFactory.Create(workstationName, coordinator, true, innerNetworkIdentifier, numberOnCoordinator);
        }

        /// <summary>
        /// Reads the network number from offset 4 and the number inside the network from offset 8,
        /// then asks the repository for that coordinator. Callers treat a null result as "not
        /// found".
        /// </summary>
        private Coordinator GetCurrentCoordinator(string vipNetAddress, IEntityRepository repository)
        {
            int networkNumber = DosNccFieldParser.ConvertToInteger(vipNetAddress, 4, 4, true);
            int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(vipNetAddress, 8, 4, true);
            Coordinator currentCoordinator = repository.GetCoordinatorByNumberInsideNetwork(networkNumber, numberInsideNetwork);
            return currentCoordinator;
        }

        private List<WorkstationInfo> GetWorkstationInfos(WorkstationStatus status)
        {
            var result = new List<WorkstationInfo>();

            // This query uses a 600-second command timeout rather than BulkCopyTimeout.
            SqlCommand command = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
            if (status == WorkstationStatus.On)
            {
                // On is a reserved word in T-SQL, so the column name is bracketed. Type 'A' limits
                // the rows to workstations.
                command.CommandText = "SELECT * FROM [Import].NODENAME WHERE [On] = '1' And Type = 'A'";
            }
            else
            {
                command.CommandText = "SELECT * FROM [Import].NODENAME WHERE [On] = '0' And Type = 'A'";
            }

            using (SqlDataReader reader = command.ExecuteReader())
            {
                // Column ordinals are looked up once before the loop and reused for every row.
                int nodeNameColumnId = reader.GetOrdinal("Name");
                int vipNetAddressColumnId = reader.GetOrdinal("N_Address_8");
                int innerNetwokIdentifierColumnId = reader.GetOrdinal("Ident_2");
                while (reader.Read())
                {
                    WorkstationInfo workstationInfo = ReadDataFromDb(
                        reader,
                        nodeNameColumnId,
                        vipNetAddressColumnId,
                        innerNetwokIdentifierColumnId);
                    // A row that failed to read yields null and has already been reported, so it
                    // is dropped without stopping the rest of the list.
                    if (workstationInfo != null)
                    {
                        result.Add(workstationInfo);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each row gets its own transaction and repository, so one failing workstation does not
        /// roll back the others. Any exception is logged and reported, and DoWork moves on to the
        /// next row.
        /// </summary>
        private void MakeWorkStation(WorkstationInfo workstationInfo)
        {
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                using (IEntityRepository repository = RepositoryFactory.CreateWithoutEvents())
                {
                    try
                    {
                        Network network = GetNetworkByObjectInnerNetwokIdentifier(workstationInfo.InnerNetworkIdentifier);
                        ThrowIfNetworkIsNull(network, workstationInfo.InnerNetworkIdentifier);

                        Coordinator coordinator = GetCurrentCoordinator(workstationInfo.VipNetAddress, repository);
                        // A coordinator is mandatory only in the own network. Example: license
                        // network 5, row network 5, no coordinator gives an error message and no
                        // workstation. Row network 7 continues, and the coordinator number from
                        // the address is stored instead.
                        if (coordinator == null &&
                            LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber == network.Number)
                        {
                            WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Add, ConverterMessageType.Error, ConverterObjectType.Coordinator, null, null, null, null));
                            // Returns before Save and scope.Complete, so nothing for this row is
                            // saved.
                            return;
                        }

                        Workstation workstation = PrepareWorkstation(workstationInfo, network, repository, coordinator);
                        repository.Save();
                        // Name registration, id tracking and the success message follow Save and
                        // Complete, so they run only when neither threw.
                        scope.Complete();

                        // Registers the saved name under the network number, then records the
                        // workstation id and the network id as converted.
                        ObjectNameConvertor.PushNetworkNodeOrNetworkGroupName(workstation.Name, network.Number);
                        AddConvertedNetworkObjectId(workstation.Id);
                        AddConvertedNetworkId(network.Id);

                        WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Add, ConverterObjectType.Workstation, MessageBuilder.Quote(workstationInfo.WorkstationName), null, null, workstationInfo.InnerNetworkIdentifier));
                    }
                    catch (Exception e)
                    {
                        WinNccLogger.WriteError(e, "Converter");
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Add, ConverterMessageType.Error, ConverterObjectType.Workstation, MessageBuilder.ObjectWithIdentifier(workstationInfo.WorkstationName, workstationInfo.InnerNetworkIdentifier), e.Message, null, null));
                    }
                }
            }
        }

        /// <summary>
        /// Builds the final name by converting the DOS name with the row's network and the own
        /// network numbers, then making it valid within the row's network. It finds an existing
        /// workstation by network id and the parsed integer identifier. An existing one is updated,
        /// so a repeated run does not create a duplicate; otherwise a new one is created. The
        /// number inside the network (offset 8) is passed where the callee expects the coordinator
        /// number.
        /// </summary>
        private Workstation PrepareWorkstation(
            WorkstationInfo workstationInfo,
            Network network,
            IEntityRepository repository,
            Coordinator coordinator)
        {
            int numberOnCoordinator = DosNccFieldParser.ConvertToInteger(workstationInfo.VipNetAddress, 12, 4, true);
            int numberInsideNetwork = DosNccFieldParser.ConvertToInteger(workstationInfo.VipNetAddress, 8, 4, true);
            int innerNetworkIdentifierFromString = GetInnerNetwokIdentifierFromString(workstationInfo.InnerNetworkIdentifier);
            string workstationName =
                ObjectNameConvertor.CreateValidNameForNetworkNodeOrNetworkGroup(
                    ObjectNameConvertor.ConvertObjectNameFromDosToWinNcc(
                        workstationInfo.WorkstationName,
                        network.Number,
                        LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber),
                        network.Number);

            Workstation workstation =
                GetNetworkObjectByNetworkAndIdentifier<Workstation>(network.Id, innerNetworkIdentifierFromString, repository);

            if (workstation == null)
            {
                workstation = CreateWorkstation(
                    repository,
                    coordinator,
                    network,
                    workstationName,
                    numberInsideNetwork,
                    innerNetworkIdentifierFromString,
                    numberOnCoordinator);
            }
            else
            {
                UpdateWorkstation(
                    workstation,
                    workstationName,
                    repository,
                    coordinator,
                    numberInsideNetwork,
                    numberOnCoordinator);
            }
            // Compares against the trimmed name read from the row, so the description changes only
            // when conversion altered that name.
            ObjectNameConvertor.SetDescriptionIfNameWasChangedDuringConvertion(workstation, workstationInfo.WorkstationName);
            return workstation;
        }

        /// <summary>
        /// Reads the address, the name (trimmed) and the raw inner identifier, then caches the name
        /// under that identifier before returning. On any exception it logs, reports with whatever
        /// name and identifier were read so far, and returns null. If the address read fails first,
        /// both are still null in the message.
        /// </summary>
        private WorkstationInfo ReadDataFromDb(SqlDataReader reader, int nodeNameColumnId, int vipNetAddressColumnId, int innerNetwokIdentifierColumnId)
        {
            string objectName = null;
            string innerNetworkIdentifier = null;
            try
            {
                string vipNetAddress = reader.GetString(vipNetAddressColumnId);
                objectName = reader.GetString(nodeNameColumnId).Trim();
                innerNetworkIdentifier = reader.GetString(innerNetwokIdentifierColumnId);
                LocalCache.PutObjectNameToCacheByInnerNetworkIdentifier(innerNetworkIdentifier, objectName);
                
                return new WorkstationInfo(objectName, innerNetworkIdentifier, vipNetAddress);
            }
            catch (Exception e)
            {
                WinNccLogger.WriteError(e, "Converter");
                WriteMessage(MessageBuilder.ErrorMessage(
                    ConverterOperationType.Add,
                    ConverterMessageType.Error,
                    ConverterObjectType.Workstation,
                    MessageBuilder.ObjectWithIdentifier(objectName, innerNetworkIdentifier),
                    e.Message,
                    null,
                    null));
            }

            return null;
        }

        /// <summary>
        /// Takes the network number from offset 4 of the address and stores it with the raw inner
        /// identifier as an off workstation. It then reports an informational message built from
        /// Resources.WorkstationIsOff with those two values.
        /// </summary>
        private void StoreOffWorkstation(WorkstationInfo offWorkstationInfo)
        {
            int networkNumber = DosNccFieldParser.ConvertToInteger(offWorkstationInfo.VipNetAddress, 4, 4, true);
            string innerNetworkIdentifier = offWorkstationInfo.InnerNetworkIdentifier;
            LocalCache.StoreOffWorkstation(networkNumber, innerNetworkIdentifier);
            string skippingMessage = string.Format(Resources.WorkstationIsOff, networkNumber, innerNetworkIdentifier);
            WriteMessage(MessageBuilder.CustomMessage(ConverterOperationType.General, ConverterMessageType.Information, skippingMessage, null, null));
        }

        /// <summary>
        /// The coordinator is set even when null. With a coordinator, the IP address server is also
        /// taken from it; without one, the coordinator number parsed from the address (offset 8) is
        /// stored directly. NumberOnCoordinator is overwritten in both cases.
        /// </summary>
        private void UpdateWorkstation(
            Workstation workstation,
            string workstationName,
            IEntityRepository repository,
            Coordinator coordinator,
            int coordinatorNumber,
            int numberOnCoordinator)
        {
            workstation.SetName(workstationName, repository);
            workstation.SetCoordinator(coordinator, repository);

            if (coordinator != null)
            {
                workstation.SetIPAddressServer(coordinator, repository);
            }

            if (coordinator == null)
            {
                workstation.CoordinatorNumber = coordinatorNumber;
            }

            workstation.NumberOnCoordinator = numberOnCoordinator;
        }
    }
}
