namespace Lantevan.WinNcc.DosNccConverter
{
    using Stubs.SqlServer;
    using System.Linq;

    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.DosNccConverter.Properties;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;
    using Lantevan.WinNcc.Exceptions;

    /// <summary>
    /// Базовый класс конверторов, читающих временные таблицы [Import] через общее подключение к БД WinNcc.
    /// </summary>
    public abstract class BaseConverter : BaseConvertingStep
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="BaseConverter"/>.
        /// </summary>
        /// <param name="winNccConnectionString">Строка подключения к WinNcc.</param>
        /// <param name="winNccConnection">Открытое конвертором подключение к БД WinNcc.</param>
        /// <param name="licenseContainer">Контейнер лицензии.</param>
        /// <param name="localCache">Локальный кэш.</param>
        protected BaseConverter(string winNccConnectionString, SqlConnection winNccConnection, ILicenseContainer licenseContainer, ILocalCache localCache)
            : base(winNccConnectionString, licenseContainer, localCache)
        {
            this.WinNccConnection = winNccConnection;
        }

        /// <summary>
        /// Получает подключение к БД WinNcc, общее для шагов конвертора.
        /// </summary>
        protected SqlConnection WinNccConnection { get; private set; }

        /// <summary>
        /// Получает ключ связи двух объектов по их идентификаторам (с учетом порядка).
        /// </summary>
        /// <param name="firstId">Идентификатор первого объекта.</param>
        /// <param name="secondId">Идентификатор второго объекта.</param>
        /// <returns>Ключ связи.</returns>
        protected static long GetLinkHash(int firstId, int secondId)
        {
            return ((long)firstId << 32) | (uint)secondId;
        }

        /// <summary>
        /// Получает внутренний номер объекта в сети из строки вида NNNNIIII.
        /// </summary>
        /// <param name="innerNetwokIdentifier">Строковый идентификатор объекта.</param>
        /// <returns>Номер объекта внутри сети.</returns>
        protected int GetInnerNetwokIdentifierFromString(string innerNetwokIdentifier)
        {
            return DosNccFieldParser.GetObjectIdentifierFromInnerNetworkIdentifier(innerNetwokIdentifier);
        }

        /// <summary>
        /// Получает сеть объекта по его идентификатору вида NNNNIIII.
        /// </summary>
        /// <param name="innerNetwokIdentifier">Строковый идентификатор объекта.</param>
        /// <returns>Сеть из кэша или null.</returns>
        protected Network GetNetworkByObjectInnerNetwokIdentifier(string innerNetwokIdentifier)
        {
            return this.LocalCache.GetNetwork(DosNccFieldParser.GetNetworkNumberByInnerNetworkId(innerNetwokIdentifier));
        }

        /// <summary>
        /// Получает сеть по сетевому адресу из таблицы NODENAME (номер сети в символах 4-7).
        /// </summary>
        /// <param name="field">Значение поля.</param>
        /// <returns>Сеть из кэша или null.</returns>
        protected virtual Network GetNetworkFromStringField(string field)
        {
            return this.LocalCache.GetNetwork(DosNccFieldParser.ConvertToInteger(field, 4, 4, true));
        }

        /// <summary>
        /// Получает объект сети по идентификатору сети и внутреннему номеру объекта.
        /// </summary>
        protected T GetNetworkObjectByNetworkAndIdentifier<T>(int networkId, int innerNetworkIdentifier, IEntityRepository repository)
            where T : NetworkObject
        {
            return repository.GetEntityObjectsByNetworkAndInnerNetworkIdentifier<T>(networkId, innerNetworkIdentifier).FirstOrDefault();
        }

        /// <summary>
        /// Получает объект сети по идентификатору сети и идентификатору типа коллектива.
        /// </summary>
        protected T GetNetworkObjectByCollectiveTypeIdentifier<T>(int networkId, int collectiveTypeIdentifier, IEntityRepository repository)
            where T : LinkableNetworkObject
        {
            var query = new DomainQueryObject<T>();
            query.Filters["CollectiveTypeIdentifier"] = collectiveTypeIdentifier;
            query.Filters["Network.Id"] = networkId;
            return repository.GetEntityObjectsByQuery(query).FirstOrDefault();
        }

        /// <summary>
        /// Выбрасывает исключение, если сеть не найдена.
        /// </summary>
        /// <param name="network">Сеть.</param>
        /// <param name="networkNumber">Номер сети (или идентификатор объекта) для сообщения.</param>
        protected void ThrowIfNetworkIsNull(Network network, object networkNumber)
        {
            if (network == null)
            {
                throw new BusinessRuleException(Resources.InDatabaseThereIsNoNetworkWithNumber, networkNumber);
            }
        }
    }
}
