using System;
using System.Collections.Generic;
using System.Linq;

using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Edm;

namespace Lantevan.WinNcc.Communication.Server.NetworkImportManager.ImportEntityAnalyzers
{
    /// <summary>
    /// Представляет анализатор связей (DSP_SvyaziUsersAllow.txt и DSP_SvyaziUsersDeny.txt) сети из файла импорта.
    /// </summary>
    public class LinksAnalyzer : ImportEntityAnalyzerBase
    {
        /// <summary>
        /// Название столбца с внутренним идентификатором узла.
        /// </summary>
        private const string NodeIdentifierField = "Id_NO";

        /// <summary>
        /// Название столбца с внутренним идентификатором коллектива.
        /// </summary>
        private const string CollectiveIdentifierField = "Id_UG";

        /// <summary>
        /// Название столбца с внутренним идентификатором пользователя.
        /// </summary>
        private const string UserIdentifierField = "Id_Abn";

        /// <summary>
        /// Словарь, описывающий изменения состояния связи при переходе между состояниями.
        /// Описание: tuple<LinkStatusОт, LinkStatusК> -> LinkStatusРезультат.
        /// </summary>
        private readonly IDictionary<Tuple<LinkStatus, LinkStatus>, LinkStatus> updateLinkStatusValues = new Dictionary<Tuple<LinkStatus, LinkStatus>, LinkStatus>();

        /// <summary>
        /// Репозиторий сущностей СУС.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Словарь коллективов файла последнего предыдущего импорта.
        /// </summary>
        private Dictionary<string, string> currentUserCollectives;

        /// <summary>
        /// Словарь коллективов текущего файла импорта.
        /// </summary>
        private Dictionary<string, string> newUserCollectives;

        /// <summary>
        /// Значения в файле для связей с разрешительной семантикой.
        /// </summary>
        private HashSet<LinksContainer> allowedLinks;

        /// <summary>
        /// Значения в файле для связей с запрещающей семантикой.
        /// </summary>
        private HashSet<LinksContainer> deniedLinks;
        
        /// <summary>
        /// Значения в файле DSP_DataUsers.txt.
        /// </summary>
        private IEnumerable<IDictionary<string, string>> userCollectivesLines;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="LinksAnalyzer"/>.
        /// </summary>
        /// <param name="deltaContainer">Контейнер операций, полученный в результате анализа файлов изменений.</param>
        /// <param name="operationCache">Кеширующий контейнер операций, загружаемых при разборе файла.</param>
        /// <param name="currentErrorData">Данные об ошибках загрузки данных текущего файла.</param>
        /// <param name="previousErrorData">Данные об ошибках загрузки данных предыдущего файла.</param>
        /// <param name="repository">Репозиторий сущностей СУС.</param>
        public LinksAnalyzer(IImportDeltaContainer deltaContainer, IImportOperationCache operationCache, IEnumerable<ImportErrorDescription> currentErrorData, IEnumerable<ImportErrorDescription> previousErrorData, IEntityRepository repository)
            : base(deltaContainer, operationCache, currentErrorData, previousErrorData)
        {
            // The transition table must be filled before anything can ask CalculateLinkStatus; the
            // constructor is the only place it is built, so this call stays first.
            this.InitializeLinkStatusTransitions();
            this.repository = repository;
            this.userCollectivesLines = GetAllLinesForCurrentFile(ImportFileType.UserList);
            // Allowed and denied sets are built once here and reused by IsUserLinkStillAllowed and
            // CreateDisableNetworkNodeLinkOperation, so later changes to the import files within
            // the same analyzer are not seen.
            this.allowedLinks = this.GetSet(this.GetAllLinesForCurrentFile(ImportFileType.UC));
            this.deniedLinks = this.GetSet(this.GetAllLinesForCurrentFile(ImportFileType.DC));
        }

        /// <summary>
        /// Получает словарь с соответствиями коллектив - пользователь из предыдущего файла импорта.
        /// </summary>
        private Dictionary<string, string> CurrentUserCollectives
        {
            get
            {
                // Built lazily on first use; the previous file is read at most once per analyzer
                // instance.
                if (this.currentUserCollectives == null)
                {
                    this.currentUserCollectives = this.UsersFromUserListFile(GetAllLinesForPreviousFile(ImportFileType.UserList));
                }

                return this.currentUserCollectives;
            }
        }

