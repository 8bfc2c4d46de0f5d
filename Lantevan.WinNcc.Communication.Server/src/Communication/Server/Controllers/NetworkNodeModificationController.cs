/*
 * Modifies network nodes in one transaction. After the base modification runs, each node in the
 * request gets its DNS and WINS server lists rebuilt from the DTO. When the request asks for it,
 * the node's single registered user is also renamed after the node. The DNS and WINS steps leave
 * state on the instance: a list of audit entries and a flag for servers added from trusted
 * networks. RaiseEvents reads that state and resets it. It publishes the filtered event groups,
 * waits for that, then raises the trusted-network notification and writes the collected audit
 * entries.
 */
namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using Contracts;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.Requests;
    using Edm;
    using Edm.Extensions;
    using Edm.NHibernate;
    using Edm.NHibernate.Utils;
    using Edm.Repositories;
    using EventHandling.Common;
    using EventHandling.Common.EventData;
    using EventHandling.Server;

    using Pipelines;

    /// <summary>
    /// Контроллер модификации БС.
    /// </summary>
    public class NetworkNodeModificationController : ModifyObjectController<ModifyNetworkNodeRequest>
    {
        /// <summary>
        /// Either fill step sets this when SetDnsServers or SetWinsServers reports servers added
        /// from trusted networks. RaiseEvents raises one notification for it and then clears it.
        /// </summary>
        private bool dnsOrWinsFromTrustedNetworkWasAdded = false;

        /// <summary>
        /// Выполнить ядро контроллера.
        /// </summary>
        /// <param name="sessionId">
        /// Идентификатор сессии.
        /// </param>
        /// <param name="request">
        /// Запрос.
        /// </param>
        /// <param name="eventsCache">
        /// Кэш событий.
        /// </param>
        /// <returns>
        /// Cписок групп событий.
        /// </returns>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, ModifyNetworkNodeRequest request, IEventsCache eventsCache)
        {
            IList<EventsGroupData> events;
            // The base processing and all DNS, WINS and user changes share this scope. Complete is
            // reached only if every step succeeded, so an exception on any node skips it.
            using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction())
            {
                events = base.ExecuteCore(sessionId, request, eventsCache);

                // Only NetworkNodeDto items are handled here; other objects in the request get
                // only the base processing.
                foreach (var dtoNode in request.ObjectsToModify.OfType<NetworkNodeDto>())
                {
                    // Each node gets its own repository, loads the entity by the DTO id and saves
                    // its own changes before the next node starts.
                    using (IEntityRepository repository = RepositoryFactory.Create())
                    {
                        NetworkNode entityNode = repository.GetById<NetworkNode>(dtoNode.Id);

                        FillDnsServersFromDtoToEntity(sessionId, dtoNode, entityNode, repository);
                        FillWinsServersFromDtoToEntity(sessionId, dtoNode, entityNode, repository);
                        RenameUserIfNeeded(request, entityNode, repository);

                        repository.Save();
                    }
                }

                scope.Complete();
            }

            return events;
        }

        protected override void RaiseEvents(Guid sessionId, BaseRequest request, IList<EventsGroupData> events)
        {
            Task task = 
                SingletonEventPublisher.Instance.RaiseEventsWithDBLogging(
                    sessionId,
                    request.RequestId,
                    events, 
                    x => FilterEvents(x));
            
            // Waiting here keeps the order: the filtered events are published and logged before
            // the trusted-network notification and the audit entries below.
            Task.WaitAll(task);

            if (dnsOrWinsFromTrustedNetworkWasAdded)
            {
                SingletonEventPublisher.Instance.RaiseEvents(
                    sessionId,
                    request.RequestId,
                    new DnsOrWinsWasServerAddedFromTrustedNetwork());

                // Reset so that a later request on the same instance does not raise the
                // notification again.
                dnsOrWinsFromTrustedNetworkWasAdded = false;
            }

            LogSuccsessAuditEvents(this.successAuditDatas);
            // Clearing after logging keeps entries from being written twice if this instance
            // handles another request.
            this.successAuditDatas.Clear();
        }

        /// <summary>
        /// Audit entries for DNS and WINS changes. They are filled during ExecuteCore and logged as
        /// successes only in RaiseEvents, after the events are published.
        /// </summary>
        private readonly List<Pipelines.LogAuditData> successAuditDatas = new List<LogAuditData>();

        private void AddSuccessAuditEvents(IEnumerable<Pipelines.LogAuditData> events)
        {            
            this.successAuditDatas.AddRange(events);
        }

        private void FillDnsServersFromDtoToEntity(Guid sessionId, NetworkNodeDto dto, NetworkNode entity, IEntityRepository repository)
        {
            var dnsAddressesEntity = new List<DnsAddress>();

            
            foreach (var dnsServer in dto.DnsServers)
            {
                // A DNS entry is matched by the node id and address it carries, not by the node
                // being modified. Entries with no stored match are skipped without notice.
                DnsAddress dnsAddress = repository.Query<DnsAddress>().FirstOrDefault(
                    x => x.NetworkNode.Id == dnsServer.NetworkNodeId && x.IpAddress == dnsServer.Address);
                if (dnsAddress != null)
                {
                    dnsAddressesEntity.Add(dnsAddress);
                }
            }

            // SetDnsServers reports three separate flags. One call can therefore add up to two
            // audit entries, one for the server list and one for the zones, and also set the
            // trusted-network flag.
            SetDnsWinsOperationResult result = entity.SetDnsServers(dnsAddressesEntity, repository);

            if (result.ServerCollectionChanged)
            {
                this.AddSuccessAuditEvents(new[]
                                               {
                                                   new Pipelines.LogAuditData(
                                                       sessionId,
                                                       dto.Name,
                                                       entity.GetIdentifierForAuditLog(),
                                                       AuditEventType.DnsServersChanged,
                                                       null,
                                                       this.GetDomainModel(entity))
                                               });
            }

            if (result.DnsSegmentChanged)
            {
                this.AddSuccessAuditEvents(new[]
                                               {
                                                   new Pipelines.LogAuditData(
                                                       sessionId,
                                                       dto.Name,
                                                       entity.GetIdentifierForAuditLog(),
                                                       AuditEventType.DnsZonesChanged,
                                                       null,
                                                       this.GetDomainModel(entity))
                                               });
            }

            if (result.ServersFromTrustedNetworksAdded)
            {
                dnsOrWinsFromTrustedNetworkWasAdded = true;
            }
        }

        private void FillWinsServersFromDtoToEntity(Guid sessionId, NetworkNodeDto dto, NetworkNode entity, IEntityRepository repository)
        {
            var winsAddressesEntity = new List<WinsAddress>();
            
            foreach (var dnsServer in dto.WinsServers)
            {
                // Unlike the DNS step, First throws when no WINS address matches. The exception
                // leaves this method and ExecuteCore before Complete is reached.
                WinsAddress winsAddress = repository.Query<WinsAddress>().First(
                    x => x.NetworkNode.Id == dnsServer.NetworkNodeId && x.IpAddress == dnsServer.Address);
                winsAddressesEntity.Add(winsAddress);
            }

            // The WINS result adds at most one audit entry, for the server list; it has no zone
            // entry as DNS does.
            SetDnsWinsOperationResult result = entity.SetWinsServers(winsAddressesEntity, repository);

            if (result.ServerCollectionChanged)
            {
                this.AddSuccessAuditEvents(new[]
                                               {
                                                   new Pipelines.LogAuditData(
                                                       sessionId,
                                                       dto.Name,
                                                       entity.GetIdentifierForAuditLog(),
                                                       AuditEventType.WinsServersChanged,
                                                       null,
                                                       this.GetDomainModel(entity))
                                               });
            }

            if (result.ServersFromTrustedNetworksAdded)
            {
                this.dnsOrWinsFromTrustedNetworkWasAdded = true;
            }
        }

        /// <summary>
        /// Each group is rebuilt with the same source type and id but a possibly shorter event
        /// list. The number and order of groups stay the same.
        /// </summary>
        private IEnumerable<EventsGroupData> FilterEvents(IEnumerable<EventsGroupData> sourceEventGroupData)
        {
            var filteredEventGroupData = new List<EventsGroupData>();

            foreach (EventsGroupData item in sourceEventGroupData)
            {
                IEnumerable<BaseEventData> preparedData = this.PrepareChangeCoordinatorEvents(item.EventsList);
                filteredEventGroupData.Add(new EventsGroupData(item.SourceType, item.SourceId, preparedData));
            }

            return filteredEventGroupData;
        }

        /// <summary>
        /// A null argument, which is what non-association events become after the as-cast, counts
        /// as no change. Only the coordinator-with-workstation and coordinator-with-endpoint
        /// association types return true.
        /// </summary>
        private bool HasCoordinatorAssotiationTypeChanged(AssociationEventData eventData)
        {
            if (eventData == null)
            {
                return false;
            }

            if (eventData.AssociationType == AssociationType.CoordinatorWithWorkstation)
            {
                return true;
            }

            if (eventData.AssociationType == AssociationType.CoordinatorWithEndpoint)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: for the group [coordinator-with-workstation association, FirewallSettings
        /// Added, NetworkNode Modified], this returns the first and third events. The same group
        /// without the association event comes back as the original sequence with all three.
        /// </summary>
        private IEnumerable<BaseEventData> PrepareChangeCoordinatorEvents(IEnumerable<BaseEventData> events)
        {
            // The copy is built for every group but is returned only when a coordinator
            // association change was found.
            var eventList = new List<BaseEventData>(events.Count());
            var coordinatorChanged = false;

            // чистим события
            foreach (BaseEventData eventData in events)
            {
                var domainEvent = eventData as DomainEventData;
                var assotiationEvent = eventData as AssociationEventData;

                // Any matching event in the group sets the flag, wherever it sits, so firewall
                // events that come before it are dropped too.
                if (this.HasCoordinatorAssotiationTypeChanged(assotiationEvent))
                {
                    coordinatorChanged = true;
                }

                // удалять DependentObject добавленный
                if (domainEvent != null &&
                    domainEvent.EntityType == DomainModel.FirewallSettings &&
                    domainEvent.EventType == DomainEventType.Added)
                {
                    continue;
                }

                eventList.Add(eventData);
            }           

            // если координатор меняяется возвращаем список евентов с чищеной историей излишних изменений
            if (coordinatorChanged)
            {
                return eventList;
            }

            //если координатор не меняется то возвращаем обычные события
            return events;
        }

        /// <summary>
        /// Renames only when request.RenameUser is set and HasSingleUser returns true. The user is
        /// taken as the node's first registered user and given the node's name.
        /// </summary>
        private void RenameUserIfNeeded(ModifyNetworkNodeRequest request, NetworkNode node, IEntityRepository repository)
        {
            if (!request.RenameUser)
            {
                return;
            }
            
            if (node.HasSingleUser() == false)
            {
                return;
            }

            User user = node.RegisteredUsers.First();
            // SetName then works on the copy returned by this repository, which the caller saves
            // afterwards.
            user = repository.GetLocalCopy(user);

            user.SetName(node.Name, repository);
        }
    }
}
