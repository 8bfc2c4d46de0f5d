/*
 * Keeps the links between network groups and network nodes in the entity repository up to date. It
 * adds and removes group-to-node links, group-to-group links and node membership in groups, and
 * deletes whole groups. Each change also adds or strips the NetworkGroup reason on the technical
 * links between the affected nodes; a node-to-node link is deleted only when no reason is left and
 * the caller's delete flag is set. Public operations walk pairs of entities, catch exceptions per
 * pair, report progress and errors through the supplied notifier, and return a Success or Fault
 * audit state per pair. The GetNumberOf methods compute progress-step totals from the same entity
 * collections the operations walk.
 */
namespace Lantevan.WinNcc.Communication.Server.Services
{
    #region using directives

    using System;
    using System.Collections.Generic;

    using Lantevan.WinNcc.Communication.Server.Pipelines;
    using Lantevan.WinNcc.Contracts;
    using Lantevan.WinNcc.Contracts.Enumerations;
    using Lantevan.WinNcc.Contracts.Journal;
    using Lantevan.WinNcc.Core;
    using Lantevan.WinNcc.Edm;
    using Lantevan.WinNcc.Edm.Extensions;
    using Lantevan.WinNcc.Edm.Repositories;
    using Lantevan.WinNcc.EventHandling.Common;
    using Lantevan.WinNcc.EventHandling.Common.Contracts;

    using Unity;

    using Lantevan.WinNcc.ServiceLocation;
    using System.Linq;

    #endregion

    public sealed class NetworkGroupService
    {
        #region Public Methods and Operators

        /// <summary>
        /// Audit record for one group-to-group link operation: the two groups involved and whether
        /// the operation on that pair succeeded or faulted.
        /// </summary>
        public sealed class NetworkGroupNetworkGroupLinkLogInfo
        {
            #region Public Properties

            public NetworkGroup FirstGroup { get; set; }

            public AuditEventState ResultState { get; set; }

            public NetworkGroup SecondkGroup { get; set; }

            #endregion
        }

        /// <summary>
        /// Audit record for one group-to-node link operation, built once per pair by the linking
        /// and unlinking methods and later turned into journal data through CreateLogAuditData and
        /// ParticipantAuditData.
        /// </summary>
        public sealed class NetworkGroupNodeLinkLogInfo
        {
            #region Fields

            /// <summary>
            /// True when the operation runs from the group's side: the group becomes the logged
            /// source and the node the participant. False swaps the two roles.
            /// </summary>
            private readonly bool groupSide;

            #endregion

            #region Constructors and Destructors

            public NetworkGroupNodeLinkLogInfo(bool groupSide, AuditEventType auditEventType)
            {
                this.groupSide = groupSide;
                this.AuditEventType = auditEventType;
            }

            #endregion

            #region Methods

            /// <summary>
            /// Addition or deletion event type, fixed by the constructor, so one class serves both
            /// the linking and unlinking paths.
            /// </summary>
            private AuditEventType AuditEventType { get; set; }

            #endregion

            #region Properties

            public NetworkGroup NetworkGroup { get; set; }

            public NetworkNode NetworkNode { get; set; }

            /// <summary>
            /// Returns the party opposite to the logged source: the node when groupSide is true,
            /// otherwise the group, described by name, audit identifier, network number and the
            /// NetworkGroup domain model. The property for the chosen side must be set before this
            /// is read.
            /// </summary>
            public ParticipantAuditData ParticipantAuditData
            {
                get
                {
                    if (this.groupSide)
                    {
                        return this.NetworkNode.AsParticipant();
                    }

                    return new ParticipantAuditData(
                            this.NetworkGroup.Name, 
                            this.NetworkGroup.GetIdentifierForAuditLog(), 
                            this.NetworkGroup.NetworkNumber, 
                            DomainModel.NetworkGroup);
                }
            }

            public AuditEventState ResultState { get; set; }

            #endregion

            #region Public Methods and Operators

            /// <summary>
            /// Builds the source entry for the journal, mirroring ParticipantAuditData: the group
            /// when groupSide is true, otherwise the node. For a node, SourceType comes from its
            /// runtime type through DomainModelMapper2, so different node subtypes are logged under
            /// their own domain model.
            /// </summary>
            public LogAuditData CreateLogAuditData(Guid sessionId)
            {
                if (this.groupSide)
                {
                    return new LogAuditData(
                        sessionId, 
                        this.NetworkGroup.Name, 
                        this.NetworkGroup.GetIdentifierForAuditLog(), 
                        this.AuditEventType) { SourceType = DomainModel.NetworkGroup };
                }

                return new LogAuditData(
                    sessionId, 
                    this.NetworkNode.Name, 
                    this.NetworkNode.GetIdentifierForAuditLog(), 
                    this.AuditEventType) { SourceType = DomainModelMapper2.GetDomainModel(this.NetworkNode.GetRealType()) };
            }

