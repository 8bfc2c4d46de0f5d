using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.License;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.NetworkStatistic;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Lantevan.WinNcc.Communication.Server.NetworkStatistic
{
    /// <summary>
    /// Построитель отчета о структуре сети.
    /// </summary>
    public sealed class NetworkStructureReportBuilder
    {
        /// <summary>
        /// Репозиторий хранилища данных.
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Список координаторов собственной сети.
        /// </summary>
        private Dictionary<int, NetworkNodeInfo> coordinators;

        /// <summary>
        /// Список групп собственной сети.
        /// </summary>
        private Dictionary<int, DivisionInfo> divisions;

        /// <summary>
        /// Список оконечных абонентских пунктов.
        /// </summary>
        private Dictionary<int, NetworkNodeInfo> endpoints;

        /// <summary>
        /// Собственная сеть.
        /// </summary>
        private Network ownNetwork;

        /// <summary>
        /// Список пользователей собственной сети.
        /// </summary>
        private Dictionary<int, UserInfo> users;

        /// <summary>
        /// Список рабочих мест собственной сети.
        /// </summary>
        private Dictionary<int, NetworkNodeInfo> workstations;

        /// <summary>
        /// Список групп отсортированный по имени.
        /// </summary>
        private readonly SortedList<string, DivisionInfo> sortedDivisions = new SortedList<string, DivisionInfo>();

        /// <summary>
        /// Список сетевых узлов отсортированный по имени.
        /// </summary>
        private readonly SortedList<string, NetworkNodeInfo> sortedNodes = new SortedList<string, NetworkNodeInfo>();

        /// <summary>
        /// Список пользователей отсортированный по имени.
        /// </summary>
        private readonly SortedList<string, UserInfo> sortedUsers = new SortedList<string, UserInfo>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkStructureReportBuilder"/>.
        /// </summary>
        /// <param name="repository">Репозиторий хранилища данных.</param>
        public NetworkStructureReportBuilder(IEntityRepository repository)
        {
            this.repository = repository;
        }

        /// <summary>
        /// Формирует отчет о структуре сети.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        public void Build(XmlWriter writer)
        {
            // The report depends on state loaded once per instance; the sorted lists are never
            // cleared, so a second Build on the same instance re-adds every name and throws
            // ArgumentException on the first duplicate key.
            BuildRoot(writer);
        }

        /// <summary>
        /// Добавляет применяемые роли.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddAppliedTasks(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            // Each role becomes a self-contained "role" element with the code as four upper-case
            // hex digits, e.g. code 26 gives "001A".
            foreach (AppliedTaskInfo appliedTask in repository.GetNodeAppliedTasksForStatistic(networkNode))
            {
                string name = AppliedTaskHelper.GetNameByCode((AppliedTaskNumber)appliedTask.Code);
                
                Lantevan.WinNcc.Contracts.License.Sections.LicenseObjectAttributes licenseAttributes = appliedTask.GetLicenseObjectAttributes();

                // The license summary is appended in brackets only when the license attributes are
                // not empty, so a role without them shows its plain name.
                XElement element = new XElement(
                    "role",
                    new XAttribute("id", appliedTask.Code.ToString("X4")),
                    new XAttribute("name", name + (licenseAttributes.IsEmpty() ? string.Empty : string.Format(" ({0})", licenseAttributes.GetSummary()))));

                element.WriteTo(writer);
            }
        }

        /// <summary>
        /// Добавляет группу пользователей.
        /// </summary>
        /// <param name="element">XML-элемент в который добавляется группа.</param>
        /// <param name="division">Группа.</param>
        /// <param name="user">Пользователь.</param>
        private void AddDivision(XElement element, DivisionInfo division, UserInfo user)
        {
            // The group is attached to the user element before its links are added, so the links
            // end up nested inside "usergroup".
            XElement usergroup = new XElement("usergroup", new XAttribute("name", division.Name), new XAttribute("id", division.GetViPNetIdentifier()));
            element.Add(usergroup);
            AddDivisionLinks(usergroup, division, user);
        }

        /// <summary>
        /// Добавляет связи группы пользователей.
        /// </summary>
        /// <param name="element">XML-элемент в который добавляются связи группы.</param>
        /// <param name="division">Группа.</param>
        /// <param name="user">Пользователь.</param>
        private void AddDivisionLinks(XElement element, DivisionInfo division, UserInfo user)
        {
            // Links are emitted in name order because sortedUsers is keyed by name; the user being
            // described is left out so a user never links to itself.
            foreach (UserInfo pu in sortedUsers.Values)
            {
                if (division.LinkedUserIds.Contains(pu.Id) && (pu.Id != user.Id))
                {
                    XElement userLink = new XElement(
                        "userlink",
                        new XAttribute("id", pu.GetViPNetIdentifier()),
                        new XAttribute("name", pu.Name));

                    element.Add(userLink);
                }
            }
        }

        /// <summary>
        /// Добавляет доменные имена сетевого узла.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddDnsNames(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            foreach (DnsNameInfo dnsName in repository.GetNodeDnsNamesForStatistic(networkNode))
            {
                XElement element = new XElement(
                    "dns",
                    new XAttribute("name", dnsName.Value));

                element.WriteTo(writer);
            }
        }

        /// <summary>
        /// Добавляет IP -адреса сетевого узла.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddIpAddresses(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            foreach (OwnIpAddressInfo ownIpAddress in repository.GetNodeIpAddressesForStatistic(networkNode))
            {
                XElement element = new XElement(
                    "address",
                    new XAttribute("ip", ownIpAddress.Value));

                element.WriteTo(writer);
            }
        }

        /// <summary>
        /// Добавляет привязанные группы пользователей.
        /// </summary>
        /// <param name="element">XML-элемент в который добавляются группы.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="repository">Репозиторий хранилища данных.</param>
        private void AddLinkedDivisions(XElement element, UserInfo user, IEntityRepository repository)
        {
            // Ids absent from the loaded divisions are dropped rather than failing; ToDictionary
            // by name throws if two linked groups share a name.
            Dictionary<string, DivisionInfo> loadedDivisionNames = repository.GetLinkedDivisionIdsForStatistic(user)
                .Where(x => divisions.ContainsKey(x)).Select(x => divisions[x]).ToDictionary(x => x.Name);

            // Walking sortedDivisions instead of the loaded set makes the output ordered by group
            // name.
            foreach (DivisionInfo division in sortedDivisions.Values)
            {
                if (loadedDivisionNames.ContainsKey(division.Name))
                {
                    XElement divisionLink = new XElement(
                        "usergrouplink",
                        new XAttribute("id", division.GetViPNetIdentifier()),
                        new XAttribute("name", division.Name));

                    element.Add(divisionLink);
                }
            }
        }

        /// <summary>
        /// Добавляет привязанные сетевые узлы.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddLinkedNodes(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            // Linked ids that match no coordinator, workstation or endpoint are skipped; two
            // linked nodes with one name make ToDictionary throw.
            var loadedNetworkNodeNames = repository.GetLinkedNodeIdsForStatistic(networkNode)
                .Select(x => FindNode(x)).Where(x => x != null).ToDictionary(x => x.Name);

            // Iterating the name-sorted list keeps node links in name order regardless of the
            // order the repository returns them.
            foreach (NetworkNodeInfo pn in sortedNodes.Values)
            {
                if (loadedNetworkNodeNames.ContainsKey(pn.Name))
                {
                    XElement nodeLink = new XElement(
                        "nodelink",
                        new XAttribute("id", pn.GetViPNetIdentifier()),
                        new XAttribute("name", pn.Name));

                    nodeLink.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Добавляет привязанных пользователей.
        /// </summary>
        /// <param name="element">XML-элемент в который добавляются пользователи.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="repository">Репозиторий хранилища данных.</param>
        private void AddLinkedUsers(XElement element, UserInfo user, IEntityRepository repository)
        {
            Dictionary<string, UserInfo> loadedUserNames = repository.GetLinkedUserIdsForStatistic(user)
                .Where(x => users.ContainsKey(x)).Select(x => users[x]).ToDictionary(x => x.Name);

            foreach (UserInfo pu in sortedUsers.Values)
            {
                if (loadedUserNames.ContainsKey(pu.Name))
                {
                    XElement userLink = new XElement(
                        "userlink",
                        new XAttribute("id", pu.GetViPNetIdentifier()),
                        new XAttribute("name", pu.Name));

                    element.Add(userLink);
                }
            }
        }

        /// <summary>
        /// Добавляет группы сетевого узла.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddNetworkGroups(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            List<NetworkGroupInfo> networkGroups = repository.GetNodeNetworkGroupsForStatistic(networkNode);

            foreach (NetworkGroupInfo networkGroup in networkGroups)
            {
                XElement element = new XElement(
                    "nodegroup",
                    new XAttribute("name", networkGroup.Name));

                element.WriteTo(writer);
            }
        }

        /// <summary>
        /// Добавляет узлы апписанные на координаторе.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddNodesOnCoordinator(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            // Only coordinators list their nodes; a key administration centre also gets the
            // "coordinator" tag but no nested nodes here.
            if (networkNode.DomainModel == DomainModel.Coordinator)
            {
                List<int> workstationIds = repository.GetWorkstationIdsOnCoordinatorForStatistic(networkNode);

                foreach (int workstationId in workstationIds)
                {
                    // Throws KeyNotFoundException if the repository returns a workstation id that
                    // LoadAllWorkstations did not load.
                    AddXmlNodeForNetworkNode(writer, workstations[workstationId]);
                }

                List<int> endpointIds = repository.GetEndpointIdsOnCoordinatorForStatistic(networkNode);

                foreach (int endpointId in endpointIds)
                {
                    AddXmlNodeForNetworkNode(writer, endpoints[endpointId]);
                }
            }
        }

        /// <summary>
        /// Добавляет туннели.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddTunnels(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            // Nodes that do not allow tunnels get no "tunnel" elements even if tunnel ranges are
            // stored for them.
            if (networkNode.AllowTunnels())
            {
                foreach (TunnelIpRangeInfo tunnelIpRange in repository.GetNodeTunnelsForStatistic(networkNode))
                {
                    XElement element = new XElement(
                        "tunnel",
                        new XAttribute("ip", tunnelIpRange.ToString()));

                    element.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Добавляет информацию о пользователе.
        /// </summary>
        /// <param name="element">XML-элемент в который добавляется информация о пользователе.</param>
        /// <param name="user">Пользователь.</param>
        /// <param name="repository">Репозиторий хранилища данных.</param>
        private void AddUser(XElement element, UserInfo user, IEntityRepository repository)
        {
            List<int> userDivisionIds = repository.GetDivisionIdsOfUserForStatistic(user);

            foreach (int divisionId in userDivisionIds)
            {
                // Every group id of the user must be among the loaded divisions, otherwise the
                // indexer throws.
                AddDivision(element, divisions[divisionId], user);
            }

            AddLinkedUsers(element, user, repository);
            AddLinkedDivisions(element, user, repository);
        }

        /// <summary>
        /// Добавляет зарегистрированных пользователей.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddUsers(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            List<int> registeredUserIds = repository.GetRegisteredUserIdsForStatistic(networkNode);

            foreach (int registeredUserId in registeredUserIds)
            {
                // Every registered user id must be among the loaded users, otherwise the indexer
                // throws.
                UserInfo registeredUser = users[registeredUserId];

                XElement element = new XElement(
                    "user",
                    new XAttribute("id", registeredUser.GetViPNetIdentifier()),
                    new XAttribute("name", registeredUser.Name));

                // The element is filled completely in memory first, then written in one piece
                // inside the open node element.
                AddUser(element, registeredUser, repository);
                element.WriteTo(writer);
            }
        }

        /// <summary>
        /// Добавляет информацию о сетевом узле.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        /// <param name="networkNode">Сетевой узел.</param>
        private void AddXmlNodeForNetworkNode(XmlWriter writer, NetworkNodeInfo networkNode)
        {
            // Resolve the tag before writing anything so an unsupported node type throws before a
            // half-written start element.
            string nodeTypeTag = GetNodeTypeTag(networkNode);

            // Attributes must be written right after WriteStartElement, before any child element,
            // or XmlWriter rejects them.
            writer.WriteStartElement(nodeTypeTag);
            writer.WriteAttributeString("id", networkNode.GetViPNetIdentifier());
            writer.WriteAttributeString("name", networkNode.Name);
            AddAppliedTasks(writer, networkNode);
            AddNetworkGroups(writer, networkNode);
            AddUsers(writer, networkNode);
            AddIpAddresses(writer, networkNode);
            AddDnsNames(writer, networkNode);
            AddTunnels(writer, networkNode);
            // Nested client nodes come after the coordinator's own data and before its links, so
            // each client element sits inside its coordinator.
            AddNodesOnCoordinator(writer, networkNode);

            AddLinkedNodes(writer, networkNode);

            writer.WriteEndElement();
        }

        /// <summary>
        /// Формирует корневой элемент отчета.
        /// </summary>
        /// <param name="writer">Объект для записи отчета.</param>
        private void BuildRoot(XmlWriter writer)
        {
            // All lookups must be loaded before writing, since every Add method reads these
            // dictionaries; users precede divisions only by order, both are needed before any node
            // is written.
            LoadOwnNetwork();
            LoadAllCoordinators();
            LoadAllWorkstations();
            LoadAllEndpoints();
            LoadAllUsers();
            LoadAllDivisions();

            writer.WriteStartElement("report");
            writer.WriteAttributeString("network", ownNetwork.Number.ToString());

            // Only coordinators are top-level elements; workstations and endpoints appear nested
            // under the coordinator that lists them.
            foreach (NetworkNodeInfo coordinator in coordinators.Values)
            {
                AddXmlNodeForNetworkNode(writer, coordinator);
            }

            writer.WriteEndElement();
        }

        /// <summary>
        /// Выполняет поиск сетевого узла по идентификатору.
        /// </summary>
        /// <param name="nodeId">Идентификатор узла.</param>
        /// <returns>Найденный сетевой узел.</returns>
        private NetworkNodeInfo FindNode(int nodeId)
        {
            // Lookup order is coordinators, workstations, endpoints; an id present in several sets
            // resolves to the first. Returns null when none has it.
            if (coordinators.ContainsKey(nodeId))
            {
                return coordinators[nodeId];
            }

            if (workstations.ContainsKey(nodeId))
            {
                return workstations[nodeId];
            }

            if (endpoints.ContainsKey(nodeId))
            {
                return endpoints[nodeId];
            }

            return null;
        }

        /// <summary>
        /// Возвращает название тэга в зависимости от типа узла.
        /// </summary>
        /// <param name="networkNode">Сетевой узел.</param>
        /// <returns>Название тэга.</returns>
        private string GetNodeTypeTag(NetworkNodeInfo networkNode)
        {
            switch (networkNode.DomainModel)
            {
                case DomainModel.Coordinator:
                case DomainModel.Endpoint:
                    return "coordinator";
                case DomainModel.Workstation:
                    return "client";
                default:
                    // Endpoints and other node types have no tag here, so writing such a node
                    // aborts the whole report.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Загружает координаторы собственной сети.
        /// </summary>
        private void LoadAllCoordinators()
        {
            coordinators = repository.GetAllCoordinatorsInOwnNetworkForStatistic().ToDictionary(x => x.Id);

            // Заполняем сортированный список сет.узлов
            foreach (NetworkNodeInfo pn in coordinators.Values)
            {
                // Node names share one sorted list across coordinators, workstations and
                // endpoints, so a name repeated in any of them throws ArgumentException.
                sortedNodes.Add(pn.Name, pn);
            }
        }

        /// <summary>
        /// Загружает список груп собственной сети.
        /// </summary>
        private void LoadAllDivisions()
        {
            divisions = repository.GetAllDivisionsInOwnNetworkForStatistic().ToDictionary(x => x.Id);

            // Заполняем сортированный список групп
            foreach (DivisionInfo pu in divisions.Values)
            {
                // Group names must be unique in the own network, otherwise Add throws.
                sortedDivisions.Add(pu.Name, pu);
            }
        }

        /// <summary>
        /// Загружает оконечные абонентские пункты.
        /// </summary>
        private void LoadAllEndpoints()
        {
            endpoints = repository.GetAllEndpointsInOwnNetworkForStatistic().ToDictionary(x => x.Id);

            // Заполняем сортированный список сет.узлов
            foreach (NetworkNodeInfo pn in endpoints.Values)
            {
                sortedNodes.Add(pn.Name, pn);
            }
        }

        /// <summary>
        /// Загружает пользователей собственной сети.
        /// </summary>
        private void LoadAllUsers()
        {
            users = repository.GetAllUsersInOwnNetworkForStatistic().ToDictionary(x => x.Id);

            // Заполняем сортированный список пользователей
            foreach (UserInfo pu in users.Values)
            {
                // User names must be unique in the own network, otherwise Add throws.
                sortedUsers.Add(pu.Name, pu);
            }
        }

        /// <summary>
        /// Загружает рабочие места собственной сети.
        /// </summary>
        private void LoadAllWorkstations()
        {
            workstations = repository.GetAllWorkstationsInOwnNetworkForStatistic().ToDictionary(x => x.Id);

            // Заполняем сортированный список сет.узлов
            foreach (NetworkNodeInfo pn in workstations.Values)
            {
                sortedNodes.Add(pn.Name, pn);
            }
        }

        /// <summary>
        /// Загружает собственную сеть.
        /// </summary>
        private void LoadOwnNetwork()
        {
            ownNetwork = repository.GetOwnNetwork();
        }
    }
}
