using System;
using System.Linq;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Edm.EventDataManagement;
using Lantevan.WinNcc.Edm.Extensions;
using Lantevan.WinNcc.Edm.NHibernate;

namespace Lantevan.WinNcc.Edm
{
    /// <summary>
    /// Объект, описывающий линк между сетевыми объявлениями.
    /// </summary>
    public class NetworkNodesLink : DomainObject<NetworkNodesLink>, IObjectsLink2, INccEntity2, IEntityWithUpdateKeyInfoStateLogic2, IEntityWithComplexRemovalLogic2
    {
        /// <summary>
        /// Состояние линка. Для работы с целыми числами.
        /// </summary>
        private int linkStatus;

        /// <summary>
        /// Причины для постановки технического линка между объявлениями. Для работы с целыми числами.
        /// </summary>
        private int technicalLinkReasons;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="NetworkNodesLink"/>.
        /// </summary>
        /// <param name="linkStatus">Состояние линка.</param>
        /// <param name="networkNode1">Первое объявление.</param>
        /// <param name="networkNode2">Второе объявление.</param>
        /// <param name="linkFlags">Причины для постановки технического линка.</param>
        public NetworkNodesLink(LinkStatus linkStatus, NetworkNode networkNode1, NetworkNode networkNode2, TechnicalLinkReasons linkFlags = TechnicalLinkReasons.None)
            : this() // вызываем конструктор без параметров по умолчанию, чтобы инициализировать всякие служебные штуки
        {
            // Nodes are stored in ascending Id order, so a pair gives the same First/Second
            // assignment whichever order it is passed in. With Ids 7 and 3, node 3 becomes
            // FirstNetworkNode. Equal Ids fall to the else branch and swap the arguments.
            if (networkNode1.Id < networkNode2.Id)
            {
                FirstNetworkNode = networkNode1;
                SecondNetworkNode = networkNode2;
            }
            else
            {
                FirstNetworkNode = networkNode2;
                SecondNetworkNode = networkNode1;
            }

            // The reasons are set before the status so that IsAlwaysEnabled sees them; a link
            // created with a permanent reason is forced to On whatever status was passed.
            TechnicalLinkReasons = linkFlags;
            // The field is written directly, so no key-info or export-status side effects run
            // during construction.
            this.linkStatus = IsAlwaysEnabled() ? (int)LinkStatus.Enabled : (int)linkStatus;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="T:NetworkNodesLink"/>.
        /// </summary>
        public NetworkNodesLink()
        {
            // Every constructor chains here, so EntityStateEntry is never null on a new instance.
            EntityStateEntry = new EntityStateEntry();
        }

        /// <summary>
        /// Ссылка на объект чейнжлогов.
        /// </summary>
        public virtual EntityStateEntry EntityStateEntry { get; protected set; }

        /// <summary>
        /// Получает или задает объявление с первым номером.
        /// </summary>
        /// <value>Объявление с первым номером.</value>
        public virtual NetworkNode FirstNetworkNode { get; set; }

        /// <summary>
        /// Получает первый сетевой объект в линке.
        /// </summary>
        public virtual NetworkObject FirstObject
        {
            get { return FirstNetworkNode; }
        }

        /// <summary>
        /// Получает признак, указывающий, имеется ли у линка техническая причина.
        /// </summary>
        public virtual bool HasTechnicalLinkReason
        {
            get { return TechnicalLinkReasons != TechnicalLinkReasons.None; }
        }

        /// <summary>
        /// Получает признак, указывающий, является ли линк объявленным в рамках одной сети.
        /// </summary>
        public virtual bool IsOwnNetworkLink
        {
            // Both nodes and their Network must be loaded; a null Network throws here.
            get { return FirstNetworkNode.Network.Id == SecondNetworkNode.Network.Id; }
        }

        /// <summary>
        /// Получает или задает состояние линка.
        /// </summary>
        public virtual LinkStatus LinkStatus
        {
            get { return (LinkStatus)linkStatus; }
            // Setting the property passes changeExportStatus as true, so export status may change
            // as a side effect.
            set { SetLinkStatus(value); }
        }

        /// <summary>
        /// Получает идентификатор приоритетной сети данного линка.
        /// </summary>
        public virtual int NetworkId
        {
            // The priority network is the first node's network unless the link crosses networks
            // and the first node's network is the own one; then it is the second node's. For
            // example, own network 1 with a foreign network 2 gives 2 when the first node is in
            // network 1.
            get { return ((IsOwnNetworkLink) || (!FirstNetworkNode.Network.IsOwnNetwork)) ? FirstNetworkNode.Network.Id : SecondNetworkNode.Network.Id; }
        }

        /// <summary>
        /// Получает или задает объявление с вторым номером.
        /// </summary>
        /// <value>Объявление с вторым номером.</value>
        public virtual NetworkNode SecondNetworkNode { get; set; }

        /// <summary>
        /// Получает второй сетевой объект в линке.
        /// </summary>
        public virtual NetworkObject SecondObject
        {
            get { return SecondNetworkNode; }
        }

        /// <summary>
        /// Получает или задает причины для постановки технического линка между объявлениями.
        /// </summary>
        public virtual TechnicalLinkReasons TechnicalLinkReasons
        {
            get { return (TechnicalLinkReasons)technicalLinkReasons; }
            set
            {
                // The field is written before IsAlwaysEnabled is checked, because that check reads
                // the new reasons.
                technicalLinkReasons = (int)value;
                if (IsAlwaysEnabled())
                {
                    // Reasons are only ever forced up to On here; removing a permanent reason
                    // never switches the link off by itself.
                    LinkStatus = LinkStatus.Enabled; // включения линка при установке технической причины
                }
            }
        }

        /// <summary>
        /// Получает или задает время последнего обновления состояния.
        /// </summary>
        public virtual DateTime UpdateDateTime { get; set; }

        /// <summary>
        /// Добавляет причину технического линка к списку уже присутствующих.
        /// </summary>
        /// <param name="reason">Добавляемая причина.</param>
        public virtual void AddReasonForTechnicalLink(TechnicalLinkReasons reason)
        {
            // складываем причины
            TechnicalLinkReasons = TechnicalLinkReasons | reason;
        }

        /// <summary>
        /// Проверяет если устанавливаемое состояние линка валидно.
        /// </summary>
        /// <param name="newLinkStatus">Устанавливаемое новое состояние.</param>
        public virtual bool CanChangeStatus(LinkStatus newLinkStatus)
        {
            // The two loss-probability statuses may not be set on a link that is currently On.
            bool isUnacceptableForLinkWithDefaultProbabilityOfLoss = newLinkStatus == LinkStatus.EnabledInOwnNetwork
                                                                     || newLinkStatus == LinkStatus.EnabledInTrustedNetwork;
            bool isUnnacceptableForNotActiveLink = LinkStatus == LinkStatus.Enabled && isUnacceptableForLinkWithDefaultProbabilityOfLoss;
            if (isUnnacceptableForNotActiveLink)
            {
                return false;
            }

            // нельзя выключить линк у которого есть техническая причина
            return !IsAlwaysEnabled() || (newLinkStatus == LinkStatus.Enabled);
        }

        /// <summary>
        /// Метод проверяет причины установки линка и удаляет линк, если их не осталось, и устанавливает каждому объявлению в списке признак необходимости обновления словаря.
        /// </summary>
        /// <param name="entityRepository">Репозиторий для удаления линка.</param>
        /// <param name="changeExportStatus">Флаг, указывающий необходимо ли изменять статус экспорта для объекта. Необходимо для исключения бесконечной рекурсии.</param>
        public virtual void DeleteLink(IEntityRepository entityRepository, bool changeExportStatus)
        {
            // Only these two reasons are cleared; any other reason that remains keeps the link
            // alive, and then nothing is deleted.
            RemoveReasonForTechnicalLink(TechnicalLinkReasons.WorkstationsFromFirstNetworkMergedWithSecondNetwork);
            RemoveReasonForTechnicalLink(TechnicalLinkReasons.NodesFromFirstNetworkConnectedToNetworkNodesFromSecondNetwork);

            // проверяем отсутствие причин для линка и удаляем в таком случае линк
            if (TechnicalLinkReasons == TechnicalLinkReasons.None)
            {
                // The final false and the passed changeExportStatus flag are forwarded so
                // node-side removal does not recurse back into export-status changes.
                FirstNetworkNode.RemoveLinksWithNetworkNode(SecondNetworkNode, entityRepository, false, changeExportStatus);
                SecondNetworkNode.RemoveLinksWithNetworkNode(FirstNetworkNode, entityRepository, false, changeExportStatus);
                // DNS and WINS references between the two nodes are removed before the link itself
                // is deleted.
                RemoveLinkedDnsWinsServers(entityRepository);
                entityRepository.Delete(this);
            }
        }

        /// <summary>
        /// Удаляет причину технического линка к списку уже присутствующих.
        /// </summary>
        /// <param name="reason">Удаляемая причина.</param>
        public virtual void RemoveReasonForTechnicalLink(TechnicalLinkReasons reason)
        {
            // избавляемся от нежелательных причин
            TechnicalLinkReasons = TechnicalLinkReasons & ~reason;
        }

        /// <summary>
        /// Метод устанавливает линку состояние в случае когда в параметрах метода оно отличается, в противном случае, линк не обновляется.
        /// Так же устанавливает каждому объявлению в списке признак необходимости обновления словаря.
        /// </summary>
        /// <param name="linkStatus"> Состояние линка.</param>
        /// <param name="repository">Репозиторий для установки у объявлений признака необходимости обновления словаря. Не используется.</param>
        [Obsolete]
        public virtual void SetLinkStatus(LinkStatus linkStatus, IEntityRepository repository = null)
        {
            // The repository argument is ignored; export status is always allowed to change.
            SetLinkStatus(linkStatus, true);
        }

        /// <summary>
        /// Метод устанавливает линку состояние в случае когда в параметрах метода оно отличается, в противном случае, линк не обновляется.
        /// Так же устанавливает каждому объявлению в списке признак необходимости обновления словаря.
        /// </summary>
        /// <param name="linkStatus"> Состояние линка.</param>
        /// <param name="changeExportStatus">Флаг, указывающий необходимо ли изменять статус экспорта для объекта. Необходимо для исключения бесконечной рекурсии.</param>
        public virtual void SetLinkStatus(LinkStatus linkStatus, bool changeExportStatus)
        {
            // Setting the same status is a no-op, so no key-info or export changes occur.
            if (LinkStatus != linkStatus)
            {
                // нельзя выключить линк у которого есть техническая причина
                bool isRestrictedChange = IsAlwaysEnabled() && linkStatus != LinkStatus.Enabled;
                // The change is dropped silently instead of throwing; callers that need to know
                // should call CanChangeStatus first.
                if (isRestrictedChange)
                {
                    return;
                }

                // The key-info status is updated before the field changes, while LinkStatus still
                // holds the old value.
                this.ChangeKeyInfoStatusForModifiedLink(linkStatus);
                var oldLinkstatus = LinkStatus;
                this.linkStatus = (int)linkStatus;

                // Callers pass false when they are already inside an export-status change, to
                // avoid infinite recursion.
                if (changeExportStatus && this.NeedsChangeExportStatus(oldLinkstatus, linkStatus))
                {
                    this.ChangeExportStatus();
                }
            }
        }

        /// <summary>
        /// Метод, вызываемый при удалении линка.
        /// </summary>
        /// <param name="repository">Репозиторий NetworkNodesLink.</param>
        void IEntityWithComplexRemovalLogic2.Delete(IEntityRepository repository)
        {
            // Deletion and key-info updates share the same two steps, in the same order.
            this.ChangeKeyInfoStatusForAddedOrDeletedLink();
            ChangeCoordinatorsDictionaryStatus();
        }

        /// <summary>
        /// Обновить информацию о ключах объекта.
        /// </summary>
        /// <param name="entityRepository">Репозиторий.</param>
        void IEntityWithUpdateKeyInfoStateLogic2.UpdateKeyInfoState(IEntityRepository entityRepository)
        {
            this.ChangeKeyInfoStatusForAddedOrDeletedLink();
            ChangeCoordinatorsDictionaryStatus();
        }

        /// <summary>
        /// Сбросить статус ИСО сервера для конечного узла.
        /// </summary>
        /// <param name="endpoint">Конечный узел.</param>
        private static void ResetIpAddressServerDictionaryStatusForEndpoint(Endpoint endpoint)
        {
            // The IP address server takes precedence; the coordinator is used only when there is
            // no server. With neither, nothing is marked.
            if (endpoint.IPAddressServer != null)
            {
                endpoint.IPAddressServer.RequiresDictionaryUpdate();
            }
            else if (endpoint.Coordinator != null)
            {
                endpoint.Coordinator.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Сбросить статус ИСО сервера для рабочей станции.
        /// </summary>
        /// <param name="workstation">Рабочая станция.</param>
        private static void ResetIpAddressServerDictionaryStatusForWorkstation(Workstation workstation)
        {
            if (workstation.IPAddressServer != null)
            {
                workstation.IPAddressServer.RequiresDictionaryUpdate();
            }
            else if (workstation.Coordinator != null)
            {
                // Для рабочей станции: Если нет связы с ИСО и координатор есть, то для МСО меняем признак рассылки 
                // справочников
                workstation.Coordinator.RequiresDictionaryUpdate();
            }
        }

        /// <summary>
        /// Метод устанавливает состояние рассылки справочника координаторам на сервер, с которым есть связь.
        /// </summary>
        private void ChangeCoordinatorsDictionaryStatus()
        {
            // Only links inside one network affect coordinator dictionaries.
            if (!IsOwnNetworkLink)
            {
                return;
            }

            // A link that involves a coordinator on either side marks nothing.
            if (FirstNetworkNode.IsType<Coordinator>() || SecondNetworkNode.IsType<Coordinator>())
            {
                return;
            }

            // The checks are not exclusive: each node is tested separately for Workstation and for
            // Endpoint, so both nodes can be marked.
            if (FirstNetworkNode.IsType<Workstation>())
            {
                ResetIpAddressServerDictionaryStatusForWorkstation((Workstation)FirstNetworkNode.Self);
            }

            if (SecondNetworkNode.IsType<Workstation>())
            {
                ResetIpAddressServerDictionaryStatusForWorkstation((Workstation)SecondNetworkNode.Self);
            }

            if (FirstNetworkNode.IsType<Endpoint>())
            {
                ResetIpAddressServerDictionaryStatusForEndpoint((Endpoint)FirstNetworkNode.Self);
            }

            if (SecondNetworkNode.IsType<Endpoint>())
            {
                ResetIpAddressServerDictionaryStatusForEndpoint((Endpoint)SecondNetworkNode.Self);
            }
        }

        /// <summary>
        /// Метод проверяет наличие постоянных технических линков. 
        /// </summary>
        /// <returns>Возвращает true, если технический линк необходимо включить, иначе - false.</returns>
        private bool IsAlwaysEnabled()
        {
            // These three reasons make the link permanent. The other reasons, including the two
            // cleared in DeleteLink, do not.
            return TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.InterserverChannel)
                   || TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.WorkstationsMerged)
                   || TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.ClientToCoordinator) || TechnicalLinkReasons.HasFlag(TechnicalLinkReasons.EndpointToCoordinator);
        }

