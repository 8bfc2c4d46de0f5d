/*
 * Copies tunnel counts from the [Import].Tunnel staging table onto coordinators and endpoints in
 * the WinNcc database. DoWork first reads every row into a list, then writes the rows one by one.
 * Each row gets its own transaction and repository, so a failure on one row posts a warning and
 * the loop goes on with the next. Network and node lookups use base-class helpers, and the local
 * cache decides whether a missing node is skipped without a message.
 */
namespace Lantevan.WinNcc.DosNccConverter
{
    #region Using directives.

    using System;
    using System.Collections.Generic;
    using Stubs.SqlServer;

    using Lantevan.WinNcc.Core;

    using Entities = Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.DosNccConverter.Properties;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Exceptions;

    #endregion

    /// <summary>
    /// Шаг конвертации информации о том сколько сетевых узлов на координаторе объектов
    /// </summary>
    [TempExportConvertionDescription("OfTunneledConnections", "CoordinatorsOfTunneledConnections")]
    internal class TunnelsCountInfoConvertor : BaseConverter
    {
        #region Конструкторы

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TunnelsCountInfoConvertor"/>                                    
        /// </summary>
        /// <param name="winNccConnectionString">
        /// Строка подключения к WinNcc
        /// </param>
        /// <param name="winNccConnection">
        /// Подключение к WinNcc
        /// </param>
        /// <param name="licenseContainer">
        /// Контейнер для данных о лицензии
        /// </param>
        /// <param name="localCache">
        /// Локальный кэш объектов
        /// </param>
        public TunnelsCountInfoConvertor(string winNccConnectionString, SqlConnection winNccConnection, Entities.ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
        }

        #endregion
        /// <summary>
        /// Запускает шаг преобразования
        /// </summary>
        public override void DoWork()
        {
            // The read is finished and its reader disposed before any write starts, so no reader
            // is left open on the connection while the writes run.
            List<TunnelsCountInfo> tunnelCountInfos = this.GetTunnelsCountInfos();

            foreach (var tunnelsCountInfo in tunnelCountInfos)
            {
                this.WriteToDataBase(tunnelsCountInfo);
            }
        }

        #region Приватные методы