            #endregion
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Removes the link for every group and node combination, so the result holds one entry per
        /// pair: 2 groups and 3 nodes give 6 entries. A failed pair is marked Fault and reported to
        /// the notifier, and the loop carries on with the next pair instead of stopping.
        /// networkNodes is enumerated once per group.
        /// </summary>
        public IEnumerable<NetworkGroupNodeLinkLogInfo> DeleteLinksBetweenGroupAndNodes(
            IEnumerable<NetworkGroup> networkGroups, 
            IEnumerable<NetworkNode> networkNodes, 
            bool deleteLinksBetweenNodes, 
            IEntityRepository entityRepository, 
            IOperationProgressNotifier notifier, 
            bool incrementVisualStep, 
            bool groupSide)
        {
            var deleteResult = new List<NetworkGroupNodeLinkLogInfo>();

            foreach (NetworkGroup networkGroup in networkGroups)
            {
                foreach (NetworkNode node in networkNodes)
                {
                    NetworkGroupNodeLinkLogInfo logInfo = new NetworkGroupNodeLinkLogInfo(
                            groupSide, AuditEventType.NetworkGroupNodeLinkDeletion)
                                                              {
                                                                  NetworkGroup = networkGroup, 
                                                                  NetworkNode = node, 
                                                                  ResultState = AuditEventState.Success
                                                              };

                    // Built before the try block so the catch branch can still report a progress
                    // step under the same message.
                    string message = GetMessageForUnLinking(node, networkGroup, groupSide);

                    try
                    {
                        // The callback fires once after the group-to-node link is removed and once
                        // for each member node of the group. For each pair this gives 1 +
                        // member-count steps, the same per-pair figure that
                        // GetNumberOfOperationsBetweenGroupsAndNodes multiplies out.
                        this.DeleteLinkBetweenGroupAndNodes(
                            networkGroup, 
                            node, 
                            deleteLinksBetweenNodes, 
                            entityRepository, 
                            () => notifier.NotifyAboutNextOperationProgress(message, null));
                    }
                    catch (Exception exception)
                    {
                        notifier.NotifyAboutError(
                            string.Format(
                                Properties.Resources.LinkRemoveError, networkGroup.Name, node.Name));
                        // A failed pair adds exactly one progress step here, on top of any steps
                        // its callback had already reported before the exception.
                        notifier.NotifyAboutNextOperationProgress(message, null);
                        logInfo.ResultState = AuditEventState.Fault;
                        WinNccLogger.WriteError(exception, "NetworkManagement");
                    }

                    deleteResult.Add(logInfo);

                    // DeleteNetworkGroup passes false because it adds one visual step per deleted
                    // group itself.
                    if (incrementVisualStep)
                    {
                        notifier.IncrementVisualStepCount();
                    }
                }
            }

            return deleteResult;
        }

        /// <summary>
        /// Unlinks the source group from each target group in turn. Success entries come from
        /// DeleteLinkBeetwenNetworkGroups. Any exception it throws is caught here, logged and
        /// reported, and turned into a Fault entry for that target, so one failed target does not
        /// stop the others.
        /// </summary>
        public List<NetworkGroupNetworkGroupLinkLogInfo> DeleteLinksBetweenGroups(
            NetworkGroup sourceNetworkGroup, 
            IEnumerable<NetworkGroup> targetNetworkGroups, 
            bool deleteLinksBetweenNodes, 
            IEntityRepository entityRepository, 
            IOperationProgressNotifier notifier, 
            bool incrementVisualStep, 
            Action notifyEvents)
        {
            var deleteResult = new List<NetworkGroupNetworkGroupLinkLogInfo>();
            foreach (NetworkGroup targetNetworkGroup in targetNetworkGroups)
            {
                try
                {
                    // The callback receives the number of progress steps completed since its last
                    // call. It forwards that number to the notifier and then invokes notifyEvents,
                    // so listeners are told after every batch of removed node links, not only at
                    // the end.
                    NetworkGroupNetworkGroupLinkLogInfo logInfo = this.DeleteLinkBeetwenNetworkGroups(
                        sourceNetworkGroup, 
                        targetNetworkGroup, 
                        entityRepository, 
                        deleteLinksBetweenNodes, 
                        (completed) =>
                            {
                                string message = string.Format(
                                    Properties.Resources.DeleteLinkBetweenGroups, 
                                    targetNetworkGroup.Name);
                                notifier.NotifyAboutNextOperationProgress(message, completed);
                                notifyEvents();
                            });

                    deleteResult.Add(logInfo);
                }
                catch (Exception exc)
                {
                    WinNccLogger.WriteError(exc, "NetworkManagement");
                    notifier.NotifyAboutError(
                        string.Format(
                            Properties.Resources.LinkRemoveError, 
                            sourceNetworkGroup.Name, 
                            targetNetworkGroup.Name));
                    // Reported with a null step count, so the notifier gets one step for the
                    // failed target whatever the batched callback had already reported.
                    notifier.NotifyAboutNextOperationProgress(
                        string.Format(Properties.Resources.DeleteLinkBetweenGroups, targetNetworkGroup.Name), null);
                    deleteResult.Add(
                        new NetworkGroupNetworkGroupLinkLogInfo
                            {
                                FirstGroup = sourceNetworkGroup, 
                                SecondkGroup = targetNetworkGroup, 
                                ResultState = AuditEventState.Fault
                            });
                }

                if (incrementVisualStep)
                {
                    notifier.IncrementVisualStepCount();
                }
            }

            return deleteResult;
        }

