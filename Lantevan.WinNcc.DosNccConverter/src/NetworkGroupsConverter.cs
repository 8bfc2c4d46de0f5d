/*
 * Converts network groups from the [Import].Nodename staging table into domain NetworkGroup
 * entities in two phases. First, DoWork reads each row of type 'G', resolves the owning network
 * from its address string and buffers own-network groups in groupInfos. Only after that reader is
 * disposed does it create or update each buffered group in its own transaction and repository. The
 * final name comes from ObjectNameConvertor, and its per-network cache of taken names is updated
 * only after a group's transaction completes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;
using Lantevan.WinNcc.Edm.NHibernate.Utils;

namespace Lantevan.WinNcc.DosNccConverter
{
    [TempExportConvertionDescription("AboutNetworkGroup", "AboutNetworkGroup")]
    internal class NetworkGroupsConverter : BaseConverter
    {
        /// <summary>
        /// Raw values of one staging row, kept between the read and write phases; the inner
        /// identifier stays a string and is parsed only in MakeNetworkGroup, so a bad value fails
        /// just that group.
        /// </summary>
        private class NetworkGroupInfo
        {
            public readonly String InnerNetwokIdentifier;
            public readonly Network Network;
            public readonly String NetworkGroupName;


            public NetworkGroupInfo(String networkGroupName, String innerNetwokIdentifier, Network network)
            {
                NetworkGroupName = networkGroupName;
                InnerNetwokIdentifier = innerNetwokIdentifier;
                Network = network;
            }
        }


        /// <summary>
        /// Filled by ReadDataFromDb while the reader is open and consumed afterwards by DoWork.
        /// </summary>
        private readonly IList<NetworkGroupInfo> groupInfos = new List<NetworkGroupInfo>();


        public NetworkGroupsConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache) : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }


        public override void DoWork()
        {
            var command = SqlHelper.CreateCommandWithSpecificTimeout(WinNccConnection, 600);
            command.CommandText = "SELECT * FROM [Import].Nodename WHERE Type = 'G'";
            using (var nodeNameReader = command.ExecuteReader())
            {
                // Column ordinals are resolved once, outside the row loop, and passed to
                // ReadDataFromDb for every row.
                var nodeNameColumnId = nodeNameReader.GetOrdinal("Name");
                var vipNetAddressColumnId = nodeNameReader.GetOrdinal("N_Address_8");
                var innerNetwokIdentifierColumnId = nodeNameReader.GetOrdinal("Ident_2");

                while (nodeNameReader.Read())
                {
                    ReadDataFromDb(nodeNameReader, nodeNameColumnId, vipNetAddressColumnId, innerNetwokIdentifierColumnId);
                }
            }

            // Writes start only after the reader's using block ends, so no save runs while the
            // reader on WinNccConnection is still open.
            foreach (var groupInfo in groupInfos)
            {
                MakeNetworkGroup(groupInfo);
            }
        }


        private void MakeNetworkGroup(NetworkGroupInfo networkGroupInfo)
        {
            // Each group gets its own transaction and repository; if a step throws, tr.Complete is
            // never reached and the loop in DoWork still goes on to the next group.
            using (var tr = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                try
                {
                    var innerNetworkIdentifier = GetInnerNetwokIdentifierFromString(networkGroupInfo.InnerNetwokIdentifier);
                    // Trims the name, strips a trailing " N" network number when the group's
                    // network differs from the licensed one, and replaces runs of * ? : \ / " | &
                    // with "_". It then cuts the name to the maximum length and appends generated
                    // suffixes while its upper-case form is already cached for this network; for
                    // example, "Sales*HQ" becomes "Sales_HQ".
                    var networkGroupName = ObjectNameConvertor.ConvertObjectNameFromDosToWinNcc(networkGroupInfo.NetworkGroupName, networkGroupInfo.Network.Number, LicenseContainer.LicenseInfo.NetworkInformation.NetworkNumber).CreateValidNameForNetworkNodeOrNetworkGroup(networkGroupInfo.Network.Number);

                    var networkGroupQuery = new DomainQueryObject<NetworkGroup>();

                    // An existing group is matched by inner identifier within the same network, so
                    // running the conversion again updates that group instead of adding a
                    // duplicate.
                    networkGroupQuery.Filters["InnerNetworkIdentifier"] = innerNetworkIdentifier;
                    networkGroupQuery.Filters["Network.Id"] = networkGroupInfo.Network.Id;
                    networkGroupQuery.TakeFirst();

                    var networkGroup = repository.GetEntityObjectsByQuery(networkGroupQuery).FirstOrDefault();

                    if (networkGroup == null)
                    {
                        // The buffered Network is attached to this repository before the factory
                        // links the new group to it.
                        repository.Attach(networkGroupInfo.Network);
                        var groupFactory = CreateRepositoryDependentObject<INetworkGroupFactory>(repository);
                        networkGroup = groupFactory.Create(networkGroupName, networkGroupInfo.Network, innerNetworkIdentifier);
                    }
                    else
                    {
                        // An existing group keeps its identity and only takes the newly converted
                        // name.
                        networkGroup.SetName(networkGroupName, repository);
                    }

                    // сделано для того, чтобы не потерялось имя в случае, если при конвертации имени возникли ошибки
                    networkGroup.SetDescriptionIfNameWasChangedDuringConvertion(networkGroupInfo.NetworkGroupName);

                    repository.Save();

                    tr.Complete();

                    // Reserving the name only after Complete leaves the names of failed groups
                    // free; the cache stores it upper-cased, so later checks ignore case.
                    ObjectNameConvertor.PushNetworkNodeOrNetworkGroupName(networkGroupName, networkGroupInfo.Network.Number);
                    WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.General, ConverterObjectType.NetworkGroup, MessageBuilder.Quote(networkGroupInfo.NetworkGroupName), null, null, networkGroupInfo.InnerNetwokIdentifier));
                }
                catch (Exception ex)
                {
                    // The error carries only the exception text, not the group's name or
                    // identifier.
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.NetworkGroup, null, ex.Message, null, null));
                }
            }
        }


        /// <summary>
        /// Any exception from a row, including GetString on a NULL column, is reported and that row
        /// is skipped without stopping the read loop.
        /// </summary>
        private void ReadDataFromDb(IDataRecord reader, int nodeNameColumnId, int vipNetAddressColumnId, int innerNetwokIdentifierColumnId)
        {
            try
            {
                //строковое представление сетевого адреса
                var vipNetAddressString = reader.GetString(vipNetAddressColumnId);

                var networkGroupName = reader.GetString(nodeNameColumnId);
                //строковое представление внутреннего номера
                var innerNetwokIdentifierString = reader.GetString(innerNetwokIdentifierColumnId);

                //сеть, которой принадлежит узел
                var network = GetNetworkFromStringField(vipNetAddressString);

                if (network == null)
                {
                    // The error quotes the row's inner identifier, since no network could be
                    // resolved from the address.
                    WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Find, ConverterMessageType.Error,
                        ConverterObjectType.Network, MessageBuilder.Quote(innerNetwokIdentifierString),
                        ConverterObjectType.NetworkGroup, null, null, null, null));
                    return;
                }

                if (!network.IsOwnNetwork)
                {
                    //не заносим группы чужих сетей, т.к. им не присваивается внутренний идентификатор
                    return;
                }

                groupInfos.Add(new NetworkGroupInfo(networkGroupName, innerNetwokIdentifierString, network));
            }
            catch (Exception ex)
            {
                WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, ConverterObjectType.NetworkGroup, null, ex.Message, null, null));
            }
        }
    }
}
