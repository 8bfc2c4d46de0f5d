/*
 * Creates links from one network node to each node in a list, then writes audit entries for the
 * links that succeeded and for those that failed. Each linked node gets its own transaction scope
 * and repository, so a failure affects only that link. Errors are caught per node, recorded by id
 * and added to the events cache instead of stopping the loop.
 */
namespace Lantevan.WinNcc.Communication.Server
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using Contracts.Dto;
    using Contracts.Enumerations;
    using Contracts.Journal;
    using Contracts.Requests;
    using EventHandling.Common.EventData;
    using Edm;
    using Edm.NHibernate.Utils;
    using ExceptionHandling;
    using Exceptions;
    using Workflow.Properties;
    using Server.Pipelines;
    using Contracts;

    public class CreateLinkBetweenNetworkNodesController : ModificationControllerWithoutAuditLogging<CreateLinkBetweenNetworkNodesRequest>
    {
        protected override IList<EventsGroupData> ExecuteCore(System.Guid sessionId, CreateLinkBetweenNetworkNodesRequest request, EventHandling.Common.IEventsCache eventsCache)
        {
            var errorList = new ConcurrentBag<int>();

            foreach (NetworkNodeDto linkedNodeDto in request.ListOfNetworkNodes)
            {
                // The scope is completed only after a successful save; any exception skips
                // Complete.
                using (TransactionalSessionScope scope = UnitOfWork.OpenInTransaction(IsolationLevel.ReadUncommitted))
                using (var repository = RepositoryFactory.Create())
                {
                    try
                    {
                        var networkNode = repository.GetById<NetworkNode>(request.NetworkNode.Id);
                        var linkedNode = repository.GetById<NetworkNode>(linkedNodeDto.Id);

                        // A link can only be made when both nodes belong to own networks;
                        // otherwise this node counts as failed.
                        if (!networkNode.Network.IsOwnNetwork || !linkedNode.Network.IsOwnNetwork)
                        {
                            throw new BusinessRuleException(Resources.ImpossibleToDeleteLinkWhichWasAutoCreated);
                        }

                        networkNode.CreateLinkWithNetworkNode(linkedNode, repository, TechnicalLinkReasons.None);
                        repository.Save();
                        scope.Complete();
                    }
                    catch (Exception e)
                    {
                        errorList.Add(linkedNodeDto.Id);
                        ExceptionHandling.ExceptionHandlerHelper.AddExceptionInfoInEventsData(e, eventsCache);
                    }
                }
            }

            // Successes are the requested ids not found among the failures. For example, nodes 5,
            // 7 and 9 with 7 failing give successes 5 and 9 and failure 7. A success audit is
            // written even when the list is empty.
            var successList = request.ListOfNetworkNodes.Where(x => !errorList.Contains(x.Id)).Select(x => x.Id).ToList();
            LogSuccsessAuditEvent(
                GetLogAuditDataForNodeAndUserLinks<NetworkNode>(sessionId, request.NetworkNode.Id, successList, AuditEventType.NetworkNodeLinkAddition));

            // The fault audit is written only when at least one link failed, with duplicate ids
            // removed.
            if (errorList.Any())
            {
                LogFaultAuditEvent(
                    GetLogAuditDataForNodeAndUserLinks<NetworkNode>(sessionId, request.NetworkNode.Id, errorList.Distinct().ToList(), AuditEventType.NetworkNodeLinkAddition));
            }

            return CreateEventsGroupList(request.NetworkNode, eventsCache);
        }
    }
}