        /// <summary>
        /// Deletes each group in stages: first its links to other groups, then its links to nodes,
        /// then the membership of its own nodes, and only after that the group entity itself. If
        /// any link removal in the first two stages faults, the group is recorded as Fault and
        /// skipped, so it stays in place with whatever links are left. A group listed twice is
        /// processed twice, and its dictionary entry holds the later result.
        /// </summary>
        public IDictionary<NetworkGroup, AuditEventState> DeleteNetworkGroup(
            IEnumerable<NetworkGroup> networkGroupsToDelete, 
            bool deleteLinks, 
            IEntityRepository entityRepository, 
            IOperationProgressNotifier notifier, 
            Action notifyEvents)
        {
            var deleteResult = new Dictionary<NetworkGroup, AuditEventState>();

            foreach (NetworkGroup networkGroup in networkGroupsToDelete)
            {
                notifier.CurrentMessage = networkGroup.Name;

                try
                {
                    // Snapshot taken before any link is removed, so the deletion pass works over a
                    // fixed list rather than the live collection it changes.
                    List<NetworkGroup> linkedGroups = networkGroup.LinkedGroups.ToList();
                    List<NetworkGroupNetworkGroupLinkLogInfo> deletedGroupsLinks = this.DeleteLinksBetweenGroups(
                        networkGroup, 
                        linkedGroups, 
                        deleteLinks, 
                        entityRepository, 
                        notifier, 
                        false, 
                        notifyEvents);
                    // A group is deleted only when every one of its group-to-group links was
                    // removed. Otherwise the stage after this one is not reached.
                    bool isSomeLinksDeletionFailed = deletedGroupsLinks.Any(
                        x => x.ResultState == AuditEventState.Fault);
                    if (isSomeLinksDeletionFailed)
                    {
                        deleteResult[networkGroup] = AuditEventState.Fault;
                        continue;
                    }

                    List<NetworkNode> linkedNodes = networkGroup.LinkedNetworkNodes.ToList();
                    // Passed with groupSide true, so the audit and progress text names each node,
                    // and with incrementVisualStep false, since this loop counts one visual step
                    // per group.
                    IEnumerable<NetworkGroupNodeLinkLogInfo> deletedNodeLinks = this.DeleteLinksBetweenGroupAndNodes(
                        new[] { networkGroup }, linkedNodes, deleteLinks, entityRepository, notifier, false, true);
                    if (deletedNodeLinks.Any(x => x.ResultState == AuditEventState.Fault))
                    {
                        deleteResult[networkGroup] = AuditEventState.Fault;
                        continue;
                    }

                    // NetworkNodes holds the nodes registered in the group, as opposed to
                    // LinkedNetworkNodes, which holds the nodes only linked to it. Both sets are
                    // cleared before the entity is deleted.
                    List<NetworkNode> networkNodes = networkGroup.NetworkNodes.ToList();
                    this.DeleteNodesFromGroup(
                        new[] { networkGroup }, networkNodes, deleteLinks, entityRepository, notifier, true, false);
                    // Reached only after both link stages reported no Fault. The save commits the
                    // deletion through the caller's repository.
                    entityRepository.Delete(networkGroup);
                    entityRepository.Save();
                    deleteResult[networkGroup] = AuditEventState.Success;
                }
                catch (Exception ex)
                {
                    notifier.NotifyAboutError(
                        string.Format(Properties.Resources.NetworkGroupDeletionError, networkGroup.Name));
                    // The call with no arguments advances progress by one step for a group that
                    // failed with an exception.
                    notifier.NotifyAboutNextOperationProgress();
                    deleteResult[networkGroup] = AuditEventState.Fault;
                    WinNccLogger.WriteError(ex, "NetworkManagement");
                }

                notifier.IncrementVisualStepCount();
            }

            return deleteResult;
        }

        /// <summary>
        /// For each group, first finds the nodes whose links came through it: the nodes registered
        /// in any group linked to this one, plus the nodes linked directly to it. Each requested
        /// node is then removed from the group's membership, and the NetworkGroup reason is
        /// stripped from its link with every node in that set. RemoveLinkBetweenNodes leaves a pair
        /// untouched while another group still links them.
        /// </summary>
        public void DeleteNodesFromGroup(
            IEnumerable<NetworkGroup> networkGroups, 
            IEnumerable<NetworkNode> networkNodes, 
            bool deleteLinks, 
            IEntityRepository entityRepository, 
            IOperationProgressNotifier notifier, 
            bool groupSide, 
            bool incrementVisualStep)
        {
            foreach (NetworkGroup networkGroup in networkGroups)
            {
                // Ids are materialised before the query, so the Where clause compares against a
                // fixed list. The group's own Id is not in this list, only the ids of its linked
                // groups.
                var networkGroupIds = networkGroup.LinkedGroups.Select(x => x.Id).ToList();
                List<NetworkNode> allGroupNodesWhichRegisteredInGroups =
                    entityRepository.Query<NetworkNode>()
                        .Where(x => x.NetworkGroups.Any(g => networkGroupIds.Contains(g.Id)))
                        .ToList();
                IEnumerable<NetworkNode> guidesWhichAreNotRegisteredInNodes = networkGroup.LinkedNetworkNodes;
                // Union drops duplicates by the entities' equality. The result is deferred, so it
                // is enumerated afresh for every removed node.
                IEnumerable<NetworkNode> allNodesToUnregister = allGroupNodesWhichRegisteredInGroups.Union(
                    guidesWhichAreNotRegisteredInNodes);

                foreach (NetworkNode networkNode in networkNodes)
                {
                    string unregisterMessage = GetMessageForUnRegistering(networkNode, networkGroup, groupSide);

                    networkNode.RemoveNetworkGroup(networkGroup, true);
                    // Saved before the node-link pass, which resolves its own repository for each
                    // pair of nodes.
                    entityRepository.Save();

                    notifier.NotifyAboutNextOperationProgress(unregisterMessage, null);

                    // Progress advances once per node in the union, whether or not that pair's
                    // link was actually changed.
                    foreach (NetworkNode node in allNodesToUnregister)
                    {
                        RemoveLinkBetweenNodes(networkNode.Id, node.Id, deleteLinks);
                        notifier.NotifyAboutNextOperationProgress(unregisterMessage, null);
                    }

                    if (incrementVisualStep)
                    {
                        notifier.IncrementVisualStepCount();
                    }
                }
            }
        }

