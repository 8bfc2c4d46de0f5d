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
    /// Класс для работы со свойствами сети, содержащими максимальные использованные номера
    /// сетевых объектов и пользователей.
    /// </summary>
    class NetworkIdentifiersService : BaseOwnNetworkService
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkIdentifiersService"/>
        /// </summary>
        /// <param name="winNccConnectionString">Строка подключения контекста данных WinNcc.</param>
        /// <param name="licenseContainer">Контейнер лицензии сети</param>
        /// <param name="localCache">Кэш данных.</param>
        public NetworkIdentifiersService(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache) :
            base(winNccConnectionString, licenseContainer, localCache)
        {
        }

        /// <summary>
        /// Обработка запланированных действий.
        /// При выполнении метода происходит заполнение значений свойств текущей сети, необходимых для
        /// корректной работы.
        /// </summary>
        public override void DoWork()
        {
            var network = GetOwnNetwork();

            // Если не найден объект сети - дальше работать со свойствами нет смысла.
            if (network == null)
            {
                // Without the own network there is nothing to update, so the method returns
                // without opening a session or writing any message.
                return;
            }

            // Открываем сессию с привязкой к транзакции
            using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    try
                    {
                        // The network was loaded by GetOwnNetwork outside this repository, so it
                        // is attached here to let Save pick up the changes made by the two setters
                        // below.
                        repository.Attach(network);

                        // Тип: Сетевые объекты.
                        var maxUsedNetworkObjectIdentifier = GetMaxNetworkObjectIdentifier(network.Id, repository);
                        network.SetLastNetworkObjectIdentifier(maxUsedNetworkObjectIdentifier);

                        // Тип: Пользователи.                    
                        var maxUsedUserIdentifier =
                            GetMaxInnerNetworkIdentifier<User>(network.Id, 1, repository);
                        // Users default to 1 rather than 0 when the network has none, so an empty
                        // user list is recorded as 1.
                        network.SetLastUserIdentifier(maxUsedUserIdentifier);

                        repository.Save();
                        // Complete is called only after Save succeeds. If anything above throws,
                        // this line is never reached for the scope.
                        scope.Complete();

                        // The cache is refreshed only after Complete, so a failed save leaves it
                        // holding the network as it was before.
                        LocalCache.SetNetwork(network);

                        WriteMessage(MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Information,
                                string.Format(Properties.Resources.InformationAboutUsedIdentifiersOfNetworkObjectsHasBeenUpdatedSuccessfully,
                                    maxUsedNetworkObjectIdentifier,
                                    maxUsedUserIdentifier),
                                null,
                                null));
                    }
                    catch (Exception err)
                    {
                        // Any failure while querying, attaching or saving ends here. The error is
                        // logged and reported with the exception text appended, and is not
                        // propagated to the caller.
                        WinNccLogger.WriteError(err, "Converter");
                        WriteMessage(
                            MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Error,
                                Properties.Resources.AnErrorOccurredWhileSavingInformationForUsedIdentifiersOfNetworkObjects +
                                    err.Message,
                                null,
                                null));
                    }
                }
            }
        }        

        /// <summary>
        /// Получить максимальный используемый идентификатор сетевого объекта для сети
        /// </summary>
        /// <param name="networkId">Идентификатор сети, для которой происходит получение.</param>
        /// <param name="repository">Репозиторий сетевых объектов с привязкой к транзакции.</param>
        /// <returns>Целое число, соответствующее максимальному используемому идентификатору.</returns>
        private int GetMaxNetworkObjectIdentifier(int networkId, IEntityRepository repository)
        {
            // Nodes and groups each default to 0 when the network has none of that type.
            var maxNodeIdentifier = GetMaxInnerNetworkIdentifier<NetworkNode>(networkId, 0, repository);
            var maxGroupIdentifier = GetMaxInnerNetworkIdentifier<NetworkGroup>(networkId, 0, repository);

            // When one maximum is larger, it wins. For example, nodes up to 42 and groups up to 17
            // give 42.
            if (maxNodeIdentifier > maxGroupIdentifier)
            {
                return maxNodeIdentifier;
            }
            if (maxGroupIdentifier > maxNodeIdentifier)
            {
                return maxGroupIdentifier;
            }

            return Math.Max(maxNodeIdentifier, Network.DefaultNetworkObjectIdentifier);
        }

        /// <summary>
        /// Получить максимальный используемый идентификатор в рамках сети.
        /// </summary>
        /// <typeparam name="T">Тип, по которому осуществляется проверка.</typeparam>
        /// <param name="networkId">Идентификатор сети.</param>
        /// <param name="defaultInnerNetworkIdentifier">Идентификатор по умолчанию при отсутствии объектов.</param>
        /// <param name="repository">Репозиторий сетевых объектов с привязкой к транзакции.</param>
        /// <returns>Максимальный идентификатор для типа, запрошенного в рамках сети.</returns>
        private int GetMaxInnerNetworkIdentifier<T>(int networkId, int defaultInnerNetworkIdentifier, IEntityRepository repository)
            where T : NetworkObject, IEntityWithInnerNetworkIdentifier
        {
            try
            {
                // Max over an empty set of integers fails, so the count check runs first and the
                // default is returned when the network has no objects of this type.
                if (repository.Query<T>().Count(networkObject => networkObject.Network.Id == networkId) > 0)
                {
                    return repository.Query<T>().Where(networkObject => networkObject.Network.Id == networkId).Max(networkObject => networkObject.InnerNetworkIdentifier);
                }

                // Если вообще нет объектов типа, то возвращается значение по умолчанию.
                return defaultInnerNetworkIdentifier;
            }
            catch (Exception err)
            {
                WinNccLogger.WriteError(err, "Converter");
                WriteMessage(MessageBuilder.CustomMessage(
                    ConverterOperationType.General,
                    ConverterMessageType.Error,
                    Properties.Resources.ErrorGettingMaximumNetworkObjectIdentifier + err.Message,
                    null,
                    null));
                // The error is rethrown after being reported here, so DoWork's handler also
                // reports it and skips Save and Complete; neither identifier is written.
                throw;
            }
        }
    }
}
