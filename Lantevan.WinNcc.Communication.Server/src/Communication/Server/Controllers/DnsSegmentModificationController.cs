/*
 * Applies DNS segment modification requests inside one read-committed unit of work and returns one
 * events group per modified segment. For each segment DTO it first rejects DNS zones that overlap
 * zones of other segments. It then asks a DnsSegmentAnalyzer which network nodes and templates are
 * affected by added or removed DNS servers, edits their server lists and resolving flags, converts
 * the DTO through a translator and saves. After that it applies the segment's resolving setting to
 * every node and template holding its servers and saves again. Last, it writes audit records for
 * DNS server and DNS zone changes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Dto;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Requests;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Communication.Server.Pipelines;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Entities;
using Lantevan.WinNcc.EntityTranslators;
using Lantevan.WinNcc.Edm.Helpers;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Exceptions;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.ServiceLocation;
using Unity;

namespace Lantevan.WinNcc.Communication.Server.Controllers
{
    /// <summary>
    /// Контроллер изменения DNS-сегмента.
    /// </summary>
    public class DnsSegmentModificationController : ModifyObjectController<ModifyDnsSegmentRequest>
    {
        /// <summary>
        /// Resolves a fresh audit logger from the service locator for every call and disposes it
        /// afterwards. Callers in this class pass null as the source identifier, so records are
        /// keyed by the segment name only.
        /// </summary>
        public void LogAuditAction(Guid sessionId, string sourceName, string sourceIdentifier, AuditEventType eventType, AuditEventState eventState = AuditEventState.Success, IEnumerable<ParticipantAuditData> participants = null, DomainModel sourceType = DomainModel.DnsSegment)
        {
            using (var auditLogger = ServiceLocator.Current.Resolve<IAuditEventsLogger>())
            {
                auditLogger.CreateRecord(sessionId, sourceName, sourceIdentifier, sourceType, eventType, eventState, participants);
            }
        }

        /// <summary> Основной метод выполнения контроллера. </summary>
        protected override IList<EventsGroupData> ExecuteCore(Guid sessionId, ModifyDnsSegmentRequest request, IEventsCache eventsCache)
        {
            // Collects one group per processed DTO, in request order, and is returned only if the
            // whole loop finishes.
            List<EventsGroupData> eventGroups = new List<EventsGroupData>();

            // Complete is reached only after every DTO has been handled, so an exception from any
            // item, such as the zone intersection rule, leaves the scope without completing it.
            using (var scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadCommitted))
            {
                // Request objects that are not DnsSegmentDto are skipped without error.
                foreach (var item in request.ObjectsToModify.OfType<DnsSegmentDto>())
                {
                    // Each DTO gets its own repository, and the analyzer and every helper below
                    // share that instance for that item.
                    using (var repository = RepositoryFactory.Create())
                    {
                        // A single zone name that intersects a zone in another segment aborts the
                        // whole request, including segments already processed in this loop.
                        if (item.DnsZones.Any(x => repository.IsDnsZoneIntersectsWithZoneInOtherSegments(item.Id, x.Name)))
                        {
                            throw new BusinessRuleException(Properties.Resources.DnsZoneIntersectsWithOtherSegmentZones);
                        }

                        var analyzer = new DnsSegmentAnalyzer(repository);
                        // The stored entity is read before the translator runs, so the analyzer
                        // gets the stored segment and the requested DTO side by side.
                        var segment = repository.GetById<DnsSegment>(item.Id);

                        // Node and template server lists are edited before the DTO is converted
                        // and saved, so all these changes go out in the same Save.
                        List<NetworkNode> changedDnsServerNodes = UpdateNodesWhereEntireSegmentChanged(sessionId, analyzer, segment, item, repository);
                        UpdateTemplatesWhereEntireSegmentChanged(analyzer, segment, item);

                        var modelObjectTranslator = ServiceLocator.Current.CreateTranslator2(item.GetType());
                        modelObjectTranslator.ConvertDtoToEntityObject(item);
                        // This first save comes before the resolving queries below, which look up
                        // nodes and templates by the DTO's server ids.
                        repository.Save();

                        // Applies the segment-wide UseResolving flag to everything that holds one
                        // of the segment's servers, after the per-change flags set earlier.
                        UpdateNodesResolving(item, repository);
                        UpdateTemplatesResolving(item, repository);
                        repository.Save();

                        // The group is built from the events cache after both saves, and
                        // LogDnsZoneChanges then scans it for zone events.
                        var eventGroup = CreateEventsGroup(item, eventsCache);
                        eventGroups.Add(eventGroup);

                        // changedDnsServerNodes holds the nodes returned by
                        // UpdateNodesWhereEntireSegmentChanged, which became audit participants
                        // for zone changes.
                        LogDnsZoneChanges(sessionId, changedDnsServerNodes, segment, eventGroup, repository);
                    }
                }

                scope.Complete();
            }

            return eventGroups;
        }

        /// <summary>
        /// Keeps only the affected nodes whose rule methods return true. The added and removed
        /// server id lists are copied through unchanged, because later steps need the full id sets.
        /// </summary>
        private DnsSegmentAnalyzer.DnsSegmentAffectedNodesResult FilterNodesRequiredDnsServerChanges(DnsSegmentAnalyzer.DnsSegmentAffectedNodesResult segmentAffectedNodes, DnsSegment segment)
        {
            var addNodes = segmentAffectedNodes.AddedDnsServerNodesToModify.Where(x => NodeAdditionModificationRequired(x, segment.Id, segmentAffectedNodes.AddedDnsServerIds)).ToList();
            var deletedNodes = segmentAffectedNodes.RemovedDnsServerNodesToModify.Where(x => NodeDeletionModificationRequired(x, segment.Id, segmentAffectedNodes.RemovedDnsServerIds)).ToList();
            return new DnsSegmentAnalyzer.DnsSegmentAffectedNodesResult
                   {
                       AddedDnsServerIds = segmentAffectedNodes.AddedDnsServerIds,
                       RemovedDnsServerIds = segmentAffectedNodes.RemovedDnsServerIds,
                       AddedDnsServerNodesToModify = addNodes,
                       RemovedDnsServerNodesToModify = deletedNodes
                   };
        }

        /// <summary>
        /// Writes nothing when both filtered lists are empty. Union removes a node that is in both
        /// lists, so it appears as a participant once.
        /// </summary>
        private void LogDnsServersModification(Guid sessionId, DnsSegment segment, DnsSegmentAnalyzer.DnsSegmentAffectedNodesResult affectedNodesWithDnsServersChanged)
        {
            if (affectedNodesWithDnsServersChanged.AddedDnsServerNodesToModify.Any() ||
                affectedNodesWithDnsServersChanged.RemovedDnsServerNodesToModify.Any())
            {
                var participants = affectedNodesWithDnsServersChanged.AddedDnsServerNodesToModify.Union(
                    affectedNodesWithDnsServersChanged.RemovedDnsServerNodesToModify).Select(x => x.AsParticipant());
                LogAuditAction(
                    sessionId,
                    segment.Name,
                    null,
                    eventType: AuditEventType.DnsServersChanged,
                    eventState: AuditEventState.Success,
                    participants: participants,
                    sourceType: DomainModel.DnsSegment
                    );
            }
        }

        /// <summary>
        /// Logs a DnsZonesChanged record when the segment's nodes changed or the events group holds
        /// any object event whose entity type includes the DnsZone flag.
        /// </summary>
        private void LogDnsZoneChanges(Guid sessionId, List<NetworkNode> nodesChangedSegment, DnsSegment segment, EventsGroupData eventGroup, IEntityRepository repository)
        {
            bool isDnsZoneChanged = eventGroup.EventsList.OfType<ObjectEventData>().Any(x => x.EntityType.HasFlag(DomainModel.DnsZone));
            if (!nodesChangedSegment.Any() && !isDnsZoneChanged)
            {
                return;
            }

            // Only a zone change widens the participants to every node of this segment. Otherwise
            // only the passed nodes are reported.
            List<NetworkNode> modifiedNodes = isDnsZoneChanged ?
                repository.GetNetworkNodesWithDnsSegments(new List<int> { segment.Id }) :
                new List<NetworkNode>();

            var participants = nodesChangedSegment.Union(modifiedNodes).Select(x => x.AsParticipant());

            // Even with a zone change, a segment with no nodes yields no participants and no
            // record.
            if (!participants.Any())
            {
                return;
            }

            LogAuditAction(
                    sessionId,
                    segment.Name,
                    null,
                    eventType: AuditEventType.DnsZonesChanged,
                    eventState: AuditEventState.Success,
                    participants: participants,
                    sourceType: DomainModel.DnsSegment
                    );
        }

        /// <summary>
        /// Decides whether a node whose servers include newly added segment servers must have them
        /// stripped. Example: node servers {5,7} with added ids {5,7} give false. Servers {5,9}
        /// where 9 has no segment give true. Otherwise it is true only when every server of the
        /// node already belongs to this segment.
        /// </summary>
        private bool NodeAdditionModificationRequired(NetworkNode node, int segmentId, List<int> addedToSegment)
        {
            var nodeAddresses = node.DnsServers.ToList();
            if (nodeAddresses.Count == 0)
            {
                return false; // будет добавлен всем элементам в сегменте не выполняя запрос в бд
            }

            if (nodeAddresses.All(x => addedToSegment.Any(y => y == x.Id)))
            {
                return false; // не изменять, поскольку сегментю уже был у элемента, будет обработан при "сечении сегментов"
            }

            // This null check must come before the final All, which reads DnsSegment.Id and would
            // throw on a server without a segment.
            if (nodeAddresses.Any(x => x.DnsSegment == null))
            {
                return true; // если были noDns, то был в сегменте менять
            }

            return nodeAddresses.All(x => x.DnsSegment.Id == segmentId);
        }

        /// <summary>
        /// Applies the same three rules as NodeAdditionModificationRequired, but against the ids
        /// removed from the segment.
        /// </summary>
        private bool NodeDeletionModificationRequired(NetworkNode node, int segmentId, List<int> removedFromSegment)
        {
            var nodeAddresses = node.DnsServers.ToList();
            if (nodeAddresses.Count == 0)
            {
                return false; // будет добавлен всем элементам в сегменте не выполняя запрос в бд
            }

            if (nodeAddresses.All(x => removedFromSegment.Any(y => y == x.Id)))
            {
                return false; // не изменять, поскольку сегментю уже не будет у элемента, будет обработан при "сечении сегментов"
            }

            if (nodeAddresses.Any(x => x.DnsSegment == null))
            {
                return true; // если были noDns, то был в сегменте менять
            }

            return nodeAddresses.All(x => x.DnsSegment.Id == segmentId);
        }

        /// <summary>
        /// For nodes gaining servers, it removes the newly added ids from the node's list and turns
        /// resolving off. For nodes losing servers, it removes the dropped ids and leaves resolving
        /// as it was. Both branches reset the dictionary status to NotRequested.
        /// </summary>
        private void UpdateDnsServersForNodes(DnsSegmentAnalyzer.DnsSegmentAffectedNodesResult modificationResult, IEntityRepository repository)
        {
            modificationResult.AddedDnsServerNodesToModify.ForEach(x =>
            {
                var nodeDnsAddresses = x.DnsServers.ToList();
                x.SetDnsServers(nodeDnsAddresses.Where(y => !modificationResult.AddedDnsServerIds.Contains(y.Id)), repository);
                x.SetDictionaryStatus(KeyInformationStatus.NotRequested);
                x.DnsResolving = DnsResolving.DoNotUse;
            });
            modificationResult.RemovedDnsServerNodesToModify.ForEach(x =>
            {
                var nodeDnsAddresses = x.DnsServers.ToList();
                x.SetDnsServers(nodeDnsAddresses.Where(y => !modificationResult.RemovedDnsServerIds.Contains(y.Id)), repository);
                x.SetDictionaryStatus(KeyInformationStatus.NotRequested);
            });
        }

        /// <summary>
        /// Mirrors UpdateDnsServersForNodes for templates. Resolving lives inside the template's
        /// DnsServers section, so it only takes effect after SetTemplate writes the edited template
        /// back.
        /// </summary>
        private void UpdateDnsServersForTemplate(DnsSegmentAnalyzer.DnsSegmentAffectedTemplatesResult modificationResult)
        {
            modificationResult.AddedDnsServerTemplatesToModify.ForEach(x =>
            {
                var template = x.GetTemplate();
                // The cast assumes every affected template has a DnsServers section. The section
                // object is changed in place on the template read on the line before.
                var dnsServerSegment = (DnsServersSection)template.GetSection(TemplateSectionType.DnsServers);
                var nodeDnsAddresses = x.DnsServers.ToList();
                x.SetDnsServers(nodeDnsAddresses.Where(y => !modificationResult.AddedDnsServerIds.Contains(y.Id)));
                dnsServerSegment.Resolving = DnsResolving.DoNotUse;
                x.SetTemplate(template);
            });
            modificationResult.RemovedDnsServerTemplatesToModify.ForEach(x =>
            {
                var nodeDnsAddresses = x.DnsServers.ToList();
                x.SetDnsServers(nodeDnsAddresses.Where(y => !modificationResult.RemovedDnsServerIds.Contains(y.Id)));
            });
        }

        /// <summary>
        /// Every node holding any of the DTO's server ids gets Use or DoNotUse from UseResolving,
        /// whatever value it had before.
        /// </summary>
        private void UpdateNodesResolving(DnsSegmentDto dnsSegmentDto, IEntityRepository repository)
        {
            List<int> dnsAddresses = dnsSegmentDto.DnsServers.Select(x => x.Id).ToList();
            List<NetworkNode> nodesInSegment = repository.GetNetworkNodesWithDnsAddresses(dnsAddresses);
            nodesInSegment.ForEach(x =>
                                   x.DnsResolving =
                                   dnsSegmentDto.UseResolving ? DnsResolving.Use : DnsResolving.DoNotUse);
        }

        /// <summary>
        /// Works in this order: analyze, filter with the rule methods, edit server lists, audit,
        /// then adjust resolving on the analyzer's unmodified nodes. The method returns those
        /// unmodified nodes, not the filtered ones.
        /// </summary>
        private List<NetworkNode> UpdateNodesWhereEntireSegmentChanged(Guid sessionId, DnsSegmentAnalyzer analyzer, DnsSegment segment, DnsSegmentDto dnsSegmentDto, IEntityRepository repository)
        {
            var nodesRequiresDnsServerChange = analyzer.GetNodesRequiresDnsServersModification(dnsSegmentDto, segment);
            var nodesWithDnsServerChanged = FilterNodesRequiredDnsServerChanges(
                nodesRequiresDnsServerChange, segment);
            UpdateDnsServersForNodes(nodesWithDnsServerChanged, repository);
            LogDnsServersModification(sessionId, segment, nodesWithDnsServerChanged);
            // This list is requested after the node server lists have already been edited above.
            List<NetworkNode> unmodifiedNodesEntireSegmentChange = analyzer.GetUnmodifiedNodesEntireSegmentChange(dnsSegmentDto, segment);
            unmodifiedNodesEntireSegmentChange.ForEach(x =>
                                                       {
                                                           UpdateResolvingForAllServerInSegment(
                                                               x,
                                                               nodesWithDnsServerChanged.AddedDnsServerIds,
                                                               nodesWithDnsServerChanged.RemovedDnsServerIds,
                                                               dnsSegmentDto);
                                                           // The dictionary status is reset even when neither
                                                           // id list is empty, so the resolving flag is left
                                                           // unchanged.
                                                           x.SetDictionaryStatus(KeyInformationStatus.NotRequested);
                                                       });
            return unmodifiedNodesEntireSegmentChange;
        }

        /// <summary>
        /// Removal takes precedence. Example: with added {3} and removed {4} and UseResolving true,
        /// the first branch sets Use and the second then sets DoNotUse. With both lists empty, the
        /// template is written back unchanged.
        /// </summary>
        private void UpdateResolvingForAllServerInSegment(TemplateContainer templateContainer, List<int> addedServerIds,
            List<int> removedServerIds, DnsSegmentDto segment)
        {
            var template = templateContainer.GetTemplate();
            var dnsSever = (DnsServersSection)template.GetSection(TemplateSectionType.DnsServers);
            if (addedServerIds.Any() && segment.UseResolving)
            {
                dnsSever.Resolving = DnsResolving.Use;
            }

            if (removedServerIds.Any())
            {
                dnsSever.Resolving = DnsResolving.DoNotUse;
            }

            templateContainer.SetTemplate(template);
        }

        /// <summary>
        /// Uses the same precedence as the template overload, but sets the flag directly on the
        /// node, so nothing needs to be written back.
        /// </summary>
        private void UpdateResolvingForAllServerInSegment(NetworkNode node, List<int> addedServerIds, List<int> removedServerIds, DnsSegmentDto segment)
        {
            if (addedServerIds.Any() && segment.UseResolving)
            {
                node.DnsResolving = DnsResolving.Use;
            }

            if (removedServerIds.Any())
            {
                node.DnsResolving = DnsResolving.DoNotUse;
            }
        }

        /// <summary>
        /// The template counterpart of UpdateNodesResolving, run after the first save.
        /// </summary>
        private void UpdateTemplatesResolving(DnsSegmentDto dnsSegmentDto, IEntityRepository repository)
        {
            List<int> dnsAddresses = dnsSegmentDto.DnsServers.Select(x => x.Id).ToList();
            List<TemplateContainer> templatesWithDnsSegment = repository.GetTemplatesWithDnsAddresses(dnsAddresses);
            templatesWithDnsSegment.ForEach(x => UpdateTepmlateDnsResolving(x, dnsSegmentDto));
        }

        /// <summary>
        /// Unlike the node path, the unmodified templates are requested before
        /// UpdateDnsServersForTemplate edits any template server lists.
        /// </summary>
        private void UpdateTemplatesWhereEntireSegmentChanged(DnsSegmentAnalyzer analyzer, DnsSegment segment, DnsSegmentDto dnsSegmentDto)
        {
            var valueTemplatesRequiresDnsServerChange = analyzer.GetTemplatesRequiresDnsServersModifications(
                dnsSegmentDto, segment, true);
            var unmodifiedTemplatesEntireSegmentChange = analyzer.GetUnmodifiedTempatesEntiredSegmentChange(dnsSegmentDto, segment);
            UpdateDnsServersForTemplate(valueTemplatesRequiresDnsServerChange);
            unmodifiedTemplatesEntireSegmentChange.ForEach(x =>
                                                           UpdateResolvingForAllServerInSegment(
                                                               x,
                                                               valueTemplatesRequiresDnsServerChange.AddedDnsServerIds,
                                                               valueTemplatesRequiresDnsServerChange.RemovedDnsServerIds,
                                                               dnsSegmentDto)
                                                               );
        }

        /// <summary>
        /// Reads the template, overwrites the DnsServers section's resolving from the DTO, then
        /// stores it again with SetTemplate. Without that last call the change would be lost.
        /// </summary>
        private void UpdateTepmlateDnsResolving(TemplateContainer templateContainer, DnsSegmentDto segmentDto)
        {
            var template = templateContainer.GetTemplate();
            var dnsSever = (DnsServersSection)template.GetSection(TemplateSectionType.DnsServers);
            dnsSever.Resolving = segmentDto.UseResolving ? DnsResolving.Use : DnsResolving.DoNotUse;
            templateContainer.SetTemplate(template);
        }
    }
}