        /// <summary>
        /// Loads the groups with the given ids through the repository helper and returns them as a
        /// list.
        /// </summary>
        public List<NetworkGroup> GetNetworkGroups(IEnumerable<int> networkGroupIds, IEntityRepository entityRepository)
        {
            return entityRepository.GetNetworkGroupsByIdList(networkGroupIds).ToList();
        }

        /// <summary>
        /// Totals the steps of DeleteNetworkGroup: one per group, plus for each group 100 per
        /// linked group, the group-to-node figure for its linked nodes, and one per member node.
        /// For example, one group with 2 linked groups, 3 linked nodes and 4 members gives 1 + 200
        /// + (1 + 4) × 3 + 4 = 220. The input is enumerated twice.
        /// </summary>
        public int GetNumberOfOperationOfDeletionNetworkGroup(IEnumerable<NetworkGroup> networkGroupsToDelete)
        {
            var operationsCount = networkGroupsToDelete.Count();
            foreach (var group in networkGroupsToDelete)
            {
                operationsCount += this.GetNumberOfOperationsOfDeletingLinksBetweenGroups(group.LinkedGroups);

                operationsCount += this.GetNumberOfOperationsBetweenGroupsAndNodes(
                    new[] { group }, group.LinkedNetworkNodes);

                operationsCount += group.NetworkNodes.Count();
            }

            return operationsCount;
        }

        /// <summary>
        /// Each target node costs one step per source group plus one per member node of those
        /// groups. For example, 2 groups with 3 and 4 members and 5 target nodes give (2 + 7) × 5 =
        /// 45.
        /// </summary>
        public int GetNumberOfOperationsBetweenGroupsAndNodes(
            IEnumerable<NetworkGroup> sourceNetworkGroups, 
            IEnumerable<NetworkNode> targetNetworkNodes)
        {
            List<NetworkNode> sourceNetworkNodes =
                sourceNetworkGroups.SelectMany(x => x.NetworkNodes).ToList();

            return (sourceNetworkGroups.Count() + sourceNetworkNodes.Count()) * targetNetworkNodes.Count();
        }

        public int GetNumberOfOperationsForAddingOrDeletingNodesInGroup(
            List<NetworkGroup> networkGroups, 
            List<NetworkNode> networkNodes)
        {
            // m is the larger of the two list sizes. With 1 group and 3 nodes, m is 3.
            int otherNetworkNodeCount = Math.Max(networkGroups.Count, networkNodes.Count);

            // Distinct Id values taken from the groups' NetworkGroupNetworkNodeLinks entries. They
            // are merged with the member-node ids of the linked groups in the return expression.
            var allGroupNodesWhichRegisteredInGroups =
                networkGroups.SelectMany(x => x.NetworkGroupNetworkNodeLinks).Select(x => x.Id)
                    .Distinct();

            // Узлы, которые привязаны к группам текущей
            // НЕ зарегистрированных в таких группах, регистрируем
            var guidesWhichAreNotRegisteredInNodes =
                networkGroups.SelectMany(x => x.LinkedGroups)
                    .SelectMany(x => x.NetworkNodes)
                    .Select(x => x.Id)
                    .Distinct();

            // The result is union-size × m + m. With 5 distinct ids and m = 3, that is 5 × 3 + 3 =
            // 18.
            return ((allGroupNodesWhichRegisteredInGroups.Union(guidesWhichAreNotRegisteredInNodes).Count()
                     * otherNetworkNodeCount) + otherNetworkNodeCount);
        }

        /// <summary>
        /// Every source member paired with every target member counts one step, plus one step per
        /// added group. A source with 3 nodes and two groups of 2 and 4 nodes give 3 × 6 + 2 = 20.
        /// </summary>
        public int GetNumberOfOperationsOfAddingNetworkGroupsIntoGroup(
            NetworkGroup sourceNetworkGroup, IEnumerable<NetworkGroup> networkGroupsToAdd)
        {
            NetworkNode[] sourceNetworkNodes = sourceNetworkGroup.NetworkNodes.ToArray();
            NetworkNode[] targetNetworkNodes = networkGroupsToAdd.SelectMany(i => i.NetworkNodes).ToArray();

            return (sourceNetworkNodes.Length * targetNetworkNodes.Length) + networkGroupsToAdd.Count();
        }

