using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.ModelContracts;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Factories;
using Unity;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.UICommon.Properties;

namespace Lantevan.WinNcc.UICommon.Collections
{
    /// <summary>
    /// Базовый класс для подгрузки данных в данные для список (для постраничной загрузки, ленивой загрузки). Используется DataService для возможности работать без сервера через режим тестирования.
    /// </summary>
    /// <typeparam name="T">Тип данных наследующий <see cref="BaseDto"/>.</typeparam>
    public abstract class DataLoader<T>
    {
        /// <summary>
        /// Значение логического фильтра.
        /// </summary>
        public bool BooleanFilter { get; set; }

        /// <summary>
        /// Значение фильтра в виде строки.
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// Метод подгружает данные в зависимости от переданных параметров постраничного разбиения данных.
        /// </summary>
        /// <param name="pageNumber">Номер страницы.</param>
        /// <param name="pageSize">Размер страницы.</param>
        /// <returns>Готовые данные.</returns>
        public abstract IEnumerable<T> GetObjects(int pageNumber = 0, int pageSize = 0);

        /// <summary>
        /// Метод вызываемый перед загрузкой данных. Используется для того, чтобы привести данные к необходимому состоянию, например сформировать список идентификаторов, по которым отбирать данные.
        /// </summary>
        public virtual void BeforeLoad()
        {
        }
    }

    /// <summary>
    /// Базовый класс для загрузки данных обернутых в запрос.
    /// </summary>
    /// <typeparam name="T">Тип данных наследующий <see cref="BaseDto"/>.</typeparam>
    /// <typeparam name="TQuery">Тип данных наследующий <see cref="QueryObject"/>.</typeparam>
    public class QueryObjectDataLoader<T, TQuery> : DataLoader<T> where T : BaseDto where TQuery : QueryObject
    {
        /// <summary>
        /// Запрос для выборки данных.
        /// </summary>
        private TQuery query;

        /// <summary>
        /// Запрос для выборки данных.
        /// </summary>
        public TQuery Query
        {
            get
            {
                return query;
            }

            set
            {
                query = value;
            }
        }

        /// <summary>
        /// Сервис для получения данных.
        /// </summary>
        protected readonly IClientService Service = ModelsFactory.Container.Resolve<IClientService>();

        /// <inheritdoc/>
        public override IEnumerable<T> GetObjects(int pageNumber, int pageSize)
        {
            // The check reads the property, but the lock below uses the field; both refer to the
            // same value here.
            if (Query == null)
            {
                throw new ArgumentNullException(Resources.requestCantBeEqualNull);
            }

            IEnumerable<T> res;
            // The query object is shared by every caller of this loader, so paging fields are set,
            // used and reset under one lock; without it two concurrent pages could overwrite each
            // other's PageNumber and PageSize.
            lock (query)
            {
                query.PageNumber = pageNumber;
                query.PageSize = pageSize;
                res = Service.GetEntityObjectsByQuery(query).OfType<T>();
                // Paging is reset to zero after the call so the stored query carries no leftover
                // page settings into other uses; the filtered sequence in res is lazy over what
                // the service returned.
                query.PageNumber = 0;
                query.PageSize = 0;
            }

            return res;
        }
    }