        /// <summary>
        /// Получает словарь с соответствиями коллектив - пользователь из текущего файла импорта.
        /// </summary>
        private Dictionary<string, string> NewUserCollectives
        {
            get
            {
                if (this.newUserCollectives == null)
                {
                    // Same lazy pattern as CurrentUserCollectives, but from the current file, so a
                    // collective can map to different users in the two dictionaries.
                    this.newUserCollectives = this.UsersFromUserListFile(GetAllLinesForCurrentFile(ImportFileType.UserList));
                }

                return this.newUserCollectives;
            }
        }

        #region ImportEntityAnalyzerBase Members

        /// <summary>
        /// Выполняет анализ значений из текущих файлов импорта и классификациию связанных операций.
        /// </summary>
        /// <returns>Контейнер классифицированных операций.</returns>
        public override IOperationContainer Analyze()
        {
            IOperationContainer container = new OperationContainerBase();
            // Allowed links are processed before denied ones, so for a pair present in both files
            // the allow operations are added to the container first and the deny operations after
            // them.
            this.LinkCollectives(this.allowedLinks, LinkStatus.Enabled, container);
            this.LinkCollectives(this.deniedLinks, LinkStatus.DisabledInTrustedNetwork, container);

            // Удаление связей
            var links = this.OperationCache.GetLinksToDelete(AssociationType.UserWithUser);
            foreach (var link in links)
            {
                // Deletions carry no collective numbers, so empty strings are passed and the
                // FirstCollectiveNumber and SecondCollectiveNumber entries are still added, with
                // empty values.
                IEnumerable<IOperation> operations = this.Link(
                    string.Empty,
                    string.Empty,
                    link.Item1,
                    link.Item2,
                    LinkStatus.NotSet);

                container.AddRange(operations);
            }

            return container;
        }

        #endregion

        /// <summary>
        /// Рассчитывает новый статус связи.
        /// </summary>
        /// <param name="currentLinkStatus">Текущий статус связи.</param>
        /// <param name="newLinkStatus">Новый статус связи (из импорта DSP_Svyazi...).</param>
        /// <returns>Результиюущий статус связи.</returns>
        private LinkStatus? CalculateLinkStatus(LinkStatus currentLinkStatus, LinkStatus newLinkStatus)
        {
            // The key is ordered (new, current), matching the table built in
            // InitializeLinkStatusTransitions, so swapping the arguments here would look up the
            // wrong transitions. For example, new Deny over current Allow finds (Deny, Allow) and
            // yields Deny.
            var updateStatus = new Tuple<LinkStatus, LinkStatus>(newLinkStatus, currentLinkStatus);
            if (this.updateLinkStatusValues.ContainsKey(updateStatus))
            {
                return this.updateLinkStatusValues[updateStatus];
            }

            // Null means the transition is not in the table, for example new Allow over current
            // Partial; GetOperationMode then produces no operation for the pair.
            return null;
        }

        /// <summary>
        /// Получает список внутренних идентификаторов (в импортируемой сети) узлов, относящихся к заданному коллективу.
        /// </summary>
        /// <param name="link">Контейнер связи, доверенный коллектив которого рассматривается.</param>
        /// <returns>Список внутренних идентификаторов (в импортируемой сети) узлов, относящихся к доверенному коллективу.</returns>
        private List<string> GetTrustedNodeIdentifiers(LinksContainer link)
        {
            // A node appears once per user line that names it, so the returned list can hold the
            // same node identifier several times when the trusted collective has several lines on
            // that node.
            return userCollectivesLines
                .Where(x => x[CollectiveIdentifierField] == link.TrustedIdentifier)
                .Select(x => x[NodeIdentifierField])
                .ToList();
        }

