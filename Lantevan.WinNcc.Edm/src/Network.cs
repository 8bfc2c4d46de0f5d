namespace Lantevan.WinNcc.Edm
{
    using Exceptions;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.DataContracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Edm.Entities.Interfaces;
    using Lantevan.WinNcc.Edm.EventDataManagement;
    using Lantevan.WinNcc.Edm.Properties;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Сеть.
    /// </summary>
    public class Network : DomainObject<Network>, INamedEntity2, INccEntity2
    {
        /// <summary>
        /// Идентификатор коллективов.
        /// </summary>
        public const int DefaultCollectiveTypeIdentifier = 12;

        /// <summary>
        /// Идентификатор объектов сети.
        /// </summary>
        public const int DefaultNetworkObjectIdentifier = 10;

        /// <summary>
        /// Идентификатор абонентов.
        /// </summary>
        public const int DefaultUserIdentifier = 1;

        private static readonly object collectiveLock = new object();

        private readonly IList<Network> children = new List<Network>();

        private readonly IList<NetworkObject> networkObjects = new List<NetworkObject>();

        private Import import;

        private ICollection<License> licenses;

        private Network parent;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Network"/>.
        /// </summary>
        public Network()
        {
            // A network holds at most one licence, and AddLicense enforces this; the License
            // property returns the first one or null.
            this.licenses = new List<License>();
            // The ncc task numbering starts at 1, and GetNextNetworkGroupIdentifier raises it
            // before returning it.
            this.NetworkGroupIdentifier = 1;
            this.EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Получает файлы сертификатов.
        /// </summary>
        public virtual IEnumerable<CertificateFile> CertificateFiles { get; set; }

        /// <summary>
        /// Получает или задает идентификатор последнего присвоенного коллектива.
        /// </summary>
        public virtual int? CollectiveTypeIdentifier { get; set; }

        /// <summary>
        /// Получает или задает описание.
        /// </summary>
        public virtual string Description { get; set; }

        /// <summary>
        /// Получает журнал изменений данных о сети.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Получает или задает экспорт.
        /// </summary>
        public virtual Export Export { get; set; }

        /// <summary>
        /// Получает или задает параметры шлюза.
        /// </summary>
        public virtual Gateway Gateway { get; set; }

        /// <summary>
        /// Получает или задает импорт.
        /// </summary>
        public virtual Import Import
        {
            get
            {
                return this.import;
            }

            set
            {
                // Null is refused here, so clearing the import goes only through RemoveImport.
                if (ReferenceEquals(value, null))
                {
                    throw new BusinessRuleException(Resources.NonInitializedImportCannotBeLoaded);
                }

                this.import = value;
                // The back-reference is set on every assignment, so the import always points to
                // the network that holds it.
                this.import.SetNetwork(this);
            }
        }

        /// <summary>
        /// Получает значение, указывающее, что сеть является зависимой без взаимодействия.
        /// </summary>
        public virtual bool IsDependentWithoutInteraction
        {
            get
            {
                // A dependent network with no own gateway coordinator.
                return this.Parent != null && this.OwnGateCoordinator == null;
            }
        }

        /// <summary>
        /// Получает или задает значение, указывающее, что является собственной сетью.
        /// </summary>
        public virtual bool IsOwnNetwork { get; set; }

        /// <summary>
        /// Получает значение, указывающее, что является доверенной сетью.
        /// </summary>
        public virtual bool IsTrusted
        {
            get
            {
                // Trust depends only on an own gateway coordinator being set on a network that is
                // not the own network.
                return !this.IsOwnNetwork && this.OwnGateCoordinator != null;
            }
        }

        /// <summary>
        /// Получает значение, указывающее, что <see cref="Network"/> является доверенной и зависимой.
        /// </summary>
        public virtual bool IsTrustedAndDependent
        {
            get
            {
                return this.Parent != null && this.IsTrusted;
            }
        }

        /// <summary>
        /// Получает лицензию абонентской сети.
        /// </summary>
        public virtual License License
        {
            get
            {
                return this.licenses.FirstOrDefault();
            }
        }

        /// <summary>
        /// Получает или задает максимальное значение версии ncc-задачи в сети.
        /// </summary>
        public virtual int MaxVer { get; set; }

        /// <summary>
        /// Получает или задает имя.
        /// </summary>
        public virtual string Name { get; set; }

        /// <summary>
        /// Получает текущую сквозную нумерацию ncc-задач.
        /// </summary>
        public virtual int NetworkGroupIdentifier { get; set; }

        /// <summary>
        /// Получает или задает идентификатор последнего присвоенного объекта сети.
        /// </summary>
        public virtual int? NetworkObjectIdentifier { get; set; }

        /// <summary>
        /// Получает тип сети.
        /// </summary>
        public virtual NetworkType NetworkType
        {
            get
            {
                // A parent takes precedence, so a network with both a parent and children is
                // reported as Dependent.
                if (this.Parent != null)
                {
                    return NetworkType.Dependent;
                }

                if (this.Children.Any())
                {
                    return NetworkType.Main;
                }

                return NetworkType.NonHierarchical;
            }
        }

        /// <summary>
        /// Получает или задает номер сети, который узнается в центре лицензирования.
        /// </summary>
        public virtual int Number { get; set; }

        /// <summary>
        /// Получает собственного координатора.
        /// </summary>
        public virtual Coordinator OwnGateCoordinator
        {
            get
            {
                return this.Gateway != null ? this.Gateway.OwnGateCoordinator : null;
            }
        }

        /// <summary>
        /// Получает родительскую сеть.
        /// </summary>
        public virtual Network Parent
        {
            get
            {
                return this.parent;
            }
        }

        /// <summary>
        /// Получает или задает тип используемого ПО.
        /// </summary>
        public virtual string SoftwareType { get; set; }

        /// <summary>
        /// Получает согласованного координатора.
        /// </summary>
        public virtual Coordinator TrustedGateCoordinator
        {
            get
            {
                return this.Gateway != null ? this.Gateway.TrustedGateCoordinator : null;
            }
        }

        /// <summary>
        /// Получает или задает идентификатор последнего присвоенного абонента.
        /// </summary>
        public virtual int? UserIdentifier { get; set; }

        /// <summary>
        /// Получает сети, зависимые от текущей.
        /// </summary>
        protected internal virtual IEnumerable<Network> Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// Получает объекты сети, которые принадлежат сети.
        /// </summary>
        protected internal virtual IEnumerable<NetworkObject> NetworkObjects
        {
            get
            {
                return this.networkObjects;
            }
        }

        /// <summary>
        /// Добавляет зависимую сеть.
        /// </summary>
        /// <param name="childNetwork">Сеть, зависимая от текущей.</param>
        public virtual void AddNetworkChild(Network childNetwork)
        {
            // Adding the same child twice does nothing, and no second journal entry is recorded.
            if (this.children.Contains(childNetwork))
            {
                return;
            }

            this.children.Add(childNetwork);
            // The parent field is set directly, so the child's journal records no entry; only this
            // network's journal records the attach.
            childNetwork.parent = this;
            this.EntityStateEntry.Add(this, childNetwork, AssociationType.NetworkNetwork, RelationType.ManyToOne, DomainEventType.Added);
        }

        /// <summary>
        /// Добавляет объект сети в экспорт.
        /// </summary>
        /// <param name="entityRepository">Репозиторий.</param>
        /// <param name="networkObject">Объект сети.</param>
        /// <param name="shouldAddUsersOnNode">Индикатор необходимости добавить абонентов на экспортируемый узел.</param>
        public virtual void AddToExport(IEntityRepository entityRepository, NetworkObject networkObject, bool shouldAddUsersOnNode = false)
        {
            // Objects are exported only to a network that is not the own network, and only when
            // the object belongs to the own network.
            if (this.IsOwnNetwork == false)
            {
                // An object already exported to this network, or one with no network, is skipped
                // without error, but users can still be added for a node below.
                if (!networkObject.ExportedNetworks.Contains(this) && networkObject.Network != null)
                {
                    if (networkObject.Network.IsOwnNetwork)
                    {
                        networkObject.AddExportedNetwork(this);
                        this.AddExportedObject(networkObject);
                        this.ChangeExportStatusToRequireCreating();
                    }
                    else
                    {
                        throw new BusinessRuleException(Resources.TrustedNetworkObjectCannotBeAddedToExportList);
                    }
                }
            }
            else
            {
                throw new BusinessRuleException(Resources.NetworkObjectCannotBeAddedToExportListOfOwnNetwork);
            }

            // Users are pulled in only for nodes, and only those not yet in this export; each one
            // marks the export as requiring creation.
            var networkNode = networkObject as NetworkNode;
            if (networkNode != null)
            {
                if (shouldAddUsersOnNode)
                {
                    var users = entityRepository.GetUsersAreNotInExportRegisterInNetworkNode(networkNode.Id, this.Id);

                    foreach (var networkUser in users)
                    {
                        networkUser.AddExportedNetwork(this);
                        AddExportedObject(networkUser);
                        this.ChangeExportStatusToRequireCreating();
                    }
                }
            }
        }

        /// <summary>
        /// Изменяет статус экспорта на "Требует создания".
        /// </summary>
        public virtual void ChangeExportStatusToRequireCreating()
        {
            // With no export yet, a new one is created in the required-creating state; an existing
            // export changes status only when it differs, so repeated calls record no extra
            // change.
            if (this.Export == null)
            {
                var export = new Export { ExportStatus = ExportStatus.RequireCreating, ChangeStatusDate = DateTime.Now };
                export.SetNetwork(this);
                this.Export = export;
                return;
            }

            if (this.Export.ExportStatus != ExportStatus.RequireCreating)
            {
                this.Export.SetExportStatus(ExportStatus.RequireCreating);
            }
        }

        /// <summary>Создает копию сети.</summary>
        /// <returns>Копия сети.</returns>
        public virtual object Clone()
        {
            // This is a shallow copy: the parent is shared, and the gateway, import, licences,
            // children, objects and change journal are not copied.
            var tmpNetwork = new Network
            {
                Id = this.Id,
                ChangeStamp = this.ChangeStamp,
                Name = this.Name,
                Number = this.Number,
                CollectiveTypeIdentifier = this.CollectiveTypeIdentifier,
                UserIdentifier = this.UserIdentifier,
                NetworkObjectIdentifier = this.NetworkObjectIdentifier,
                IsOwnNetwork = this.IsOwnNetwork,
                Description = this.Description,
                parent = this.Parent,
                MaxVer = this.MaxVer,
                SoftwareType = this.SoftwareType
            };

            return tmpNetwork;
        }

        /// <summary>
        /// Получить следующий сквозной номер ncc-задачи.
        /// </summary>
        /// <returns>Сквозной номер следующей ncc-задачи.</returns>
        public virtual int GetNextNetworkGroupIdentifier()
        {
            // The counter is raised before it is returned, so with the initial value 1 set in the
            // constructor the first number issued is 2.
            this.NetworkGroupIdentifier++;
            return this.NetworkGroupIdentifier;
        }

        /// <summary>
        /// Согласует доверенную сеть.
        /// </summary>
        /// <param name="trustedNetwork">Доверенная сеть.</param>
        /// <param name="repository">Репозиторий.</param>
        public virtual void LinkOwnNccToTrustedNetworkNcc(Network trustedNetwork, IEntityRepository repository)
        {
            if (this.IsOwnNetwork == false)
            {
                throw new InvalidOperationException(Resources.MethodInvocationIsLegalOnlyForOwnNetwork);
            }

            if (trustedNetwork == null)
            {
                throw new ArgumentNullException("trustedNetwork");
            }

            if (trustedNetwork.IsOwnNetwork)
            {
                throw new ArgumentException(Resources.OnlyNccOfOwnNetworkCanBeLinkedWithNccOfTrustedNetwork, "trustedNetwork");
            }

            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            var myNcc = repository.GetNodeWithNccTask(this.Number);
            // Only links between these two networks that carry the active-centre reason are
            // touched, in either direction; links with other networks keep it.
            var links = repository.GetNetworkNodeLinksWithFlags(TechnicalLinkReasons.NccToNcc).Where(item =>
                (item.FirstNetworkNode.Network.Id == this.Id && item.SecondNetworkNode.Network.Id == trustedNetwork.Id) ||
                (item.FirstNetworkNode.Network.Id == trustedNetwork.Id && item.SecondNetworkNode.Network.Id == this.Id)).ToList();

            // Any earlier active-centre link between the two networks loses that reason first, so
            // after a re-link only the newly created link carries it.
            links.ForEach(x => x.RemoveReasonForTechnicalLink(TechnicalLinkReasons.NccToNcc));

            var otherNcc = repository.GetNodeWithNccTask(trustedNetwork.Number);
            // If the trusted network has no node with an ncc task, nothing is created and the pair
            // is left without an active-centre link.
            if (otherNcc != null)
            {
                // The link is created from this network's own ncc node, so that node is expected
                // to exist once the trusted one does.
                var nccLink = myNcc.CreateLinkWithNetworkNode(otherNcc, repository, TechnicalLinkReasons.NccToNcc, null);
                nccLink.LinkStatus = LinkStatus.Enabled;
            }
        }

        /// <summary>
        /// Удаляет узел из экспорта путем отмены их учета.
        /// Применяется для узлов в доверенных сетях.
        /// </summary>
        /// <param name="networkNode">
        /// Узел сети.
        /// </param>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        public virtual void RemoveExportedNetworkNode(NetworkNode networkNode, IEntityRepository repository)
        {
            // This path runs no business rule checks, so the ncc node and the gateway coordinator
            // can be removed as well.
            this.RemoveExportedObject(networkNode);
            networkNode.RemoveExportedNetwork(this);
            this.RemoveNetworkNodeFromExportWithoutValidation(networkNode, repository);

            // Удаление пользователей которые находились только на одном экспортируемом узле
            var users = repository.GetUsersWithOneNetworkNodeInExport(networkNode.Id, this.Id).Select(x => repository.GetById<User>(x.Id)).ToList();
            foreach (var user in users)
            {
                this.RemoveUserFromExportWithoutValidation(repository, user);
            }
        }

        /// <summary>
        /// Удаляет абонента из экспорта путем отмены их учета.
        /// Применяется для узлов в доверенных сетях.
        /// </summary>
        /// <param name="user">
        /// Абонент.
        /// </param>
        /// <param name="repository">
        /// Репозиторий.
        /// </param>
        public virtual void RemoveExportedUser(User user, IEntityRepository repository)
        {
            user.RemoveExportedNetwork(this);
            this.RemoveExportedObject(user);
            this.RemoveUserFromExportWithoutValidation(repository, user);

            // Удаление узлов, на которых находился только один экспортируемый абонент
            var networkNodes = repository.GetNetworkNodesWithOneUserInExport(user.Id, this.Id).Select(x => repository.GetById<NetworkNode>(x.Id)).ToList();
            foreach (var networkNode in networkNodes)
            {
                networkNode.RemoveExportedNetwork(this);
                this.RemoveNetworkNodeFromExportWithoutValidation(networkNode, repository);
            }
        }

        /// <summary>
        /// Удалить объект сети из экспорта.
        /// </summary>
        /// <param name="networkObject">Объект сети.</param>
        /// <param name="repository">Репозиторий.</param>
        public virtual void RemoveFromExport(NetworkObject networkObject, IEntityRepository repository)
        {
            if (repository == null)
            {
                throw new ArgumentNullException("repository");
            }

            if (networkObject == null)
            {
                throw new ArgumentNullException("networkObject");
            }

            // Objects can be removed only through the trusted network whose export they are in.
            if (this.IsOwnNetwork)
            {
                throw new BusinessRuleException(Resources.ObjectDeletionIsPossibleOnlyThroughTrustedNetwork);
            }

            var user = networkObject as User;
            if (user != null)
            {
                // Nodes are cleared before the user, while the repository can still find nodes
                // that hold only this user in the export.
                this.RemoveNetworkNodesWithOneUserInExport(repository, user);
                this.RemoveUserFromExport(repository, user);
                this.ChangeExportStatusToRequireCreating();

                return;
            }

            if (networkObject is NetworkNode)
            {
                // Users are cleared before the node, while the repository can still find users
                // that sit only on this node in the export.
                this.RemoveUsersWithOneNetworkNodeInExport(repository, (NetworkNode)networkObject);
                this.RemoveNetworkNodeFromExport(repository, (NetworkNode)networkObject);
                this.ChangeExportStatusToRequireCreating();

                return;
            }

            // Only users and nodes can be removed; any other object type throws.
            throw new BusinessRuleException(string.Format(Resources.ObjectTypeCannotBeAddedToExport, networkObject.GetType().Name));
        }

        /// <summary>
        /// Удаляет шлюз.
        /// </summary>
        /// <param name="networkRepository">Репозиторий.</param>
        public virtual void RemoveGateway(IEntityRepository networkRepository)
        {
            if (this.IsOwnNetwork)
            {
                throw new InvalidOperationException(Resources.ThisOperationIsIllegalForOwnNetwork);
            }

            // The own network is refused; for other networks the current gateway, even if null,
            // goes to the repository before the reference is cleared.
            networkRepository.Delete(this.Gateway);
            this.Gateway = null;
        }

        /// <summary>
        /// Удаляет импорт.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        public virtual void RemoveImport(IEntityRepository repository)
        {
            // The backing field is cleared directly, because the Import setter refuses null.
            repository.Delete(this.Import);
            this.import = null;
        }

        /// <summary>
        /// Устанавливает имя сети, проверяя на уникальность.
        /// </summary>
        /// <param name="name">Имя.</param>
        /// <param name="repository">Репозиторий.</param>
        public virtual void SetName(string name, IEntityRepository repository)
        {
            this.SetName(name, repository, true);
        }

        /// <summary>
        /// Устанавливает имя сети.
        /// </summary>
        /// <param name="newName">Новое имя сети.</param>
        /// <param name="repository">Репозиторий для проверки на уникальность.</param>
        /// <param name="isUnique">Флаг уникальности нового имени сети.</param>
        public virtual void SetName(string newName, IEntityRepository repository, bool isUnique)
        {
            if (string.IsNullOrWhiteSpace(newName))
            {
                throw new BusinessRuleException(Resources.NetworkNammeShouldNotBeEmpty, newName);
            }

            // A name equal to the current one apart from surrounding spaces is ignored, so neither
            // the uniqueness check nor the export status change runs.
            if (!string.IsNullOrWhiteSpace(this.Name) && newName.Trim() == this.Name.Trim())
            {
                return;
            }

            // Names longer than 254 characters are cut to 254, and uniqueness is checked against
            // the shortened name.
            if (newName.Length > 254)
            {
                newName = newName.Substring(0, 254);
            }

            if (isUnique && repository.SuchNetworkExists(newName))
            {
                throw new BusinessRuleException(Resources.NetworkNameAlreadyExists, newName);
            }

            this.Name = newName;

            // Only a trusted dependent network marks its export for re-creation after a rename.
            if (this.IsTrustedAndDependent)
            {
                this.ChangeExportStatusToRequireCreating();
            }
        }

        /// <summary>
        /// Устанавливает собственного координатора.
        /// </summary>
        /// <param name="coordinator">Координатор.</param>
        /// <param name="entityRepository">Репозитоий.</param>
        public virtual void SetOwnGateCoordinator(Coordinator coordinator, IEntityRepository entityRepository)
        {
            // On the own network this does nothing; for others a gateway is created on demand.
            if (!this.IsOwnNetwork)
            {
                if (this.Gateway == null)
                {
                    this.Gateway = new Gateway(this);
                }

                this.Gateway.SetOwnGateCoordinator(coordinator, entityRepository);
                this.ChangeExportStatusToRequireCreating();
                // The export status changes above are followed by marking the journal as modified.
                this.EntityStateEntry.MarkAsModified(false);
            }
        }

        /// <summary>
        /// Устанавливает родительскую сеть.
        /// В зависимости от параметра сети-потомки регистрируются в родительской сети.
        /// </summary>
        /// <param name="parentNetwork">Родительская сеть.</param>
        public virtual void SetParent(Network parentNetwork)
        {
            // The same instance, or one with the same Id, counts as no change and records no
            // journal entry.
            if ((parent == parentNetwork) ||
                (parent != null && parentNetwork != null && (parent.Id == parentNetwork.Id)))
            {
                return;
            }

            // The parent's children list is not updated here, unlike AddNetworkChild.
            this.parent = parentNetwork;
            this.EntityStateEntry.Add(this, parentNetwork, AssociationType.NetworkNetwork, RelationType.ManyToOne, DomainEventType.Added);
        }

        /// <summary>
        /// Устанавливает согласованного координатора.
        /// </summary>
        /// <param name="coordinator">Координатор.</param>
        /// <param name="entityRepository">Репозиторий.</param>
        public virtual void SetTrustedCoordinator(Coordinator coordinator, IEntityRepository entityRepository)
        {
            // On the own network this does nothing; unlike the own coordinator, this does not mark
            // the export for re-creation.
            if (!this.IsOwnNetwork)
            {
                if (this.Gateway == null)
                {
                    this.Gateway = new Gateway(this);
                }

                this.Gateway.SetTrustedGateCoordinator(coordinator, entityRepository);
            }
        }

        /// <summary>
        /// Добавляет лицензию.
        /// </summary>
        /// <param name="license">Лицензия.</param>
        protected internal virtual void AddLicense(License license)
        {
            // If the collection is null, for example after loading, it is created again before the
            // check.
            if (this.licenses == null)
            {
                this.licenses = new System.Collections.ObjectModel.Collection<License>();
            }

            // A second licence throws, even when it is the same instance.
            if (this.licenses.Any())
            {
                throw new BusinessRuleException(Resources.ThereShouldNotBeMultipleLicenseForOneNetwork);
            }

            this.licenses.Add(license);
        }

        /// <summary>
        /// Добавляет объект сети, если его еще нет в сети.
        /// </summary>
        /// <param name="networkObject">Объект сети.</param>
        protected internal virtual void AddNetworkObject(NetworkObject networkObject)
        {
            if (!this.networkObjects.Contains(networkObject))
            {
                this.networkObjects.Add(networkObject);
            }
        }

        /// <summary>
        /// Генерирует идентификатор коллективов.
        /// </summary>
        /// <returns>Следующий идентификатор коллективов.</returns>
        protected internal virtual int GetNextCollectiveTypeIdentifier()
        {
            // The lock is static, so it serialises collective identifiers across every Network
            // instance, not just this one; the object and user counters below are not locked.
            lock (collectiveLock)
            {
                // The first call yields the default itself, and later calls add one: 12, 13, 14,
                // and so on.
                if (!this.CollectiveTypeIdentifier.HasValue)
                {
                    this.CollectiveTypeIdentifier = DefaultCollectiveTypeIdentifier;
                }
                else
                {
                    this.CollectiveTypeIdentifier = this.CollectiveTypeIdentifier + 1;
                }

                return this.CollectiveTypeIdentifier.Value;
            }
        }

        /// <summary>Возвращает текущий идентификатор коллективов.</summary>
        /// <returns>Текущий идентификатор коллективов.</returns>
        protected internal virtual int? GetCurrentCollectiveTypeIdentifier()
        {
            lock (collectiveLock)
            {
                return this.CollectiveTypeIdentifier;
            }
        }

        /// <summary>
        /// Генерирует идентификатор объекта сети.
        /// </summary>
        /// <returns>Следующий идентификатор объекта сети.</returns>
        protected internal virtual int GetNextNetworkObjectIdentifier()
        {
            // The first call yields the default, and each later call adds one: 10, 11, 12, and so
            // on.
            if (!this.NetworkObjectIdentifier.HasValue)
            {
                this.NetworkObjectIdentifier = DefaultNetworkObjectIdentifier;
            }
            else
            {
                this.NetworkObjectIdentifier = this.NetworkObjectIdentifier + 1;
            }

            return this.NetworkObjectIdentifier.Value;
        }

        /// <summary>
        /// Генерирует идентификатор абонентов.
        /// </summary>
        /// <returns>Следующий идентификатор абонентов.</returns>
        protected internal virtual int GetNextUserIdentifier()
        {
            // The first call yields the default, and each later call adds one: 1, 2, 3, and so on.
            if (!this.UserIdentifier.HasValue)
            {
                this.UserIdentifier = DefaultUserIdentifier;
            }
            else
            {
                this.UserIdentifier = this.UserIdentifier + 1;
            }

            return this.UserIdentifier.Value;
        }

        /// <summary>
        /// Устанавливает идентификатор последнего присвоенного коллектива с параметром,
        /// который узнается в центре лицензирования.
        /// </summary>
        /// <param name="value">Идентификатор последнего присвоенного коллектива, который узнается в центре лицензирования.</param>
        protected internal virtual void SetLastCollectiveTypeIdentifier(int value)
        {
            // The last issued value can be seeded only once, before any identifier has been
            // issued; after that it can only grow through GetNextCollectiveTypeIdentifier.
            if (this.CollectiveTypeIdentifier.HasValue)
            {
                throw new InvalidOperationException(Resources.LastIssuedCollectiveTypeIdentifierCannotBeChanged);
            }

            // A value below the default is rejected, so the seeded counter never restarts under
            // the range the generator starts from.
            if (value < DefaultCollectiveTypeIdentifier)
            {
                throw new ArgumentOutOfRangeException("value", value, Resources.IllegalValueOfLastIssuedCollectiveTypeIdentifier);
            }

            this.CollectiveTypeIdentifier = value;
        }

        /// <summary>
        /// Устанавливает идентификатор последнего присвоенного объекта сети с параметром,
        /// который узнается в центре лицензирования.
        /// </summary>
        /// <param name="value">Идентификатор последнего присвоенного объекта сети, который узнается в центре лицензирования.</param>
        protected internal virtual void SetLastNetworkObjectIdentifier(int value)
        {
            // The value can be seeded only while no object identifier has been issued yet.
            if (this.NetworkObjectIdentifier.HasValue)
            {
                throw new InvalidOperationException(Resources.LastIssuedObjectIdentifierCannotBeChanged);
            }

            // The seed must be at least the default, so the next issued identifier is at least 11.
            if (value < DefaultNetworkObjectIdentifier)
            {
                throw new ArgumentOutOfRangeException("value", value, Resources.IllegalValueOfLastIssuedObjectIdentifier);
            }

            this.NetworkObjectIdentifier = value;
        }

        /// <summary>
        /// Устанавливает идентификатор последнего присвоенного абонента с параметром,
        /// который узнается в центре лицензирования.
        /// </summary>
        /// <param name="value">Идентификатор последнего присвоенного абонента, который узнается в центре лицензирования.</param>
        protected internal virtual void SetLastUserIdentifier(int value)
        {
            // The value can be seeded only while no user identifier has been issued yet.
            if (this.UserIdentifier.HasValue)
            {
                throw new InvalidOperationException(Resources.LastIssuedUserIdentifierValueCannotBeChanged);
            }

            // The seed must be at least 1, so the next issued user identifier is at least 2.
            if (value < DefaultUserIdentifier)
            {
                throw new ArgumentOutOfRangeException("value", value, Resources.IllegalValueOfLastIssuedUserIdentifier);
            }

            this.UserIdentifier = value;
        }

        /// <summary>
        /// Регистрирует объект транспорта в экспорте доверенной сети.
        /// </summary>
        /// <param name="networkObject">Объект транспорта.</param>
        private void AddExportedObject(NetworkObject networkObject)
        {
            this.EntityStateEntry.Add(this, networkObject, AssociationType.NetworkWithExportedObject, RelationType.ManyToMany, DomainEventType.Added);
        }

        /// <summary>
        /// Регистрирует удаление объекта транспорта из экспорта доверенной сети.
        /// </summary>
        /// <param name="networkObject">Объект транспорта.</param>
        private void RemoveExportedObject(NetworkObject networkObject)
        {
            this.EntityStateEntry.Add(this, networkObject, AssociationType.NetworkWithExportedObject, RelationType.ManyToMany, DomainEventType.Deleted);
        }

        /// <summary>
        /// Удаляет связь из репозитория.
        /// </summary>
        /// <typeparam name="T">Тип связи.</typeparam>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="objectLink">Связь.</param>
        private void RemoveLinkObject<T>(IEntityRepository repository, T objectLink)
            where T : EntityKeyObject, IObjectsLink2
        {
            if (objectLink == null)
            {
                return;
            }

            repository.Delete(objectLink);
        }

        /// <summary>
        /// Удаляет <see cref="networkNode"/> из экспорта.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="networkNode">Узел, который требуется удалить.</param>
        private void RemoveNetworkNodeFromExport(IEntityRepository repository, NetworkNode networkNode)
        {
            // The ncc node and the gateway coordinator are refused here, while
            // RemoveNetworkNodesWithOneUserInExport just skips them.
            if (networkNode.IsNcc())
            {
                throw new BusinessRuleException(Resources.CannotRemoveNccNodeFromExport);
            }

            if (this.OwnGateCoordinator != null && this.OwnGateCoordinator.Id == networkNode.Id)
            {
                throw new BusinessRuleException(Resources.MustNotDeleteGatedCoordinatorFromExport);
            }

            this.RemoveExportedObject(networkNode);
            networkNode.RemoveExportedNetwork(this);
            this.RemoveTrustedNetworkNodeLinks(repository, networkNode);
        }

        /// <summary>
        /// Удаляет <see cref="networkNode2"/> из экспорта без проверок бизнес правил.
        /// </summary>
        /// <param name="networkNode2">Узел, который требуется удалить.</param>
        /// <param name="repository">Репозиторий.</param>
        private void RemoveNetworkNodeFromExportWithoutValidation(NetworkNode networkNode2, IEntityRepository repository)
        {
            var networkNodes = repository.GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(this.Id, networkNode2.Id);
            var networkNode = repository.GetById<NetworkNode>(networkNode2.Id);
            foreach (var networkNode1 in networkNodes)
            {
                // A missing link is skipped; each found link is detached from both ends before it
                // is deleted, so neither node still holds a deleted link.
                var networkNodeLink = repository.GetNetworkNodeLink(networkNode1, networkNode);
                if (networkNodeLink == null)
                {
                    continue;
                }

                networkNodeLink.FirstNetworkNode.RemoveNetworkNodesLinkFromCollections(networkNodeLink);
                networkNodeLink.SecondNetworkNode.RemoveNetworkNodesLinkFromCollections(networkNodeLink);
                this.RemoveLinkObject(repository, networkNodeLink);
            }
        }

        /// <summary>
        /// Удаляет узлы сети, на которых находится <see cref="user"/> из экспорта.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="user">Абонент, который находится на узлах, которые требуется удалить.</param>
        private void RemoveNetworkNodesWithOneUserInExport(IEntityRepository repository, User user)
        {
            var networkNodes = repository.GetNetworkNodesWithOneUserInExport(user.Id, this.Id);

            foreach (var networkNode in networkNodes)
            {
                // The ncc node and the gateway coordinator stay in the export even when their only
                // exported user leaves.
                if (networkNode.IsNcc())
                {
                    continue;
                }

                if (this.OwnGateCoordinator != null && this.OwnGateCoordinator.Id == networkNode.Id)
                {
                    continue;
                }

                this.RemoveExportedObject(networkNode);
                networkNode.RemoveExportedNetwork(this);
                this.RemoveTrustedNetworkNodeLinks(repository, networkNode);
            }
        }

        /// <summary>
        /// Удалет связи доверенных узлов <see cref="networkNode"/>.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="networkNode">Узел, связи которого требуется удалить.</param>
        private void RemoveTrustedNetworkNodeLinks(IEntityRepository repository, NetworkNode networkNode)
        {
            var networkNodes = repository.GetNetworkNodeLinksWithNetworkNodesInTrustedNetwork(this.Id, networkNode.Id);

            NetworkNodesLink networkNodesLink;
            foreach (var networkNode1 in networkNodes)
            {
                networkNodesLink = repository.GetNetworkNodeLink(networkNode, networkNode1);

                // Links still in the ReadyForCreating state are kept; only the other links with
                // trusted nodes are removed.
                if (networkNodesLink != null && networkNodesLink.LinkStatus != LinkStatus.EnabledInTrustedNetwork)
                {
                    networkNode.RemoveLinksWithNetworkNode(networkNode1, repository, true, true);
                }
            }
        }

        /// <summary>
        /// Удаляет <see cref="user"/> из экспорта.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="user">Абонент, который требуется удалить.</param>
        private void RemoveUserFromExport(IEntityRepository repository, User user)
        {
            this.RemoveExportedObject(user);
            user.RemoveExportedNetwork(this);
            this.RemoveUserLinks(user, repository);
        }

        /// <summary>
        /// Удаляет <see cref="user"/> из экспорта без проверки бизнес правил.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="user">Абонент, который требуется удалить.</param>
        private void RemoveUserFromExportWithoutValidation(IEntityRepository repository, User user)
        {
            var users = repository.GetUserLinksWithUsersInTrustedNetwork(user.Id, this.Id);

            foreach (var user1 in users)
            {
                // Links here are used without a null check, so every linked user the repository
                // returns is expected to have a link.
                var userLink = repository.GetUserLink(user.Id, user1.Id);

                userLink.FirstLinkedUser.RemoveUserLinkUnsafe(userLink);
                userLink.SecondLinkedUser.RemoveUserLinkUnsafe(userLink);
                this.RemoveLinkObject(repository, userLink);
            }

            var divisions = repository.GetUserLinksWithDivisionsInTrustedNetwork(user.Id, this.Id);

            foreach (var division in divisions)
            {
                // A division with no matching link on this user is skipped.
                UserDivisionLink userDivisionLink = user.UserDivisionLinks.FirstOrDefault(link => link.Division.Id == division.Id);

                if (userDivisionLink == null)
                {
                    continue;
                }

                userDivisionLink.Division.RemoveUserDivisionLink(userDivisionLink);
                userDivisionLink.User.RemoveUserDivisionLink(userDivisionLink);
                repository.Delete(userDivisionLink);
            }
        }

        /// <summary>
        /// Удаляет связи для <see cref="user"/>.
        /// </summary>
        /// <param name="user">Абонент, связи которого требуется удалить.</param>
        /// <param name="repository">Репозиторий.</param>
        private void RemoveUserLinks(User user, IEntityRepository repository)
        {
            var users = repository.GetUserLinksWithUsersInTrustedNetwork(user.Id, this.Id);

            foreach (var user1 in users)
            {
                var userUserSa = user.FindUserUserAssociation(user1);
                if (userUserSa == null)
                {
                    continue;
                }

                // Links in the ReadyForCreating state are kept.
                if (userUserSa.LinkStatus != LinkStatus.EnabledInTrustedNetwork)
                {
                    user.RemoveLinkWithUser(user1, repository);
                }
            }

            var divisions = repository.GetUserLinksWithDivisionsInTrustedNetwork(user.Id, this.Id);

            foreach (var division in divisions)
            {
                // The division link is used without a null check, so each returned division is
                // expected to have a link on this user.
                var userDivisionLink = user.UserDivisionLinks.FirstOrDefault(x => x.Division.Id == division.Id);
                if (userDivisionLink.LinkStatus != LinkStatus.EnabledInTrustedNetwork)
                {
                    user.RemoveLinkWithDivision(division, repository);
                }
            }
        }

        /// <summary>
        /// Удаляет абонентов, находящихся только на <see cref="networkNode"/>, из экспорта.
        /// </summary>
        /// <param name="repository">Репозиторий.</param>
        /// <param name="networkNode">Узел, абонентов которого требуется удалить.</param>
        private void RemoveUsersWithOneNetworkNodeInExport(IEntityRepository repository, NetworkNode networkNode)
        {
            var users = repository.GetUsersWithOneNetworkNodeInExport(networkNode.Id, this.Id);

            foreach (var user in users)
            {
                this.RemoveUserFromExport(repository, user);
            }
        }
    }
}
