/*
 * Converts link records read from the DOS database into WinNCC links between users, divisions and
 * network nodes. DoWork first loads every linkable object once, which gives both the in-memory
 * lookup list and the per-id lock table. It then reads all link rows with the query a subclass
 * supplies and resolves each side against that list. Pairs of two users are grouped by first
 * collective address and may run concurrently; all other pairs run afterwards, one after another.
 * Each link is saved in its own transaction while both objects are locked, and a link whose first
 * attempt fails is queued and retried once at the end, when its error is reported.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using Stubs.SqlServer;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.DosNccConverter.DosRecords;
using Lantevan.WinNcc.DosNccConverter.Properties;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.EventHandling.Common;
using NHibernate;
using NHibernate.Exceptions;
using NHibernate.Util;
using ConverterOperationType = Lantevan.WinNcc.EventHandling.Common.ConverterOperationType;

namespace Lantevan.WinNcc.DosNccConverter
{
    /// <summary>Конвертер для создания связей.</summary>
    internal abstract class LinksConverterBase : BaseConverter
    {
        #region Fields

        /// <summary>Признак добавления ТКД в старый ТКДС.</summary>
        private readonly bool shouldCreateLegacyCollectives;

        /// <summary>Менеджмент объектов блокировок для обеспечения работоспособности конвертера в многопоточном режиме.</summary>
        private LockManager lockManager;

        /// <summary>Хранит узлы, которые была обработаны во время конвертации.</summary>
        private readonly ConcurrentDictionary<long, byte> nodeLinksProcessed =
                new ConcurrentDictionary<long, byte>();

        /// <summary>Хранит номер сети модуля.</summary>
        private int ownNetworkNumber;

        /// <summary>Хранит результаты поиска типов конвертации объектов.</summary>
        private readonly Dictionary<Type, ConverterObjectType> typeToConvertTypeCache =
                new Dictionary<Type, ConverterObjectType>();

        /// <summary>Хранит статус связей пользователь-подразделение которые были обработаны во время конвертации.</summary>
        private readonly Dictionary<long, LinkStatus> userDivisionLinksProcessed = new Dictionary<long, LinkStatus>();

        /// <summary>Хранит статусы обработанных связей пользователь-пользователь.</summary>
        private readonly ConcurrentDictionary<long, LinkStatus> userLinksProcessed =
                new ConcurrentDictionary<long, LinkStatus>();

        /// <summary>Хранит адреса ТКД для которых нет информации в базе.</summary>
        private readonly ConcurrentDictionary<int, string> warningAddresses = new ConcurrentDictionary<int, string>();

        #endregion

        #region Constructors

        /// <summary>Конструктор для создания экземпляра класса <see cref="LinksConverterBase"/>.</summary>
        /// <param name="winNccConnectionString">Строка подключения к базе данных WinNCC.</param>
        /// <param name="winNccConnection">Подключение к базе данных WinNCC.</param>
        /// <param name="licenseContainer">Лицензионный объект.</param>
        /// <param name="localCache">Локальный кэш.</param>
        /// <param name="shouldCreateLegacyCollectives">Признак добавления ТКД в старый ТКДС.</param>
        protected LinksConverterBase(string winNccConnectionString,
                                     SqlConnection winNccConnection,
                                     ILicenseContainer licenseContainer,
                                     ILocalCache localCache,
                                     bool shouldCreateLegacyCollectives = false) :
                base(winNccConnectionString, winNccConnection, licenseContainer, localCache)
        {
            // Read only by CreateLegacyCollectives, which returns at once while this is false;
            // with the default, no legacy collective is ever created by this converter.
            this.shouldCreateLegacyCollectives = shouldCreateLegacyCollectives;
            // The type map is filled once here and afterwards only read by GetObjectType,
            // including from node links created during the parallel phase of DoWork.
            this.InitTypeCache();
        }

        #endregion

        #region Properties

        /// <summary>Получает текст SQL-запроса для данного конвертера</summary>
        /// <returns>Текст SQL-запроса</returns>
        protected abstract string GetCommandText();

        /// <summary>Определяет нужно ли учитывать отрицательные связи.</summary>
        /// <returns>Истина, если в данном конвертере нужно отрабатывать отрицательные связи.</returns>
        protected abstract bool IsDeniedLink();

        #endregion

        #region Methods

        /// <summary>Производит конвертацию</summary>
        public override void DoWork()
        {
            // Cached for the run; GetDosLinksInfo compares each collective address's network
            // number with it to decide whether an unresolved object earns a warning (foreign
            // network) or is dropped silently (own network).
            ownNetworkNumber = this.LocalCache.GetOwnNetwork().Number;
            // Must run before any CreateLink call, because it creates lockManager. The returned
            // list is the set of objects loaded at this moment and is used to resolve DOS
            // addresses without a query per row.
            var loadedObjects = this.InitializeLockManager();

            // Gathers links whose first attempt failed, from both the parallel and the sequential
            // phase; a ConcurrentQueue is needed because several pool threads may enqueue at once.
            var queue = new ConcurrentQueue<LinkInfo>();
            // Both dictionaries are keyed by the raw first collective address, so all links
            // starting at one address form one list, handled in order by one worker.
            var userLinks = new Dictionary<string, List<LinkInfo>>();
            var divisionLinks = new Dictionary<string, List<LinkInfo>>();
            this.GetDosLinksInfo(loadedObjects, userLinks, divisionLinks);
            // Each user group may run on its own pool thread. Different groups can still touch the
            // same users at the same time, which is why CreateLink takes per-object locks and
            // userLinksProcessed and nodeLinksProcessed are concurrent dictionaries.
            Parallel.ForEach(userLinks, links => this.ProcessLinkInfo(links, queue));
            // Division groups run on the calling thread, one after another, only after
            // Parallel.ForEach has returned for every user group.
            divisionLinks.ForEach(links => this.ProcessLinkInfo(links, queue));
            // Retry pass: every queued link gets exactly one more attempt, this time with firstTry
            // left at false so a second failure is written as an error message. The return value
            // is ignored, so a link that fails again is not queued a third time.
            foreach (var item in queue)
            {
                this.CreateLink(item);
            }
        }

        /// <summary>Добавляет связь в словарь связей.</summary>
        /// <param name="links">Словарь связей.</param>
        /// <param name="linkInfo">Информация об одной связи.</param>
        private static void AddLinkInfoToDictionary(
            Dictionary<string, List<LinkInfo>> links,
            LinkInfo linkInfo)
        {
            // Example: rows (A,B) and (A,C) with first address A end up in one list under key A,
            // while (B,A) starts a list under B. The key is the raw string compared with the
            // default case-sensitive comparer, so "a1" and "A1" make separate groups.
            if (!links.ContainsKey(linkInfo.FirstCollectiveTypeNumber.RawValue))
            {
                links.Add(linkInfo.FirstCollectiveTypeNumber.RawValue, new List<LinkInfo>());
            }

            links[linkInfo.FirstCollectiveTypeNumber.RawValue].Add(linkInfo);
        }

        /// <summary>Ищет сетевой объект.</summary>
        /// <param name="objects">Список сетевых объектов.</param>
        /// <param name="collectiveTypeNumber">Адрес по которому прежде всего должен быть определен объект.</param>
        /// <param name="userAddress">Адрес по которому должен быть определен объект когда не был найден по первому адресу.</param>
        /// <returns>Найденный сетевой объект.</returns>
        private static LinkableNetworkObject FindLinkableNetworkObject(
            List<LinkableNetworkObject> objects,
            DosNetworkObjectAddress collectiveTypeNumber,
            DosNetworkObjectAddress userAddress)
        {
            // First pass matches on collective type identifier and network number together; if
            // several objects match, the first in list order wins.
            LinkableNetworkObject target = objects.FirstOrDefault(
                    x => x.CollectiveTypeIdentifier == collectiveTypeNumber.InnerNetworkIdentifier
                         && x.NetworkNumber == collectiveTypeNumber.NetworkNumber);

            // The fallback runs only when the row has a user address, and it searches users alone
            // by network number and inner network identifier, so a division can only be found by
            // its collective address.
            if ((target == null) && (userAddress != null))
            {
                target = objects.Select(x => x as User).Where(x => x != null).FirstOrDefault(
                        x => x.NetworkNumber == userAddress.NetworkNumber
                             && x.InnerNetworkIdentifier == userAddress.InnerNetworkIdentifier);
            }

            // Null when neither search matched; GetDosLinksInfo then skips the whole row.
            return target;
        }

        /// <summary>Создает устаревший ТКД.</summary>
        /// <param name="firstLinkableNetworkObject">Первый связанный объект.</param>
        /// <param name="secondLinkableNetworkObject">Второй связанный объект.</param>
        private void CreateLegacyCollectives(LinkableNetworkObject firstLinkableNetworkObject,
                                             LinkableNetworkObject secondLinkableNetworkObject)
        {
            if (!this.shouldCreateLegacyCollectives)
            {
                return;
            }

            // At least one side must be a Division of the own network; pairs of users, or pairs
            // whose divisions are all foreign, never reach the stored procedure.
            if ((firstLinkableNetworkObject.IsType<Division>() && firstLinkableNetworkObject.Network.IsOwnNetwork)
                || (secondLinkableNetworkObject.IsType<Division>() && secondLinkableNetworkObject.Network.IsOwnNetwork))
            {
                // Runs on its own connection from OpenConnection, not through the repository used
                // by the calling CreateLink.
                using (var connection = this.OpenConnection())
                {
                    using (var command = new SqlCommand("[Ncc].[usp_Collective_LegacyCollective_Create]", connection))
                    {
                        command.CommandType = CommandType.StoredProcedure;
                        command.Parameters.Add(
                                new SqlParameter("@firstLinkableNetworkObjectId", SqlDbType.Int)
                                {
                                        Value = firstLinkableNetworkObject.Id
                                });
                        command.Parameters.Add(
                                new SqlParameter("@secondLinkableNetworkObjectId", SqlDbType.Int)
                                {
                                        Value = secondLinkableNetworkObject.Id
                                });
                        // A SQL error here is not caught locally; it travels up to CreateLink,
                        // whose catch blocks log it and return false, so on a first try the whole
                        // link goes to the retry queue.
                        command.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>Создает и сохраняет связь в базу данных.</summary>
        /// <param name="linkInfo">Информация для создания связи.</param>
        /// <param name="firstTry">Если <c>true</c>, то сообщение об ошибке не пишется.</param>
        /// <returns>Возвращает <c>true</c>, если связь сохранена; <c>false</c>, если произошла ошибка сохранения.</returns>
        private bool CreateLink(LinkInfo linkInfo, bool firstTry = false)
        {
            // Any exception below, including a failed lock lookup or stored procedure call, lands
            // in one of the catch blocks and turns into a false result.
            try
            {
                // One read-committed unit of work and one event-less repository per link;
                // scope.Complete is reached only when CreateLinkCore returns normally.
                using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
                using (var repository = RepositoryFactory.CreateWithoutEvents())
                {
                    // Both sides are resolved again from the database inside this transaction
                    // instead of reusing the preloaded objects, with the same collective-then-user
                    // fallback as FindLinkableNetworkObject.
                    var firstNetworkObject = this.GetLinkableNetworkObject(
                            linkInfo.FirstCollectiveTypeNumber,
                            linkInfo.FirstUserNumber,
                            repository);
                    var secondNetworkObject = this.GetLinkableNetworkObject(
                            linkInfo.SecondCollectiveTypeNumber,
                            linkInfo.SecondUserNumber,
                            repository);
                    // A side not found at this point counts as success: the link is not queued for
                    // retry and nothing is written here, although the lookup helpers may already
                    // have written their own warning or error.
                    if (firstNetworkObject == null || secondNetworkObject == null)
                    {
                        return true;
                    }

                    // Both object locks are held across CreateLinkCore and Complete, so two
                    // threads working on links that share an object run one after the other from
                    // here on.
                    using (this.lockManager.Enter(firstNetworkObject, secondNetworkObject))
                    {
                        this.CreateLinkCore(linkInfo, repository, firstNetworkObject, secondNetworkObject);
                        scope.Complete();
                    }

                    return true;
                }
            }
            catch (GenericADOException ex)
            {
                // All four handlers act the same way: log the exception, write a link error only
                // if this is not the first try, and return false so ProcessLinkInfo queues the
                // link.
                WinNccLogger.WriteError(ex, "Converter");
                this.WriteErrorMessage(ex, linkInfo, firstTry);
                return false;
            }
            catch (SqlException ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                this.WriteErrorMessage(ex, linkInfo, firstTry);
                return false;
            }
            catch (HibernateException ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                this.WriteErrorMessage(ex, linkInfo, firstTry);
                return false;
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                this.WriteErrorMessage(ex, linkInfo, firstTry);
                return false;
            }
        }

        /// <summary>Создает связь.</summary>
        /// <param name="linkInfo">Информация для создания связи.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="firstNetworkObject">Первый объект связи.</param>
        /// <param name="secondNetworkObject">Второй объект связи.</param>
        private void CreateLinkCore(LinkInfo linkInfo,
                                    IEntityRepository repository,
                                    LinkableNetworkObject firstNetworkObject,
                                    LinkableNetworkObject secondNetworkObject)
        {
            // Networks come from the local cache using the network numbers of the two collective
            // addresses, not the networks of the resolved objects.
            Network firstNetwork = this.LocalCache.GetNetwork(linkInfo.FirstCollectiveTypeNumber.NetworkNumber);
            Network secondNetwork = this.LocalCache.GetNetwork(linkInfo.SecondCollectiveTypeNumber.NetworkNumber);
            // Node-to-node links are built only when both sides belong to the own network; any
            // other pair goes straight to MakeLink.
            if (firstNetwork.IsOwnNetwork && secondNetwork.IsOwnNetwork)
            {
                // Inside the own network both user addresses are required. If either is missing,
                // one warning is written per missing side and the method returns before MakeLink,
                // so this row produces neither node links nor an object link.
                if ((linkInfo.FirstUserNumber == null) || (linkInfo.SecondUserNumber == null))
                {
                    if (linkInfo.FirstUserNumber == null)
                    {
                        this.WriteNoUserOnCollectiveTypeWarning(linkInfo.FirstCollectiveTypeNumber);
                    }

                    if (linkInfo.SecondUserNumber == null)
                    {
                        this.WriteNoUserOnCollectiveTypeWarning(linkInfo.SecondCollectiveTypeNumber);
                    }

                    return;
                }

                // GetNodes yields every node carrying the collective type when no node address was
                // given, which may be none, leaving the loops empty. When a node address was
                // given, it yields a one-element array that may hold null.
                IEnumerable<NetworkNode> firstNodes = this.GetNodes(
                        linkInfo.FirstCollectiveTypeNumber,
                        linkInfo.FirstNetworkNodeIdentifier,
                        repository);
                IEnumerable<NetworkNode> secondNodes = this.GetNodes(
                        linkInfo.SecondCollectiveTypeNumber,
                        linkInfo.SecondNetworkNodeIdentifier,
                        repository);
                // Both switched-off checks below use this first-side network number, including the
                // one made for the second node.
                var networkNumber = linkInfo.FirstCollectiveTypeNumber.NetworkNumber;
                // Every first node is paired with every second node: with 2 nodes on the first
                // side and 3 on the second, up to 6 node links are attempted.
                foreach (var firstNode in firstNodes)
                {
                    foreach (var secondNode in secondNodes)
                    {
                        // The switched-off lookup is made only for a side whose node is null; a
                        // missing node that the local cache reports as switched off skips the pair
                        // without any message.
                        var isOff = (firstNode == null && this.LocalCache.IsNetworkNodeOff(
                                networkNumber,
                                linkInfo.FirstNetworkNodeIdentifier.RawValue))
                                    || (secondNode == null && this.LocalCache.IsNetworkNodeOff(
                                            networkNumber,
                                            linkInfo.SecondNetworkNodeIdentifier.RawValue));
                        if (isOff)
                        {
                            continue;
                        }

                        // A given node that is neither found nor switched off gets the warning the
                        // other converters give for it, and only this node link is skipped.
                        if (firstNode == null || secondNode == null)
                        {
                            // When both nodes are missing, the first side's identifier is chosen,
                            // so such a pair still produces exactly one warning.
                            var nodeIdentifier = firstNode == null
                                    ? linkInfo.FirstNetworkNodeIdentifier
                                    : linkInfo.SecondNetworkNodeIdentifier;
                            this.WriteMessage(
                                    MessageBuilder.ErrorMessage(
                                            ConverterOperationType.Link,
                                            ConverterMessageType.Warning,
                                            ConverterObjectType.NetworkNode,
                                            MessageBuilder.Quote(nodeIdentifier.RawValue),
                                            this.ValidateNetworkNodeNotNull(null, nodeIdentifier.RawValue)));
                            continue;
                        }

                        // Nodes are locked through the same id table as objects, while CreateLink
                        // still holds the two object locks, so a node id absent from that table
                        // throws and fails the link.
                        using (this.lockManager.Enter(firstNode, secondNode))
                        {
                            this.CreateNodeNodeLink(firstNode, secondNode, repository);
                        }
                    }
                }
            }

            // Reached for every pair outside the own-own case, and for own-own pairs that carry
            // both user addresses, whether or not any node link was made.
            this.MakeLink(firstNetworkObject, secondNetworkObject, firstNetwork, secondNetwork, repository,
                          linkInfo.LinkStatus);
        }

        /// <summary>Создает связь между двумя узлами.</summary>
        /// <param name="firstNetwokNode">Первый узел сети.</param>
        /// <param name="secondNetworkNode">Второй узел сети.</param>
        /// <param name="repository">Репозиторий.</param>
        private void CreateNodeNodeLink(NetworkNode firstNetwokNode,
                                        NetworkNode secondNetworkNode,
                                        IEntityRepository repository)
        {
            // A node pair already handled in this run is skipped without a message; this check and
            // the TryAdd below both run while the caller holds the lock for the node pair.
            if (this.nodeLinksProcessed.ContainsKey(GetLinkHash(firstNetwokNode.Id, secondNetworkNode.Id)))
            {
                return;
            }

            // An existing database link is kept as it is, its status untouched; only a missing
            // link is created, set to Enabled and saved.
            var link = repository.GetNetworkNodeLink(firstNetwokNode, secondNetworkNode);
            if (link == null)
            {
                link = firstNetwokNode.CreateLinkWithNetworkNode(
                        secondNetworkNode,
                        repository,
                        TechnicalLinkReasons.None,
                        null);
                link.LinkStatus = LinkStatus.Enabled;
                repository.Save();
            }

            // The pair is marked only after a successful save, so a save that throws leaves it
            // unmarked and the retry pass tries it again.
            this.nodeLinksProcessed.TryAdd(GetLinkHash(firstNetwokNode.Id, secondNetworkNode.Id), 0);
            // The success message is written whether the link was created just now or already
            // existed in the database.
            this.WriteMessage(MessageBuilder.SuccessMessage(ConverterOperationType.Link,
                                                            this.GetObjectType(firstNetwokNode),
                                                            MessageBuilder.Quote(firstNetwokNode.Name)
                                                            + string.Format(
                                                                    " ({0})",
                                                                    firstNetwokNode.InnerNetworkIdentifier),
                                                            this.GetObjectType(secondNetworkNode),
                                                            MessageBuilder.Quote(secondNetworkNode.Name)
                                                            + string.Format(
                                                                    " ({0:X4})",
                                                                    secondNetworkNode.InnerNetworkIdentifier)));
        }

        /// <summary>Создает связь между пользователем и подразделением.</summary>
        /// <param name="user">Пользователь.</param>
        /// <param name="division">Подразделение.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="linkStatus">Статус связи в БД ДОС.</param>
        /// <param name="userNetwork">Сеть пользователя.</param>
        /// <param name="divisionNetwork">Сеть подразделения.</param>
        private void CreateUserDivisionLink(User user,
                                            Division division,
                                            IEntityRepository repository,
                                            int linkStatus,
                                            Network userNetwork,
                                            Network divisionNetwork)
        {
            // Foreign user with an own-network division: no user-division link is stored. Instead
            // every registered user of the division gets a user-user link to the foreign user,
            // with the division's network passed as that registered user's network, and nothing is
            // recorded in userDivisionLinksProcessed.
            if (!userNetwork.IsOwnNetwork && divisionNetwork.IsOwnNetwork)
            {
                foreach (var registredUser in division.RegisteredUsers)
                {
                    this.CreateUserUserLink(registredUser, user, repository, linkStatus, divisionNetwork, userNetwork);
                }

                // Legacy collectives follow only when the DOS status maps to Enabled, which
                // GetLinkStatus returns solely for status 3 in a converter that does not handle
                // denied links.
                if (this.GetLinkStatus(linkStatus) == LinkStatus.Enabled)
                {
                    this.CreateLegacyCollectives(user, division);
                }

                return;
            }

            // For a pair seen before, the incoming DOS status is merged with the status recorded
            // then. A null result (both networks own) or an unchanged result ends here; only a
            // changed merged status goes on to update the stored link.
            var linkHash = GetLinkHash(user.Id, division.Id);
            if (this.userDivisionLinksProcessed.ContainsKey(linkHash))
            {
                var processedStatus = this.GetResultantStatus(
                        userNetwork,
                        divisionNetwork,
                        linkStatus,
                        this.userDivisionLinksProcessed[linkHash]);
                if (!processedStatus.HasValue || (processedStatus.Value == this.userDivisionLinksProcessed[linkHash]))
                {
                    return;
                }
            }

            // Merging starts from NotSet when no link exists yet, so a new link gets the status
            // that LinksStatusHelper derives from NotSet and the mapped DOS status.
            var link = repository.GetUserDivisionLink(user.Id, division.Id);
            var currentLinkStatus = link == null ? LinkStatus.NotSet : link.LinkStatus;
            var resultantStatus = this.GetResultantStatus(userNetwork, divisionNetwork, linkStatus, currentLinkStatus);
            // A missing link is created even when the resultant status is null, as it is for an
            // own-own pair; an existing link is changed only when a status was computed.
            if (link == null)
            {
                link = user.LinkWithDivision(division, repository, resultantStatus, false);
            }
            else if (resultantStatus.HasValue)
            {
                link.SetLinkStatus(resultantStatus.Value, repository);
            }

            repository.Save();
            var objectIdentifier = user.InnerNetworkIdentifier.ToString();
            // The event proxies name the user by inner network identifier as source and the
            // division by its collective type identifier as target.
            var sourceObject = new ObjectEventProxy(
                    user.Name,
                    objectIdentifier,
                    DomainModel.User);
            var divisionCollectiveType = division.CollectiveTypeIdentifier.ToString();
            var targetObjects = new[]
                        {
                                new ObjectEventProxy(
                                        user.Name,
                                        divisionCollectiveType,
                                        DomainModel.Division)
                        };
            this.WriteMessage(
                    MessageBuilder.SuccessMessage(
                            ConverterOperationType.Link,
                            ConverterObjectType.User,
                            MessageBuilder.Quote(user.Name),
                            ConverterObjectType.Division,
                            MessageBuilder.Quote(division.Name),
                            sourceObject,
                            targetObjects));
            // The status recorded is the one stored after saving, not the incoming value, so later
            // duplicates merge against what is actually in the database. A key that already
            // exists is overwritten with the new stored status.
            this.userDivisionLinksProcessed[linkHash] = link.LinkStatus;
        }

        /// <summary>Создает связь между пользователями.</summary>
        /// <param name="firstNetworkObject">Первый пользователь.</param>
        /// <param name="secondNetworkObject">Второй пользователь.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="linkStatus">Статус связи в БД ДОС.</param>
        /// <param name="firstUserNetwork">Сеть первого пользователя.</param>
        /// <param name="secondUserNetwork">Сеть второго пользователя.</param>
        private void CreateUserUserLink(User firstNetworkObject,
                                        User secondNetworkObject,
                                        IEntityRepository repository,
                                        int linkStatus,
                                        Network firstUserNetwork,
                                        Network secondUserNetwork)
        {
            // The same repeat check as for user-division pairs, but against a concurrent
            // dictionary, because this method is reached from the parallel phase of DoWork.
            var linkHash = GetLinkHash(firstNetworkObject.Id, secondNetworkObject.Id);
            if (this.userLinksProcessed.ContainsKey(linkHash))
            {
                var processedStatus = this.GetResultantStatus(
                        firstUserNetwork,
                        secondUserNetwork,
                        linkStatus,
                        this.userLinksProcessed[linkHash]);
                if (!processedStatus.HasValue || (processedStatus.Value == this.userLinksProcessed[linkHash]))
                {
                    return;
                }
            }

            // Users whose collective type identifier is 0 are never linked. This check comes after
            // the repeat check and before anything is recorded, so such a pair is evaluated again
            // on every later occurrence.
            if ((firstNetworkObject.CollectiveTypeIdentifier == 0) || (secondNetworkObject.CollectiveTypeIdentifier == 0)) 
            {
                return;
            }

            var link = repository.GetUserLink(firstNetworkObject.Id, secondNetworkObject.Id);
            var currentLinkStatus = link == null ? LinkStatus.NotSet : link.LinkStatus;
            var resultantStatus = this.GetResultantStatus(
                    firstUserNetwork,
                    secondUserNetwork,
                    linkStatus,
                    currentLinkStatus);
            // As with user-division links, a missing link is created even with a null status,
            // while an existing link changes only when a status was computed.
            if (link == null)
            {
                link = firstNetworkObject.LinkWithUser(secondNetworkObject, repository, resultantStatus, false);
            }
            else if (resultantStatus.HasValue)
            {
                link.SetLinkStatus(resultantStatus.Value, repository);
            }

            repository.Save();
            // TryAdd keeps any entry already present for the key, unlike the plain assignment used
            // for user-division pairs.
            this.userLinksProcessed.TryAdd(linkHash, link.LinkStatus);
            this.WriteMessage(
                    MessageBuilder.SuccessMessage(
                            ConverterOperationType.Link,
                            ConverterObjectType.User,
                            MessageBuilder.Quote(firstNetworkObject.Name),
                            ConverterObjectType.User,
                            MessageBuilder.Quote(secondNetworkObject.Name)));
        }

        /// <summary>Получает список связей из базы данных ДОС.</summary>
        /// <param name="objectsFromDb">Список объектов из базы данных.</param>
        /// <param name="userLinks">Список пользовательских связей.</param>
        /// <param name="divisionLinks">Список связей подразделений.</param>
        private void GetDosLinksInfo(List<LinkableNetworkObject> objectsFromDb,
                                     Dictionary<string, List<LinkInfo>> userLinks,
                                     Dictionary<string, List<LinkInfo>> divisionLinks)
        {
            // If reading fails, the list holds whatever rows were read before the error, possibly
            // none, and processing continues with that.
            var dosLinks = this.ReadLinksInfo();
            foreach (var linkInfo in dosLinks)
            {
                // Resolution here uses only the list loaded by InitializeLockManager; CreateLink
                // later resolves both sides again from the database.
                var firstNetworkObject = FindLinkableNetworkObject(
                        objectsFromDb,
                        linkInfo.FirstCollectiveTypeNumber,
                        linkInfo.FirstUserNumber);
                var secondNetworkObject = FindLinkableNetworkObject(
                        objectsFromDb,
                        linkInfo.SecondCollectiveTypeNumber,
                        linkInfo.SecondUserNumber);

                // Only addresses outside the own network are warned about; an unresolved
                // own-network object is dropped without a message.
                if (firstNetworkObject == null && linkInfo.FirstCollectiveTypeNumber.NetworkNumber != this.ownNetworkNumber)
                {
                    this.WriteWarning(linkInfo.FirstCollectiveTypeNumber);
                }

                // The second side is not warned about when both raw addresses are equal ignoring
                // case, because the first check has already covered the same address.
                if (secondNetworkObject == null && !linkInfo.ObjectsAreSame
                    && linkInfo.SecondCollectiveTypeNumber.NetworkNumber != this.ownNetworkNumber)
                {
                    this.WriteWarning(linkInfo.SecondCollectiveTypeNumber);
                }

                // Rows with any unresolved side never reach CreateLink.
                if (firstNetworkObject == null || secondNetworkObject == null)
                {
                    continue;
                }

                // Only a pair of two users goes to the parallel phase; every other type pair,
                // including user-division and division-division pairs, goes to the sequential
                // list.
                if (firstNetworkObject.IsType<User>() && secondNetworkObject.IsType<User>())
                {
                    AddLinkInfoToDictionary(userLinks, linkInfo);
                }
                else
                {
                    AddLinkInfoToDictionary(divisionLinks, linkInfo);
                }
            }
        }

        /// <summary>Получает сетевой объект по его идентификаторам.</summary>
        /// <param name="collectiveAddress">Идентификатор ТКД.</param>
        /// <param name="userAddress">Идентификатор пользователя.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Найденный связанный сетевой объект.</returns>
        private LinkableNetworkObject GetLinkableNetworkObject(DosNetworkObjectAddress collectiveAddress,
                                                               DosNetworkObjectAddress userAddress,
                                                               IEntityRepository repository)
        {
            // The collective type lookup comes first; the user lookup runs only when it finds
            // nothing and the row has a user address. Both helpers report their own failures and
            // return null instead of throwing.
            LinkableNetworkObject networkObject = this.GetObjectByCollectiveTypeNumber(collectiveAddress, repository);
            if (networkObject == null)
            {
                networkObject = userAddress != null
                        ? this.GetUserByInnerNetworkIdentifier(userAddress, repository)
                        : null;
            }

            return networkObject;
        }

        /// <summary>Конвертирует статус связи из базы данных ДОС в статус связи WinNCC.</summary>
        /// <param name="statusInDb">Статус связи в базе данных ДОС.</param>
        /// <returns>Статус связи WinNcc.</returns>
        private LinkStatus GetLinkStatus(int statusInDb)
        {
            var deniedStatus = this.IsDeniedLink();
            // Mapping by converter kind: 1 gives EnabledInOwnNetwork when IsDeniedLink is true and
            // EnabledInTrustedNetwork otherwise; 2 gives the matching Disabled value; 3 gives
            // NotSet or Enabled; 0 or any other value gives NotSet.
            switch (statusInDb)
            {
                case 1:
                    return deniedStatus ? LinkStatus.EnabledInOwnNetwork : LinkStatus.EnabledInTrustedNetwork;
                case 2:
                    return deniedStatus ? LinkStatus.DisabledInOwnNetwork : LinkStatus.DisabledInTrustedNetwork;
                case 3:
                    return deniedStatus ? LinkStatus.NotSet : LinkStatus.Enabled;
                default:
                    return LinkStatus.NotSet;
            }
        }

        /// <summary>Получает узлы сети по их идентификаторам ТКД и ТЭбС.</summary>
        /// <param name="collectiveAddress">Идентификатор ТКД.</param>
        /// <param name="nodeAdress">Идентификатор ТЭбС.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Найденный связанный сетевой объект.</returns>
        private IEnumerable<NetworkNode> GetNodes(DosNetworkObjectAddress collectiveAddress,
                                                  DosNetworkObjectAddress nodeAdress,
                                                  IEntityRepository repository)
        {
            // No node address: every node of this collective type is returned, and an empty result
            // makes CreateLinkCore create no node links for the row.
            if (nodeAdress == null)
            {
                return repository.GetNetworkNodesByCollectiveType(
                        collectiveAddress.NetworkNumber,
                        collectiveAddress.InnerNetworkIdentifier);
            }

            // With a node address, the result is a single-element array whose element is null when
            // the node is not found; CreateLinkCore handles that null pair by pair.
            return new[]
                   {
                           repository.GetNetworkNodeByInnerNetworkId(nodeAdress.NetworkNumber, nodeAdress.InnerNetworkIdentifier)
                   };
        }

        /// <summary>Получает объект по его идентификатору ТКД.</summary>
        /// <param name="collectiveAddress">Идентификатор ТКД.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Найденный связанный сетевой объект.</returns>
        private LinkableNetworkObject GetObjectByCollectiveTypeNumber(DosNetworkObjectAddress collectiveAddress,
                                                                      IEntityRepository repository)
        {
            // Stays null when the network is unknown, when the lookup finds nothing, or when
            // anything throws; failures become messages and do not propagate.
            LinkableNetworkObject result = null;
            // Built before the try so both message paths can name the collective, using the
            // display name the local cache holds for the raw address.
            var objectEventProxy = new ObjectEventProxy(
                    this.LocalCache.GetObjectNameByCollectiveIdentifier(collectiveAddress.RawValue),
                    collectiveAddress.RawValue,
                    DomainModel.User | DomainModel.Division | DomainModel.Network);
            try
            {
                Network network = this.LocalCache.GetNetwork(collectiveAddress.NetworkNumber);
                if (network != null)
                {
                    result = this.GetNetworkObjectByCollectiveTypeIdentifier<LinkableNetworkObject>(
                            network.Id,
                            collectiveAddress.InnerNetworkIdentifier,
                            repository);
                }
                else
                {
                    // Unknown network: the first four characters of the raw address are quoted as
                    // the network. A raw address shorter than four characters makes Substring
                    // throw, which the catch below reports instead.
                    this.WriteMessage(
                            MessageBuilder.ErrorMessage(
                                    ConverterOperationType.General,
                                    ConverterMessageType.Warning,
                                    ConverterObjectType.Network,
                                    MessageBuilder.Quote(collectiveAddress.RawValue.Substring(0, 4)),
                                    ConverterObjectType.CollectiveType,
                                    MessageBuilder.Quote(collectiveAddress.RawValue),
                                    sourceObject: objectEventProxy));
                }
            }
            catch (Exception ex)
            {
                // Unlike GetUserByInnerNetworkIdentifier, this path writes the message but does
                // not send the exception to WinNccLogger.
                this.WriteMessage(
                        MessageBuilder.ErrorMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Error,
                                ConverterObjectType.CollectiveType,
                                MessageBuilder.Quote(collectiveAddress.RawValue),
                                ex.Message,
                                sourceObject: objectEventProxy));
            }

            return result;
        }

        /// <summary>Сопоставляет сетевой объект его типу для регистрации.</summary>
        /// <param name="networkObject">Сетевой объект.</param>
        /// <returns>Тип, который может регистрировать событие.</returns>
        private ConverterObjectType GetObjectType(NetworkObject networkObject)
        {
            // The lookup uses the exact runtime type from GetRealType, so a type not in the map,
            // including a subclass of a mapped type, is reported as NetworkObject.
            var objectType = networkObject.GetRealType();
            if (this.typeToConvertTypeCache.ContainsKey(objectType))
            {
                return this.typeToConvertTypeCache[objectType];
            }

            return ConverterObjectType.NetworkObject;
        }

        /// <summary>Получает результативный статус для связи.</summary>
        /// <param name="firstNetwork">Сеть первого объекта.</param>
        /// <param name="secondNetwork">Сеть второго объекта.</param>
        /// <param name="linkStatus">Статус линка из БД ДОС.</param>
        /// <param name="currentStatus">Текущий статус связи.</param>
        /// <returns>Результативный статус связи.</returns>
        private LinkStatus? GetResultantStatus(Network firstNetwork,
                                               Network secondNetwork,
                                               int linkStatus,
                                               LinkStatus currentStatus)
        {
            // A status is computed only when at least one side lies outside the own network; for
            // an own-own pair the result is null, which callers treat as nothing to set or as a
            // pair to skip.
            var shouldCalculateStatus = !firstNetwork.IsOwnNetwork || !secondNetwork.IsOwnNetwork;
            LinkStatus? resultantStatus = null;
            if (shouldCalculateStatus)
            {
                var typedStatus = this.GetLinkStatus(linkStatus);
                // Example: DOS status 2 in a converter that does not handle denied links maps to
                // DisabledInTrustedNetwork, which LinksStatusHelper then merges with the current
                // status, NotSet when the link does not exist yet.
                resultantStatus = LinksStatusHelper.GetResultantStatus(currentStatus, typedStatus);
            }

            return resultantStatus;
        }

        /// <summary>Обертка для получения пользователя по его идентификатору.</summary>
        /// <param name="userAddress">Идентификатор пользователя.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <returns>Найденный пользователь.</returns>
        private User GetUserByInnerNetworkIdentifier(DosNetworkObjectAddress userAddress, IEntityRepository repository)
        {
            // Same shape as GetObjectByCollectiveTypeNumber, but an unknown network is reported as
            // an error rather than a warning, and caught exceptions are also logged.
            User result = null;
            try
            {
                Network network = this.LocalCache.GetNetwork(userAddress.NetworkNumber);
                if (network != null)
                {
                    result = this.GetNetworkObjectByNetworkAndIdentifier<User>(
                            network.Id,
                            userAddress.InnerNetworkIdentifier,
                            repository);
                }
                else
                {
                    // The quoted network is again the first four characters of the raw address,
                    // with the same Substring limit as for collective addresses.
                    this.WriteMessage(
                            MessageBuilder.ErrorMessage(
                                    ConverterOperationType.General,
                                    ConverterMessageType.Error,
                                    ConverterObjectType.Network,
                                    MessageBuilder.Quote(userAddress.RawValue.Substring(0, 4)),
                                    ConverterObjectType.User,
                                    MessageBuilder.ObjectWithIdentifier(this.GetObjectIdentifier(userAddress), userAddress.RawValue)));
                }
            }
            catch (Exception ex)
            {
                WinNccLogger.WriteError(ex, "Converter");
                this.WriteMessage(
                        MessageBuilder.ErrorMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Error,
                                ConverterObjectType.User,
                                string.Format(
                                        Resources.OnItsIntraNetworkIdentifier,
                                        userAddress,
                                        this.LocalCache.GetObjectNameByInnerNetworkIdentifier(userAddress.RawValue)),
                                ex.Message));
            }

            return result;
        }

        /// <summary>Инициализирует менеджер блокировок <see cref="lockManager"/>.</summary>
        /// <returns>Список связанных сетевых объектов.</returns>
        private List<LinkableNetworkObject> InitializeLockManager()
        {
            // A short transaction only to read every linkable object; Complete is called before
            // the list is returned.
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            using (var repository = RepositoryFactory.CreateWithoutEvents())
            {
                // The whole set is materialized once and serves both as the lookup list for DOS
                // rows and as the source of lock ids.
                var objects = repository.Query<LinkableNetworkObject>().ToList();
                var ids = objects.Select(networkObject => networkObject.Id).ToList();
                // Only ids present at this moment get lock objects; Enter throws
                // KeyNotFoundException for any other id, which CreateLink turns into a failed
                // link.
                this.lockManager = new LockManager(ids);
                scope.Complete();
                return objects;
            }
        }

        /// <summary>Инициализация кэширования определения типов конвертации объектов.</summary>
        private void InitTypeCache()
        {
            // Five exact types are mapped; GetObjectType returns NetworkObject for every other
            // type.
            this.typeToConvertTypeCache.Add(typeof(Coordinator), ConverterObjectType.Coordinator);
            this.typeToConvertTypeCache.Add(typeof(Workstation), ConverterObjectType.Workstation);
            this.typeToConvertTypeCache.Add(typeof(User), ConverterObjectType.User);
            this.typeToConvertTypeCache.Add(typeof(Division), ConverterObjectType.Division);
            this.typeToConvertTypeCache.Add(typeof(NetworkGroup), ConverterObjectType.NetworkGroup);
        }

        /// <summary>Создает связи пользователей с подразделением.</summary>
        /// <param name="division">Подразделение.</param>
        /// <param name="users">Пользователи.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="linkStatus">Статус связи в БД ДОС.</param>
        /// <param name="divisionNetwork">Сеть подразделения.</param>
        /// <param name="usersNetwork">Сеть пользователей.</param>
        private void LinkUsersWithDivision(Division division,
                                           IEnumerable<User> users,
                                           IEntityRepository repository,
                                           int linkStatus,
                                           Network divisionNetwork,
                                           Network usersNetwork)
        {
            foreach (var user in users)
            {
                // The argument order flips here: CreateUserDivisionLink takes the user's network
                // before the division's, while this method receives the division's first.
                this.CreateUserDivisionLink(user, division, repository, linkStatus, usersNetwork, divisionNetwork);
            }
        }

        /// <summary>Определяет тип связи и создает ее.</summary>
        /// <param name="firstNetworkObject">Первый сетевой объект.</param>
        /// <param name="secondNetworkObject">Второй сетевой объект.</param>
        /// <param name="firstNetwork">Сеть первого объекта.</param>
        /// <param name="secondNetwork">Сеть второго объекта.</param>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="linkStatus">Статус связи в БД ДОС.</param>
        private void MakeLink(LinkableNetworkObject firstNetworkObject,
                              LinkableNetworkObject secondNetworkObject,
                              Network firstNetwork,
                              Network secondNetwork,
                              IEntityRepository repository,
                              int linkStatus)
        {
            // Nothing is done when either object is null.
            if ((firstNetworkObject == null) || (secondNetworkObject == null))
            {
                return;
            }

            // Dispatch by type pair; a Division-User pair is swapped below so that
            // CreateUserDivisionLink always receives the user first, together with the user's
            // network.
            if (firstNetworkObject.IsType<User>() && secondNetworkObject.IsType<Division>())
            {
                CreateUserDivisionLink(
                        (User)firstNetworkObject,
                        (Division)secondNetworkObject,
                        repository,
                        linkStatus,
                        firstNetwork,
                        secondNetwork);
            }
            else if (firstNetworkObject.IsType<User>() && secondNetworkObject.IsType<User>())
            {
                this.CreateUserUserLink(
                        (User)firstNetworkObject,
                        (User)secondNetworkObject,
                        repository,
                        linkStatus,
                        firstNetwork,
                        secondNetwork);
            }
            else if (firstNetworkObject.IsType<Division>() && secondNetworkObject.IsType<User>())
            {
                CreateUserDivisionLink(
                        (User)secondNetworkObject,
                        (Division)firstNetworkObject,
                        repository,
                        linkStatus,
                        secondNetwork,
                        firstNetwork);
            }
            else if (firstNetworkObject.IsType<Division>() && secondNetworkObject.IsType<Division>())
            {
                this.OnCreateDivisionDivisionLink(
                        (Division)firstNetworkObject,
                        (Division)secondNetworkObject,
                        firstNetwork,
                        secondNetwork,
                        repository,
                        linkStatus);
            }
            else
            {
                // A pair involving any other type only gets a warning naming both object types;
                // nothing is saved for it.
                var firstNetworkObjectType = this.GetObjectType(firstNetworkObject);
                var secondNetworkObjectType = this.GetObjectType(secondNetworkObject);
                this.WriteMessage(
                        MessageBuilder.ErrorMessage(
                                ConverterOperationType.Link,
                                ConverterMessageType.Warning,
                                firstNetworkObjectType,
                                MessageBuilder.Quote(firstNetworkObject.Name),
                                secondNetworkObjectType,
                                MessageBuilder.Quote(secondNetworkObject.Name)));
            }
        }

        /// <summary>Определяет связи между подразделениями.</summary>
        /// <param name="firstDivision">Первое подразделение.</param>
        /// <param name="secondDivision">Второе подразделение.</param>
        /// <param name="firstNetwork">Сеть первого подразделения.</param>
        /// <param name="secondNetwork">Сеть второго подразделения.</param>
        /// <param name="repository">Обертка для доступа к данным.</param>
        /// <param name="linkStatus">Статус связи в БД ДОС.</param>
        private void OnCreateDivisionDivisionLink(Division firstDivision,
                                                  Division secondDivision,
                                                  Network firstNetwork,
                                                  Network secondNetwork,
                                                  IEntityRepository repository,
                                                  int linkStatus)
        {
            // Both divisions in the own network: each division is linked to every registered user
            // of the other one, so the pair is handled in both directions.
            if (firstNetwork.IsOwnNetwork && secondNetwork.IsOwnNetwork)
            {
                this.LinkUsersWithDivision(
                        firstDivision,
                        secondDivision.RegisteredUsers,
                        repository,
                        linkStatus,
                        firstNetwork,
                        secondNetwork);
                this.LinkUsersWithDivision(
                        secondDivision,
                        firstDivision.RegisteredUsers,
                        repository,
                        linkStatus,
                        secondNetwork,
                        firstNetwork);
            }
            else
            {
                // Otherwise the division whose network is own supplies the users, the first if its
                // network is own and else the second, and they are linked to the other division.
                // Example: first foreign, second own gives the second division's users linked to
                // the first division.
                IEnumerable<User> users = firstNetwork.IsOwnNetwork
                        ? firstDivision.RegisteredUsers
                        : secondDivision.RegisteredUsers;
                Network userNetwork = firstNetwork.IsOwnNetwork ? firstNetwork : secondNetwork;
                Division division = firstNetwork.IsOwnNetwork ? secondDivision : firstDivision;
                Network divisionNetwork = firstNetwork.IsOwnNetwork ? secondNetwork : firstNetwork;
                this.LinkUsersWithDivision(division, users, repository, linkStatus, divisionNetwork, userNetwork);
                // Legacy collectives for a division pair are requested only on this path and only
                // when the status maps to Enabled; the own-own branch never requests them.
                if (this.GetLinkStatus(linkStatus) == LinkStatus.Enabled)
                {
                    this.CreateLegacyCollectives(firstDivision, secondDivision);
                }
            }

            // The success message for the division pair is written in every case, even when
            // neither division had registered users and no link was saved.
            var firstObjectCollectiveType = firstDivision.CollectiveTypeIdentifier.ToString();
            var secondObjectCollectiveType = secondDivision.CollectiveTypeIdentifier.ToString();
            var objectEventProxy = new ObjectEventProxy(
                    firstDivision.Name,
                    firstObjectCollectiveType,
                    DomainModel.Division);
            var objectEventProxies =
                    new[]
                    {
                            new ObjectEventProxy(
                                    firstDivision.Name,
                                    secondObjectCollectiveType,
                                    DomainModel.Division)
                    };
            this.WriteMessage(
                    MessageBuilder.SuccessMessage(
                            ConverterOperationType.Link,
                            ConverterObjectType.Division,
                            MessageBuilder.Quote(firstDivision.Name),
                            ConverterObjectType.Division,
                            MessageBuilder.Quote(secondDivision.Name),
                            objectEventProxy,
                            objectEventProxies));
        }

        /// <summary>Обрабатывает информацию о связях.</summary>
        /// <param name="links">Собранная информации о связи.</param>
        /// <param name="queue">Очередь. </param>
        private void ProcessLinkInfo(KeyValuePair<string, List<LinkInfo>> links, ConcurrentQueue<LinkInfo> queue)
        {
            // Links of one group are tried in list order, and a failure does not stop the rest of
            // the group.
            foreach (var linkInfo in links.Value)
            {
                // Passing true keeps CreateLink silent on failure; the error becomes visible only
                // if the retry in DoWork fails as well.
                var firstTry = true;
                if (this.CreateLink(linkInfo, firstTry))
                {
                    continue;
                }

                queue.Enqueue(linkInfo);
            }
        }

        /// <summary>Считывает данные о связях из базы данных ДОС.</summary>
        /// <returns>Список связей.</returns>
        private List<LinkInfo> ReadLinksInfo()
        {
            // Filled row by row and returned as is, even after an exception.
            var linksInfo = new List<LinkInfo>();
            try
            {
                using (var connection = this.OpenConnection())
                {
                    // The command gets a timeout value of 600 through SqlHelper and runs the
                    // single query text the subclass supplies.
                    var command = SqlHelper.CreateCommandWithSpecificTimeout(connection, 600);
                    command.CommandText = this.GetCommandText();
                    using (var sqlReader = command.ExecuteReader())
                    {
                        // Ordinals are looked up once before reading; the query must return all
                        // seven named columns, or GetOrdinal throws into the catch and no rows are
                        // read.
                        int firstCollectiveTypeNumberOrdinal = sqlReader.GetOrdinal("ID_UG_1");
                        int secondCollectiveTypeOrdinal = sqlReader.GetOrdinal("ID_UG_2");
                        int firstUserNumberOrdinal = sqlReader.GetOrdinal("ID_ABN_1");
                        int secondUserNumberOrdinal = sqlReader.GetOrdinal("ID_ABN_2");
                        int firstNodeIdentifierOrdinal = sqlReader.GetOrdinal("ID_NO_1");
                        int secondNodeIdentifierOrdinal = sqlReader.GetOrdinal("ID_NO_2");
                        int linkStatusOrdinal = sqlReader.GetOrdinal("LinkStatus");
                        while (sqlReader.Read())
                        {
                            // Both collective addresses are required and read with GetString; user
                            // and node addresses may be NULL and then stay null, which later code
                            // uses to pick its fallbacks and branches.
                            linksInfo.Add(
                                    new LinkInfo
                                    {
                                            FirstCollectiveTypeNumber =
                                                    new DosNetworkObjectAddress(
                                                    sqlReader.GetString(firstCollectiveTypeNumberOrdinal)),
                                            SecondCollectiveTypeNumber =
                                                    new DosNetworkObjectAddress(
                                                    sqlReader.GetString(secondCollectiveTypeOrdinal)),
                                            FirstUserNumber = sqlReader.IsDBNull(firstUserNumberOrdinal)
                                                    ? null
                                                    : new DosNetworkObjectAddress(sqlReader.GetString(firstUserNumberOrdinal)),
                                            SecondUserNumber = sqlReader.IsDBNull(secondUserNumberOrdinal)
                                                    ? null
                                                    : new DosNetworkObjectAddress(sqlReader.GetString(secondUserNumberOrdinal)),
                                            LinkStatus = sqlReader.GetInt32(linkStatusOrdinal),
                                            FirstNetworkNodeIdentifier =
                                                    sqlReader.IsDBNull(firstNodeIdentifierOrdinal)
                                                            ? null
                                                            : new DosNetworkObjectAddress(sqlReader.GetString(firstNodeIdentifierOrdinal)),
                                            SecondNetworkNodeIdentifier =
                                                    sqlReader.IsDBNull(secondNodeIdentifierOrdinal)
                                                            ? null
                                                            : new DosNetworkObjectAddress(sqlReader.GetString(secondNodeIdentifierOrdinal))
                                    });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // One error message covers any failure, whether opening the connection, running
                // the query or reading a row.
                this.WriteMessage(
                        MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Error,
                                Resources.FailedToConvertDataToUsersAndUserGroups + ex.Message));
                WinNccLogger.WriteError(ex, "Converter");
            }

            return linksInfo;
        }

        /// <summary>Создает сообщение об ошибке связывания.</summary>
        /// <param name="ex">Ошибка.</param>
        /// <param name="linkInfo">Информация о связи.</param>
        /// <param name="firstTry">Если <c>true</c>, то сообщение об ошибке не пишется.</param>
        private void WriteErrorMessage(Exception ex, LinkInfo linkInfo, bool firstTry)
        {
            // First attempts stay silent; only the retry from DoWork produces this message.
            if (firstTry)
            {
                return;
            }

            // Both sides are named by their collective addresses, since the failure may have
            // happened before either object was resolved.
            var errorMessageArgs = MessageBuilder.ErrorMessage(
                    ConverterOperationType.Link,
                    ConverterMessageType.Error,
                    ConverterObjectType.NetworkObject,
                    MessageBuilder.ObjectWithCollectiveType(
                            this.GetObjectCollectiveType(linkInfo.FirstCollectiveTypeNumber.RawValue),
                            linkInfo.FirstCollectiveTypeNumber.RawValue),
                    ConverterObjectType.NetworkObject,
                    MessageBuilder.ObjectWithCollectiveType(
                            this.GetObjectCollectiveType(linkInfo.SecondCollectiveTypeNumber.RawValue),
                            linkInfo.SecondCollectiveTypeNumber.RawValue),
                    ex.Message);
            this.WriteMessage(errorMessageArgs);
        }

        /// <summary>Записывает сообщение об отсутствии данных о ТКД в базе данных.</summary>
        /// <param name="collectiveTypeNumber">ID ТКД.</param>
        private void WriteWarning(DosNetworkObjectAddress collectiveTypeNumber)
        {
            // Keyed by the numeric Address and shared with WriteNoUserOnCollectiveTypeWarning, so
            // once an address is recorded, later warnings of either kind for it are suppressed.
            if (!this.warningAddresses.ContainsKey(collectiveTypeNumber.Address))
            {
                this.WriteMessage(
                        MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Warning,
                                string.Format(
                                        Resources.AtGatewayOfInformationFromNetworkIsInformationOnRelationshipWithTKDetailsOfWhichNotAvailableInDatabase,
                                        collectiveTypeNumber.NetworkNumber,
                                        collectiveTypeNumber)));
                this.warningAddresses.TryAdd(
                        collectiveTypeNumber.Address,
                        collectiveTypeNumber.RawValue);
            }
        }

        /// <summary>Записывает сообщение об отсутствии связи при обработке типа ДОС.</summary>
        /// <param name="collectiveType">Идентификатор ТКД.</param>
        private void WriteNoUserOnCollectiveTypeWarning(DosNetworkObjectAddress collectiveType)
        {
            // An address already warned about by WriteWarning gets no no-user warning here, and
            // the other way round, because both use warningAddresses.
            if (!this.warningAddresses.ContainsKey(collectiveType.Address))
            {
                this.WriteMessage(
                        MessageBuilder.CustomMessage(
                                ConverterOperationType.General,
                                ConverterMessageType.Warning,
                                string.Format(
                                        Resources.NoUserOnTypeCollective,
                                        collectiveType)));
                this.warningAddresses.TryAdd(collectiveType.Address, collectiveType.RawValue);
            }
        }

        #endregion

        /// <summary>Описывает информацию о связи объектов.</summary>
        private class LinkInfo
        {
            #region Properties

            /// <summary>Получает или задает адрес первого ТКД.</summary>
            public DosNetworkObjectAddress FirstCollectiveTypeNumber { get; set; }

            /// <summary>Получает или задает адрес первого ТЭбС.</summary>
            public DosNetworkObjectAddress FirstNetworkNodeIdentifier { get; set; }

            /// <summary>Получает или задает адрес первого пользователя.</summary>
            public DosNetworkObjectAddress FirstUserNumber { get; set; }

            /// <summary>Получает или задает статус связи в БД ДОС.</summary>
            public int LinkStatus { get; set; }

            /// <summary>Получает результат сравнения идентификаторов ТКД связанных объектов.</summary>
            public bool ObjectsAreSame
            {
                get
                {
                    // Compares the raw collective addresses ignoring case; GetDosLinksInfo uses it
                    // to skip a second warning for a row that links an address with itself.
                    return this.FirstCollectiveTypeNumber.RawValue.Equals(
                            this.SecondCollectiveTypeNumber.RawValue,
                            StringComparison.InvariantCultureIgnoreCase);
                }
            }

            /// <summary>Получает или задает адрес второго ТКД.</summary>
            public DosNetworkObjectAddress SecondCollectiveTypeNumber { get; set; }

            /// <summary>Получает или задает адрес второго ТЭбС.</summary>
            public DosNetworkObjectAddress SecondNetworkNodeIdentifier { get; set; }

            /// <summary>Получает или задает адрес второго пользователя.</summary>
            public DosNetworkObjectAddress SecondUserNumber { get; set; }

            #endregion
        }

        /// <summary>Менеджер объектов блокировок для обеспечения работоспособности конвертера в многопоточном режиме.</summary>
        private class LockManager
        {
            #region Fields

            /// <summary>
            /// One lock object per linkable object id, created in the constructor; afterwards the
            /// dictionary is only read.
            /// </summary>
            private readonly IDictionary<int, object> linkableNetworkObjects;

            #endregion

            #region  Constructors

            /// <summary>Конструктор для создания экземпляра класса <see cref="LockManager" />.</summary>
            /// <param name="linkableNetworkObjectIds">Идентификаторы связанных сетевых объектов.</param>
            public LockManager(IEnumerable<int> linkableNetworkObjectIds)
            {
                // ToDictionary throws if an id appears twice in the input.
                this.linkableNetworkObjects = linkableNetworkObjectIds.ToDictionary(i => i, i => new object());
            }

            #endregion

            #region Methods

            /// <summary>Входит в конструкцию lock.</summary>
            /// <param name="firstObject">Первый связанный объект.</param>
            /// <param name="secondObject">Второй связанный объект.</param>
            /// <returns>Возвращает объект для выхода из конструкции lock.</returns>
            public LockManagerDisposeWrapper Enter(LinkableNetworkObject firstObject,
                                                   LinkableNetworkObject secondObject)
            {
                // Locks are always taken lower id first, so two threads locking the same pair in
                // opposite argument order cannot each hold one lock while waiting for the other.
                // With equal ids the same object is entered twice, which Monitor allows on one
                // thread.
                var lowerId = Math.Min(firstObject.Id, secondObject.Id);
                var higherId = Math.Max(firstObject.Id, secondObject.Id);
                Monitor.Enter(this.linkableNetworkObjects[lowerId]);
                Monitor.Enter(this.linkableNetworkObjects[higherId]);
                // The wrapper has to be disposed on the thread that entered, as Monitor requires;
                // the using blocks in CreateLink and CreateLinkCore do that.
                return new LockManagerDisposeWrapper(this, firstObject, secondObject);
            }

            /// <summary>Выходит из конструкции lock.</summary>
            /// <param name="firstObject">Первый связанный объект.</param>
            /// <param name="secondObject">Второй связанный объект.</param>
            private void Exit(LinkableNetworkObject firstObject, LinkableNetworkObject secondObject)
            {
                var lowerId = Math.Min(firstObject.Id, secondObject.Id);
                var higherId = Math.Max(firstObject.Id, secondObject.Id);
                // Released in reverse order of Enter; with equal ids the same monitor is exited
                // twice, matching the two entries.
                Monitor.Exit(this.linkableNetworkObjects[higherId]);
                Monitor.Exit(this.linkableNetworkObjects[lowerId]);
            }

            #endregion

            /// <summary>Обертка для выхода из конструкции lock.</summary>
            internal class LockManagerDisposeWrapper : IDisposable
            {
                #region Fields

                /// <summary>
                /// Both objects are kept so that Exit can recompute the same lower and higher ids
                /// that Enter used.
                /// </summary>
                private readonly LinkableNetworkObject firstObject;

                private readonly LinkableNetworkObject secondObject;

                private readonly LockManager lockManager;

                #endregion

                #region  Constructors

                /// <summary>Конструктор для создания экземпляра класса <see cref="LockManagerDisposeWrapper" />.</summary>
                /// <param name="lockManager">Менеджер объектов блокировок для обеспечения работоспособности конвертера в многопоточном режиме.</param>
                /// <param name="firstObject">Первый связанный объект.</param>
                /// <param name="secondObject">Второй связанный объект.</param>
                public LockManagerDisposeWrapper(LockManager lockManager,
                                                 LinkableNetworkObject firstObject,
                                                 LinkableNetworkObject secondObject)
                {
                    this.firstObject = firstObject;
                    this.secondObject = secondObject;
                    this.lockManager = lockManager;
                }

                #endregion

                #region Methods

                /// <summary>Выходит из конструкции lock.</summary>
                public void Dispose()
                {
                    // Releases both monitors taken by Enter; a second Dispose would try to exit
                    // monitors no longer held.
                    this.lockManager.Exit(this.firstObject, this.secondObject);
                }

                #endregion
            }
        }
    }
}