        /// <summary>
        /// Читает информацию об объектах с каким количеством сетевых узлов на них нужно ставить связь.
        /// </summary>
        /// <returns>
        /// Список объектов со схемой: {сетевой номер    сетевой адрес}
        /// </returns>
        private List<TunnelsCountInfo> GetTunnelsCountInfos()
        {
            List<TunnelsCountInfo> tunnelsCountInfos = new List<TunnelsCountInfo>();

            try
            {
                // The 600 passed here is the command timeout for the full-table read of the
                // staging table.
                SqlCommand command = this.WinNccConnection.CreateCommandWithSpecificTimeout(600);
                command.CommandText = "SELECT * FROM [Import].Tunnel";
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Both columns are read with GetString, so they hold text, and Count is turned
                    // into a number only when the record is built.
                    int indexOfConstNetOb = reader.GetOrdinal("Id_NO");
                    int indexOfCount = reader.GetOrdinal("Count");
                    while (reader.Read())
                    {
                        string idNo = reader.GetString(indexOfConstNetOb);
                        string count = reader.GetString(indexOfCount);
                        // A Count that is not a valid integer makes Convert.ToInt32 throw a
                        // FormatException. The catch below then ends the read, so rows already
                        // added are still returned and later rows are dropped.
                        tunnelsCountInfos.Add(new TunnelsCountInfo(Convert.ToInt32(count), idNo));
                    }
                }
            }
            catch (Exception ex)
            {
                // A read failure gives one warning and a partial or empty list rather than an
                // exception, so DoWork still writes whatever was read.
                this.WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Set, ConverterMessageType.Warning, ConverterObjectType.Tunneling, null, ex.Message));
            }

            return tunnelsCountInfos;
        }

        /// <summary>
        /// Читает информацию об объекте с указанным сетевым адресом
        /// </summary>
        /// <param name="innerNetwokIdentifier">
        /// Внутренний идентификатор сетевого объекта
        /// </param>
        /// <returns>
        /// Информация об указанном сетевом объекте
        /// </returns>
        private Entities.NetworkNode GetNode(int innerNetwokIdentifier, Entities.Network network, Entities.IEntityRepository repository)
        {
            return this.GetNetworkObjectByNetworkAndIdentifier<Entities.NetworkNode>(network.Id, innerNetwokIdentifier, repository);
        }

        private void WriteToDataBase(TunnelsCountInfo tunnelsCountInfo)
        {
            // The transaction scope is completed only on the success path. Each early return or
            // caught exception leaves it disposed without Complete.
            using (TransactionalSessionScope unit = Entities.UnitOfWork.OpenInTransaction(System.Data.IsolationLevel.ReadCommitted))
            {
                using (Entities.IEntityRepository repository = Entities.RepositoryFactory.CreateWithoutEvents())
                {
                    try
                    {
                        // The network is found from the raw string identifier. An unknown network
                        // ends this row without a message.
                        Entities.Network network = this.GetNetworkByObjectInnerNetwokIdentifier(tunnelsCountInfo.InnerNetwokIdentifier);
                        if (network == null)
                        {
                            return;
                        }

                        // The numeric identifier is derived from the same string, and it is used
                        // both for the node lookup and in the error text.
                        int innerNetworkIdentifier = this.GetInnerNetwokIdentifierFromString(tunnelsCountInfo.InnerNetwokIdentifier);

                        Entities.NetworkNode target = this.GetNode(innerNetworkIdentifier, network, repository);

                        if (target == null)
                        {
                            // A missing node that the local cache reports as an off coordinator or
                            // endpoint is skipped without a warning. Any other missing node falls
                            // through to the exception below.
                            if (
                                this.LocalCache.IsCoordinatorOff(network.Number, tunnelsCountInfo.InnerNetwokIdentifier) ||
                                this.LocalCache.IsEndpointOff(network.Number, tunnelsCountInfo.InnerNetwokIdentifier))
                            {
                                return;
                            }
                        }


                        if (target == null)
                        {
                            // The exception is caught at the end of this method and posted as a
                            // warning, so only this row fails.
                            throw new BusinessRuleException(Resources.InDatabaseThereIsNoCoordinatorOfNetworkWithIDInNetwork, network.Number, innerNetworkIdentifier);
                        }

                        // Only Coordinator and Endpoint instances get the count. A node of any
                        // other type is saved unchanged, and its transaction is still completed.
                        if (target is Entities.Coordinator)
                        {
                            (target as Entities.Coordinator).TunnelsCount = tunnelsCountInfo.TunnelsCount;
                        }

                        if (target is Entities.Endpoint)
                        {
                            (target as Entities.Endpoint).TunnelsCount = tunnelsCountInfo.TunnelsCount;
                        }

                        repository.Save();

                        unit.Complete();
                    }
                    catch (Exception ex)
                    {
                        WriteMessage(MessageBuilder.ErrorMessage(ConverterOperationType.Set, ConverterMessageType.Warning, ConverterObjectType.Tunneling, null, ex.Message));
                    }
                }
            }
        }

        /// <summary>
        /// TunnelsCountInfo holds one staging row. Its constructor takes the count first and the
        /// identifier second, which is the reverse of the field order.
        /// </summary>
        private class TunnelsCountInfo
        {
            public readonly string InnerNetwokIdentifier;

            public readonly int TunnelsCount;

            public TunnelsCountInfo(int tunnelsCount, string innerNetwokIdentifier)
            {
                TunnelsCount = tunnelsCount;
                InnerNetwokIdentifier = innerNetwokIdentifier;
            }
        }

        #endregion
    }
}