        /// <summary>
        /// Counts each group-to-group deletion as a flat deleteGroupTotalProgressCount steps,
        /// whatever number of node links that deletion removes.
        /// </summary>
        public int GetNumberOfOperationsOfDeletingLinksBetweenGroups(IEnumerable<NetworkGroup> targetNetworkGroups)
        {
            return targetNetworkGroups.Count() * deleteGroupTotalProgressCount;
        }

        /// <summary>
        /// Links every group to each node in turn and adds one visual step per node, so the visual
        /// count equals the number of nodes, while the detailed steps come from
        /// LinkNetworkNodeWithNetworkGroups.
        /// </summary>
        public List<NetworkGroupNodeLinkLogInfo> LinkNetworkGroupsWithNetworkNodes(
            IEnumerable<NetworkGroup> sourceGroups, 
            IEnumerable<NetworkNode> nodesToLink, 
            IEntityRepository entityRepository, 
            OperationProgressNotifier notifier, 
            bool groupSide)
        {
            var addingResult = new List<NetworkGroupNodeLinkLogInfo>();
            foreach (NetworkNode networkNode in nodesToLink)
            {
                addingResult.AddRange(
                    this.LinkNetworkNodeWithNetworkGroups(
                        networkNode, sourceGroups, entityRepository, notifier, groupSide));
                notifier.IncrementVisualStepCount();
            }

            return addingResult;
        }

        /// <summary>
        /// For each target group, creates the group link and saves it, then links every member of
        /// the source group with every member of the target group. A failure is logged as a Fault
        /// for that target only. The group link is saved before the node links are created, so a
        /// later failure can leave the group link in place.
        /// </summary>
        public List<NetworkGroupNetworkGroupLinkLogInfo> LinkNetworkGroupWithNetworkGroups(
            NetworkGroup networkGroup, 
            IEnumerable<NetworkGroup> networkGroupsForLinking, 
            IEntityRepository entityRepository, 
            OperationProgressNotifier notifier, 
            Action notifyEvents)
        {
            var addingResult = new List<NetworkGroupNetworkGroupLinkLogInfo>();
            foreach (NetworkGroup networkGroupTo in networkGroupsForLinking)
            {
                NetworkGroupNetworkGroupLinkLogInfo logInfo = new NetworkGroupNetworkGroupLinkLogInfo
                                                                  {
                                                                      FirstGroup = networkGroup, 
                                                                      SecondkGroup = networkGroupTo, 
                                                                      ResultState = AuditEventState.Success
                                                                  };

                string message = string.Format(
                    Properties.Resources.addLinkWithGroup, 
                    networkGroupTo.Name);
                try
                {
                    this.CreateLinkBetweenGroups(networkGroup, networkGroupTo, entityRepository);
                    notifier.NotifyAboutNextOperationProgress(message, null);

                    // Single requires exactly one entry with this Id in networkGroupsForLinking. A
                    // repeated Id makes it throw, and the catch below records that target as
                    // Fault.
                    IEnumerable<int> nodeIdsFrom = networkGroupsForLinking.Single(x => x.Id == networkGroupTo.Id).NetworkNodes.Select(x => x.Id);
                    IEnumerable<int> nodeIdsTo = networkGroup.NetworkNodes.Select(x => x.Id);
                    // The source group's members become the source ids. The callback receives, for
                    // each source node, the number of target nodes it visited.
                    this.CreateLinkBetweenNodes(nodeIdsTo, nodeIdsFrom, (completed) =>
                        {
                            notifier.NotifyAboutNextOperationProgress(message, completed);
                            notifyEvents();
                        });
                }
                catch (Exception exc)
                {
                    notifier.NotifyAboutError(
                        string.Format(
                            Properties.Resources.LinkingError, 
                            networkGroup.Name, 
                            networkGroupTo.Name));
                    notifier.NotifyAboutNextOperationProgress();
                    logInfo.ResultState = AuditEventState.Fault;
                    WinNccLogger.WriteError(exc, "NetworkManagement");
                }

                addingResult.Add(logInfo);

                notifier.IncrementVisualStepCount();
            }

            return addingResult;
        }

