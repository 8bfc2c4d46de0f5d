using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.DataContracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Properties;
using Lantevan.WinNcc.Exceptions;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Коллектив.
    /// </summary>
    public class Collective : DomainObject<Collective>, INccEntity2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// This list is never filled in this class.
        /// </summary>
        private readonly IEnumerable<User> usersMainCollectives = new List<User>();

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Collective" />.
        /// </summary>
        /// <param name="linkableNetworkObject"> Коллектив зарегистрирован для указанного объекта.  </param>
        /// <param name="networkNode"> Коллектив зарегистрирован на указанном НУ.  </param>
        /// <param name="isOn"> Коллектив включен на НУ. </param>
        protected internal Collective(LinkableNetworkObject linkableNetworkObject, NetworkNode networkNode, bool isOn) : this()
        {
            if (linkableNetworkObject == null)
            {
                throw new ArgumentNullException("linkableNetworkObject");
            }
            if (networkNode == null)
            {
                throw new ArgumentNullException("networkNode");
            }
            // A collective may be registered only on a node of the same network as the object it
            // serves.
            if (networkNode.Network.Id != linkableNetworkObject.Network.Id)
            {
                throw new BusinessRuleException(Resources.CannotRegisterObjectOnNetworkNodeFromOtherNetworkExceptionMessage);
            }
            this.NetworkNode = networkNode;
            this.LinkableNetworkObject = linkableNetworkObject;
            this.IsOn = isOn;
        }
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="Collective" />
        /// для создания прокси.
        /// </summary>
        protected Collective()
        {
            this.EntityStateEntry = new EntityStateEntry();
        }
        /// <summary>
        /// Возвращает НУ, на котором был зарегистрирован коллектив.
        /// </summary>
        public virtual NetworkNode NetworkNode { get; protected internal set; }
        /// <summary>
        /// Возвращает включен ли коллектив на НУ.
        /// </summary>
        public virtual bool IsOn { get; set; }
        /// <summary>
        /// Возвращает или задает связываемый сетевой объект, для которого зарегистрирован коллектив.
        /// </summary>
        public virtual LinkableNetworkObject LinkableNetworkObject { get; protected internal set; }
        /// <summary>
        /// Состояние объекта.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }
        /// <summary>
        /// Рассчитывает предполагаемые статусы связи между НУ на основании 
        /// связей коллективов и объекта сети (абонентского узла), для которого 
        /// зарегистрированы коллективы.
        /// </summary>
        /// <param name="entityRepository"> Репозиторий. </param>
        /// <param name="shouldDelete"> Коллектив удаляется. </param>
        public virtual void CalculateNetworkNodeLinkStatusesOnUserNodeRelation(IEntityRepository entityRepository, bool shouldDelete = false)
        {
            var networkNodesLinkStatuses = entityRepository.GetProposedNetworkNodeLinkStatusesForUserNodeRelation(this.LinkableNetworkObject.Id, this.NetworkNode.Id, shouldDelete);

            foreach (var networkNodesLinkStatus in networkNodesLinkStatuses)
            {
                var firstNode = networkNodesLinkStatus.FirstNetworkNode;
                var secondNode = networkNodesLinkStatus.SecondNetworkNode;
                // Links are recalculated only between live nodes of different networks; pairs in
                // which either node is being deleted are skipped.
                if (firstNode.EntityStateEntry.EventType != DomainEventType.Deleted && secondNode.EntityStateEntry.EventType != DomainEventType.Deleted && firstNode.Network.Id != secondNode.Network.Id)
                {
                    //пытаемся получить связь в бд
                    var nodesLink = entityRepository.GetNetworkNodeLink(firstNode, secondNode);
                    //если удаляем и связи в бд нет, то проверять ничего не нужно
                    if (!shouldDelete || nodesLink != null)
                    {
                        //создает, если не было или возвращает, если был в бд
                        nodesLink = firstNode.CreateLinkWithNetworkNode(secondNode, entityRepository);
                        //если нод связи можно установить, то пытаемся установить новый статус
                        if (nodesLink.TechnicalLinkReasons == default(TechnicalLinkReasons))
                        {
                            // NotInstalled means the link should not exist, so it is detached from
                            // both nodes rather than given a status.
                            if (networkNodesLinkStatus.LinkStatus != LinkStatus.NotSet)
                            {
                                nodesLink.SetLinkStatus(networkNodesLinkStatus.LinkStatus, entityRepository);
                            }
                            else
                            {
                                firstNode.RemoveNetworkNodesLinkFromCollections(nodesLink);
                                secondNode.RemoveNetworkNodesLinkFromCollections(nodesLink);
                            }
                        }
                    }
                }
            }
        }
        void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository)
        {
            // The node's key set status drops to NotKnown before linked nodes are processed.
            this.NetworkNode.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);

            //Субабоненты: а
            var affectedSubNodesPlusNoKeys = repository.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(this.Id, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, null);
            foreach (var node in affectedSubNodesPlusNoKeys)
            {
                node.SetKeySetStatus(KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged, true);
            }

            //Субабоненты: б
            var affectedSubNodesNotNoKeys = repository.GetNetworkNodesFromOwnNetworkOfCollectivesLinkedWithCollective(this.Id, null, KeyInformationStatus.ComponentsForUnAvailableNetworkNodeChanged);
            foreach (var node in affectedSubNodesNotNoKeys)
            {
                node.RequiresDictionaryUpdate();
            }

            // Link statuses are recalculated in delete mode while the collective is still
            // attached, because the calculation reads LinkableNetworkObject and NetworkNode.
            this.CalculateNetworkNodeLinkStatusesOnUserNodeRelation(repository, true);
            //удаляем коллектив с объекта
            this.LinkableNetworkObject.RemoveCollective(this);
            //удаляем коллектив с объекта, зарегистрированного на нс, и с нс
            var user = this.LinkableNetworkObject as User;
            if (user != null)
            {
                // If the deleted collective was the user's main collective, that reference is
                // cleared so it does not point to a removed entity.
                if (user.MainCollective != null && user.MainCollective.Id == this.Id)
                {
                    user.MainCollective = null;
                }
            }
            // The collective is removed from both of the node's collections.
            this.NetworkNode.RemoveCollective(this);
            this.NetworkNode.RemoveRegisteredCollective(this);
        }

        /// <summary>
        /// Добавляет событие связи <see cref="AssociationType.MainCollective"/>.
        /// </summary>
        /// <param name="user">Пользователь, чей признак назначения основным коллективом установлен или отменен.</param>
        /// <param name="eventType">Тип события.</param>
        public virtual void AddUserMainCollectivesEvent(User user, DomainEventType eventType)
        {
            this.EntityStateEntry.Add(this, user, AssociationType.MainCollective, RelationType.OneToOne, eventType);
            // Recording an association event also marks this collective as modified.
            this.EntityStateEntry.MarkAsModified(false);
        }

        /// <summary>
        /// Создает запрещенный по умолчанию, если это необходимо.
        /// </summary>
        /// <param name="repository"> Репозиторий. </param>
        /// <param name="enabled"> Запрещенный по умолчанию. </param>
        public virtual void CreateAsForbidden(IEntityRepository repository, bool enabled)
        {
            // A collective registered on the node for that node itself never gets a forbidden
            // entry.
            if (this.NetworkNode == this.LinkableNetworkObject)
            {
                return;
            }

            int collectiveType = this.LinkableNetworkObject.CollectiveTypeIdentifier;
            int innerNodeId = this.NetworkNode.InnerNetworkIdentifier;
            var keyInfo = repository.GetById<NetworkNodeKeyInfo>(this.NetworkNode.Id);
            var isForbiddenCollective = keyInfo != null;
            // Nothing is written unless the node has key info and that key info has a
            // DateFormDistrib date.
            if (!isForbiddenCollective || !keyInfo.DateFormDistrib.HasValue)
                return;

            // The entry is identified by the pair of collective type and inner node id; an
            // existing entry is updated in place rather than duplicated.
            var entity = repository.Query<ForbiddenCollective>().FirstOrDefault(x => x.CollectiveTypeIdentifier == collectiveType && x.InnerNetworkIdentifier == innerNodeId);

            if (entity == null)
            {
                entity = new ForbiddenCollective(collectiveType, innerNodeId);
            }

            entity.Enabled = enabled;
            repository.Save(entity);
        }
    }
}