        /// <summary>
        /// Определяет, нужно ли менять статус экспорта.
        /// </summary>
        /// <param name="oldLinkStatus">Старый статус линка.</param>
        /// <param name="newLinkStatus">Новый статус линка.</param>
        /// <returns>Истина, если нужно менять статус экспорта. Иначе - ложь.</returns>
        private bool NeedsChangeExportStatus(LinkStatus oldLinkStatus, LinkStatus newLinkStatus)
        {
            // Export status changes when a link goes from ProbabilityOfLoss100 to On, or when it
            // moves to Probability or ProbabilityOfLoss200 from any status.
            var isActiveLink = (newLinkStatus == LinkStatus.Enabled) && (oldLinkStatus == LinkStatus.EnabledInTrustedNetwork);
            var isProbability = newLinkStatus == LinkStatus.DisabledInOwnNetwork;
            var isProbabilityForLinkWithDefaultProbabilityOfLoss = newLinkStatus == LinkStatus.EnabledInOwnNetwork;

            return isActiveLink || isProbability || isProbabilityForLinkWithDefaultProbabilityOfLoss;
        }

        private void RemoveLinkedDnsWinsServers(IEntityRepository entityRepository)
        {
            // The lists are copied so that SetDnsServers and SetWinsServers can replace the
            // collections while the filtered lists are built.
            var firstNetworkNodeDnsServers = FirstNetworkNode.DnsServers.ToList();
            var secondNetworkNodeDnsServers = SecondNetworkNode.DnsServers.ToList();
            var firstNetworkNodeWinsServers = FirstNetworkNode.WinsServers.ToList();
            var secondNetworkNodeWinsServers = SecondNetworkNode.WinsServers.ToList();

            // Entries that point at the other node are dropped; a setter is called only when
            // something was actually removed.
            var filteredFirstNetworkNodeDnsServers = firstNetworkNodeDnsServers.Where(x => x.NetworkNode.Id != SecondNetworkNode.Id).ToList();
            if (filteredFirstNetworkNodeDnsServers.Count != firstNetworkNodeDnsServers.Count)
            {
                FirstNetworkNode.SetDnsServers(filteredFirstNetworkNodeDnsServers, entityRepository);
            }

            // The variable named for the first node is reused here to hold the second node's
            // filtered list.
            filteredFirstNetworkNodeDnsServers = secondNetworkNodeDnsServers.Where(x => x.NetworkNode.Id != FirstNetworkNode.Id).ToList();
            if (filteredFirstNetworkNodeDnsServers.Count != secondNetworkNodeDnsServers.Count)
            {
                SecondNetworkNode.SetDnsServers(filteredFirstNetworkNodeDnsServers, entityRepository);
            }

            var filteredFirstNetworkNodeWinsServers = firstNetworkNodeWinsServers.Where(x => x.NetworkNode.Id != SecondNetworkNode.Id).ToList();
            if (filteredFirstNetworkNodeWinsServers.Count != firstNetworkNodeWinsServers.Count)
            {
                FirstNetworkNode.SetWinsServers(filteredFirstNetworkNodeWinsServers, entityRepository);
            }

            filteredFirstNetworkNodeWinsServers = secondNetworkNodeWinsServers.Where(x => x.NetworkNode.Id != FirstNetworkNode.Id).ToList();
            if (filteredFirstNetworkNodeWinsServers.Count != secondNetworkNodeWinsServers.Count)
            {
                SecondNetworkNode.SetWinsServers(filteredFirstNetworkNodeWinsServers, entityRepository);
            }
        }
    }
}
