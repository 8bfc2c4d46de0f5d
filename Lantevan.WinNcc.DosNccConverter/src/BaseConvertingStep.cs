namespace Lantevan.WinNcc.DosNccConverter
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using Stubs.SqlServer;
    using System.Linq;

    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.NHibernate.QueryObjectProcessors.QueryObjects;
    using Lantevan.WinNcc.Edm.NHibernate.Utils;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.Pipelines;
    using Lantevan.WinNcc.ServiceLocation;

    using Unity;
    using Unity.Resolution;

    /// <summary>
    /// Makes import/export operations.
    /// </summary>
    public abstract class BaseConvertingStep
    {
        /// <summary>
        /// Идентификаторы конвертированных объектов сетей.
        /// </summary>
        private readonly List<int> convertedNetworkObjectIds;

        /// <summary>
        /// Идентификаторы конвертированных сетей.
        /// </summary>
        private readonly List<int> convertedNetworkIds;

        /// <summary>
        /// Initializes a new instance of the BaseConvertingStep class.
        /// </summary>
        /// <param name="winNccConnectionString">WinNCC connection string.</param>
        /// <param name="licenseContainer">Parameter for checking license.</param>
        /// <param name="localCache">Local cache.</param>
        protected BaseConvertingStep(string winNccConnectionString, ILicenseContainer licenseContainer, ILocalCache localCache)
        {
            this.WinNccConnectionString = winNccConnectionString;
            this.LicenseContainer = licenseContainer;
            this.LocalCache = localCache;
            this.convertedNetworkObjectIds = new List<int>();
            this.convertedNetworkIds = new List<int>();
            this.MessageBuilder = new ConverterMessageBuilder();
        }

        /// <summary>
        /// Generates information messages.
        /// </summary>
        public event EventHandler<MessageEventArgs> ConvertorMessageGenerated;

        /// <summary>
        /// Gets the string with the database connection.
        /// </summary>
        public string WinNccConnectionString { get; private set; }

        /// <summary>
        /// Gets errors count.
        /// </summary>
        protected int ErrorsCount { get; set; }

        /// <summary>
        /// Gets the string with license data.
        /// </summary>
        protected ILicenseContainer LicenseContainer { get; private set; }

        /// <summary>
        /// Gets local cache.
        /// </summary>
        protected ILocalCache LocalCache { get; private set; }

        /// <summary>
        /// Gets message builder.
        /// </summary>
        protected ConverterMessageBuilder MessageBuilder { get; private set; }

        /// <summary>
        /// Gets the result of step running.
        /// </summary>
        /// <returns>Description of the step and count of step errors.</returns>
        public Tuple<string, int> GetErrorsResult()
        {
            // The description comes from the attribute on the concrete step type, inherited
            // attributes included; without it, or with a blank text, the description is an empty
            // string while the error count is still returned.
            var attribute = this.GetType().GetCustomAttributes(typeof(TempExportConvertionDescriptionAttribute), true).FirstOrDefault() as TempExportConvertionDescriptionAttribute;
            if (attribute != null && !String.IsNullOrWhiteSpace(attribute.Information))
            {
                return new Tuple<string, int>(string.Format(DosNccConverter.Properties.Resources.ConversionOfData, attribute.Information), this.ErrorsCount);
            }

            return new Tuple<string, int>(string.Empty, this.ErrorsCount);
        }

        /// <summary>
        /// Gets the name of the object by the collective identifier.
        /// </summary>
        /// <param name="collectiveType">Collective identifier.</param>
        /// <returns>Name of the object.</returns>
        public string GetObjectCollectiveType(string collectiveType)
        {
            // Returns an empty string rather than calling the cache when there is no cache or no
            // identifier.
            if (this.LocalCache == null || string.IsNullOrEmpty(collectiveType))
            {
                return string.Empty;
            }

            return this.LocalCache.GetObjectNameByCollectiveIdentifier(collectiveType);
        }

        /// <summary>
        /// Gets the name of the object by the IN-DON identifier.
        /// </summary>
        /// <param name="identifier">IN-DON identifier.</param>
        /// <returns>Name of the object.</returns>
        public string GetObjectIdentifier(string identifier)
        {
            // Same guard as above for inner network identifiers.
            if (this.LocalCache == null || string.IsNullOrEmpty(identifier))
            {
                return string.Empty;
            }

            return this.LocalCache.GetObjectNameByInnerNetworkIdentifier(identifier);
        }

        /// <summary>
        /// Steps return true by default; derived steps may override this to stop processing.
        /// </summary>
        public virtual bool ShouldContinue()
        {
            return true;
        }

        /// <summary>
        /// Performs import/export operations.
        /// </summary>
        public abstract void DoWork();

        /// <summary>
        /// Добавляет идентификатор сети в список конвертированных.
        /// </summary>
        /// <param name="networkId">Идентификатор сети.</param>
        protected void AddConvertedNetworkId(int networkId)
        {
            if (!this.convertedNetworkIds.Contains(networkId))
            {
                this.convertedNetworkIds.Add(networkId);
            }
        }

        /// <summary>
        /// Добавляет в списки конвертированных объектов сет и объектов в них.
        /// </summary>
        /// <param name="networkObject">Объект сети.</param>
        protected void AddConvertedNetworkObject(NetworkObject networkObject)
        {
            // Records both the object id and the id of its network; the network must already be
            // set on the object.
            this.AddConvertedNetworkObjectId(networkObject.Id);
            this.AddConvertedNetworkId(networkObject.Network.Id);
        }

        /// <summary>
        /// Добавляет идентифкатор объекта в список конвертированных.
        /// </summary>
        /// <param name="networkObjectId">Идентификатор объекта сети.</param>
        protected void AddConvertedNetworkObjectId(int networkObjectId)
        {
            // Unlike the network list, object ids are added without a duplicate check, so the same
            // id added twice counts twice in the comparison made before deleting.
            this.convertedNetworkObjectIds.Add(networkObjectId);
        }

        /// <summary>
        /// Create an instance of the specified type with arguments from the repository.
        /// </summary>
        /// <typeparam name="T">The type of object to get.</typeparam>
        /// <param name="repository">Entity repository.</param>
        /// <returns>A new instance of object of type T.</returns>
        protected T CreateRepositoryDependentObject<T>(IEntityRepository repository)
        {
            return ServiceLocator.Current.Resolve<T>(new DependencyOverride(typeof(IEntityRepository), repository));
        }

        /// <summary>
        /// Удаляет неконвертированные объекты.
        /// </summary>
        /// <typeparam name="TEntityKeyObject">Тип объекта сети.</typeparam>
        /// <param name="converterObjectType">Тип конвертер объекта.</param>
        protected void DeleteSkipped<TEntityKeyObject>(ConverterObjectType converterObjectType) where TEntityKeyObject : EntityKeyObject
        {
            // Deletion runs only when exactly one network was converted and at least one object id
            // was recorded; with zero or several networks there is no single network whose
            // leftovers could be identified, so nothing is deleted.
            if (this.convertedNetworkIds.Count != 1 || this.convertedNetworkObjectIds.Count <= 0)
            {
                return;
            }

            try
            {
                this.DeleteOldItemsAfterImportCore<TEntityKeyObject>();
            }
            catch (Exception ex)
            {
                // Any failure of the cleanup is reported as an error message, which also
                // increments ErrorsCount, instead of stopping the step.
                this.WriteMessage(this.MessageBuilder.ErrorMessage(ConverterOperationType.General, ConverterMessageType.Error, converterObjectType, null, ex.Message, null, null));
            }
        }

        /// <summary>
        /// Gets the network by the specified network number.
        /// </summary>
        /// <param name="networkNumber">Network number.</param>
        /// <returns>Found network.</returns>
        protected Network GetNetwork(int networkNumber)
        {
            return this.LocalCache.GetNetwork(networkNumber);
        }

        /// <summary>
        /// Gets identifier of object by its address.
        /// </summary>
        /// <param name="address">Net address of object.</param>
        /// <returns>Name of object.</returns>
        protected string GetObjectIdentifier(Lantevan.WinNcc.DosNccConverter.DosRecords.DosNetworkObjectAddress address)
        {
            return this.GetObjectIdentifier(address.RawValue);
        }

        /// <summary>
        /// Open sql connection.
        /// </summary>
        /// <returns>Opened connection.</returns>
        protected SqlConnection OpenConnection()
        {
            // The caller owns the returned open connection and must dispose of it.
            SqlConnection connection = new ConnectionBuilder(this.WinNccConnectionString).GetDbConnection();
            connection.Open();

            return connection;
        }

        /// <summary>
        /// Raises the convert event.
        /// </summary>
        /// <param name="message">Event arguments.</param>
        protected void RaiseConversionGeneratedEvent(MessageEventArgs message)
        {
            // Only Error messages are counted, and they are counted even when no listener is
            // subscribed.
            if (message.MessageType == ConverterMessageType.Error)
            {
                this.ErrorsCount++;
            }

            // The handler is copied to a local first so that a listener unsubscribing between the
            // null check and the call cannot cause a null invocation.
            EventHandler<MessageEventArgs> handler = this.ConvertorMessageGenerated;
            if (handler != null)
            {
                handler(this, message);
            }
        }

        /// <summary>
        /// Checks whether network node is null.
        /// </summary>
        /// <param name="node">Network database node.</param>
        /// <param name="innerNetwokIdentifier">Inner network number.</param>
        /// <returns>If node is not null - null. Otherwise - the error description.</returns>
        protected string ValidateNetworkNodeNotNull(NetworkNode node, string innerNetwokIdentifier)
        {
            if (node != null)
            {
                return null;
            }

            // Unlike GetObjectIdentifier, this calls the cache directly, so a null cache is not
            // guarded here.
            string networkObject = this.LocalCache.GetObjectNameByInnerNetworkIdentifier(innerNetwokIdentifier);
            if (networkObject != null)
            {
                return string.Format(DosNccConverter.Properties.Resources.ThereIsNoNodeInDatabase, networkObject);
            }

            // When the cache has no name, the message shows the number parsed from characters 0 to
            // 3 of the identifier together with the raw identifier.
            int converted = DosNccFieldParser.ConvertToInteger(innerNetwokIdentifier, 0, 4, true);
            return string.Format(DosNccConverter.Properties.Resources.ThereIsNoNodeInDatabaseInsideNetworkWithInnerNumber, converted, innerNetwokIdentifier);
        }

        /// <summary>
        /// Writes message to file.
        /// </summary>
        /// <param name="message">Message.</param>
        protected void WriteMessage(MessageEventArgs message)
        {
            // Error messages go to the error log and Common messages to the debug log; every type,
            // including any others, is still raised to listeners.
            if (message.MessageType == ConverterMessageType.Error)
            {
                WinNccLogger.WriteError(message.ToString(), "Converter");
            }

            if (message.MessageType == ConverterMessageType.Information)
            {
                WinNccLogger.WriteDebug(message.ToString(), "Converter");
            }

            this.RaiseConversionGeneratedEvent(message);
        }

        /// <summary>
        /// Удаляет объекты БД после импорта.
        /// </summary>
        /// <typeparam name="TEntity">Тип модели объекта.</typeparam>
        private void DeleteOldItemsAfterImportCore<TEntity>()
            where TEntity : EntityKeyObject
        {
            using (var tx = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                // The repository is created without events, so these deletions are not announced
                // to event listeners.
                var repository = RepositoryFactory.CreateWithoutEvents();

                // все объекты в сети, с которой идет работа
                var storedNetworkObjectIds = this.GetNetworkObjectIdsByNetwork<TEntity>(repository);
                // Set difference of stored ids minus converted ids; duplicates in the converted
                // list do not change the result, but they do raise its Count used in the check
                // below.
                var idsForDelete = storedNetworkObjectIds.Except(this.convertedNetworkObjectIds).ToList();

                // Nothing is deleted unless the network holds more stored objects than were
                // converted, so a network holding fewer or equal stored objects is left untouched
                // even when some of its ids were not converted. For example, 10 stored and 8
                // converted deletes 2, but 5 stored and 5 converted with 1 unmatched id deletes
                // nothing. The transaction is still completed on this early return.
                if (idsForDelete.Count <= 0 || storedNetworkObjectIds.Count <= this.convertedNetworkObjectIds.Count)
                {
                    tx.Complete();
                    return;
                }

                var deletedNetworkObjects = this.GetNetworkObjectsByIds<TEntity>(idsForDelete, repository);
                foreach (TEntity networkObject in deletedNetworkObjects)
                {
                    var networkObjectBase = networkObject as EntityKeyObject;
                    // A failed delete of one object is logged and skipped so the rest are still
                    // deleted and saved in the same transaction.
                    try
                    {
                        repository.Delete(networkObjectBase);
                    }
                    catch (Exception ex)
                    {
                        WinNccLogger.WriteError(ex, DosNccConverter.Properties.Resources.UnableToRemoveAnObject, "Converter");
                    }
                }

                // Deletions are saved and committed together; an exception from Save leaves the
                // transaction uncompleted and is caught by DeleteSkipped.
                repository.Save();
                tx.Complete();
            }
        }

        /// <summary>
        /// Получает список идентификаторов объектов, принадлежащих переданной сети.
        /// </summary>
        /// <typeparam name="TEntityKeyObject">Тип объекта сети.</typeparam>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Список объектов сети.</returns>
        private List<int> GetNetworkObjectIdsByNetwork<TEntityKeyObject>(IEntityRepository repository)
            where TEntityKeyObject : EntityKeyObject
        {
            var queryObject = new DomainQueryObject<TEntityKeyObject>();
            // Index 0 is valid here only because DeleteSkipped has already required exactly one
            // converted network.
            queryObject.Filters.AddProperty("Network", this.convertedNetworkIds[0]);
            List<int> storedNetworkObjectIds = repository.GetObjectIdsByQuery(queryObject).ToList();
            return storedNetworkObjectIds;
        }

        /// <summary>
        /// Получает список объектов, принадлежащих переданной сети и имеющих указанные идентификаторы.
        /// </summary>
        /// <typeparam name="TEntityKeyObject">Тип объекта сети.</typeparam>
        /// <param name="networkObjectIds">Идентификаторы объектов.</param>
        /// <param name="repository">Репозиторий сущностей.</param>
        /// <returns>Список объектов сети.</returns>
        private List<TEntityKeyObject> GetNetworkObjectsByIds<TEntityKeyObject>(List<int> networkObjectIds, IEntityRepository repository)
            where TEntityKeyObject : EntityKeyObject
        {
            var queryObject = new DomainQueryObject<TEntityKeyObject>();
            // The network filter is repeated so that only objects of the converted network can be
            // loaded, even if an id in the list belongs elsewhere.
            queryObject.Filters.AddProperty("Network", this.convertedNetworkIds[0]);
            queryObject.Filters.AddProperty("Id", networkObjectIds, Contracts.Enumerations.FilterOperator.In);
            return repository.GetEntityObjectsByQuery<TEntityKeyObject>(queryObject);
        }
    }
}
