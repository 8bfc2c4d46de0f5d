/*
 * Applies template containers to network nodes. Each template's sections become operation
 * containers, one per node, which an operation handler runs; an audit record then lists the nodes
 * that succeeded and the nodes that failed for that template. Both public entry points load
 * entities from the repository, report progress through the notifier and send each node through
 * ProcessTemplateOperationsForNetworkNode. Event groups raised while operations run collect in one
 * list, exposed by EventsGroupCache, which this class adds to across calls but does not clear.
 * Audit records are written under the session id given at construction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lantevan.WinNcc.Contracts;
using Lantevan.WinNcc.Contracts.Enumerations;
using Lantevan.WinNcc.Contracts.Journal;
using Lantevan.WinNcc.Contracts.Operations;
using Lantevan.WinNcc.Contracts.Templates;
using Lantevan.WinNcc.Core;
using Lantevan.WinNcc.Edm;
using Lantevan.WinNcc.Edm.Repositories;
using Lantevan.WinNcc.EventHandling.Common;
using Lantevan.WinNcc.EventHandling.Common.Contracts;
using Lantevan.WinNcc.EventHandling.Common.EventData;
using Lantevan.WinNcc.Journals.AuditLogging;
using Lantevan.WinNcc.Workflow.OperationHandlers;
using Lantevan.WinNcc.Workflow.Properties;
using Lantevan.WinNcc.Workflow.Templates;

namespace Lantevan.WinNcc.Workflow
{
    public class TemplateProcessor
    {
        private readonly IAuditEventsLogger auditEventsLogger;
        /// <summary>
        /// Filled only by LogAction, which each OperationContainerHandler calls back while running
        /// operations.
        /// </summary>
        private readonly List<EventsGroupData> eventsGroupCache = new List<EventsGroupData>();
        private readonly IOperationProgressNotifier notifier;
        private readonly IEntityRepository repository;
        private readonly Guid sessionId;
        private readonly TemplateConverter templateConverter;

        public TemplateProcessor(IEntityRepository repository, IOperationProgressNotifier notifier, IAuditEventsLogger auditEventsLogger, Guid sessionId)
        {
            this.sessionId = sessionId;
            this.repository = repository;
            this.notifier = notifier;
            this.auditEventsLogger = auditEventsLogger;
            templateConverter = new TemplateConverter(repository);
        }

        /// <summary>
        /// Returns the list itself rather than a copy, so a caller holding it sees groups added by
        /// later processing calls.
        /// </summary>
        public IEnumerable<EventsGroupData> EventsGroupCache
        {
            get { return eventsGroupCache; }
        }

        /// <summary>
        /// Builds the section converters once and reuses them for every node. Progress is indexed
        /// from zero per node.
        /// </summary>
        public void ProcessTemplateForNetwokNodes(int templateId, IEnumerable<int> nodeIds)
        {
            List<NetworkNode> networkNodes = repository.GetEntitiesByIdList<NetworkNode>(nodeIds);
            TemplateContainer templateContainer = repository.GetById<TemplateContainer>(templateId);
            notifier.NotifyAboutOperationStarted((uint) nodeIds.Count());
            try
            {
                List<NetworkNode> allProcessedNetworkNodes = new List<NetworkNode>();
                var nodeIdIndex = 0;
                TemplateSectionConverter[] toConvert = templateConverter.GetTemplateToOperationsConverters(templateContainer);
                foreach (NetworkNode networkNode in networkNodes)
                {
                    notifier.NotifyAboutOperationProgress(string.Format(Resources.ForNetworNode, networkNode.Name), null,
                        (uint) nodeIdIndex);
                    // A node counts as processed only if its operations finished without a failure
                    // or an exception. With three nodes where the second fails, the success record
                    // lists nodes one and three and the fault record lists node two.
                    if (ProcessTemplateOperationsForNetworkNode(toConvert, networkNode))
                        allProcessedNetworkNodes.Add(networkNode);

                    nodeIdIndex ++;
                }
                LogTemplateApplyingAction(templateContainer, allProcessedNetworkNodes, AuditEventState.Success);
                LogTemplateApplyingAction(templateContainer, networkNodes.Except(allProcessedNetworkNodes), AuditEventState.Fault);
            }
            catch (Exception ex)
            {
                // Per-node exceptions are caught inside ProcessTemplateOperationsForNetworkNode,
                // so this is reached only by failures outside it, such as building the converters.
                // It then marks every loaded node as faulted, including any already processed.
                WinNccLogger.WriteError(ex, "ProcessTemplates");
                LogTemplateApplyingAction(templateContainer, networkNodes, AuditEventState.Fault);
                notifier.NotifyAboutError(ex);
            }
            finally
            {
                // Sits in finally so completion is reported whether or not an error occurred.
                notifier.NotifyAboutOperationCompleted(true);
            }
        }

        /// <summary>
        /// Template sections left out when templates are applied to new nodes.
        /// </summary>
        private static readonly HashSet<TemplateSectionType> ignoreSectionsForNewNode = new HashSet<TemplateSectionType>
        {
            TemplateSectionType.KcaTunnelConfig,
            TemplateSectionType.KeyUpdateTime,
        };

        /// <summary>
        /// Loops over templates, with the nodes inside each template, so progress advances once per
        /// template. Each template has its own try block: a failing template is audited as a fault
        /// for all nodes, and the next template is still processed.
        /// </summary>
        public void ProcessTemplatesForNewNodes(IEnumerable<int> templateIds, IEnumerable<int> nodeIds)
        {
            var processingNodes = repository.GetEntitiesByIdList<NetworkNode>(nodeIds);
            var templateContainers = repository.GetEntitiesByIdList<TemplateContainer>(templateIds);

            notifier.NotifyAboutOperationStarted((uint)templateContainers.Count);
            var templateIndex = 0;
            foreach (var container in templateContainers)
            {
                try
                {
                    notifier.NotifyAboutOperationProgress(string.Format(Resources.ForNetworNode, container.Name), null, (uint)templateIndex);
                    // The Where filter runs lazily, each time a node's conversion enumerates it,
                    // over the single converter array fetched here.
                    var valueConverters = templateConverter.GetTemplateToOperationsConverters(container)
                                                  .Where(x => !ignoreSectionsForNewNode.Contains(x.SectionType));
                    var processedNetworkNodes = new List<NetworkNode>();
                    foreach (NetworkNode networkNode in processingNodes)
                    {
                        if (ProcessTemplateOperationsForNetworkNode(valueConverters, networkNode))
                            processedNetworkNodes.Add(networkNode);
                    }

                    LogTemplateApplyingAction(container, processedNetworkNodes, AuditEventState.Success);
                    LogTemplateApplyingAction(container, processingNodes.Except(processedNetworkNodes), AuditEventState.Fault);
                }
                catch (Exception ex)
                {
                    WinNccLogger.WriteError(ex, "ProcessTemplates");
                    LogTemplateApplyingAction(container, processingNodes, AuditEventState.Fault);
                    notifier.NotifyAboutError(ex);
                }
                templateIndex++;
            }
            notifier.NotifyAboutOperationCompleted(true);
        }

        /// <summary>
        /// Passed to every handler as its callback. Each call appends one group.
        /// </summary>
        private void LogAction(int id, DomainModel objectType, List<BaseEventData> events)
        {
            eventsGroupCache.Add(new EventsGroupData(objectType, id, events));
        }

        private void LogTemplateApplyingAction(TemplateContainer templateContainer, IEnumerable<NetworkNode> networkNodes, AuditEventState auditEventState)
        {
            // Empty sets write no record. For example, when every node succeeds, the fault call
            // returns here.
            if (networkNodes == null || !networkNodes.Any())
                return;
            var participants = new List<ParticipantAuditData>();
            foreach (NetworkNode networkNode in networkNodes)
            {
                participants.Add(networkNode.AsParticipant());
            }
                // Writes one record per call, naming the template and listing all the given nodes
                // as participants.
                auditEventsLogger.CreateRecord(sessionId,
                    templateContainer.Name,
                    null,
                    DomainModel.TemplateContainer,
                    AuditEventType.ViPNetTemplateApplying,
                    auditEventState,
                    participants);
        }

        private bool ProcessTemplateOperationsForNetworkNode(IEnumerable<TemplateSectionConverter> converters, NetworkNode networkNode)
        {
            IOperationContainer operationContainer;
            OperationContainerHandler handler;
            try
            {
                // Converts for this node alone, so each node gets its own operation container.
                operationContainer = templateConverter.Convert(converters, new[] { networkNode });
                handler = new OperationContainerHandler(LogAction);
                var success = true;
                // The continuation marks the node as failed and returns false to the handler. The
                // handler decides what that return does to the remaining operations.
                handler.ProcessSequenceOfOperationsWithContinuation(operationContainer, notifier,
                    _ =>
                    {
                        success = false;
                        return false;
                    });
                return success;
            }
            catch(Exception ex)
            {
                // The exception is logged and turned into false, so the caller records this node
                // as failed and goes on to the next one.
                WinNccLogger.WriteError(ex, "ProcessTemplates");
                return false;
            }
        }
    }
}
