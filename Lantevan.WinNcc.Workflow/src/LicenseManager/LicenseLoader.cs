using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.QueryObjects;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Factories;
using Unity;
using Lantevan.WinNcc.ServiceLocation;

namespace Lantevan.WinNcc.Workflow.LicenseManager
{
    /// <summary>
    /// Класс загрузки лицензии в базу данных центра мониторинга
    /// </summary>
    public class LicenseLoader : IDisposable
    {
        /// <summary>
        /// Фабрика сетей
        /// </summary>
        private readonly NetworkFactory networkFactory;

        /// <summary>
        /// Репозиторий сущностей
        /// </summary>
        private readonly IEntityRepository repository;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="repository">Репозиторий сущностей</param>
        /// <param name="networkFactory">Фабрика сетей</param>
        [InjectionConstructor]
        public LicenseLoader(IEntityRepository repository, NetworkFactory networkFactory)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }
            if (networkFactory == null)
            {
                throw new ArgumentNullException("networkFactory");
            }

            this.repository = repository;
            this.networkFactory = networkFactory;
        }

        /// <summary>
        /// Создает несуществующие обнаруженные по лицензии задачи, сохраняет их и возвращает в списке
        /// </summary>
        /// <param name="licenseContainer">Контейнер лицензий</param>
        /// <param name="newLicense">Новая лицензия</param>
        /// <returns>Список вновь созданных ПЗ</returns>
        public List<AppliedTask> CreateNonExistingAppliedTasks(ILicenseContainer licenseContainer, LicenseInfo newLicense)
        {
            var createdTasks = new List<AppliedTask>();
            var appliedTaskFactory = new AppliedTaskFactory(repository, licenseContainer);
            var allTasks = repository.GetAll<AppliedTask>();

            foreach (var licenseProperty in newLicense.ApplicationTaskRegistration.GetAllProperties())
            {
                // A task counts as existing only if both its code and its license object
                // attributes match. A task with the same role but different attributes is
                // therefore treated as missing.
                bool taskNotExist = !allTasks.Any(x => x.Code == licenseProperty.Role && x.GetLicenseObjectAttributes() == licenseProperty.LicenseObjectAttributes);
                // Roles without parameters registered in AppliedTaskHelper are skipped, so no task
                // is created for them.
                if (taskNotExist && AppliedTaskHelper.RoleParametersExists(licenseProperty.Role.Value))
                {
                    var newTask = appliedTaskFactory.Create(licenseProperty.Role.Value, licenseProperty.LicenseObjectAttributes);
                    createdTasks.Add(newTask);
                }
            }

            return createdTasks;
        }

        /// <summary>
        /// Удаляет все лицензии
        /// </summary>
        public void DeleteAllLicenses()
        {
            // The set is materialized first so that entities are not deleted while the query is
            // still being enumerated.
            var licenses = repository.GetAll<License>().ToArray();
            foreach (var license in licenses)
            {
                repository.Delete(license);
            }

            repository.Save();
        }

        /// <summary>
        /// Очистка ресурсов
        /// </summary>
        public void Dispose()
        {
            if (repository != null)
            {
                repository.Dispose();
            }
        }

        /// <summary>
        /// Обновляет лицензионный пакет
        /// </summary>
        /// <param name="newLicense">Новая лицензия</param>
        public void UpdateLicense(LicenseInfo newLicense)
        {
            // The container is resolved on every call, so the pool seen here is whatever the
            // container holds at that moment.
            ILicenseContainer licenseContainer = ServiceLocator.Current.Resolve<ILicenseContainer>();
            LicensePool licensePool = licenseContainer.LicensePool;

            LicenseUpdateContext updateContext = new LicenseUpdateContext(licensePool.OwnLicense, newLicense);

            // Both values are taken before LoadNewLicense replaces the pool contents. Afterwards
            // they would describe the new license, and nothing would count as removed.
            LicenseInfo[] oldLicenses = licensePool.AllLicenses.ToArray();
            IEnumerable<LicenseProperty> removedRoles = licensePool.GetRemovedRoles(updateContext.NewLicense);

            // Загружаем новую лицензию
            licensePool.LoadNewLicense(updateContext.NewLicense);

            // Обновляем задачи и создаваемые для контроллера ПЗ
            updateContext.OldAppliedTasks = repository.GetAll<AppliedTask>();
            // This runs before creation. Tasks whose license object id already matches are updated
            // in place, and their old and new attributes are recorded for the dictionary reset
            // check.
            UpdateExistingAppliedTasks(updateContext);

            CreateNonExistingAppliedTasks(licenseContainer, updateContext.NewLicense);

            // Обновляем свою сеть и, если нужно, подчиненные
            Network parentNetworkForDependentNetwork = GetParentNetworkForDependentNetwork(licensePool.OwnLicense);
            // The own network must exist before dependent networks are built, because it is passed
            // to them as their parent.
            Network ownNetwork = UpdateOwnNetworkData(licensePool.OwnLicense, parentNetworkForDependentNetwork, updateContext);
            // Dependent networks and the general license are written only when the own license is
            // the main one and the hierarchy is enabled. In every other case those records are
            // left as they are.
            if (licensePool.IsOwnLicenseMain)
            {
                if (licensePool.IsMainHierarchical)
                {
                    UpdateGeneralLicense(licensePool.GeneralLicense);
                    BuildDependentNetworks(licensePool.DependantLicenses, ownNetwork);
                }
            }

            // This compares the network numbers from before LoadNewLicense with those after it.
            // Deletions are persisted by the Save that follows.
            DeleteAllUnusedNetworks(oldLicenses, licensePool.AllLicenses.ToArray());

            // Pending network, task and license changes are saved before the template containers
            // are rewritten. ClearTemplateContainersForRoles then saves on its own.
            repository.Save();

            // Необходимо очистить контейнер, т.к. лицензия может содержать изменения ПЗ.
            // Алгоритм отработает, т.к. перед добавлением ПЗ в контейнер проверяется, задана ли она лицензией или нет.
            ClearTemplateContainersForRoles(removedRoles);

            // Обновляем лицензию
            licenseContainer.Refresh();

            // Обновляем лицензионную статистику
            repository.UpdatePolicyManagerUsage(licenseContainer.LicenseInfo);

            // This save persists the usage statistics written after the container refresh.
            repository.Save();
        }

        /// <summary>
        /// Построение подчиненных центров мониторинга
        /// </summary>
        /// <param name="dependantLicenses">Список лицензий на подчиненные центры мониторинга</param>
        /// <param name="mainNetwork">Головной центр мониторинга</param>
        private void BuildDependentNetworks(List<LicenseInfo> dependantLicenses, Network mainNetwork)
        {
            // Each dependent license maps to one network, looked up by its network number.
            // Existing networks are reused, so running this again does not create duplicates.
            foreach (LicenseInfo licenseInfo in dependantLicenses)
            {
                int networkNumber = licenseInfo.NetworkInformation.NetworkNumber;
                Network dependentNetwork = repository.GetNetworkByNumber(networkNumber);

                if (dependentNetwork == null)
                {
                    dependentNetwork = networkFactory.CreateDependentNetwork(networkNumber, mainNetwork, licenseInfo, repository);
                    repository.Save(dependentNetwork);
                }

                // т.к. Network.Parent не хранится в базе, а вычисляется на основе подчиненных лицензий, устанавливать его нужно обязательно явно
                dependentNetwork.SetParent(mainNetwork);

                // A network loaded from the database may have no license row yet. The factory
                // creates one; otherwise the content is overwritten with the new license.
                if (dependentNetwork.License == null)
                {
                    var licenseFactory = new LicenseFactory();
                    licenseFactory.Create(dependentNetwork, licenseInfo);
                }
                else
                {
                    dependentNetwork.License.Content = licenseInfo;
                }
            }
        }

        /// <summary>
        /// Производит изменение статуса всех подчиненных узлов сети "Готов к отправке" на
        /// "Не готов к отправке"
        /// </summary>
        /// <param name="network">Сеть</param>
        /// <param name="context">Контекст обновления лицензии</param>
        private void ChangeNodeStatusToNotReadyToSend(Network network, LicenseUpdateContext context)
        {
            // When a global license parameter changed, every node of the network is flagged,
            // whatever tasks it runs.
            if (context.ShouldResetAllDictionaries)
            {
                // Про старым правилам изменяем статус всех узлов на "Не готов", кроме из состояния "Основной"
                var query = new QueryObject(DomainModel.NetworkNode, false, false);
                query.Filters["Network.Id"] = network.Id;

                foreach (var node in repository.GetEntityObjectsByQuery<NetworkNode>(query))
                {
                    node.RequiresDictionaryUpdate();
                }

                return;
            }

            // иначе только для тех, которые изменились
            var changedTasks = context.GetAppliedTasksRequiredDictionaryReset();

            // Only nodes registered for the changed tasks are flagged. If no task changed, the
            // query gets an empty id list and no node is flagged.
            var changedTasksIds = changedTasks.Select(x => x.Id).ToList();
            var registrations = repository.GetAppliedTaskRegistrations(network.Id, changedTasksIds);

            // Distinct makes sure a node with several matching registrations is flagged only once.
            var changedNodes = registrations.Select(x => x.NetworkNode).Distinct();

            // Изменяем статус регистраций выполнения ПЗ
            foreach (var networkNode in changedNodes)
            {
                networkNode.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Удаляет ПЗ, не разрешенные лицензией, из контейнеров для ПЗ
        /// </summary>
        /// <param name="removedRoles">ПЗ, не разрешенные в новой лицензии</param>
        private void ClearTemplateContainersForRoles(IEnumerable<LicenseProperty> removedRoles)
        {
            var containers = repository.GetAll<TemplateContainer>();
            var appliedTasks = repository.GetAppropriateAppliedTasks(removedRoles);

            foreach (var templateContainer in containers)
            {
                var template = templateContainer.GetTemplate();
                var rolesSection = (Contracts.Templates.RolesSection)template.GetSection(Contracts.Templates.TemplateSectionType.Roles);
                // Templates without a role section are left untouched and are not written back.
                if (rolesSection != null)
                {
                    foreach (var appliedTask in appliedTasks)
                    {
                        rolesSection.RemoveRole(appliedTask.Id);
                    }

                    // The template is modified as a detached object, so it has to be written back
                    // for the removed roles to persist.
                    templateContainer.SetTemplate(template);
                }
            }

            repository.Save();
        }

        /// <summary>
        /// Создает новую сеть по заданным параметрам
        /// </summary>
        /// <param name="networkNumber">Номер сети</param>
        /// <param name="networkName">Имя сети</param>
        /// <returns>Новая сеть</returns>
        private Network CreateOwnNetwork(int networkNumber, string networkName)
        {
            // The group factory gets its own new LicenseContainer instance, not the one resolved
            // in UpdateLicense.
            var groupFactory = new NetworkGroupFactory(repository, new LicenseContainer());
            var network = networkFactory.CreateOwnNetwork(networkNumber, networkName, groupFactory, repository);
            // Saved immediately so later lookups by number in the same run find this network.
            repository.Save(network);
            return network;
        }

        /// <summary>
        /// Удаляает неиспользуемые сети, устаревшие согласно новой лицензии
        /// </summary>
        /// <param name="oldLicenses">Старые лицензии</param>
        /// <param name="newLicenses">Новые лицензии</param>
        private void DeleteAllUnusedNetworks(LicenseInfo[] oldLicenses, LicenseInfo[] newLicenses)
        {
            // The main network number of the first license is added to each set, so the main
            // network is compared as well. Example: old numbers {5, 7} with main 1 give {5, 7, 1}.
            // New {5} with main 1 gives {5, 1}. Only network 7 is unused.
            var oldNetworkNumbers = oldLicenses.Select(x => x.NetworkInformation.NetworkNumber).ToList();
            if (oldLicenses.Any())
            {
                oldNetworkNumbers.Add(oldLicenses[0].NetworkInformation.MainNetworkNumber);
            }

            var newNetworkNumbers = newLicenses.Select(x => x.NetworkInformation.NetworkNumber).ToList();
            if (newLicenses.Any())
            {
                newNetworkNumbers.Add(newLicenses[0].NetworkInformation.MainNetworkNumber);
            }

            var unusedNetworks = oldNetworkNumbers.Except(newNetworkNumbers).ToArray();
            // Networks with an own gate coordinator are never deleted here, even when their number
            // is unused.
            var networks = repository.GetAll<Network>().Where(
                i => i.OwnGateCoordinator == null && unusedNetworks.Contains(i.Number)).ToArray();

            foreach (var network in networks)
            {
                repository.Delete(network);
            }
        }

        /// <summary>
        /// Ищет ПЗ по номеру задачи, к которой оно привязано согласно лицензии
        /// </summary>
        /// <param name="allTasks">Все ПЗ</param>
        /// <param name="licenseProperty">Свойство привязки к номеру задачи</param>
        /// <returns>Найденное ПЗ</returns>
        private AppliedTask FindAppliedTaskByLicenseObjectId(List<AppliedTask> allTasks, LicenseProperty licenseProperty)
        {
            // Without a license object id no task is matched, so such properties are never applied
            // to existing tasks.
            if (String.IsNullOrEmpty(licenseProperty.LicenseObjectAttributes.LicenseObjectId))
            {
                return null;
            }

            // Свойства LicenseObjectAttributes в ПЗ и из лицензии должны совпасть.
            // В IL-коде это свойство в обеих сущностях корректно уже записано, однако EF выбрасывает исключение при активации ленивого свойства
            // (нельзя смешивать атрибуты в одной записи, т.к. записываются ID внешнего ключа и ID пользователей в одно свойство).
            return allTasks.SingleOrDefault(x => x.Code == licenseProperty.Role && x.LicenseObjectId == licenseProperty.LicenseObjectAttributes.LicenseObjectId);
        }

        /// <summary>
        /// По лицензии получает родительский центр мониторинга.
        /// Если узел еще не создан, то создает и сохраняет.
        /// </summary>
        /// <param name="licenseInfo">Актуальная лицензия</param>
        /// <returns>Родительский центр мониторинга</returns>
        private Network GetParentNetworkForDependentNetwork(LicenseInfo licenseInfo)
        {
            // Simple and non-dependant licenses have no parent, so the own network gets a null
            // parent.
            if (licenseInfo.IsSimple() || !licenseInfo.IsDependant())
            {
                return null;
            }

            int mainNetworkNumber = licenseInfo.NetworkInformation.MainNetworkNumber;
            var parentNetwork = repository.GetNetworkByNumber(mainNetworkNumber);
            if (parentNetwork == null)
            {
                // A missing main network is created as a trusted network in convergence mode and
                // saved at once, so it has an id before it is used as a parent.
                parentNetwork = networkFactory.CreateTrustedNetwork(mainNetworkNumber, repository, isUnique: false);
                repository.Save(parentNetwork);
            }

            return parentNetwork;
        }

        /// <summary>
        /// Обновляет данные ПЗ
        /// </summary>
        /// <param name="appliedTask">ПЗ</param>
        /// <param name="licenseProperty">Данные лицензии для ПЗ</param>
        private void UpdateAppliedTask(AppliedTask appliedTask, LicenseProperty licenseProperty)
        {
            appliedTask.ActivationDate = licenseProperty.LicenseObjectAttributes.ActivationDate;
            appliedTask.ExpirationDate = licenseProperty.LicenseObjectAttributes.ExpirationDate;
            appliedTask.MaxVersion = licenseProperty.LicenseObjectAttributes.MaxVersion;
        }

        /// <summary>
        /// Обновляет существующие ПЗ, найденные по лицензии
        /// </summary>
        /// <param name="updateContext">Контекст обновления</param>
        private void UpdateExistingAppliedTasks(LicenseUpdateContext updateContext)
        {
            foreach (var licenseProperty in updateContext.NewLicense.ApplicationTaskRegistration.GetAllProperties())
            {
                var appliedTask = FindAppliedTaskByLicenseObjectId(updateContext.OldAppliedTasks, licenseProperty);
                if (appliedTask != null)
                {
                    // The old attributes are captured before UpdateAppliedTask overwrites the
                    // dates and version. The dictionary reset check depends on this snapshot.
                    var updatedAppliedTask = new UpdatedAppliedTask(appliedTask, appliedTask.GetLicenseObjectAttributes(),
                                                                    licenseProperty.LicenseObjectAttributes);
                    // Dictionary.Add throws if the license yields the same task twice.
                    updateContext.UpdatedAppliedTasks.Add(appliedTask.Id, updatedAppliedTask);

                    UpdateAppliedTask(appliedTask, licenseProperty);
                }
            }
        }

        /// <summary>
        /// Обновляет общую лицензию в базе
        /// </summary>
        /// <param name="generalLicense">Общая лицензия</param>
        private void UpdateGeneralLicense(LicenseInfo generalLicense)
        {
            var generalLicenseEntity = repository.GetGeneralLicense();
            if (generalLicenseEntity == null)
            {
                // A general license is not bound to any network, hence the null owner.
                generalLicenseEntity = new License(null);
            }

            generalLicenseEntity.Content = generalLicense;

            repository.Save(generalLicenseEntity);
        }

        /// <summary>
        /// В базе создает или обновляет свой центр мониторинга
        /// </summary>
        /// <param name="ownLicense">Настоящая лицензия</param>
        /// <param name="parent">Головной центр мониторинга (если данный центр мониторинга является ведомым)</param>
        /// <param name="context">Контекст обновления лицензии</param>
        private Network UpdateOwnNetworkData(LicenseInfo ownLicense, Network parent, LicenseUpdateContext context)
        {
            int ownNetworkNumber = ownLicense.NetworkInformation.NetworkNumber;
            string networkName = ownLicense.NetworkInformation.LicenseOwnerName;

            Network ownNetwork = repository.GetNetworkByNumber(ownNetworkNumber);

            // Обновлять данные своей сети производим только, если сети еще не существует
            if (ownNetwork == null)
            {
                // A newly created network has no nodes yet, so there is nothing to flag for a
                // dictionary update.
                ownNetwork = CreateOwnNetwork(ownNetworkNumber, networkName);
            }
            else
            {
                ChangeNodeStatusToNotReadyToSend(ownNetwork, context);

                // An empty owner name in the license keeps the current name. Related objects are
                // not renamed.
                if (!String.IsNullOrEmpty(networkName) && ownNetwork.Name != networkName)
                {
                    ownNetwork.SetName(networkName, repository);
                }
            }

            // The parent is not stored, so it is set again on every load. A null parent is
            // assigned when the license gives none.
            if (ownNetwork.Parent == null || ownNetwork.Parent != parent)
            {
                ownNetwork.SetParent(parent);
            }

            if (ownNetwork.License == null)
            {
                var license = new License(ownNetwork) { Content = ownLicense };
                repository.Save(license);
            }
            else
            {
                ownNetwork.License.Content = ownLicense;
            }

            return ownNetwork;
        }
    }
}