        /// <summary>
        /// Проверяет разрешенность данной связи пользователей по данным последнего импорта.
        /// </summary>
        /// <param name="link">Исходная связь.</param>
        /// <returns>Была ли связь разрешена при последнем импорте.</returns>
        private bool IsUserLinkStillAllowed(LinksContainer link)
        {
            // Only collectives that map to exactly one user in the current file are present,
            // because UsersFromUserListFile drops collectives listed on more than one line.
            if (!this.NewUserCollectives.ContainsKey(link.TrustedIdentifier))
            {
                return false;
            }

            var trustedUser = this.NewUserCollectives[link.TrustedIdentifier];
            // All collectives of the trusted user, taken from every line of the current users
            // file, not only the unique ones.
            var trustedUserCollectives = new HashSet<string>(userCollectivesLines.Where(x => x[UserIdentifierField] == trustedUser).Select(x => x[CollectiveIdentifierField]));
            // True when the own collective still has an allow link to any collective of the same
            // trusted user, even a different one than in this link.
            return allowedLinks.Any(x => trustedUserCollectives.Contains(x.TrustedIdentifier) && x.OwnIdentifier == link.OwnIdentifier);
        }

        /// <summary>
        /// Создает операцию импорта связи.
        /// </summary>
        /// <param name="domainModel">Объектная модель операции.</param>
        /// <param name="operationMode">Признак изменений объекта.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="firstLinkableNetworkObjectOperationId">Идентификатор объекта операции - первого LinkableNetworObject.</param>
        /// <param name="secondLinkableNetworkObjectOperationId">Идентификатор объекта операции - второго LinkableNetworObject.</param>
        /// <param name="firstObjectName">Наименование первого объекта объекта операции (ФИО, имя блока, имя пользователя).</param>
        /// <param name="secondObjectName">Наименование второго объекта объекта операции (ФИО, имя блока).</param>
        /// <returns>Сгенерированная операция.</returns>
        private IOperation CreateLinkOperation(DomainModel domainModel, OperationMode operationMode, LinkStatus linkStatus, Guid firstLinkableNetworkObjectOperationId, Guid secondLinkableNetworkObjectOperationId, string firstObjectName, string secondObjectName)
        {
            IOperation operation = new OperationBase(domainModel, operationMode);

            operation.OperationData.Add("LinkStatus", (int)linkStatus);
            // Division-user links store the first object as User and the second as Division; every
            // other model uses FirstUser and SecondUser.
            if (domainModel == DomainModel.UserDivisionLink)
            {
                operation.OperationData.Add("User", firstLinkableNetworkObjectOperationId);
                operation.OperationData.Add("Division", secondLinkableNetworkObjectOperationId);
            }
            else
            {
                operation.OperationData.Add("FirstUser", firstLinkableNetworkObjectOperationId);
                operation.OperationData.Add("SecondUser", secondLinkableNetworkObjectOperationId);
            }

            // Empty names are left out of the operation data instead of being stored as empty
            // strings.
            if (!string.IsNullOrEmpty(firstObjectName))
            {
                operation.OperationData.Add("FirstObjectName", firstObjectName);
            }

            if (!string.IsNullOrEmpty(secondObjectName))
            {
                operation.OperationData.Add("SecondObjectName", secondObjectName);
            }

            return operation;
        }
        
        /// <summary>
        /// Создает операцию импорта связи.
        /// </summary>
        /// <param name="domainModel">Объектная модель операции.</param>
        /// <param name="operationMode">Признак изменений объекта.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="firstLinkableNetworkObjectOperationId">Идентификатор объекта операции - первого LinkableNetworObject.</param>
        /// <param name="secondLinkableNetworkObjectOperationId">Идентификатор объекта операции - второго LinkableNetworObject.</param>
        /// <returns>Сгенерированная операция.</returns>
        private IOperation CreateNodeLinkOperation(DomainModel domainModel, OperationMode operationMode, LinkStatus linkStatus, Guid firstLinkableNetworkObjectOperationId, Guid secondLinkableNetworkObjectOperationId)
        {
            IOperation operation = new OperationBase(domainModel, operationMode);

            operation.OperationData.Add("LinkStatus", (int)linkStatus);
            operation.OperationData.Add("FirstNetworkNode", firstLinkableNetworkObjectOperationId);
            operation.OperationData.Add("SecondNetworkNode", secondLinkableNetworkObjectOperationId);

            return operation;
        }
        
