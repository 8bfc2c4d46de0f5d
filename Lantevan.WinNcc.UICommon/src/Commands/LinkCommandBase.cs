namespace Lantevan.WinNcc.UICommon.Commands
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Dto;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.QueryObjects;
    using Lantevan.WinNcc.UICommon.ViewModels;

    /// <summary>
    /// Базовая команда для связей
    /// </summary>
    public abstract class LinkCommandBase : CommandWithBusyIndication
    {
        /// <summary>
        /// Внутреннее поле для свойства WarningDescription
        /// </summary>
        private string warningDescription;

        /// <summary>
        /// Предупреждающее сообщение, если запрошенный объект не существует
        /// </summary>
        public string WarningDescription
        {
            get { return warningDescription; }
            set { warningDescription = value; }
        }

        /// <summary>
        /// Метод извлекает список сетевых объектов для создания связей
        /// </summary>
        /// <param name="list">Источник объектов для связей</param>
        /// <param name="source">Объект-владелец связей</param>
        /// <returns>Список сетевых объектов для создания связей</returns>
        protected List<NetworkObjectDto> ExtractNetworkObjectsForLinkOperations(IEnumerable list, NetworkObjectDto source)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            var networkObjectsList = InitializeNetworkObjectsList(list);

            // The object list is built in a fixed order: plain objects first, then nodes, users
            // and divisions. Each server call is skipped when its id list is empty, so an empty
            // selection makes no requests.
            var nodeIds = GetNodeIdentifiers(list, source.Id);
            if (nodeIds.Any())
            {
                networkObjectsList.AddRange(Service.GetSimpleNetworkNodeDtoByIds(nodeIds));
            }

            var userIds = GetUserIdentifiers(list, source.Id);
            if (userIds.Any())
            {
                networkObjectsList.AddRange(Service.GetSimpleUserDtoByIds(userIds));
            }

            var divisionIds = GetDivisionIdentifiers(list, source.Id);
            if (divisionIds.Any())
            {
                // Divisions are loaded with a query spanning several domain types, filtered by id
                // only. Any object whose id matches is returned, whatever its type.
                networkObjectsList.AddRange(GetObjects(divisionIds.ToArray()));
            }

            return networkObjectsList;
        }

        /// <summary>
        /// Возвращает тип связи между сетевыми объектами
        /// </summary>
        /// <param name="first">домейн первого сетевого объекта</param>
        /// <param name="second">домейн второго сетевого объекта</param>
        /// <returns>Тип связи</returns>
        protected virtual CrossType? GetLinkAssociationType(DomainModel first, DomainModel second)
        {
            // The order of the two domains matters only for user and division. For every other
            // pair, including any involving a group, null is returned.
            if ((first == DomainModel.User && second == DomainModel.User))
            {
                return CrossType.UsersLink;
            }

            if (first == DomainModel.NetworkNode && second == DomainModel.NetworkNode)
            {
                return CrossType.NetworkNodesLink;
            }

            if ((first == DomainModel.User && second == DomainModel.Division)
                || (first == DomainModel.Division && second == DomainModel.User))
            {
                return CrossType.UserDivisionLink;
            }

            return null;
        }

        /// <summary>
        /// Получить сообщение для MessageBox-а
        /// </summary>
        /// <param name="targetDomainType">Тип домейна объекта добавления связи</param>
        /// <returns>Сообщение для MessageBox-а</returns>
        protected virtual string GetWarningDescription(DomainModel targetDomainType)
        {
            return string.Format(Properties.Resources.NotExistObjectWhichCanBeRelated, GetEmptyNetworkObjectsDescription(targetDomainType));
        }

        /// <summary>
        /// Метод отображающий предупреждение при добавлении несуществующей связи
        /// </summary>
        /// <param name="linkQuery">Запрос который должен найти только одну связь с объектом для которого добавляется связь</param>
        /// <param name="targetDomainType">Тип домейна объекта добавления связи</param>
        /// <returns>Состояние отображения предупреждения</returns>
        protected bool ShowWarningMessage(QueryLinkObject linkQuery, DomainModel targetDomainType)
        {
            if (ShouldShowWarningMessage(linkQuery, targetDomainType))
            {
                var viewModel = new MessageBoxViewModel
                {
                    IsYesButtonVisible = false,
                    NoButtonText = Properties.Resources.close,
                    Caption = string.Empty,
                    Message = WarningDescription
                };

                // The warning box has only a close button. A true return tells the caller that the
                // operation was stopped with a warning.
                CustomMessageBox.Show(viewModel, 400);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Проверка существования объектов для query
        /// </summary>
        /// <param name="query">Не пустой запрос</param>
        /// <returns>Наличие объектов</returns>
        private bool ExistObjectsByQuery(QueryObject query)
        {
            // Zero means nothing exists. Any other count, even one above the single link the query
            // expects, counts as existing.
            return Service.GetObjectsCountByQuery(query) != 0;
        }

        /// <summary>
        /// Метод возвращает список дочерних идентификаторов подразделений
        /// </summary>
        /// <param name="objectList">Список элементов</param>
        /// <param name="sourceIdentifier">Идентификатор родителя</param>
        /// <returns>Список идентификаторов подразделений</returns>
        private List<int> GetDivisionIdentifiers(IEnumerable objectList, int sourceIdentifier)
        {
            // связи подразделений, которые принадлежат пользователю
            var userId = sourceIdentifier;
            // This query is deferred, so objectList is re-enumerated at every ToArray, Any, Count
            // and ToList below. The list must not change while this method runs.
            var divisionIds = from link in objectList.OfType<UserDivisionLinkDto>()
                              where link.UserId == userId
                              select link.DivisionId;

            // запрос на выборку объектов из базы данных
            var query = new QueryObject(DomainModel.UserDivisionLink, false);
            // The same query both checks which candidate divisions are already stored for this
            // user and supplies the count for the test below.
            query.Filters.AddProperty("Division", divisionIds.ToArray(), FilterOperator.In);
            query.Filters.AddProperty("User", userId, FilterOperator.Equals);

            // фильтрация. Возвращается только тот список id, которые точно не будут связаны.
            if (!divisionIds.Any() || divisionIds.Count() != Service.GetObjectsCountByQuery(query))
            {
                return divisionIds.ToList();
            }

            return new List<int>();
        }

        /// <summary>
        /// Метод формирует описание для сообщения об отсутствие объекта
        /// </summary>
        /// <param name="domainType">Тип домейна</param>
        /// <returns>Описании объекта</returns>
        private string GetEmptyNetworkObjectsDescription(DomainModel domainType)
        {
            switch (domainType)
            {
                case DomainModel.Division:
                    return Properties.Resources.Divisions;
                case DomainModel.User:
                    return Properties.Resources.Users;
                case DomainModel.NetworkGroup:
                    return Properties.Resources.NetworkGroups;
                case DomainModel.Coordinator:
                    return Properties.Resources.Coordinators;
                case DomainModel.Workstation:
                    return Properties.Resources.Clients;
                case DomainModel.NetworkNode:
                    return Properties.Resources.NetworkNodes;
                default:
                    return Properties.Resources.NetworkObjects;
            }
        }

        /// <summary>
        /// Метод возвращает список дочерних идентификаторов сетевых узлов
        /// </summary>
        /// <param name="objectList">Список элементов</param>
        /// <param name="sourceIdentifier">Идентификатор родителя</param>
        /// <returns>Список идентификаторов сетевых узлов</returns>
        private List<int> GetNodeIdentifiers(IEnumerable objectList, int sourceIdentifier)
        {
            // добавляем выбранные связи
            var nodeIds = from link in objectList.OfType<NetworkNodesLinkDto>()
                          select link.NetworkNodeId == sourceIdentifier ? link.LinkedNetworkNodeId : link.NetworkNodeId;

            return nodeIds.ToList();
        }

        /// <summary>
        /// Метод возвращает список подразделений
        /// </summary>
        /// <param name="ids">Идентификаторы подразделений</param>
        /// <returns>Список подразделений</returns>
        private IEnumerable<NetworkObjectDto> GetObjects(int[] ids)
        {
            // запрос на выборку
            var query = new QueryObject(
                DomainModel.User | DomainModel.NetworkNode | DomainModel.Division | DomainModel.NetworkGroup, false);

            query.Filters.AddProperty("Id", ids, FilterOperator.In);

            var networkObjects = Service.GetEntityObjectsByQuery(query).OfType<NetworkObjectDto>();
            return networkObjects;
        }

        /// <summary>
        /// Метод возвращает список дочерних идентификаторов пользователей
        /// </summary>
        /// <param name="objectList">Список элементов</param>
        /// <param name="sourceIdentifier">Идентификатор родителя</param>
        /// <returns>Список идентификаторов пользователей</returns>
        private List<int> GetUserIdentifiers(IEnumerable objectList, int sourceIdentifier)
        {
            // связи сотрудников, которые принадлежат подразделению
            var divisionId = sourceIdentifier;
            // Users come from two sources: user-division links that belong to the source as a
            // division, and user-user links in either direction. User-user links already removed
            // (NotSet) are skipped.
            var userIds = (from link in objectList.OfType<UserDivisionLinkDto>()
                          where link.DivisionId == divisionId
                          select link.UserId)
                          .Concat(from link in objectList.OfType<UserUserLinkDto>()
                                  where link.LinkStatus != LinkStatus.NotSet
                                  select link.FirstLinkedUser == sourceIdentifier
                                             ? link.SecondLinkedUser
                                             : link.FirstLinkedUser);

            // запрос на выборку объектов из базыданных
            var query = new QueryObject(DomainModel.UserDivisionLink, false);
            query.Filters.AddProperty("Division", divisionId, FilterOperator.Equals);
            // The server count covers only user-division rows, but userIds also holds ids taken
            // from user-user links. So whenever any user-user id is present, the count comparison
            // below can differ.
            query.Filters.AddProperty("User", userIds.ToArray(), FilterOperator.In);

            // фильтрация. Возвращается только тот список id, которые точно не будут связаны.
            if (!userIds.Any() || userIds.Count() != Service.GetObjectsCountByQuery(query))
            {
                return userIds.ToList();
            }

            return new List<int>();
        }

        /// <summary>
        /// Инициализировать список сетевых объектов извлеченных из списка объектов, добавленных в виде связей к объекту в редакторе
        /// </summary>
        /// <param name="objectList">Список объектов</param>
        /// <returns>Список сетевых объектов</returns>
        private List<NetworkObjectDto> InitializeNetworkObjectsList(IEnumerable objectList)
        {
            // Link records that are themselves NetworkObjectDto are left out, so that only real
            // network objects are passed on. Their ends are resolved separately by the identifier
            // methods.
            var domainsForDeleching = new[] { DomainModel.NetworkGroupNodeLink, DomainModel.UserDivisionLink, DomainModel.UsersLink };

            var networkObjectsList = new List<NetworkObjectDto>();
            networkObjectsList.AddRange(objectList.OfType<NetworkObjectDto>().Where(networkObjectDto => !domainsForDeleching.Contains(networkObjectDto.DomainType)));
            return networkObjectsList;
        }

        /// <summary>
        /// Метод проверки необходимости отображения предупреждения при добавлении несуществующей связи
        /// </summary>
        /// <param name="linkQuery">Запрос который должен найти только одну связь с объектом для которого добавляется связь</param>
        /// <param name="targetDomainType">Тип домейна объекта добавления связи</param>
        /// <returns>true - если оно необходимо</returns>
        private bool ShouldShowWarningMessage(QueryLinkObject linkQuery, DomainModel targetDomainType)
        {
            var targetObjectsTypesCountQuery = new QueryObject(targetDomainType, false);
            // A warning is raised when no object of the target type exists at all, or when the
            // link query finds nothing. On either path WarningDescription is overwritten,
            // replacing any text set in a constructor.
            if (!ExistObjectsByQuery(targetObjectsTypesCountQuery) || !ExistObjectsByQuery(linkQuery))
            {
                WarningDescription = GetWarningDescription(targetDomainType);
                return true;
            }

            return false;
        }
    }
}