    /// <summary>
    /// Базовый класс для загрузки разнообразных команд с фильтрацией по статусам.
    /// </summary>
    /// <typeparam name="TDto">Тип Dto - объекта для загрузки.</typeparam>
    /// <typeparam name="TQuery">Тип объекта запроса для отправки на сервер.</typeparam>
    public abstract class AppliedTaskBaseDataLoader<TDto, TQuery> : QueryObjectDataLoader<TDto, TQuery>
        where TDto : BaseDto where TQuery : QueryObject
    {
        /// <summary>
        /// Массив прикладных задач, разрешенных к загрузке.
        /// </summary>
        private readonly AppliedTaskNumber[] allowedAppliedTasks;

        /// <summary>
        /// Данные, полученные от сервера.
        /// </summary>
        private TDto[] serverResponse;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskBaseDataLoader{TDto, TQuery}"/>.
        /// </summary>
        /// <param name="allowedAppliedTasks">Прикладные задачи, разрешенные к загрузке.</param>
        protected AppliedTaskBaseDataLoader(AppliedTaskNumber[] allowedAppliedTasks)
        {
            this.allowedAppliedTasks = allowedAppliedTasks;
        }

        /// <inheritdoc/>
        public override IEnumerable<TDto> GetObjects(int pageNumber, int pageSize)
        {
            // The whole filtered result is fetched once, on page zero or when nothing is cached,
            // and later pages are cut from that cache; changed filters only take effect when page
            // zero is requested again.
            if (pageNumber == 0 || this.serverResponse == null)
            {
                // The query is sent without PageNumber or PageSize being set here, and filtering
                // by allowed tasks happens on the client, so server paging cannot be used for the
                // allowed subset.
                this.serverResponse =
                    this.Service.GetEntityObjectsByQuery(this.Query)
                        .Cast<TDto>()
                        .Where(x => this.IsAppliedTaskAllowed(this.GetAppliedTaskCode(x)))
                        .ToArray();
            }

            // Example: pageNumber 2 and pageSize 10 skip 20 items and take items 20 to 29; a
            // pageSize of 0 yields an empty page.
            return this.serverResponse.Skip(pageNumber * pageSize).Take(pageSize);
        }

        /// <summary>
        /// Метод получения кода прикладной задачи.
        /// </summary>
        /// <param name="dto">Элемент выборки.</param>
        /// <returns>Код прикладной задачи.</returns>
        protected abstract AppliedTaskNumber GetAppliedTaskCode(TDto dto);

        /// <summary>
        /// Проверка допустимости прикладной задачи.
        /// </summary>
        /// <param name="code">Код проверяемой прикладной задачи.</param>
        /// <returns>True - прикладная задача допустима, false - нет.</returns>
        private bool IsAppliedTaskAllowed(AppliedTaskNumber code)
        {
            // A null array means no restriction: every task code is allowed. An empty array allows
            // none.
            return this.allowedAppliedTasks == null || this.allowedAppliedTasks.Any(x => x == code);
        }
    }

    /// <summary>
    /// Загрузчик видимых клиенту прикладных задач с фильтрацией и постраничной навигацией.
    /// </summary>
    /// <typeparam name="T">Тип объекта запроса для отправки на сервер.</typeparam>
    public class AppliedTaskDataLoader<T> : AppliedTaskBaseDataLoader<AppliedTaskDto, T> where T : QueryObject
    {
        /// <summary>
        /// Функция преобразования сведений о прикладной задаче.
        /// </summary>
        private static Func<AppliedTaskDto, AppliedTaskDto> adl;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskDataLoader{T}"/>.
        /// </summary>
        public AppliedTaskDataLoader()
            : this(null)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskDataLoader{T}"/>.
        /// </summary>
        /// <param name="allowedAppliedTasks">Массив прикладных задач, разрешенных к загрузке.</param>
        public AppliedTaskDataLoader(AppliedTaskNumber[] allowedAppliedTasks)
            : base(allowedAppliedTasks)
        {
        }

        /// <inheritdoc/>
        public override IEnumerable<AppliedTaskDto> GetObjects(int pageNumber, int pageSize)
        {
            IEnumerable<AppliedTaskDto> queryResult = base.GetObjects(pageNumber, pageSize);
            // Tasks hidden from the client are returned as null entries rather than removed, so
            // each page keeps its length and positions; consumers must tolerate nulls.
            return queryResult.Select(
                x => !x.IsVisibleForClient ? null : x);
        }

        /// <inheritdoc/>
        protected override AppliedTaskNumber GetAppliedTaskCode(AppliedTaskDto dto)
        {
            return dto.Code;
        }
    }

    /// <summary>
    /// Загружает все назначенные прикладные задачи для сетевого узла.
    /// </summary>
    public class AppliedTaskRegistrationDataLoader : AppliedTaskBaseDataLoader<AppliedTaskRegistrationDto, QueryObject>
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskRegistrationDataLoader"/>.
        /// </summary>
        public AppliedTaskRegistrationDataLoader()
            : this(null)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskRegistrationDataLoader"/>.
        /// </summary>
        /// <param name="allowedAppliedTasks">Массив прикладных задач, разрешенных к загрузке.</param>
        private AppliedTaskRegistrationDataLoader(AppliedTaskNumber[] allowedAppliedTasks)
            : base(allowedAppliedTasks)
        {
        }