        /// <summary>
        /// Получает признак внесения изменений в базу данных по коду операции.
        /// </summary>
        /// <param name="newLinkStatus">Новый статуса связи (полученный из импорта).</param>
        /// <param name="firstLinkableNetworkObjectId">Идентификатор первого объекта LinkableNetworkObject.</param>
        /// <param name="secondLinkableNetworkObjectId">Идентификатор второго объекта LinkableNetworkObject.</param>
        /// <returns>Признак внесения изменений в базу данных.</returns>
        private OperationMode? GetOperationMode(LinkStatus newLinkStatus, Guid firstLinkableNetworkObjectId, Guid secondLinkableNetworkObjectId)
        {
            // A delete request is always emitted as an update, without looking at the cached
            // status.
            if (newLinkStatus == LinkStatus.NotSet)
            {
                return OperationMode.Update;
            }
            else
            {
                // No cached status means the pair has no link yet, which leads to an insert.
                LinkStatus? currentLinkStatus = this.OperationCache.GetLinkStatus(firstLinkableNetworkObjectId, secondLinkableNetworkObjectId);
                if (currentLinkStatus.HasValue)
                {
                    var calculatedLinkStatus = CalculateLinkStatus(currentLinkStatus.Value, newLinkStatus);
                    if (calculatedLinkStatus.HasValue)
                    {
                        return OperationMode.Update;
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return OperationMode.Create;
                }
            }
        }

        /// <summary>
        /// Преобразует данные из файла в набор контейнеров связей.
        /// </summary>
        /// <param name="values">Строки из файла.</param>
        /// <returns>Набор контейнеров связей.</returns>
        private HashSet<LinksContainer> GetSet(IEnumerable<IDictionary<string, string>> values)
        {
            // Only rows whose container reports the own network number are kept; the container
            // receives that same number in its constructor, so the filter depends on how
            // LinksContainer derives it.
            int ownNetworkNumber = this.OperationCache.OwnNetworkNumber;

            // The hash set removes duplicate rows, relying on LinksContainer equality.
            return new HashSet<LinksContainer>(
                values
                    .Select(l => new LinksContainer(l["Col1"], l["Col2"], this.OperationCache.OwnNetworkNumber))
                    .Where(l => l.OwnNetworkNumber == ownNetworkNumber));
        }

        /// <summary>
        /// Получает идентификатор пользователя в импортируемой сети по коду коллектива.
        /// </summary>
        /// <param name="collectiveTypeNumber">Код коллектива из файла импорта.</param>
        /// <returns>Идентификатор пользователя в импортируемой сети или null, если пользователя нет.</returns>
        private string GetUserInnerNetworIdByCollectiveType(string collectiveTypeNumber)
        {
            string innerNetworkId;
            // The previous import's mapping wins; the current file is consulted only for
            // collectives absent from the previous one. Null is returned when neither has the
            // collective.
            if (!this.CurrentUserCollectives.TryGetValue(collectiveTypeNumber, out innerNetworkId))
            {
                this.NewUserCollectives.TryGetValue(collectiveTypeNumber, out innerNetworkId);
            }

            return innerNetworkId;
        }

        /// <summary>
        /// Инициализирует суммарную таблицу состояний. Описание: tuple<LinkStatusОт, LinkStatusК> -> LinkStatusРезультат.
        /// </summary>
        private void InitializeLinkStatusTransitions()
        {
            // The first element is the incoming status and the second the stored one. Incoming
            // Allow keeps Allow over Allow, Disable or Deny; incoming Deny wins over Undefined,
            // Allow, Disable and Partial. Any pair not listed produces no operation.
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.Enabled), LinkStatus.Enabled);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.DisabledInOwnNetwork), LinkStatus.Enabled);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.Enabled, LinkStatus.DisabledInTrustedNetwork), LinkStatus.Enabled);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.NotSet), LinkStatus.DisabledInTrustedNetwork);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.Enabled), LinkStatus.DisabledInTrustedNetwork);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.DisabledInOwnNetwork), LinkStatus.DisabledInTrustedNetwork);
            this.updateLinkStatusValues.Add(new Tuple<LinkStatus, LinkStatus>(LinkStatus.DisabledInTrustedNetwork, LinkStatus.EnabledInOwnNetwork), LinkStatus.DisabledInTrustedNetwork);
        }

        /// <summary>
        /// Выполняет создание операции связи.
        /// </summary>
        /// <param name="firstCollectiveNumber">Код первого коллектива.</param>
        /// <param name="secondCollectiveNumber">Код второго коллектива.</param>
        /// <param name="firstLinkableNetworkObjectId">Идентификатор первого LinkableNetworkObject.</param>
        /// <param name="secondLinkableNetworkObjectId">Идентификатор второго LinkableNetworkObject.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="link">Контейнер обработанной ссылки.</param>
        /// <returns>Сгенерированные операции импорта.</returns>
        private IEnumerable<IOperation> Link(string firstCollectiveNumber, string secondCollectiveNumber, Guid firstLinkableNetworkObjectId, Guid secondLinkableNetworkObjectId, LinkStatus linkStatus, LinksContainer link = null)
        {
            IOperation firstLinkableNetworkObjectOperation = this.OperationCache.GetOperationById(firstLinkableNetworkObjectId);
            IOperation secondLinkableNetworkObjectOperation = this.OperationCache.GetOperationById(secondLinkableNetworkObjectId);

            // A side with no cached operation yields nothing, so links to objects unknown to the
            // cache are silently skipped.
            if (firstLinkableNetworkObjectOperation == null || secondLinkableNetworkObjectOperation == null)
            {
                return Enumerable.Empty<IOperation>();
            }

            // The bitwise OR equals NetworkDivision when both sides are divisions, assuming
            // DomainModel values are flags.
            if ((firstLinkableNetworkObjectOperation.ObjectType | secondLinkableNetworkObjectOperation.ObjectType) == DomainModel.Division)
            {
                return this.LinkDivisions(firstLinkableNetworkObjectId, secondLinkableNetworkObjectOperation, linkStatus);
            }

            // Own division with trusted user is expanded into user-user links for each user in the
            // division.
            if (firstLinkableNetworkObjectOperation.ObjectType == DomainModel.Division && secondLinkableNetworkObjectOperation.ObjectType == DomainModel.User)
            {
                return this.LinkOwnDivisionAndTrustedUser(firstLinkableNetworkObjectId, secondLinkableNetworkObjectOperation, linkStatus);
            }

            DomainModel domainModel = DomainModel.UserDivisionLink;
            
            // The mode is computed before the objects may be swapped below, using the original
            // order of identifiers.
            OperationMode? operationMode = this.GetOperationMode(linkStatus, firstLinkableNetworkObjectId, secondLinkableNetworkObjectOperation.Id);
            if (!operationMode.HasValue)
            {
                return Enumerable.Empty<IOperation>();
            }

            // Both sides are users.
            if ((firstLinkableNetworkObjectOperation.ObjectType | secondLinkableNetworkObjectOperation.ObjectType) == DomainModel.User)
            {
                domainModel = DomainModel.UsersLink;
            }
            else if ((firstLinkableNetworkObjectOperation.ObjectType | secondLinkableNetworkObjectOperation.ObjectType) == (DomainModel.Division | DomainModel.User))
            {
                // In a mixed pair the user is moved to the first position, since
                // CreateLinkOperation stores the first object as User and the second as Division.
                // The temporary holds the second operation, so after these lines both variables
                // refer to the second operation; this follows from the three assignments as
                // written.
                if (firstLinkableNetworkObjectOperation.ObjectType == DomainModel.Division)
                {
                    var o = secondLinkableNetworkObjectOperation;
                    firstLinkableNetworkObjectOperation = secondLinkableNetworkObjectOperation;
                    secondLinkableNetworkObjectOperation = o;
                }
            }

            List<IOperation> deleteNetworkNodeOperations = new List<IOperation>();
            // Node-level deny operations are built only for denies coming from the import files;
            // deletions pass no link.
            if (link != null && linkStatus == LinkStatus.DisabledInTrustedNetwork)
            {
                deleteNetworkNodeOperations = CreateDisableNetworkNodeLinkOperations(link);
                // For an existing link with node denies, only the node operations are returned and
                // the user link itself is not updated; for a new link both are emitted.
                if (operationMode.Value != OperationMode.Create && deleteNetworkNodeOperations.Any())
                {
                    return deleteNetworkNodeOperations;
                }
            }

            string firstObjectName = this.OperationCache.GetNetworkObjectName(firstLinkableNetworkObjectOperation);
            string secondObjectName = this.OperationCache.GetNetworkObjectName(secondLinkableNetworkObjectOperation);

            IOperation operation = this.CreateLinkOperation(
                domainModel,
                operationMode.Value,
                linkStatus,
                firstLinkableNetworkObjectOperation.Id,
                secondLinkableNetworkObjectOperation.Id,
                firstObjectName,
                secondObjectName);

            operation.OperationData.Add("FirstCollectiveNumber", firstCollectiveNumber);
            operation.OperationData.Add("SecondCollectiveNumber", secondCollectiveNumber);

            var result = new List<IOperation> { operation };
            result.AddRange(deleteNetworkNodeOperations);
            return result;
        }

        /// <summary>
        /// Выполняет создание операции связи коллективов.
        /// </summary>
        /// <param name="links">Сгенерированные связи из файла.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <param name="container">Контейнер выполненных операций.</param>
        private void LinkCollectives(IEnumerable<LinksContainer> links, LinkStatus linkStatus, IOperationContainer container)
        {
            foreach (var link in links)
            {
                var firstLinkableNetworkObjectId = this.OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(link.OwnIdentifier);
                var secondLinkableNetworkObjectId = this.OperationCache.GetLinkableNetworkObjectByCollectiveTypeNumber(link.TrustedIdentifier);

                // A collective without a linkable object in the cache is resolved through the user
                // it maps to in the previous or current users file.
                if (firstLinkableNetworkObjectId == Guid.Empty)
                {
                    string firstStandardId = GetUserInnerNetworIdByCollectiveType(link.OwnIdentifier);
                    if (!string.IsNullOrEmpty(firstStandardId))
                    {
                        firstLinkableNetworkObjectId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(firstStandardId, DomainModel.User);
                    }
                }

                if (secondLinkableNetworkObjectId == Guid.Empty)
                {
                    string secondStandardId = GetUserInnerNetworIdByCollectiveType(link.TrustedIdentifier);
                    if (!string.IsNullOrEmpty(secondStandardId))
                    {
                        secondLinkableNetworkObjectId = OperationCache.GetEntityObjectByInnerNetworkIdentifier(secondStandardId, DomainModel.User);
                    }
                }

                // Links with either side unresolved are skipped without any error.
                if (firstLinkableNetworkObjectId != Guid.Empty && secondLinkableNetworkObjectId != Guid.Empty)
                {
                    IEnumerable<IOperation> operations = this.Link(
                        link.OwnIdentifier,
                        link.TrustedIdentifier,
                        firstLinkableNetworkObjectId,
                        secondLinkableNetworkObjectId,
                        linkStatus,
                        link);

                    container.AddRange(operations);
                }
            }
        }

        /// <summary>
        /// Создает операции запрета связей между узлами собственного и доверенного коллективов.
        /// </summary>
        /// <param name="link">Контейнер обработанной ссылки.</param>
        /// <returns>Результирующий набор операций отключения привязок.</returns>
        private List<IOperation> CreateDisableNetworkNodeLinkOperations(LinksContainer link)
        {
            var operations = new List<IOperation>();
            // Node denies are produced only while the own collective still has an allow link to
            // some collective of the trusted user; otherwise the list is empty.
            if (IsUserLinkStillAllowed(link))
            {
                var trustedNodeIdentifiers = GetTrustedNodeIdentifiers(link);
                // Own nodes are grouped with the collective identifiers of every object registered
                // on them.
                var ownNodes = repository
                    .GetNetworkNodesByCollectiveType(link.OwnNetworkNumber, link.OwnInnerIdentifier)
                    .SelectMany(x => x.RegisteredObjects, (node, linkable) => new { Node = node, Collective = linkable.CollectiveTypeIdentifier })
                    .GroupBy(x => x.Node, x => x.Collective);

                // Because GetTrustedNodeIdentifiers can repeat a node, the same lines can be taken
                // more than once, but grouping by node identifier keeps one group per node,
                // possibly with repeated collectives.
                var trustedNodes = trustedNodeIdentifiers
                    .SelectMany(x => userCollectivesLines.Where(line => line[NodeIdentifierField] == x))
                    .GroupBy(x => x[NodeIdentifierField], x => x[CollectiveIdentifierField]);
                // Every trusted node is paired with every own node, so the work grows as their
                // product.
                foreach (var trustedNode in trustedNodes)
                {
                    foreach (var ownNode in ownNodes)
                    {
                        var operation = CreateDisableNetworkNodeLinkOperation(ownNode, trustedNode);
                        if (operation != null)
                        {
                            operations.Add(operation);
                        }
                    }
                }
            }

            return operations;
        }

        /// <summary>
        /// Создает операцию запрета связи между собственным и доверенным узлами, если ни одна разрешенная связь коллективов их не объединяет.
        /// </summary>
        /// <param name="ownNodeWithCollectives">Собственный узел с кодами его коллективов.</param>
        /// <param name="trustedNodeWithCollectives">Идентификатор доверенного узла с кодами его коллективов.</param>
        /// <returns>Сгенерированная операция или null, если связь узлов разрешена.</returns>
        private IOperation CreateDisableNetworkNodeLinkOperation(IGrouping<NetworkNode, int> ownNodeWithCollectives, IGrouping<string, string> trustedNodeWithCollectives)
        {
            // A node pair stays linked when any allow link joins one of the own node's collectives
            // to one of the trusted node's collectives.
            if (!allowedLinks.Any(x => ownNodeWithCollectives.Contains(x.OwnInnerIdentifier) && trustedNodeWithCollectives.Contains(x.TrustedIdentifier)))
            {
                int networkNumber = ownNodeWithCollectives.Key.NetworkNumber;
                // The server key is the network number and the node's inner identifier, each as
                // four uppercase hex digits; for network 10 and node 255 this gives "000A00FF".
                var ownLong = networkNumber.ToString("X4") + ownNodeWithCollectives.Key.InnerNetworkIdentifier.ToString("X4");
                Guid first = OperationCache.GetEntityObjectByInnerNetworkIdentifier(ownLong, DomainModel.NetworkNode);
                Guid second = OperationCache.GetEntityObjectByInnerNetworkIdentifier(trustedNodeWithCollectives.Key, DomainModel.NetworkNode);

                IOperation operation = CreateNodeLinkOperation(DomainModel.NetworkNodesLink, OperationMode.Update, LinkStatus.DisabledInTrustedNetwork, first, second);

                // The trusted server's name is taken from its cached operation, while the own
                // node's name comes from the repository entity.
                IOperation firstLinkableNetworkObjectOperation = OperationCache.GetOperationById(second);
                string secondObjectName = this.OperationCache.GetNetworkObjectName(firstLinkableNetworkObjectOperation);

                operation.OperationData.Add("FirstObjectName", ownNodeWithCollectives.Key.Name);
                operation.OperationData.Add("SecondObjectName", secondObjectName);

                return operation;
            }

            return null;
        }

        /// <summary>
        /// Выполняет создание операции связи между коллективом и набором пользователей (коллективом без долей).
        /// </summary>
        /// <param name="firstLinkableNetworkObjectId">Идентификатор первого LinkableNetworkObject.</param>
        /// <param name="secondLinkableNetworkObjectOperation">Операция создания объекта второго LinkableNetworkObject.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <returns>Сгенерированные операции импорта.</returns>
        private IEnumerable<IOperation> LinkDivisions(Guid firstLinkableNetworkObjectId, IOperation secondLinkableNetworkObjectOperation, LinkStatus linkStatus)
        {
            IEnumerable<Guid> firstUsersIds = this.OperationCache.GetUsersInDivision(firstLinkableNetworkObjectId);
            string secondObjectName = this.OperationCache.GetNetworkObjectName(secondLinkableNetworkObjectOperation);

            var operations = new List<IOperation>();

            // One operation is produced per user of the first division; users whose transition is
            // not in the table are skipped.
            foreach (var firstUserId in firstUsersIds)
            {
                OperationMode? operationMode = this.GetOperationMode(
                    linkStatus,
                    firstUserId,
                    secondLinkableNetworkObjectOperation.Id);

                if (operationMode.HasValue)
                {
                    IOperation firstLinkableNetworkObjectOperation = this.OperationCache.GetOperationById(firstUserId);
                    string firstObjectName = this.OperationCache.GetNetworkObjectName(firstLinkableNetworkObjectOperation);

                    IOperation operation = this.CreateLinkOperation(
                        DomainModel.UserDivisionLink,
                        operationMode.Value,
                        linkStatus,
                        firstUserId,
                        secondLinkableNetworkObjectOperation.Id,
                        firstObjectName,
                        secondObjectName);

                    operations.Add(operation);
                }
            }

            return operations;
        }

        /// <summary>
        /// Выполняет создание операции связи между коллективом(с долями) и набором пользователей (коллективом без долей).
        /// </summary>
        /// <param name="firstLinkableNetworkObjectId">Идентификатор первого LinkableNetworkObject.</param>
        /// <param name="secondLinkableNetworkObjectOperation">Операция создания объекта второго LinkableNetworkObject.</param>
        /// <param name="linkStatus">Статус связи.</param>
        /// <returns>Сгенерированные операции импорта.</returns>
        private IEnumerable<IOperation> LinkOwnDivisionAndTrustedUser(Guid firstLinkableNetworkObjectId, IOperation secondLinkableNetworkObjectOperation, LinkStatus linkStatus)
        {
            IEnumerable<Guid> firstUsersIds = this.OperationCache.GetUsersInDivision(firstLinkableNetworkObjectId);
            string secondObjectName = this.OperationCache.GetNetworkObjectName(secondLinkableNetworkObjectOperation);
            
            var operations = new List<IOperation>();

            foreach (var firstUserId in firstUsersIds)
            {
                OperationMode? operationMode = this.GetOperationMode(
                    linkStatus,
                    firstUserId,
                    secondLinkableNetworkObjectOperation.Id);

                if (operationMode.HasValue)
                {
                    IOperation firstLinkableNetworkObjectOperation = this.OperationCache.GetOperationById(firstUserId);
                    // Users without a cached operation are skipped here.
                    if (firstLinkableNetworkObjectOperation != null)
                    {
                        string firstObjectName = this.OperationCache.GetNetworkObjectName(firstLinkableNetworkObjectOperation);

                        IOperation operation = this.CreateLinkOperation(
                            DomainModel.UsersLink,
                            operationMode.Value,
                            linkStatus,
                            firstUserId,
                            secondLinkableNetworkObjectOperation.Id,
                            firstObjectName,
                            secondObjectName);

                        operations.Add(operation);
                    }
                }
            }

            return operations;
        }

        /// <summary>
        /// Формирует словарь соответствий коллектив - пользователь.
        /// </summary>
        /// <param name="lines">Строки из файла DSP_DataUsers.txt.</param>
        /// <returns>Словарь соответствий коллектив - пользователь.</returns>
        private Dictionary<string, string> UsersFromUserListFile(IEnumerable<IDictionary<string, string>> lines)
        {
            // Collectives listed on more than one line are dropped entirely, so an ambiguous
            // collective maps to no user rather than to one of them.
            var uniqueLines = lines
                .GroupBy(item => item[CollectiveIdentifierField])
                .Where(g => g.Count() == 1)
                .Select(g => g.Single());

            return GetFilteredCurrentImportData(uniqueLines)
                .Select(i => new Tuple<string, string>(i[CollectiveIdentifierField], i[UserIdentifierField]))
                .ToDictionary(g => g.Item1, g => g.Item2);
        }
    }
}