        /// <summary>
        /// For each node and group pair, resolves a repository and reloads both entities by Id, so
        /// changes are made on entities tracked by that repository. It then adds the node to the
        /// group and links it, with the NetworkGroup reason, to every node linked to the group and
        /// to every member of the group's linked groups. Each pair is saved on its own and adds one
        /// visual step.
        /// </summary>
        public void RegisterNodeInNetworkGroup(
            List<NetworkNode> requestedNodes, 
            List<NetworkGroup> requestedGroups, 
            IOperationProgressNotifier notifier, 
            bool groupSide)
        {
            foreach (NetworkNode requestedNode in requestedNodes)
            {
                foreach (NetworkGroup requestedGroup in requestedGroups)
                {
                    IEntityRepository repository = ServiceLocator.Current.Resolve<IEntityRepository>();
                    NetworkNode node = repository.GetById<NetworkNode>(requestedNode.Id);
                    NetworkGroup group = repository.GetById<NetworkGroup>(requestedGroup.Id);

                    node.AddNetworkGroup(group);

                    notifier.NotifyAboutNextOperationProgress(GetMessageForRegistering(node, group, groupSide), null);

                    // Progress advances once per group-to-node link, and once more per member of a
                    // linked group in the next loop.
                    foreach (NetworkGroupNodeLink link in group.NetworkGroupNetworkNodeLinks)
                    {
                        node.CreateLinkWithNetworkNode(
                            link.NetworkNode, 
                            repository, 
                            TechnicalLinkReasons.NetworkGroup);
                        string regMessage = GetMessageForRegistering(node, group, groupSide);
                        notifier.NotifyAboutNextOperationProgress(regMessage, null);
                    }

                    // Distinct keeps a node that belongs to several linked groups from being
                    // linked more than once for this pair.
                    foreach (NetworkNode linkedNode in
                        @group.LinkedGroups.SelectMany(g => g.NetworkNodes).Distinct())
                    {
                        node.CreateLinkWithNetworkNode(
                            linkedNode, 
                            repository, 
                            TechnicalLinkReasons.NetworkGroup);
                        notifier.NotifyAboutNextOperationProgress(GetMessageForRegistering(node, group, groupSide), null);
                    }

                    repository.Save();

                    notifier.IncrementVisualStepCount();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds the group-to-node link and saves at once, so the link exists even if the
        /// node-to-node linking after it fails.
        /// </summary>
        private void CreateBetweenGroupAndNode(
            NetworkGroup groupToLink, NetworkNode networkNode, IEntityRepository entityRepository)
        {
            groupToLink.AddNetworkGroupNodeLink(networkNode);
            entityRepository.Save();
        }

        /// <summary>
        /// Records the link through the first group only and saves. Removal in RemoveLinksWithGroup
        /// clears both directions.
        /// </summary>
        private void CreateLinkBetweenGroups(
            NetworkGroup firstGroup, NetworkGroup secondGroup, IEntityRepository entityRepository)
        {
            firstGroup.AddNetworkGroupLink(secondGroup);
            entityRepository.Save();
        }

        /// <summary>
        /// Opens a fresh repository for each source node, loads all targets, links every pair not
        /// yet handled, saves and disposes it. Pairs are tracked across all sources with an
        /// order-independent key. With sources {1, 2} and targets {1, 2}, the pairs (1, 1), (1, 2)
        /// and (2, 2) are linked and (2, 1) is skipped, and each source reports 2 steps.
        /// </summary>
        private void CreateLinkBetweenNodes(IEnumerable<int> sourceNodeIds, IEnumerable<int> targetkNodeIds, Action<int> notify)
        {
            var processedNodeHashes = new HashSet<long>();
            foreach (int sourceNodeId in sourceNodeIds)
            {
                using (IEntityRepository entityRepository = RepositoryFactory.Create())
                {
                    // Counts every target visited, including skipped pairs, so each source reports
                    // the same number of steps.
                    int notifyCallCount = 0;
                    NetworkNode sourceNetworkNode = entityRepository.GetById<NetworkNode>(sourceNodeId);
                    var linkedNodes = entityRepository.GetByIdList<NetworkNode>(targetkNodeIds.ToList());
                    foreach (NetworkNode linkedNode in linkedNodes)
                    {
                        ++notifyCallCount;
                        if (!processedNodeHashes.Contains(this.GetLinkHash(sourceNetworkNode.Id, linkedNode.Id)))
                        {
                            this.CreateLinkWithNodes(sourceNetworkNode, linkedNode, entityRepository);
                            processedNodeHashes.Add(this.GetLinkHash(sourceNetworkNode.Id, linkedNode.Id));
                        }
                    }

                    entityRepository.Save();
                    notify(notifyCallCount);
                }
            }
        }

        private void CreateLinkWithNodes(
            NetworkNode sourceNode, NetworkNode linkedNode, IEntityRepository entityRepository)
        {
            sourceNode.CreateLinkWithNetworkNode(
                linkedNode, entityRepository, TechnicalLinkReasons.NetworkGroup);
        }

        /// <summary>
        /// Removes the node-to-node links returned for the two groups in chunks, then the group
        /// link itself. The result is always Success: an exception propagates to
        /// DeleteLinksBetweenGroups, which records the Fault. Chunks already removed stay saved,
        /// because each batch commits in its own repository.
        /// </summary>
        private NetworkGroupNetworkGroupLinkLogInfo DeleteLinkBeetwenNetworkGroups(
            NetworkGroup sourceNetworkGroup, 
            NetworkGroup targetNetworkGroup, 
            IEntityRepository entityRepository, 
            bool deleteLinksBetweenNodes, 
            Action<int> notifier)
        {
            var res = new NetworkGroupNetworkGroupLinkLogInfo
                          {
                              FirstGroup = sourceNetworkGroup, 
                              SecondkGroup = targetNetworkGroup, 
                              ResultState = AuditEventState.Success
                          };
            var linkIds = entityRepository.GetNodeLinksBeetweenNetworgGroupsForRemoval(
                sourceNetworkGroup.Id, targetNetworkGroup.Id);

            var totalProgress = linkIds.Count();

            // Integer division gives 0 when there are fewer than 100 ids. The branch below sends
            // that case down the else path, so the loop never steps by 0.
            int updatePercentLinkCount = totalProgress / deleteGroupTotalProgressCount;
            if (totalProgress >= deleteGroupTotalProgressCount)
            {
                // Each full chunk reports one step. For example, 1005 ids give chunks of 10: the
                // first 100 chunks report 1 each, and the final chunk of 5 reports nothing.
                for (int i = 0; i < totalProgress; i += updatePercentLinkCount)
                {
                    var path = linkIds.Skip(i).Take(updatePercentLinkCount).ToList();
                    this.RemoveLinksInBatch(path, deleteLinksBetweenNodes);
                    if (path.Count == updatePercentLinkCount)
                    {
                        notifier(1);
                    }
                }
            }
            else
            {
                this.RemoveLinksInBatch(linkIds.ToList(), deleteLinksBetweenNodes);
                // A small set is removed in one pass and reported as all 100 steps at once.
                notifier(deleteGroupTotalProgressCount);
            }

            // Reached only after every node-link batch succeeded, so the group link is removed
            // last.
            this.RemoveLinksWithGroup(sourceNetworkGroup, targetNetworkGroup, entityRepository);
            return res;
        }

        /// <summary>
        /// Removes the group's link to the node if one exists, saves, and then strips the
        /// group-derived link between the node and each member of the group. notify fires even when
        /// there was no link, so the step count per pair stays 1 + member count. SingleOrDefault
        /// throws if the group has more than one link entry for the node.
        /// </summary>
        private void DeleteLinkBetweenGroupAndNodes(
            NetworkGroup networkGroup, NetworkNode node, bool deleteLinksBetweenNodes, IEntityRepository entityRepository, Action notify)
        {
            NetworkGroupNodeLink networkGroupNodeLinksToDelete = networkGroup.NetworkGroupNetworkNodeLinks
                .SingleOrDefault(x => x.NetworkNodeID == node.Id);
            if (networkGroupNodeLinksToDelete != null)
            {
                networkGroup.DeleteNetworkGroupNodeLink(node);
            }

            entityRepository.Save();
            notify();
            // Удаляем все связи с узлами, которые были в группе
            // Те связи, которые должны остаться с другими группами, удалены не будут
            foreach (NetworkNode linkedNode in networkGroup.NetworkNodes)
            {
                // RemoveLinkBetweenNodes skips the pair when the ids are equal or another group
                // still links the two nodes.
                this.RemoveLinkBetweenNodes(linkedNode.Id, node.Id, deleteLinksBetweenNodes);
                notify();
            }
        }

        /// <summary>
        /// Order-independent pair key: the smaller id goes in the high 32 bits and the larger in
        /// the low bits. Both (7, 3) and (3, 7) give (3 &lt;&lt; 32) + 7 = 12884901895. For
        /// non-negative ids, each unordered pair gets its own value.
        /// </summary>
        private long GetLinkHash(int firstNodeId, int secondNodeId)
        {
            if (firstNodeId >= secondNodeId)
            {
                return ((long)secondNodeId << 32) + firstNodeId;
            }

            return ((long)firstNodeId << 32) + secondNodeId;
        }

        /// <summary>
        /// When working from the group side the progress text names the node, otherwise it names
        /// the group. The text always names the entity being acted on.
        /// </summary>
        private string GetMessageForLinking(
            NetworkNode networkNode, NetworkGroup networkGroup, bool groupSide)
        {
            return groupSide
                       ? string.Format(Properties.Resources.AddNodeWithName, networkNode.Name)
                       : string.Format(Properties.Resources.AddGroupWithName, networkGroup.Name);
        }

        /// <summary>
        /// Same side choice as the linking message, built by concatenating the resource prefix with
        /// the name rather than by formatting.
        /// </summary>
        private string GetMessageForRegistering(NetworkNode node, NetworkGroup group, bool groupSide)
        {
            return groupSide
                       ? Properties.Resources.RegisterNodeInNetworkGroupProgressText + node.Name
                       : Properties.Resources.RegisterGroupInNetworkNode + group.Name;
        }

        /// <summary>
        /// Group-side unlinking names the node. Node-side unlinking reuses the group-to-group
        /// deletion text with the group's name.
        /// </summary>
        private string GetMessageForUnLinking(NetworkNode networkNode, NetworkGroup networkGroup, bool groupSide)
        {
            return groupSide
                       ? string.Format(Properties.Resources.DeleteLinkWithNode, networkNode.Name)
                       : string.Format(
                           Properties.Resources.DeleteLinkBetweenGroups, networkGroup.Name);
        }

        /// <summary>
        /// Group-side removal names the node being dropped from the group. Node-side removal names
        /// the group the node is leaving.
        /// </summary>
        private string GetMessageForUnRegistering(NetworkNode node, NetworkGroup group, bool groupSide)
        {
            return groupSide
                       ? Properties.Resources.DeletingNode + node.Name
                       : Properties.Resources.DeletingFromGroup + group.Name;
        }

        /// <summary>
        /// Links one node to each group and to every member of that group, building one audit entry
        /// per group. A failure marks that group's entry Fault and moves on. The group-to-node link
        /// is saved before the member links are created, so it can survive a later failure.
        /// </summary>
        private List<NetworkGroupNodeLinkLogInfo> LinkNetworkNodeWithNetworkGroups(
            NetworkNode networkNodeTo, 
            IEnumerable<NetworkGroup> sourceGroups, 
            IEntityRepository entityRepository, 
            OperationProgressNotifier notifier, 
            bool groupSide)
        {
            var addingResult = new List<NetworkGroupNodeLinkLogInfo>();
            foreach (NetworkGroup networkGroup in sourceGroups)
            {
                NetworkGroupNodeLinkLogInfo logInfo = new NetworkGroupNodeLinkLogInfo(
                    groupSide, AuditEventType.NetworkGroupNodeLinkAddition)
                                                          {
                                                              NetworkNode = networkNodeTo, 
                                                              NetworkGroup = networkGroup, 
                                                              ResultState = AuditEventState.Success
                                                          };
                string message = this.GetMessageForLinking(networkNodeTo, networkGroup, groupSide);
                try
                {
                    this.CreateBetweenGroupAndNode(networkGroup, networkNodeTo, entityRepository);
                    notifier.NotifyAboutNextOperationProgress(message, null);
                    foreach (NetworkNode linkedNode in networkGroup.NetworkNodes)
                    {
                        this.CreateLinkWithNodes(networkNodeTo, linkedNode, entityRepository);
                        notifier.NotifyAboutNextOperationProgress(message, null);
                    }

                    entityRepository.Save();
                }
                catch (Exception exc)
                {
                    notifier.NotifyAboutError(
                        string.Format(
                            Properties.Resources.LinkingError, networkNodeTo.Name, networkGroup.Name));
                    notifier.NotifyAboutNextOperationProgress();
                    logInfo.ResultState = AuditEventState.Fault;
                    WinNccLogger.WriteError(exc, "NetworkManagement");
                }

                addingResult.Add(logInfo);
            }

            return addingResult;
        }

        /// <summary>
        /// A null link is ignored. Otherwise the NetworkGroup reason is stripped. The link is
        /// deleted only if the flag is set, no reason remains and it does not join a node to
        /// itself, so links with other reasons survive with the reason they still carry. The caller
        /// saves the result.
        /// </summary>
        private void RemoveLink(NetworkNodesLink link, bool deleteLinksBetweenNodes, IEntityRepository repository)
        {
            if (link == null)
            {
                return;
            }

            link.RemoveReasonForTechnicalLink(TechnicalLinkReasons.NetworkGroup);

            if (deleteLinksBetweenNodes && link.TechnicalLinkReasons == TechnicalLinkReasons.None &&
                link.FirstNetworkNode.Id != link.SecondNetworkNode.Id)
            {
                repository.Delete(link);
            }
        }

        /// <summary>
        /// Equal ids are ignored. Works in its own repository, disposed at the end. If any group
        /// still links the two nodes, the link is left as it is. Otherwise the reason is stripped
        /// and the change is saved.
        /// </summary>
        private void RemoveLinkBetweenNodes(int node1Id, int node2Id, bool deleteLinksBetweenNodes)
        {
            if (node1Id == node2Id)
            {
                return;
            }

            using (var repository = ServiceLocator.Current.Resolve<IEntityRepository>())
            {
                var critical = repository.GetGroupsWhichLinkNetworkNodes(node1Id, node2Id);
                if (critical.Any())
                {
                    return;
                }
                NetworkNode node1 = repository.GetById<NetworkNode>(node1Id);
                NetworkNode node2 = repository.GetById<NetworkNode>(node2Id);
                NetworkNodesLink link = repository.GetNetworkNodeLink(node1, node2);
                RemoveLink(link, deleteLinksBetweenNodes, repository);
                repository.Save();
            }
        }

        /// <summary>
        /// Splits the ids into sub-batches of 100 and gives each sub-batch its own repository and
        /// save. 250 ids run as 100, 100 and 50. Each repository is disposed before the next
        /// sub-batch starts.
        /// </summary>
        private void RemoveLinksInBatch(List<int> linkIds, bool deleteLinksBetweenNodes)
        {
            int batchSize = 100;
            for (int i = 0; i < linkIds.Count; i += batchSize)
            {
                var linksSubset = linkIds.Skip(i).Take(batchSize).ToList();
                using (IEntityRepository repository = RepositoryFactory.Create())
                {
                    linksSubset.ForEach(x => this.RemoveLink(repository.GetById<NetworkNodesLink>(x), deleteLinksBetweenNodes, repository));
                    repository.Save();
                }
            }
        }

        /// <summary>
        /// Clears the link from both groups, since it may be recorded on either one, and saves.
        /// </summary>
        private void RemoveLinksWithGroup(
            NetworkGroup networkGroup, NetworkGroup otherNetworkGroup, IEntityRepository entityRepository)
        {
            networkGroup.DeleteLinkWithGroup(otherNetworkGroup);
            otherNetworkGroup.DeleteLinkWithGroup(networkGroup);
            entityRepository.Save();
        }

        #endregion

        /// <summary>
        /// Number of progress steps counted for each group-to-group deletion. It is also the
        /// divisor that sets the chunk size in DeleteLinkBeetwenNetworkGroups.
        /// </summary>
        private static readonly int deleteGroupTotalProgressCount = 100;
    }
}