        /// <inheritdoc/>
        protected override AppliedTaskNumber GetAppliedTaskCode(AppliedTaskRegistrationDto dto)
        {
            return dto.AppliedTask.Code;
        }
    }

    /// <summary>
    /// Загрузка сведений о прикладной задаче по шаблону.
    /// </summary>
    public class AppliedTaskForTemplateDataLoader : QueryObjectDataLoader<AppliedTaskDto, QueryObject>
    {
        /// <summary>
        /// Сведения о привязке шаблона к прикладным задачам.
        /// </summary>
        private readonly RolesSection section;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="AppliedTaskForTemplateDataLoader"/>.
        /// </summary>
        /// <param name="section">Сведения о привязке шаблона к прикладным задачам.</param>
        public AppliedTaskForTemplateDataLoader(RolesSection section)
        {
            // The query is created here, so GetObjects never meets the null-query check for this
            // loader.
            Query = new QueryObject(DomainModel.AppliedTask);
            this.section = section;
        }

        /// <inheritdoc/>
        public override IEnumerable<AppliedTaskDto> GetObjects(int pageNumber, int pageSize)
        {
            List<AppliedTaskDto> objects = base.GetObjects(pageNumber, pageSize).ToList();
            // Tasks not bound to the template through section.Roles become null entries instead of
            // being dropped, keeping the page length unchanged.
            var collection = objects.Select(x => section.Roles.Any(r => r.AppliedTaskId == x.Id) ? x : null).ToList();
            return collection;
        }
    }

    /// <summary>
    /// Клас для загрузки данных на основне переданной коллекции.
    /// </summary>
    /// <typeparam name="T">Тип данных наследующий <see cref="NamedDto"/>.</typeparam>
    public class DataLoaderBasedOnCollection<T> : DataLoader<T> where T : NamedDto
    {
        /// <summary>
        /// Доструенненная коллекция.
        /// </summary>
        private readonly IEnumerable<T> innerCollection;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DataLoaderBasedOnCollection{T}"/>.
        /// </summary>
        /// <param name="innerCollection">Доструенненная коллекция.</param>
        public DataLoaderBasedOnCollection(IEnumerable<T> innerCollection)
        {
            this.innerCollection = innerCollection;
        }

        /// <inheritdoc/>
        public override IEnumerable<T> GetObjects(int pageNumber, int pageSize)
        {
            // The whole collection is served as page zero; any later page returns null, which
            // marks the end of data for this loader.
            return pageNumber == 0 ? this.innerCollection : null;
        }
    }

    /// <summary>
    /// Класс для загрузки DNS/WINS серверов.
    /// </summary>
    public class GetDnsWinsServersDataLoader : DataLoader<DnsWinsServerDto>
    {
        /// <summary>
        /// Зависимость сервиса.
        /// </summary>
        private readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="GetDnsWinsServersDataLoader"/>.
        /// </summary>
        /// <param name="networkIds">id сетей.</param>
        /// <param name="isDns">Признак того, что формируем список DNS/WINS серверов.</param>
        public GetDnsWinsServersDataLoader(IEnumerable<int> networkIds, bool isDns)
        {
            this.isDns = isDns;
            this.NetworkIds = networkIds;
            // Starts empty so the service and the segment filter never receive a null id list.
            this.DnsWinsAddressIds = new List<int>();
        }

        /// <summary>
        /// Gets or sets id сетей к которым должны принадлежать объекты.
        /// </summary>
        public IEnumerable<int> NetworkIds { get; set; }

        /// <summary>
        /// Gets or sets id dns-wins серверов к которым принадлежат объекты. 
        /// </summary>
        public List<int> DnsWinsAddressIds { get; set; }

        /// <summary>
        /// Получает значение, определяющее тип загружаемых данных (Dns или Wins).
        /// </summary>
        private readonly bool isDns;

        /// <inheritdoc/>
        public override IEnumerable<DnsWinsServerDto> GetObjects(int pageNumber, int pageSize)
        {
            // DNS or WINS servers are fetched in a single call on page zero only; later pages
            // return null, and pageSize is ignored.
            if (pageNumber == 0)
            {
                return this.isDns
                    ? this.service.GetDnsServers(this.Filter, this.NetworkIds, this.DnsWinsAddressIds)
                    : this.service.GetWinsServers(this.Filter, this.NetworkIds, this.DnsWinsAddressIds);
            }

            return null;
        }
    }

    /// <summary>
    /// Класс для загрузки DNS.
    /// </summary>
    public class DnsServersInNoSegmentDataLoader : GetDnsWinsServersDataLoader
    {
        /// <summary>
        /// Идентификатор сегмента.
        /// </summary>
        private readonly int segmentId;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="DnsServersInNoSegmentDataLoader"/>.
        /// </summary>
        /// <param name="segmentId">id сегмента.</param>
        /// <param name="networkIds">id сетей к которым должны принадлежать объекты.</param>
        public DnsServersInNoSegmentDataLoader(int segmentId, IEnumerable<int> networkIds) : base(networkIds, true)
        {
            this.segmentId = segmentId;
        }

        /// <inheritdoc/>
        public override IEnumerable<DnsWinsServerDto> GetObjects(int pageNumber, int pageSize)
        {
            IEnumerable<DnsWinsServerDto> objects = base.GetObjects(pageNumber, pageSize);
            // Null from the base means a page after the first; it is passed on unchanged as the
            // end of data.
            if (objects == null)
            {
                return null;
            }

            // Servers already listed in DnsWinsAddressIds are excluded; a server bound to some
            // segment is kept only when it belongs to this segment, while servers in no segment
            // are always kept.
            return objects.Where(x => !this.DnsWinsAddressIds.Contains(x.Id)).Where(
                x => x.IsInSomeSegment() ? x.DnsSegmentId == this.segmentId && x.DnsSegmentId != null : true);
        }
    }

    /// <summary>
    /// Загрузчик сетевых объектов для рассылки ключей и справочников.
    /// </summary>
    public class NetworkGroupsForKeysAndDirectoriesDataLoader : DataLoader<NetworkObjectDto>
    {
        /// <summary>
        /// Зависимость сервиса.
        /// </summary>
        private readonly IClientService service = ModelsFactory.Container.Resolve<IClientService>();

        /// <inheritdoc/>
        public override IEnumerable<NetworkObjectDto> GetObjects(int pageNumber, int pageSize)
        {
            // Everything comes in one call for page zero; any later page returns null.
            if (pageNumber > 0)
            {
                return null;
            }

            // A null text filter is sent to the service as an empty string.
            var strFilter = this.Filter ?? string.Empty;
            return this.service.GetNetworkGroupsForKeysAndDirectoriesSending(this.BooleanFilter, strFilter);
        }
    }

    /// <summary>
    /// Класс для загрузки данных на основе переданных DataLoader.
    /// </summary>
    /// <typeparam name="T">Тип данных наследующий <see cref="BaseDto"/>.</typeparam>
    public class DataLoaderContainer<T> : IEnumerable<DataLoader<T>>
    {
        /// <summary>
        /// Коллекция data loader-ов.
        /// </summary>
        private readonly List<DataLoader<T>> dataLoaders;

        /// <summary>
        /// Значение логического фильтра.
        /// </summary>
        private bool booleanFilter;

        /// <summary>
        /// Значение фильтра в виде строки.
        /// </summary>
        private string filter;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataLoaderContainer{T}"/> class.
        /// </summary>
        public DataLoaderContainer()
        {
            this.dataLoaders = new List<DataLoader<T>>();
        }

        /// <summary>
        /// Значение логического фильтра.
        /// </summary>
        public bool BooleanFilter
        {
            get
            {
                return this.booleanFilter;
            }

            set
            {
                // The value is stored and pushed to every loader already added; a loader added
                // afterwards keeps its own value until the filter is set again.
                this.booleanFilter = value;
                foreach (var dataLoader in this.dataLoaders)
                {
                    dataLoader.BooleanFilter = value;
                }
            }
        }

        /// <summary>
        /// Значение фильтра в виде строки.
        /// </summary>
        public string Filter
        {
            get
            {
                return this.filter;
            }

            set
            {
                // As with BooleanFilter, only loaders present at the moment of assignment receive
                // the new text.
                this.filter = value;
                foreach (var dataLoader in this.dataLoaders)
                {
                    dataLoader.Filter = value;
                }
            }
        }

        /// <summary>
        /// Добавить data loader.
        /// </summary>
        /// <param name="dataLoader">Добавляемый data loader.</param>
        public void Add(DataLoader<T> dataLoader)
        {
            this.dataLoaders.Add(dataLoader);
        }

        /// <summary>
        /// Метод вызываемый перед загрузкой данных. Используется для того, чтобы привести данные к необходимому состоянию, например сформировать список идентификаторов, по которым отбирать данные.
        /// </summary>
        public void BeforeLoad()
        {
            foreach (var loader in this.dataLoaders)
            {
                loader.BeforeLoad();
            }
        }

        /// <summary>
        /// Удалить data loader.
        /// </summary>
        /// <param name="dataLoader">Удаляемый data loader.</param>
        public void Remove(DataLoader<T> dataLoader)
        {
            this.dataLoaders.Remove(dataLoader);
        }

        /// <summary>
        /// Очистить список data loader-ов. 
        /// </summary>
        public void RemoveAll()
        {
            this.dataLoaders.Clear();
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        /// <inheritdoc/>
        public IEnumerator<DataLoader<T>> GetEnumerator()
        {
            // The list enumerator is boxed and cast to the generic interface it already
            // implements.
            return this.dataLoaders.GetEnumerator();
        }
    }

    /// <summary>
    /// Класс для загрузки сетевых узлов, зарегистрированных в прикладной задаче.
    /// </summary>
    public class NetworkNodesRegistredInAppliedTaskDataLoader : QueryObjectDataLoader<NetworkNodeDto, QueryObject>
    {
        /// <summary>
        /// Идентификатор прикладной задачи, в которой будет производиться поиск узлов.
        /// </summary>
        private readonly int appliedTaskId;

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkNodesRegistredInAppliedTaskDataLoader"/> class.
        /// </summary>
        /// <param name="queryObject">Объект запроса.</param>
        /// <param name="appliedTaskId">Идентификатор прикладной задачи.</param>
        public NetworkNodesRegistredInAppliedTaskDataLoader(QueryObject queryObject, int appliedTaskId)
        {
            this.Query = queryObject;
            this.appliedTaskId = appliedTaskId;
        }

        /// <inheritdoc/>
        public override IEnumerable<NetworkNodeDto> GetObjects(int pageNumber = 0, int pageSize = 0)
        {
            var filter = string.Empty;
            // Only a "Name" filter in the query is used; any other filters in Query are not passed
            // to the service, and paging is done by the service call.
            if (this.Query != null && Query.Filters.Contains("Name"))
            {
                filter = (string)this.Query.Filters["Name"];
            }
            
            return this.Service.GetNodesRegisteredInAppliedTask(this.appliedTaskId, filter, pageNumber, pageSize);
        }
    }

    /// <summary>
    /// Класс для загрузки не конфликтных сетевых объектов с по фильтрам: сетевым узлам или группам узлов, имеющих актуальный статус.
    /// </summary>
    public class NodesForSendingDataLoader : QueryObjectDataLoader<NetworkObjectDto, QueryObject>
    {
        /// <summary>
        /// Состояния ключевой информации, по которым отбираются объекты.
        /// </summary>
        private readonly SummaryKeyInfoState[] statuses = { SummaryKeyInfoState.Accepted, SummaryKeyInfoState.NotAccepted, SummaryKeyInfoState.CannotBeAccepted, SummaryKeyInfoState.ReadyToSend, SummaryKeyInfoState.WaitingForKeys };
        
        /// <summary>
        /// Идентификатор сети, в которой производиться поиск узлов.
        /// </summary>
        private readonly int ownNetworkId;

        /// <summary>
        /// Идентификаторы конфликтных сетевых узлов, которые не нужно выгружать.
        /// </summary>
        private readonly HashSet<int> conflictNodeIds;

        /// <summary>
        /// Initializes a new instance of the <see cref="NodesForSendingDataLoader"/> class.
        /// </summary>
        /// <param name="ownNetworkId">Идентификатор сети, в которой производиться поиск узлов.</param>
        /// <param name="conflictNodeIds">Идентификаторы конфликтных сетевых узлов, которые не нужно выгружать.</param>
        public NodesForSendingDataLoader(int ownNetworkId, HashSet<int> conflictNodeIds)
        {
            this.ownNetworkId = ownNetworkId;
            this.conflictNodeIds = conflictNodeIds;
        }

        /// <inheritdoc/>
        public override IEnumerable<NetworkObjectDto> GetObjects(int pageNumber, int pageSize)
        {
            // A fresh query is built on every call so the current BooleanFilter and Filter values
            // always apply; it replaces Query before the base loader runs.
            var query = new QueryObject(DomainModel.NetworkNode | DomainModel.NetworkGroup) { IsDeepLoad = false };
            query.Filters["Network.Id"] = this.ownNetworkId;
            // With BooleanFilter set, only objects whose key information is fully completed are
            // returned; otherwise any of the listed states is accepted.
            if (BooleanFilter)
            {
                query.Filters.AddProperty("SummaryKeyInfoState", SummaryKeyInfoState.Accepted, FilterOperator.Equals);
            }
            else
            {
                query.Filters.AddProperty("SummaryKeyInfoState", statuses, FilterOperator.In);                
            }

            if (!string.IsNullOrWhiteSpace(Filter))
            {
                query.Filters.AddProperty("Name", Filter, FilterOperator.Like);
            }

            this.Query = query;
            // Conflicting nodes are removed after server paging, so a page can hold fewer than
            // pageSize items.
            var result = base.GetObjects(pageNumber, pageSize)
                .Where(x => !this.conflictNodeIds.Contains(x.Id));
            return result;
        }
    }
}
