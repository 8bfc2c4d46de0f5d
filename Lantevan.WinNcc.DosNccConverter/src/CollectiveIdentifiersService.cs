using System;
using System.Data;
using System.Linq;

using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NHibernate.Utils;
using Lantevan.WinNcc.EventHandling.Common;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>
    /// Класс для работы со свойством сети, содержащим последний выданный идентификатор типа коллектива:
    /// записывает в свою сеть максимальный идентификатор ТК, перенесенный из ДОС.
    /// </summary>
    class CollectiveIdentifiersService : BaseOwnNetworkService
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="CollectiveIdentifiersService"/>
        /// </summary>
        /// <param name="winNccConnectionString">Строка подключения контекста данных WinNcc.</param>
        /// <param name="licenseContainer">Контейнер лицензии сети</param>
        /// <param name="localCache">Кэш данных.</param>
        public CollectiveIdentifiersService(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache) :
            base(winNccConnectionString, licenseContainer, localCache)
        {
        }

        /// <summary>
        /// Записывает в свою сеть максимальный использованный идентификатор ТК (не меньше значения по умолчанию),
        /// чтобы новые ТК выдавались после перенесенных.
        /// </summary>
        public override void DoWork()
        {
            var network = GetOwnNetwork();
            if (network == null)
            {
                return;
            }

            using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    try
                    {
                        repository.Attach(network);

                        var networkObjects = repository.Query<LinkableNetworkObject>().Where(networkObject => networkObject.Network.Id == network.Id);
                        var maxUsedIdentifier = networkObjects.Any() ? networkObjects.Max(networkObject => networkObject.CollectiveTypeIdentifier) : 0;
                        var lastIdentifier = Math.Max(maxUsedIdentifier, Network.DefaultCollectiveTypeIdentifier);
                        network.SetLastCollectiveTypeIdentifier(lastIdentifier);

                        repository.Save();
                        scope.Complete();

                        LocalCache.SetNetwork(network);

                        WriteMessage(MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Information,
                                string.Format(Properties.Resources.InformationAboutUsedIdentifiersTCHasBeenSuccessfullyUpdated,
                                    lastIdentifier,
                                    lastIdentifier.ToString("X4"))));
                    }
                    catch (Exception err)
                    {
                        WinNccLogger.WriteError(err, "Converter");
                        WriteMessage(MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Error,
                                string.Format(Properties.Resources.ErrorGettingMaximumTypeIdentifierTeam, err.Message)));
                    }
                }
            }
        }
    }
}
